/*
 * Pulls nearby coins toward the player who carries the magnet, for a limited time. StartEffect
 * hands the magnet to a player and restarts its timer. OnTriggerEnter adds coins touching the
 * capsule to a list while GameManager.IsMagnetActive is set. Update runs only while that flag is
 * set and the game is playing: it drags each listed coin toward the first player, drops coins that
 * arrive or whose renderer is disabled, and ends the effect when the timer runs out. EndEffect
 * clears the list and the shared flag together.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(CapsuleCollider))]
public class Magnet : MonoBehaviour {
	
	[HideInInspector]
	public Transform mTransform;
	
	public bool isActive = false;
	public PlayerController carryingPlayer;

	/// <summary>
	/// Seconds the current activation has run. StartEffect and EndEffect both reset it to zero.
	/// </summary>
	internal float acumTime;

	private float magnetPower=3.5f;
	public float MagnetPower {
		get { return magnetPower; }
		set { magnetPower = value; }
	}
	private List<Coin> coinList = new List<Coin>();
	private List<Coin> coinToRemoveList = new List<Coin>();

	public void StartEffect(PlayerController player){
		if(!mTransform){
			mTransform = this.transform;
		}
		// Nothing happens unless MagnetLevel is above zero. A previous carrier first has its
		// intermittence cancelled and its magnet setup turned off, and then the new player takes
		// over.
		if (GameManager.SharedInstance ().MagnetLevel > 0) {
			if (carryingPlayer) {
				carryingPlayer.magnet.SendMessage ("CancelIntermittence", false, SendMessageOptions.DontRequireReceiver);
				carryingPlayer.SetupMagnet (false, true);
			}
			carryingPlayer = player;
			carryingPlayer.SetupMagnet (true, true);
			isActive = true;
			// Start is called directly so magnetPower is reloaded from the game manager's current
			// value.
			Start ();
			mTransform.localPosition = Vector3.zero;
			acumTime = 0;
			GameManager.SharedInstance ().IsMagnetActive = true;
			GameManager.SharedInstance ().magnetIntermittence = false;
			ParticleSystem ps = player.particleEffects.GetParticleSystem (ParticleEffects.effect.ITEM_PICKUP, ParticleEffects.color.WALL_BLUE);
			if (ps) {
				ps.Play ();
			}
			AudioManager.Instance.PlayClip (AudioManager.Instance.powerupPickup, false,  AudioManager.soundType.SFX, true);
		}
	}
	
	public void ClearCoinList(){
		coinList.Clear();
	}
	
	void Start(){
		if(!mTransform){
			mTransform = this.transform;
		}
		magnetPower = GameManager.SharedInstance().curMagnetPower;
	}
	
	void Update(){
		if(!GameManager.SharedInstance().IsMagnetActive){
			return;
		}
		if (GameManager.SharedInstance ().currentGameState != GameManager.gameState.PLAYING) {
			return;
		}
		// Power tracks game speed; for example, speed 30 gives 30 / 1.5 = 20.
		GameManager.SharedInstance ().curMagnetPower = GameManager.SharedInstance ().CurGameSpeed/1.5f;
		GameManager.SharedInstance ().magnet.MagnetPower = GameManager.SharedInstance ().curMagnetPower;
		if(!mTransform){
			mTransform = this.transform;
		}
		// Removals are gathered in coinToRemoveList and applied after the loop, so coinList is
		// never changed while it is being indexed.
		for(int i = 0; i < coinList.Count; i++){
			if(coinList[i].coinRenderer && !coinList[i].coinRenderer.enabled){
				coinToRemoveList.Add(coinList[i]);
			}
			else{
				if(!mTransform){
					Debug.Log("magnet");
				}
				if(!coinList[i].mTransform){
					Debug.Log("coinlist");
				}
				// Distance is measured before the move, so a coin is dropped on the frame after it
				// comes within 0.5 units.
				Vector3 distance = mTransform.position - coinList[i].mTransform.position;
				// Each coin eases toward a point half a unit ahead of the first player and one
				// unit above it. In MINIGAME04 the point is level with the player.
				coinList[i].mTransform.position = Vector3.Slerp(coinList[i].mTransform.position, mTransform.position + GameManager.SharedInstance().currentMinigameManager.players[0].mTransform.up*((GameManager.SharedInstance().currentMinigameType != GameManager.minigameType.MINIGAME04) ? 1 : 0) + GameManager.SharedInstance().currentMinigameManager.players[0].mTransform.forward * 0.5f, 10*Time.deltaTime);
				// Forward drift keeps the coins moving with the run. For example, speed 50 with a
				// boost active gives 50 × 0.2 × 2.5 × 1.5 = 37.5 units per second.
				coinList[i].mTransform.position += GameManager.SharedInstance().currentMinigameManager.players[0].mTransform.forward * GameManager.SharedInstance().CurGameSpeed * 0.2f * Time.deltaTime * (GameManager.SharedInstance().IsBoostActive ? 2.5f : 1) * (GameManager.SharedInstance().isInitialBoostActive ? 2.5f : 1) * (GameManager.SharedInstance().CurGameSpeed> 40 ? 1.5f : 1);
				if(distance.magnitude < 0.5f){
					coinToRemoveList.Add(coinList[i]);
				}
			}
		}
		for(int i = 0; i < coinToRemoveList.Count; i++){
			coinList.Remove(coinToRemoveList[i]);
		}
		coinToRemoveList.Clear();
		// The timer pauses while the world is changing.
		if (!GameManager.SharedInstance ().isChangingWorld) {
			acumTime += Time.deltaTime;
		}

		// Total duration is magnetDuration plus secondsForPowerupLevel for each level above one.
		// For example, 10 + 2 × 5 = 20 seconds, with intermittence starting at 18. The
		// magnetIntermittence flag lets this block run only once per activation. Each handler is
		// removed before it is added, so it is subscribed only once.
		if(!GameManager.SharedInstance().magnetIntermittence && acumTime >= GameManager.SharedInstance().magnetDuration + (GameManager.SharedInstance().MagnetLevel - 1) * GameManager.SharedInstance().secondsForPowerupLevel - 2f){
			IntermittentEffect.OnStartIntermittence -= BeginIntermittence;
			IntermittentEffect.OnStartIntermittence += BeginIntermittence;
			IntermittentEffect.OnEndIntermittence -= FinishIntermittence;
			IntermittentEffect.OnEndIntermittence += FinishIntermittence;

			carryingPlayer.magnet.SendMessage("BeginIntermittence", SendMessageOptions.DontRequireReceiver);
			GameManager.SharedInstance().magnetIntermittence = true;
		}
		if(acumTime >= GameManager.SharedInstance().magnetDuration + (GameManager.SharedInstance().MagnetLevel - 1) * GameManager.SharedInstance().secondsForPowerupLevel){
			EndEffect();
		}
	}

	void BeginIntermittence(){
	}
	
	void FinishIntermittence(){
	}
	
	void EndEffect(){
		coinList.Clear();
		isActive = false;
		carryingPlayer = null;
		GameManager.SharedInstance().IsMagnetActive = isActive;
		acumTime = 0;
	}
	
	public void OnTriggerEnter(Collider col){
		if(GameManager.SharedInstance().IsMagnetActive){
			if(col.CompareTag("Coin")){
				Coin coin = col.GetComponent<Coin>();
				// The Contains check keeps duplicates out, and diamonds are never pulled.
				if(!coinList.Contains(coin) && coin.type != Coin.coinType.DIAMOND){
					coinList.Add(coin);
				}
			}
		}
	}
}
