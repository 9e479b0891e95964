/*
 * Keeps four AnimatorController wrappers (piernasAnimator, rosaAnimator, smartAnimator,
 * biciAnimator) in step by sending each the same parameter, trigger or direct Play call for every
 * movement: run, turn, boost, jump, crouch, death and reset. Every static method works through the
 * singleton Instance, so Initialize or OnEnable must have run before any of them is called.
 * Alongside the animations, the turn, reset and ramp methods also switch drift and star particles,
 * run audio, camera mode, gravity and the accelerometer of minigame02Manager.players[0]. The
 * static flags record turn direction and pause state across calls, and coroutines handle the timed
 * sequences and the small position tweens.
 */
using UnityEngine;
using System.Collections;

public class MG02AnimController : MonoBehaviour
{
	/// <summary>
	/// Turns are ignored unless this is true; it starts as false.
	/// </summary>
	public static bool canTurn;
	/// <summary>
	/// Set by TurnLeft and cleared only by StraightBicycle. While it is true, TurnRight returns
	/// early, so the two turn flags are never both set by these methods.
	/// </summary>
	public static bool turnedLeft = false;
	public static bool turnedRight = false;
	/// <summary>
	/// Shared with Update, which eases animator speeds only while the tutorial is active, in the
	/// direction this flag selects.
	/// </summary>
	public static bool stopAnimations = false;

	/// <summary>
	/// Written by every movement method, but only Jump reads it, to decide whether a crouch must be
	/// cleared first.
	/// </summary>
	[HideInInspector]
	public MG02AnimController.animState currentState = MG02AnimController.animState.IDLE;

	public AnimatorController piernasAnimator;
	public AnimatorController rosaAnimator;
	public AnimatorController smartAnimator;
	public AnimatorController biciAnimator;

	public float bicycleRotationFactor = 20f;

	/// <summary>
	/// Speeds saved by PauseAnimations and used as Update's easing targets. The order is fixed: 0
	/// piernas, 1 rosa, 2 smart, 3 bici.
	/// </summary>
	private float[] currentAnimSpeed = new float[4];

	public static MG02AnimController Instance = null;

	public enum animState
	{
		IDLE,
		JUMP,
		CROUCH,
		LEFT,
		RIGHT
	}


	public static void PlayAnimation(Animator anim, string animName, int layer, float normalizedTime)
	{
		anim.Play(animName, layer, normalizedTime);
	}

	/// <summary>
	/// Plays the same state, layer and normalized time on all four animators, so they stay in the
	/// same pose.
	/// </summary>
	public static void PlayAnimation(string animName, int layer, float normalizedTime)
	{
		Instance.piernasAnimator.Animator.Play(animName, layer, normalizedTime);
		Instance.rosaAnimator.Animator.Play(animName, layer, normalizedTime);
		Instance.smartAnimator.Animator.Play(animName, layer, normalizedTime);
		Instance.biciAnimator.Animator.Play(animName, layer, normalizedTime);
	}

	/// <summary>
	/// Returns every animator to running: it clears the CROUCH, BOOST and WARMUP parameters and the
	/// DEAD flag on biciAnimator. It fires IDLE only when layer 0 of biciAnimator is not already in
	/// IDLE, so calling it while already running does not restart the state.
	/// </summary>
	public static void Run()
	{
		// Play: Idle
		Instance.biciAnimator.SetParameter("CROUCH", false);
		Instance.piernasAnimator.SetParameter("CROUCH", false);
		Instance.rosaAnimator.SetParameter("CROUCH", false);
		Instance.smartAnimator.SetParameter("CROUCH", false);

		Instance.biciAnimator.SetParameter("BOOST", false);
		Instance.piernasAnimator.SetParameter("BOOST", false);
		Instance.rosaAnimator.SetParameter("BOOST", false);
		Instance.smartAnimator.SetParameter("BOOST", false);

		Instance.biciAnimator.SetParameter("WARMUP", false);
		Instance.piernasAnimator.SetParameter("WARMUP", false);
		Instance.rosaAnimator.SetParameter("WARMUP", false);
		Instance.smartAnimator.SetParameter("WARMUP", false);

		Instance.biciAnimator.Animator.SetBool("DEAD", false);

		if (!Instance.biciAnimator.Animator.GetCurrentAnimatorStateInfo(0).IsName("IDLE"))
		{
			Instance.biciAnimator.SetTrigger("IDLE");
			Instance.biciAnimator.Animator.Play("RUEDAS_IDLE", 1);
			Instance.piernasAnimator.SetTrigger("IDLE");
			Instance.rosaAnimator.SetTrigger("IDLE");
			Instance.smartAnimator.SetTrigger("IDLE");
		}

		// To avoid the Warmup-to-RUEDAS_STOP transition
		if (Instance.biciAnimator.Animator.GetCurrentAnimatorStateInfo(0).IsName("WARMUP"))
		{
			Instance.biciAnimator.Animator.Play("RUEDAS_STOP", 1);
		}

		// Stops the warm-up drift effect together with its child systems, because the Stop(true)
		// argument includes children.
		Instance.biciAnimator.Player.particleEffects.GetParticleSystem(ParticleEffects.effect.WARMUP_DRIFT, ParticleEffects.color.WALL_BLUE).Stop(true);

		Instance.smartAnimator.SendMessage("SetGlasses", true, SendMessageOptions.DontRequireReceiver);
	}

	public static void TurnLeft(bool isCrouching)
	{
		// The opposite turn flag blocks this one, so a second turn must wait until StraightBicycle
		// has cleared the first.
		if (turnedRight || !canTurn) return;

		Instance.biciAnimator.Animator.speed = 1f;

		Instance.biciAnimator.Animator.Play("RUEDAS_STOP", 1);

		// When crouching, the crouch is cancelled and TURN_LEFT is played from time 0, instead of
		// firing a trigger that would have to wait for a transition out of the crouch state. The
		// player's StandUp coroutine is stopped by name so it cannot run after the crouch has been
		// cleared.
		if (isCrouching)
		{
			Instance.biciAnimator.Player.StopCoroutine("StandUp");
			Instance.biciAnimator.Player.isCrouching = false;
			Instance.biciAnimator.SetParameter("CROUCH", false);
			Instance.piernasAnimator.SetParameter("CROUCH", false);
			Instance.rosaAnimator.SetParameter("CROUCH", false);
			Instance.smartAnimator.SetParameter("CROUCH", false);
			Instance.biciAnimator.Animator.Play("TURN_LEFT", 0, 0f);
			Instance.piernasAnimator.Animator.Play("TURN_LEFT", 0, 0f);
			Instance.rosaAnimator.Animator.Play("TURN_LEFT", 0, 0f);
			Instance.smartAnimator.Animator.Play("TURN_LEFT", 0, 0f);
			// The cast relies on the integer values of GameManager.minigameType lining up with
			// SmoothCamera.mode.
			GameManager.SharedInstance().SmoothCamera.SetMode((SmoothCamera.mode)GameManager.SharedInstance().currentMinigameType);
		}
		else
		{
			Instance.biciAnimator.SetTrigger("LEFT");
			Instance.piernasAnimator.SetTrigger("LEFT");
			Instance.rosaAnimator.SetTrigger("LEFT");
			Instance.smartAnimator.SetTrigger("LEFT");
		}

		turnedLeft = true;
		// Turning disables jumping and the accelerometer. StraightBicycle does not turn them back
		// on; Reset does.
		ActivateAccelerometer(false);

		GameManager.SharedInstance().minigame02Manager.players[0].ParticleEffects.GetParticleSystemArray(ParticleEffects.effect.DRIFT)[0].Play();
		GameManager.SharedInstance().minigame02Manager.players[0].ParticleEffects.GetParticleSystemArray(ParticleEffects.effect.DRIFT)[1].Play();
		GameManager.SharedInstance().minigame02Manager.players[0].audioPlayer.CancelRun();
		GameManager.SharedInstance().minigame02Manager.players[0].audioPlayer.Drift();

		Instance.currentState = MG02AnimController.animState.LEFT;
	}

	public static void TurnRight(bool isCrouching)
	{
		if (turnedLeft || !canTurn) return;

		Instance.biciAnimator.Animator.speed = 1f;

		// Unlike TurnLeft, the wheel layer starts here at normalized time 0.99, the very end of
		// RUEDAS_STOP.
		Instance.biciAnimator.Animator.Play("RUEDAS_STOP", 1, .99f);

		if (isCrouching)
		{
			Instance.biciAnimator.Player.StopCoroutine("StandUp");
			Instance.biciAnimator.Player.isCrouching = false;
			Instance.biciAnimator.SetParameter("CROUCH", false);
			Instance.piernasAnimator.SetParameter("CROUCH", false);
			Instance.rosaAnimator.SetParameter("CROUCH", false);
			Instance.smartAnimator.SetParameter("CROUCH", false);
			Instance.biciAnimator.Animator.Play("TURN_RIGHT", 0, 0f);
			Instance.piernasAnimator.Animator.Play("TURN_RIGHT", 0, 0f);
			Instance.rosaAnimator.Animator.Play("TURN_RIGHT", 0, 0f);
			Instance.smartAnimator.Animator.Play("TURN_RIGHT", 0, 0f);
			GameManager.SharedInstance().SmoothCamera.SetMode((SmoothCamera.mode)GameManager.SharedInstance().currentMinigameType);
		}
		else
		{
			Instance.biciAnimator.SetTrigger("RIGHT");
			Instance.piernasAnimator.SetTrigger("RIGHT");
			Instance.rosaAnimator.SetTrigger("RIGHT");
			Instance.smartAnimator.SetTrigger("RIGHT");
		}

		turnedRight = true;
		ActivateAccelerometer(false);

		GameManager.SharedInstance().minigame02Manager.players[0].ParticleEffects.GetParticleSystemArray(ParticleEffects.effect.DRIFT)[0].Play();
		GameManager.SharedInstance().minigame02Manager.players[0].ParticleEffects.GetParticleSystemArray(ParticleEffects.effect.DRIFT)[1].Play();
		GameManager.SharedInstance().minigame02Manager.players[0].audioPlayer.CancelRun();
		GameManager.SharedInstance().minigame02Manager.players[0].audioPlayer.Drift();

		Instance.currentState = MG02AnimController.animState.RIGHT;
	}

	/// <summary>
	/// Couples two settings on players[0]: canJump and the accelerometer toggle always change
	/// together.
	/// </summary>
	public static void ActivateAccelerometer(bool activate)
	{
		GameManager.SharedInstance().minigame02Manager.players[0].canJump = activate;
		GameManager.SharedInstance().minigame02Manager.players[0].Accelerometer.ToggleAccelerometer(activate);
	}

	/// <summary>
	/// Checks each flag on its own and fires the matching *_STOP trigger, so it does nothing to the
	/// animators when no turn is active. The drift particles are always stopped.
	/// </summary>
	public static void StraightBicycle()
	{
		if (turnedLeft)
		{
			Instance.biciAnimator.SetTrigger("LEFT_STOP");
			Instance.piernasAnimator.SetTrigger("LEFT_STOP");
			Instance.rosaAnimator.SetTrigger("LEFT_STOP");
			Instance.smartAnimator.SetTrigger("LEFT_STOP");
			turnedLeft = false;
		}

		if (turnedRight)
		{
			Instance.biciAnimator.SetTrigger("RIGHT_STOP");
			Instance.piernasAnimator.SetTrigger("RIGHT_STOP");
			Instance.rosaAnimator.SetTrigger("RIGHT_STOP");
			Instance.smartAnimator.SetTrigger("RIGHT_STOP");
			turnedRight = false;
		}

		// While a boost is active, the wheel layer and the run sound are left alone so the boost
		// pose set up in Boost is kept.
		if (!GameManager.SharedInstance().IsBoostActive)
		{
			Instance.biciAnimator.Animator.Play("RUEDAS_IDLE", 1);
		}

		GameManager.SharedInstance().minigame02Manager.players[0].ParticleEffects.GetParticleSystemArray(ParticleEffects.effect.DRIFT)[0].Stop();
		GameManager.SharedInstance().minigame02Manager.players[0].ParticleEffects.GetParticleSystemArray(ParticleEffects.effect.DRIFT)[1].Stop();
		if (!GameManager.SharedInstance().IsBoostActive) GameManager.SharedInstance().minigame02Manager.players[0].audioPlayer.RunSwim();

		Instance.currentState = MG02AnimController.animState.IDLE;
	}

	/// <summary>
	/// Boost on holds the wheel layer at the end of RUEDAS_STOP (0.99). Boost off puts the wheels
	/// back to RUEDAS_IDLE.
	/// </summary>
	public static void Boost(bool activate)
	{
		Instance.biciAnimator.SetParameter("BOOST", activate);
		Instance.piernasAnimator.SetParameter("BOOST", activate);
		Instance.rosaAnimator.SetParameter("BOOST", activate);
		Instance.smartAnimator.SetParameter("BOOST", activate);

		if (activate)
		{
			Instance.biciAnimator.Animator.Play("RUEDAS_STOP", 1, .99f);
		}
		else
		{
			Instance.biciAnimator.Animator.Play("RUEDAS_IDLE", 1);
		}
	}

	/// <summary>
	/// Jumps straight into the BOOST state at time 0 instead of waiting for the BOOST parameter to
	/// cause a transition.
	/// </summary>
	public static void BoostForced()
	{
		Instance.biciAnimator.SetParameter("BOOST", true);
		Instance.piernasAnimator.SetParameter("BOOST", true);
		Instance.rosaAnimator.SetParameter("BOOST", true);
		Instance.smartAnimator.SetParameter("BOOST", true);

		Instance.biciAnimator.Animator.Play("BOOST", 0, 0f);
		Instance.piernasAnimator.Animator.Play("BOOST", 0, 0f);
		Instance.rosaAnimator.Animator.Play("BOOST", 0, 0f);
		Instance.smartAnimator.Animator.Play("BOOST", 0, 0f);
		Instance.biciAnimator.Animator.Play("RUEDAS_STOP", 1, .99f);
	}

	public static void Jump(bool forceAnimation)
	{
		// Only piernasAnimator's speed is reset to 1 before the jump.
		Instance.piernasAnimator.Animator.speed = 1f;

		if (forceAnimation)
		{
			Instance.biciAnimator.Animator.Play("JUMP", 0, 0f);
			Instance.piernasAnimator.Animator.Play("JUMP", 0, 0f);
			Instance.rosaAnimator.Animator.Play("JUMP", 0, 0f);
			Instance.smartAnimator.Animator.Play("JUMP", 0, 0f);
		}
		else
		{
			Instance.biciAnimator.Animator.SetTrigger("JUMP");
			Instance.piernasAnimator.Animator.SetTrigger("JUMP");
			Instance.rosaAnimator.Animator.SetTrigger("JUMP");
			Instance.smartAnimator.Animator.SetTrigger("JUMP");
		}

		// StandUp sets currentState to IDLE, so the JUMP assignment below must come after it.
		if (Instance.currentState == MG02AnimController.animState.CROUCH)
		{
			StandUp();
		}

		Instance.currentState = MG02AnimController.animState.JUMP;
	}

	/// <summary>
	/// The CROUCH bool is set in both branches, so the state machine stays in the crouch state that
	/// a forced Play has just entered.
	/// </summary>
	public static void Crouch(bool forceAnimation)
	{
		if (forceAnimation)
		{
			Instance.biciAnimator.Animator.Play("CROUCH", 0, 0f);
			Instance.piernasAnimator.Animator.Play("CROUCH", 0, 0f);
			Instance.rosaAnimator.Animator.Play("CROUCH", 0, 0f);
			Instance.smartAnimator.Animator.Play("CROUCH", 0, 0f);
		}

		Instance.biciAnimator.Animator.SetBool("CROUCH", true);
		Instance.piernasAnimator.Animator.SetBool("CROUCH", true);
		Instance.rosaAnimator.Animator.SetBool("CROUCH", true);
		Instance.smartAnimator.Animator.SetBool("CROUCH", true);

		Instance.currentState = MG02AnimController.animState.CROUCH;
	}

	public static void StandUp()
	{
		Instance.biciAnimator.Animator.SetBool("CROUCH", false);
		Instance.piernasAnimator.Animator.SetBool("CROUCH", false);
		Instance.rosaAnimator.Animator.SetBool("CROUCH", false);
		Instance.smartAnimator.Animator.SetBool("CROUCH", false);

		Instance.currentState = MG02AnimController.animState.IDLE;
	}

	/// <summary>
	/// type is the name of a layer-0 state played on all four animators, for example "DEATH_HAMACA"
	/// from PlayHammockAnim. The call does nothing outside MINIGAME02.
	/// </summary>
	public static void Death(string type)
	{
		if (GameManager.SharedInstance().currentMinigameType != GameManager.minigameType.MINIGAME02) return;

		Instance.piernasAnimator.Animator.speed = 1f;
		Instance.biciAnimator.Animator.SetBool("DEAD", true);
		Instance.biciAnimator.Animator.Play("RUEDAS_STOP", 1);

		Instance.biciAnimator.Animator.Play(type, 0);
		Instance.piernasAnimator.Animator.Play(type, 0);
		Instance.rosaAnimator.Animator.Play(type, 0);
		Instance.smartAnimator.Animator.Play(type, 0);
	}

	/// <summary>
	/// Unlike OnEnable, this replaces any existing Instance and also resets currentState.
	/// </summary>
	public void Initialize()
	{
		Instance = this;
		Instance.currentState = MG02AnimController.animState.IDLE;
	}

	/// <summary>
	/// Clears the star effects, the movement parameters and the DEAD flag, turns jumping and the
	/// accelerometer back on, and calls StraightBicycle to close any open turn. It then sets all
	/// speeds to 1 and puts the three passenger animators back at their parent origin;
	/// biciAnimator's position is left unchanged.
	/// </summary>
	public static void Reset(bool playOnAwake)
	{
		Instance.biciAnimator.Player.particleEffects.GetParticleSystem(ParticleEffects.effect.STAR, ParticleEffects.color.WALL_BLUE).Stop();
		Instance.piernasAnimator.Player.particleEffects.GetParticleSystem(ParticleEffects.effect.STAR, ParticleEffects.color.WALL_BLUE).Stop();
		Instance.rosaAnimator.Player.particleEffects.GetParticleSystem(ParticleEffects.effect.STAR, ParticleEffects.color.WALL_BLUE).Stop();
		Instance.smartAnimator.Player.particleEffects.GetParticleSystem(ParticleEffects.effect.STAR, ParticleEffects.color.WALL_BLUE).Stop();

		Instance.biciAnimator.SetParameter("CROUCH", false);
		Instance.piernasAnimator.SetParameter("CROUCH", false);
		Instance.rosaAnimator.SetParameter("CROUCH", false);
		Instance.smartAnimator.SetParameter("CROUCH", false);

		Instance.biciAnimator.SetParameter("BOOST", false);
		Instance.piernasAnimator.SetParameter("BOOST", false);
		Instance.rosaAnimator.SetParameter("BOOST", false);
		Instance.smartAnimator.SetParameter("BOOST", false);

		Instance.biciAnimator.SetParameter("RIGHT", false);
		Instance.piernasAnimator.SetParameter("RIGHT", false);
		Instance.rosaAnimator.SetParameter("RIGHT", false);
		Instance.smartAnimator.SetParameter("RIGHT", false);

		Instance.biciAnimator.SetParameter("LEFT", false);
		Instance.piernasAnimator.SetParameter("LEFT", false);
		Instance.rosaAnimator.SetParameter("LEFT", false);
		Instance.smartAnimator.SetParameter("LEFT", false);

		Instance.biciAnimator.Animator.SetBool("DEAD", false);

		ActivateAccelerometer(true);

		StraightBicycle();

		Instance.biciAnimator.Animator.speed = 1f;
		Instance.piernasAnimator.Animator.speed = 1f;
		Instance.rosaAnimator.Animator.speed = 1f;
		Instance.smartAnimator.Animator.speed = 1f;

		Instance.piernasAnimator.transform.localPosition = Vector3.zero;
		Instance.rosaAnimator.transform.localPosition = Vector3.zero;
		Instance.smartAnimator.transform.localPosition = Vector3.zero;

		// If biciAnimator is in BOMB on layer 0, the pose and the sound are left as they are and
		// only the state field is reset.
		if (!Instance.biciAnimator.Animator.GetCurrentAnimatorStateInfo(0).IsName("BOMB"))
		{
			// True goes straight to the running idle, with glasses on and the run sound playing.
			// False holds all four animators in WARMUP with the wheels stopped, glasses off and
			// the run sound cancelled.
			if (playOnAwake)
			{
				if (!Instance.biciAnimator.Animator.GetCurrentAnimatorStateInfo(0).IsName("IDLE"))
				{
					Instance.biciAnimator.SetParameter("WARMUP", false);
					Instance.piernasAnimator.SetParameter("WARMUP", false);
					Instance.rosaAnimator.SetParameter("WARMUP", false);
					Instance.smartAnimator.SetParameter("WARMUP", false);
					Instance.biciAnimator.Animator.Play("IDLE", 0);
					Instance.biciAnimator.Animator.Play("RUEDAS_IDLE", 1);
					Instance.piernasAnimator.Animator.Play("IDLE", 0);
					Instance.rosaAnimator.Animator.Play("IDLE", 0);
					Instance.smartAnimator.Animator.Play("IDLE", 0);
					Instance.smartAnimator.SendMessage("SetGlasses", true, SendMessageOptions.DontRequireReceiver);
				}

				Instance.biciAnimator.Player.audioPlayer.RunSwim();
			}
			else
			{
				Instance.biciAnimator.SetParameter("WARMUP", true);
				Instance.piernasAnimator.SetParameter("WARMUP", true);
				Instance.rosaAnimator.SetParameter("WARMUP", true);
				Instance.smartAnimator.SetParameter("WARMUP", true);
				Instance.biciAnimator.Animator.Play("WARMUP", 0);
				Instance.biciAnimator.Animator.Play("RUEDAS_STOP", 1);
				Instance.piernasAnimator.Animator.Play("WARMUP", 0);
				Instance.rosaAnimator.Animator.Play("WARMUP", 0);
				Instance.smartAnimator.Animator.Play("WARMUP", 0);
				Instance.smartAnimator.SendMessage("SetGlasses", false, SendMessageOptions.DontRequireReceiver);

				Instance.biciAnimator.Player.audioPlayer.CancelRun();
			}
		}

		Instance.currentState = MG02AnimController.animState.IDLE;
	}

	/// <summary>
	/// The backup is taken on each pause call, so resuming restores whatever speeds were current at
	/// the most recent pause.
	/// </summary>
	public static void PauseAnimations(bool pause)
	{
		stopAnimations = pause;

		if (stopAnimations)
		{
			// Animation speed backup
			Instance.currentAnimSpeed[0] = Instance.piernasAnimator.Animator.speed;
			Instance.currentAnimSpeed[1] = Instance.rosaAnimator.Animator.speed;
			Instance.currentAnimSpeed[2] = Instance.smartAnimator.Animator.speed;
			Instance.currentAnimSpeed[3] = Instance.biciAnimator.Animator.speed;

			// Pause animations
			Instance.piernasAnimator.Animator.speed = 0f;
			Instance.rosaAnimator.Animator.speed = 0f;
			Instance.smartAnimator.Animator.speed = 0f;
			Instance.biciAnimator.Animator.speed = 0f;
		}
		else
		{
			// Restore animation speed
			Instance.piernasAnimator.Animator.speed = Instance.currentAnimSpeed[0];
			Instance.rosaAnimator.Animator.speed = Instance.currentAnimSpeed[1];
			Instance.smartAnimator.Animator.speed = Instance.currentAnimSpeed[2];
			Instance.biciAnimator.Animator.speed = Instance.currentAnimSpeed[3];
		}
	}

	/// <summary>
	/// Changes speeds without touching the backup in currentAnimSpeed, so a later resume from a
	/// pause returns to the values saved at pause time.
	/// </summary>
	public static void SetAnimSpeed(float speed)
	{
		Instance.piernasAnimator.Animator.speed = speed;
		Instance.rosaAnimator.Animator.speed = speed;
		Instance.smartAnimator.Animator.speed = speed;
		Instance.biciAnimator.Animator.speed = speed;
	}

	/// <summary>
	/// Starts two 0.2 s tweens on the same transform: Y moves to 3 units below the camera's local
	/// Y, and X moves to 0. Each tween writes only its own axis and reads the other axis's current
	/// value, so the two do not undo each other.
	/// </summary>
	public static void RaiseAndCenter(Transform player)
	{
		Instance.StartCoroutine(Instance.Raise(player, player.localPosition.y, GameManager.SharedInstance().SmoothCamera.mTransform.localPosition.y - 3f, .2f, false));
		Instance.StartCoroutine(Instance.SimpleMoveXAxis(player, player.localPosition.x, 0f, .2f));
	}

	/// <summary>
	/// Must be started with StartCoroutine. One second in, it switches the camera, hides the
	/// hammock effect, shows the player and plays DEATH_HAMACA with its sound. After 1.5 s more
	/// (2.5 s in total), it hides the player and plays the star particles on the player and on all
	/// three passengers.
	/// </summary>
	public IEnumerator PlayHammockAnim(PlayerController player)
	{
		yield return new WaitForSeconds(1f);

		GameManager.SharedInstance().SmoothCamera.lookAt = false;
		GameManager.SharedInstance().SmoothCamera.stop = false;
		GameManager.SharedInstance().SmoothCamera.SetMode(SmoothCamera.mode.HAMMOCK_DEATH_MG02);
		GameManager.SharedInstance().minigame02Manager.deathObstacle.hammockEffect.SetActive(false);
		player.SendMessage("SetRenderer", true, SendMessageOptions.DontRequireReceiver);
		Death("DEATH_HAMACA");
		AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionShotLong, false, AudioManager.soundType.SFX, true);

		yield return new WaitForSeconds(1.5f);

		player.SendMessage("SetRenderer", false, SendMessageOptions.DontRequireReceiver);
		player.particleEffects.GetParticleSystem(ParticleEffects.effect.STAR, ParticleEffects.color.WALL_BLUE).Play();
		player.currentPassengerLegs.GetComponent<CharacterAccessoriesReference>().star.Play();
		player.currentPassengerSmart.GetComponent<CharacterAccessoriesReference>().star.Play();
		player.currentPassengerPink.GetComponent<CharacterAccessoriesReference>().star.Play();
	}

	/// <summary>
	/// After 1.75 s it hides each passenger and plays that passenger's star, in pairs.
	/// </summary>
	public IEnumerator PlayStarParticles(PlayerController player)
	{
		yield return new WaitForSeconds(1.75f);

		player.currentPassengerLegs.SendMessage("SetRenderer", false, SendMessageOptions.DontRequireReceiver);
		player.currentPassengerLegs.GetComponent<CharacterAccessoriesReference>().star.Play();
		player.currentPassengerSmart.SendMessage("SetRenderer", false, SendMessageOptions.DontRequireReceiver);
		player.currentPassengerSmart.GetComponent<CharacterAccessoriesReference>().star.Play();
		player.currentPassengerPink.SendMessage("SetRenderer", false, SendMessageOptions.DontRequireReceiver);
		player.currentPassengerPink.GetComponent<CharacterAccessoriesReference>().star.Play();
	}

	/// <summary>
	/// Duration is 14.76 divided by the current game speed; for example, a speed of 7.38 gives 2 s.
	/// Gravity is switched off first so it does not act against the descent of 6.5 units, which
	/// runs through Player.Raise and not this class's Raise.
	/// </summary>
	public static void RampDown()
	{
		float time = 73.8f / 5f / GameManager.SharedInstance().CurGameSpeed;

		GameManager.SharedInstance().IsGravityActive = false;
		Instance.StartCoroutine(Instance.biciAnimator.Player.Raise(Instance.biciAnimator.Player.mTransform.position.y, Instance.biciAnimator.Player.mTransform.position.y - 6.5f, time, false, false));
	}

	public static void RampUp()
	{
		float time = 73.8f / 5f / GameManager.SharedInstance().CurGameSpeed;

		// The last argument here is true, the opposite of RampDown. ActivateShadow is scheduled
		// after the same duration so it runs as the climb to Y 0.1 ends.
		Instance.StartCoroutine(Instance.biciAnimator.Player.Raise(Instance.biciAnimator.Player.mTransform.position.y, 0.1f, time, false, true));

		Instance.Invoke("ActivateShadow", time);
	}

	void ActivateShadow()
	{
		// Snaps players[0] exactly to Y 0.1, in case the climb stopped slightly short. The shadow
		// is enabled only if one is assigned.
		GameManager.SharedInstance().minigame02Manager.players[0].mTransform.position = new Vector3(GameManager.SharedInstance().minigame02Manager.players[0].mTransform.position.x, 0.1f, GameManager.SharedInstance().minigame02Manager.players[0].mTransform.position.z);

		if (GameManager.SharedInstance().minigame02Manager.players[0].shadow != null)
		{
			GameManager.SharedInstance().minigame02Manager.players[0].shadow.gameObject.SetActive(true);
		}
	}

	public static void Bomb()
	{
		Instance.biciAnimator.Animator.Play("BOMB", 0, 0f);
		Instance.piernasAnimator.Animator.Play("BOMB", 0, 0f);
		Instance.rosaAnimator.Animator.Play("BOMB", 0, 0f);
		Instance.smartAnimator.Animator.Play("BOMB", 0, 0f);
	}

	public static void BombDeath()
	{
		// Starts DEATH_HOLE 14% of the way into its clip rather than at the beginning.
		Instance.biciAnimator.Animator.Play("DEATH_HOLE", 0, .14f);
		Instance.biciAnimator.Animator.Play("RUEDAS_STOP", 1);
		Instance.piernasAnimator.Animator.Play("DEATH_HOLE", 0, .14f);
		Instance.rosaAnimator.Animator.Play("DEATH_HOLE", 0, .14f);
		Instance.smartAnimator.Animator.Play("DEATH_HOLE", 0, .14f);
	}

	/// <summary>
	/// Starts all four animators halfway through JUMP, then calls Run 0.33 s later to return them
	/// to running.
	/// </summary>
	public IEnumerator HitTheFloor()
	{
		Instance.biciAnimator.Animator.Play("JUMP", 0, .5f);
		Instance.piernasAnimator.Animator.Play("JUMP", 0, .5f);
		Instance.rosaAnimator.Animator.Play("JUMP", 0, .5f);
		Instance.smartAnimator.Animator.Play("JUMP", 0, .5f);

		yield return new WaitForSeconds(.33f);
		Run();
	}

	void Start()
	{
		// OnEnable runs before Start, so Instance is already set by the time this check runs.
		if (Instance.smartAnimator != null)
			Instance.smartAnimator.SendMessage("SetGlasses", false,  SendMessageOptions.DontRequireReceiver);
	}

	void Update()
	{
		// Runs only during the tutorial, and only when all four wrappers are assigned.
		if (GameManager.SharedInstance().isTutorialActive && piernasAnimator != null && rosaAnimator != null && smartAnimator != null && biciAnimator != null)
		{
			// Easing happens only while the smart animator's speed is below 1 when not paused, or
			// above 0 when paused. Each frame, Lerp moves each speed a fraction, speedDamping ×
			// deltaTime, of the way toward its stored value; for example, with a fraction of 0.1,
			// 0 goes to 0.1 and then to 0.19.
			if ((!stopAnimations && smartAnimator.Animator.speed < 1f) ||
				(stopAnimations && smartAnimator.Animator.speed > 0f))
			{
				piernasAnimator.Animator.speed = Mathf.Lerp(piernasAnimator.Animator.speed, currentAnimSpeed[0], GameManager.SharedInstance().tutorialManager.speedDamping * Time.deltaTime);
				rosaAnimator.Animator.speed = Mathf.Lerp(rosaAnimator.Animator.speed, currentAnimSpeed[1], GameManager.SharedInstance().tutorialManager.speedDamping * Time.deltaTime);
				smartAnimator.Animator.speed = Mathf.Lerp(smartAnimator.Animator.speed, currentAnimSpeed[2], GameManager.SharedInstance().tutorialManager.speedDamping * Time.deltaTime);
				biciAnimator.Animator.speed = Mathf.Lerp(biciAnimator.Animator.speed, currentAnimSpeed[3], GameManager.SharedInstance().tutorialManager.speedDamping * Time.deltaTime);
			}
		}
	}

	/// <summary>
	/// Progress i grows by deltaTime/time each frame; for example, with time 0.2 and frames of 0.02
	/// s, it takes 10 frames. Lerp clamps i at 1, and the assignment after the loop sets endPos
	/// exactly. Gravity is turned back on only after the move ends, and only if requested.
	/// </summary>
	IEnumerator Raise(Transform mTransform, float startPos, float endPos, float time, bool adaptCamera = true, bool activateGravity = false)
	{
		if (adaptCamera) GameManager.SharedInstance().SmoothCamera.SetMode(SmoothCamera.mode.BOOST_MG2);

		float i = 0.0f;
		float rate = 1.0f / time;

		while (i < 1.0f)
		{
			i += Time.deltaTime * rate;
			mTransform.localPosition = new Vector3(mTransform.localPosition.x, Mathf.Lerp(startPos, endPos, i), mTransform.localPosition.z);
			yield return new WaitForEndOfFrame();
		}

		mTransform.localPosition = new Vector3(mTransform.localPosition.x, endPos, mTransform.localPosition.z);

		if (activateGravity)
			GameManager.SharedInstance().IsGravityActive = true;
	}

	/// <summary>
	/// Same tween pattern as Raise, but on X only, with no camera or gravity change.
	/// </summary>
	IEnumerator SimpleMoveXAxis(Transform mTransform, float startPos, float endPos, float time)
	{
		float x = 0.0f;
		float rateX = 1.0f / time;

		while (x < 1.0f)
		{
			x += Time.deltaTime * rateX;
			mTransform.localPosition = new Vector3(Mathf.Lerp(startPos, endPos, x), mTransform.localPosition.y, mTransform.localPosition.z);
			yield return new WaitForEndOfFrame();
		}

		mTransform.localPosition = new Vector3(endPos, mTransform.localPosition.y, mTransform.localPosition.z);
	}

	/// <summary>
	/// Sets Instance only if none exists, so the first enabled controller keeps the role until
	/// Initialize replaces it.
	/// </summary>
	public void OnEnable()
	{
		if (Instance == null)
			Instance = this;
	}
}
