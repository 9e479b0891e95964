/*
 * Turns calls made on an animated object into particle, sound, camera, player-flag and
 * minigame-state changes. Awake takes the Animator from this object and looks for a
 * PlayerController on the parent, then the grandparent. InitPlayerController can replace that
 * player later. Many methods use player without a null check, so they only work on objects that
 * have a controller above them. The minigame-4 methods act on player index 0 of GameManager's
 * minigame04Manager, not on this object's own player.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorController : MonoBehaviour {

	private Animator animator;
	/// <summary>
	/// Stays null when neither the parent nor the grandparent has a PlayerController, as on a
	/// standalone obstacle.
	/// </summary>
	private PlayerController player;
	
	public void SetTideActive()
	{
		// Check if player reference is initialized and is alive
		if (player && player.isAlive) {
			SetParameter ("SWIM", true);
			// The minigame type is cast straight to a camera mode, so the two enums must keep
			// matching order and values.
			GameManager.SharedInstance ().SmoothCamera.SetMode ((SmoothCamera.mode)GameManager.SharedInstance ().currentMinigameType);

			// Spawn water splash particles
			GameManager.SharedInstance ().minigame04Manager.players [0].particleEffects.GetParticleSystem (ParticleEffects.effect.FALL_INTO_WATER, ParticleEffects.color.WALL_BLUE).Play (true);
			GameManager.SharedInstance ().minigame04Manager.players [0].particleEffects.GetParticleSystem (ParticleEffects.effect.SWIM, ParticleEffects.color.WALL_BLUE).Play (true);

			// Play splash sound
			GameManager.SharedInstance ().minigame04Manager.players [0].audioPlayer.IntoWater ();
			GameManager.SharedInstance ().minigame04Manager.players [0].audioPlayer.RunSwim ();
		}
	}
	
	// Spawn drift particles
	public void SpawnDriftParticles()
	{
		player.particleEffects.GetParticleSystem (ParticleEffects.effect.DRIFT, ParticleEffects.color.WALL_BLUE).Play (true);

	}
	
	// Stop drift particles
	public void StopDriftParticles()
	{
		player.particleEffects.GetParticleSystem ( ParticleEffects.effect.DRIFT, ParticleEffects.color.WALL_BLUE).Stop (true);

	}

	// Spawn warmup drift particles
	public void SpawnWarmupDriftParticles(){
		// Outside WARMUP a call to spawn stops the effect instead, so a repeated event ends it
		// once warmup is over.
		if (GameManager.SharedInstance().currentGameState == GameManager.gameState.WARMUP) {
			player.ParticleEffects.GetParticleSystem (ParticleEffects.effect.WARMUP_DRIFT, ParticleEffects.color.WALL_BLUE).Play (true);
		
		} else {
			StopWarmupDriftParticles ();
		}
	}


	// Stop warmup drift particles
	public void StopWarmupDriftParticles(){
		player.particleEffects.GetParticleSystem (ParticleEffects.effect.WARMUP_DRIFT, ParticleEffects.color.WALL_BLUE).Stop (true);

	}

	// Spawn SQUID ink particles
	public void SpawnSquidInkParticles()
	{
		// The ink system belongs to an Obstacle on this same object; without one, nothing happens.
		Obstacle obstacle = GetComponent<Obstacle>();
		
		if(obstacle)
			obstacle.squidInkParticles.Play();
	}
	
	// Stop SQUID ink particles
	
	public void StopSquidInkParticles()
	{
		Obstacle obstacle = GetComponent<Obstacle>();
		
		if(obstacle)
			obstacle.squidInkParticles.Stop();
	}

	//Spawn Water drops Particles
	public void SpawnWaterDropParticles(){
		player.particleEffects.GetParticleSystem (ParticleEffects.effect.WATER_DROPS, ParticleEffects.color.WALL_BLUE).Play ();
	}
	
	public void ActivateJumpAndCrouch()
	{
		player.canJump = true;
		player.canCrouch = true;
	}
	
	//Animation event - Call to GameManager.WaitAndShowRevive, time to wait to show screen set to 0.5s
	public void CallRevive()
	{
		// The coroutine runs on this component, so deactivating this object before the 0.5 s delay
		// ends stops it.
		StartCoroutine( GameManager.SharedInstance().WaitAndShowRevive( 0.5f, false ));
	}
	
	public void ActivateJumpMG2()
	{
		player.canCrouch = true;
		Swipe.SetSwipeAngleMG2( 0f );
	}
	
	public void PlayHitAgainstCameraSound(){
		AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionShotScreen, false, AudioManager.soundType.SFX, true, null, 1f, AudioManager.fading.NONE, 0f);
	}

	public void PlayJumpSoundAndParticles()
	{
		// Plays Jump sounds
		player.audioPlayer.Jump ();

		// Plays Jump particles slightly above the player
		ParticleSystem jumpDust = player.particleEffects.GetParticleSystem (ParticleEffects.effect.JUMP_DUST, ParticleEffects.color.WALL_BLUE);
		// The dust is moved to the player's local position plus 0.05 along the dust's own up axis;
		// with the player at (1, 0, 3) and up (0, 1, 0) it lands at (1, 0.05, 3).
		jumpDust.transform.localPosition = player.mTransform.localPosition 
			+ jumpDust.transform.up * 0.05f;
		jumpDust.Play(true);
	}

	/// <summary>
	/// If the reference is null, Awake runs again and redoes both lookups before returning.
	/// </summary>
	public Animator Animator{
		get{
			if (animator)
				return animator;
			Awake ();
			return animator;
		}
	}
	
	public PlayerController Player{
		get{
			if (player)
				return player;
			// This can still return null when no PlayerController is found above this object.
			Awake ();
			return player;
		}
	}
	
	public void SetParameter(string parameter, bool value)
	{
		// Any exception is logged and swallowed, so the caller keeps running.
		try {
			animator.SetBool (parameter, value);
		}catch(System.Exception e){
			Debug.LogError( e );
		}
	}
	
	public void SetParameter(string parameter, float value)
	{
		try {
			animator.SetFloat (parameter, value);
		}catch(System.Exception e){
			Debug.LogError( e );
		}
	}
	
	public void SetTrigger(string trigger)
	{
		// Unlike SetParameter this has no try/catch, so an exception reaches the caller.
		animator.SetTrigger (trigger);
	}
	
	public void RaiseAndCenter()
	{
		// Minigames 01 and 02 each call their own helper. In minigame 04 only objects tagged
		// Obstacle are centred. Other minigame types do nothing.
		switch (GameManager.SharedInstance().currentMinigameType) {
		case GameManager.minigameType.MINIGAME01 :
			MG01AnimController.RaiseAndCenter (player);
			break;
		case GameManager.minigameType.MINIGAME02 :
			MG02AnimController.RaiseAndCenter (transform);
			break;
		case GameManager.minigameType.MINIGAME04 :
			// Check if caller is obstacle
			if (gameObject.CompareTag ("Obstacle")) {
				MG04AnimController.Center (transform);
			}

			break;
		}
	}
	
	/**
	 * Plays the DEATH animation from its start, used for the objects
	 * that are killed at the end of each minigame
	 */
	public void KillObstacle(){
		if (animator) {
			// Layer 0 at normalized time 0 restarts DEATH from its first frame even if it is
			// already playing.
			animator.Play ("DEATH", 0, 0f);
		}
	}
	
	
	public void DisableGameobject()
	{
		this.gameObject.SetActive(false);
	}

	public void DisableAnimator()
	{
		animator.enabled = false;
	}

	//closed after third stretch in MG02
	public void CourtainClosed()
	{
		GameManager.SharedInstance().SmoothCamera.particleRef.CloseCourtainFinished();
	}

	public void EnableInputMG4()
	{
		GameManager.SharedInstance ().minigame04Manager.isIntroPlaying = false;
	}

	/// <summary>
	/// A passed controller always wins. Otherwise the parent search from Awake runs again; with no
	/// parent, player keeps its current value.
	/// </summary>
	public void InitPlayerController( PlayerController playerCon = null )
	{
		if( playerCon != null )
		{
			player = playerCon;
			return;
		}

		if (transform.parent != null)
		{
			player = transform.parent.GetComponent<PlayerController>();
			
			if (!player && transform.parent.parent != null) {
				player = transform.parent.parent.GetComponent<PlayerController>();
			}
		}
	}

	public void DisableJumpIntoWater( )
	{
		// This clears the flag on the diver animator held by MG04AnimController, not on this
		// object's animator.
		MG04AnimController.Instance.buzoAnimator.Animator.SetBool ("JUMP_INTO_WATER", false);
	}
	
	//Called by the animation event on DEATH_UNDER_THE_SEA animation
	public void ThrowCharacterToCameraMG4( )
	{
		// Turning the tide off and disabling it, then stopping player 0's coroutines, keeps
		// earlier movement from fighting the two moves started below.
		GameManager.SharedInstance ().minigame04Manager.players [0].tide.SetTideActive (false);
		GameManager.SharedInstance ().minigame04Manager.players [0].tide.enabled = false;

		GameManager.SharedInstance ().minigame04Manager.players [0].StopAllCoroutines ();

		// Both coroutines run on this component, so the StopAllCoroutines call on the player does
		// not cancel them. They move player 0 from its current y and x to 0.
		StartCoroutine( GameManager.SharedInstance ().minigame04Manager.players[0].Raise (GameManager.SharedInstance ().minigame04Manager.players[0].mTransform.position.y, 0f, 0.1f, false, false, false, false));
		StartCoroutine( GameManager.SharedInstance ().minigame04Manager.players[0].SimpleMoveXAxis (GameManager.SharedInstance ().minigame04Manager.players[0].mTransform.position.x, 0f, 0.1f, null, null, false));


		MG04AnimController.Death ("DEATH_ON_CAMERA");

		GameManager.SharedInstance ().SmoothCamera.SetMode ((SmoothCamera.mode)GameManager.SharedInstance ().currentMinigameType);



	}

	public void ActivateHook( )
	{
		// true is passed only while hookPrizeCount is zero.
		HookManager.SharedInstance ().ActivateHook (GameManager.SharedInstance ().hookPrizeCount == 0);
	}
	
	void Awake()
	{
		// The Animator and Player getters also run this whenever a reference is missing.
		animator = GetComponent<Animator>();

		if (transform.parent != null)
		{
			player = transform.parent.GetComponent<PlayerController>();
			
			if (!player && transform.parent.parent != null) {
				player = transform.parent.parent.GetComponent<PlayerController>();
			}
		}

	}
}
