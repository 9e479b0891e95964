/*
 * Handles a collectible powerup. On contact with the player it sends PickUp, hides items that are
 * not boosts, and starts the effect for its type. StartEffect rebalances the game manager's spawn
 * chances. It then activates the shared magnet, starts a boost for the current minigame, or sets
 * the shield or double-coin flag. EndEffect undoes the boost's placement and animations for the
 * minigame in play. It also clears isPicked, which blocks this item's trigger while a boost is
 * carried.
 */
using UnityEngine;

public class Powerup : MonoBehaviour {
	/// <summary>
	/// Values count from NONE = 0 in declaration order up to BOOSTMG1 = 6. COIN_COLOR is fixed at
	/// 100.
	/// </summary>
	public enum powerupType{
		NONE,
		MAGNET,
			BOOSTMG2,
		SHIELD,
			BOOSTMG4,
		COINSX2,
		BOOSTMG1,
		COIN_COLOR = 100,
	}
	public enum singleUseType{
		BOOST = 0,
		SUPERBOOST = 1,
		DOUBLE_COINS = 2,
		BOMB = 3,
		REVIVE = 4,
	}
	[HideInInspector]
	public Transform mTransform;

	public powerupType currentPowerupType = powerupType.MAGNET;
	public PlayerController.lane currentLane = PlayerController.lane.MIDDLE;
	/// <summary>
	/// Set when a boost item is attached to a player. OnTriggerEnter ignores this item while it is
	/// true.
	/// </summary>
	public bool isPicked;
	public float boostUnfoldingTime = 2f;
	public SkinnedMeshRenderer alaDelta;
	public Animator alaDeltaHolder;
	public Animator roflCopter;
	public ParticleSystem itemGlow;
	public ParticleSystem smokeParticles;
	public ParticleSystem changeMinigameParticles;

	public void StartEffect(PlayerController player){
		if (!mTransform) {
			mTransform = this.transform;
		}
		// The pickup UI is skipped while the initial boost is running.
		if (!GameManager.SharedInstance ().isInitialBoostActive) {
			UIManager.PowerupPicked (currentPowerupType);
		}
		switch(currentPowerupType){
			case powerupType.MAGNET:
				// Each pickup resets its own type's spawn chance to the base value and clears its
				// shop improvement flag. The magnet also raises the boost, shield and double-coin
				// chances by procToAddAfterMagnet, clamped to [0, 1]; for example, 0.9 + 0.2 gives
				// 1.0.
				GameManager.SharedInstance ().curMagnetSpawnProc = GameManager.SharedInstance ().magnetSpawnProc;
			ShopManager.instance.magnetImproved = false;
			GameManager.SharedInstance ().curBoostSpawnProc = Mathf.Clamp01(GameManager.SharedInstance ().curBoostSpawnProc + GameManager.SharedInstance ().procToAddAfterMagnet);
			GameManager.SharedInstance ().curTempShieldSpawnProc = Mathf.Clamp01(GameManager.SharedInstance ().curTempShieldSpawnProc + GameManager.SharedInstance ().procToAddAfterMagnet);
			GameManager.SharedInstance ().curCoinsx2PowerupSpawnProc = Mathf.Clamp01(GameManager.SharedInstance ().curCoinsx2PowerupSpawnProc + GameManager.SharedInstance ().procToAddAfterMagnet);
			// The shared magnet is parented to the player so it follows them. MINIGAME01 and
			// MINIGAME02 share one offset and MINIGAME03 uses a higher one. Other minigames keep
			// the magnet's current local position.
			GameManager.SharedInstance ().magnet.mTransform.parent = player.mTransform;
			switch(GameManager.SharedInstance ().currentMinigameType){
				case GameManager.minigameType.MINIGAME01:
				case GameManager.minigameType.MINIGAME02:
					GameManager.SharedInstance ().magnet.mTransform.localPosition = new Vector3 (0, 0.5f, 0);
					break;
				case GameManager.minigameType.MINIGAME03:
					GameManager.SharedInstance ().magnet.mTransform.localPosition = new Vector3 (0, 3.0f, 0);
					break;
			}
			// SendMessage with DontRequireReceiver reaches any StartEffect on the magnet's object
			// and raises no error if there is none.
			GameManager.SharedInstance ().magnet.SendMessage("StartEffect", player, SendMessageOptions.DontRequireReceiver);
			AudioManager.Instance.PlayClip (AudioManager.Instance.powerupMagnet, true,  AudioManager.soundType.SFX, true);
		break;
		case powerupType.BOOSTMG1:
				// Controls are unblocked even when the early return below skips the rest.
				GameManager.SharedInstance ().controlBlocked = false;
				// Picking a second boost while one is active does nothing further, and the smoke
				// at the end does not play.
				if (GameManager.SharedInstance ().IsBoostActive) {
					return;
				}
				// The boost chance returns to base and loses its improvement flag. The shield and
				// double-coin chances reset only if they are not improved.
				GameManager.SharedInstance ().curBoostSpawnProc = GameManager.SharedInstance ().boostSpawnProc;
				ShopManager.instance.boostImproved = false;
				if (!ShopManager.instance.tempShieldImproved) {
					GameManager.SharedInstance ().curTempShieldSpawnProc = GameManager.SharedInstance ().tempShieldSpawnProc;
				}
				if (!ShopManager.instance.coinsx2PowerupImproved) {
					GameManager.SharedInstance ().curCoinsx2PowerupSpawnProc = GameManager.SharedInstance ().coinsx2PowerupSpawnProc;
				}
				// In MINIGAME01 the effect uses minigame01Manager's initial boost object, placed
				// in the middle lane, instead of this item.
				GameManager.SharedInstance ().minigame01Manager.initialBoost.gameObject.SetActive (true);
				GameManager.SharedInstance ().minigame01Manager.initialBoost.currentLane = PlayerController.lane.MIDDLE;
				MG01AnimController.Boost (true); 
				GameManager.SharedInstance ().IsBoostActive = true;
				// Run and crouch-dive sounds are cancelled for every MINIGAME01 player.
				for (int i = 0; i < GameManager.SharedInstance().minigame01Manager.players.Count; i++) {
				    GameManager.SharedInstance ().minigame01Manager.players [i].audioPlayer.CancelRun ();
				    GameManager.SharedInstance ().minigame01Manager.players [i].audioPlayer.CancelCrouchDive ();
				}
				// If the item has a glow, it is moved under the item pool at the origin with no
				// rotation.
				if (itemGlow) {
					mTransform.parent = GameManager.SharedInstance ().poolManagerItems.mTransform;
					mTransform.localPosition = new Vector3 (0, 0, 0);
					mTransform.localEulerAngles = new Vector3 (0, 0, 0);
				}
				break;
			case powerupType.BOOSTMG2:
			case powerupType.BOOSTMG4:
			if (GameManager.SharedInstance ().IsBoostActive) {
				return;
			}
			GameManager.SharedInstance ().curBoostSpawnProc = GameManager.SharedInstance ().boostSpawnProc;
			ShopManager.instance.boostImproved = false;
			if(!ShopManager.instance.tempShieldImproved){
				GameManager.SharedInstance ().curTempShieldSpawnProc = GameManager.SharedInstance ().tempShieldSpawnProc;
			}
			if(!ShopManager.instance.coinsx2PowerupImproved){
				GameManager.SharedInstance ().curCoinsx2PowerupSpawnProc = GameManager.SharedInstance ().coinsx2PowerupSpawnProc;
			}
			// Set before attaching, so the item's own trigger ignores the player it now rides on.
			isPicked = true;
				switch(GameManager.SharedInstance().currentMinigameType){
					case GameManager.minigameType.MINIGAME02:
						if(alaDeltaHolder){
							alaDeltaHolder.SetTrigger("STOP");
						}
						// A boost picked from the course leaves it; the head start was never on it.
						if (!GameManager.SharedInstance ().isInitialBoostActive) {
							GameManager.SharedInstance ().boostsSpawned--;
						}
						// The item is registered as minigame02Manager.boost so EndEffect can clear
						// it, and it rides on the player's accelerometer holder.
						GameManager.SharedInstance().minigame02Manager.boost = this;
						mTransform.parent = player.Accelerometer.holder;
						mTransform.localPosition = new Vector3(0, 1.65f, 0);
						MG02AnimController.Boost(true); 
						break;
					case GameManager.minigameType.MINIGAME04:
						if(roflCopter){
							roflCopter.SetBool("STOP", false);
							if(roflCopter.transform.parent.GetComponent<Animator>()){
								roflCopter.transform.parent.GetComponent<Animator>().SetTrigger("STOP");
							}
						}
						// In MINIGAME04, diving stops, its particles are halted and the tide is
						// turned off before the boost animation plays.
						MG04AnimController.Instance.buzoAnimator.SetParameter ("DIVE", false);
						GameManager.SharedInstance ().minigame04Manager.players [0].particleEffects.GetParticleSystem(ParticleEffects.effect.DIVING, ParticleEffects.color.WALL_BLUE).Stop ();
						GameManager.SharedInstance ().minigame04Manager.inBoost = true;
						GameManager.SharedInstance ().minigame04Manager.boost = this;
						mTransform.parent = player.mTransform;
						mTransform.localPosition = new Vector3(0, 2.1f, 0);
					GameManager.SharedInstance ().minigame04Manager.players [0].tide.SetTideActive (false);
						GameManager.SharedInstance ().minigame04Manager.players [0].tide.enabled = false;
						MG04AnimController.Boost ();
						if(roflCopter){
							roflCopter.SetBool("STOP", false);
						}
						break;
				}
				// Rotation is zeroed relative to the new parent. In minigames other than 02 and 04
				// the item keeps its current parent.
				mTransform.localEulerAngles = new Vector3(0, 0, 0);
				if (itemGlow) {
					itemGlow.gameObject.SetActive (false);
				}
			// Marked active after placement, so a later boost pickup takes the early return.
			GameManager.SharedInstance().IsBoostActive = true;
			if(alaDelta){
				alaDelta.GetComponent<Animator>().SetBool("Unfold", true);
			}
			// Run and crouch-dive sounds are cancelled for every player in the current minigame.
			for (int i = 0; i < GameManager.SharedInstance().currentMinigameManager.players.Count; i++) {												
				GameManager.SharedInstance().currentMinigameManager.players[i].audioPlayer.CancelRun();
				GameManager.SharedInstance().currentMinigameManager.players[i].audioPlayer.CancelCrouchDive();					
			}
		break;
		case powerupType.SHIELD:
				// The shield resets its own chance and improvement flag. The other two chances
				// reset only if they are not improved.
				if (!ShopManager.instance.boostImproved) {
					GameManager.SharedInstance ().curBoostSpawnProc = GameManager.SharedInstance ().boostSpawnProc;
				}
			GameManager.SharedInstance ().curTempShieldSpawnProc = GameManager.SharedInstance ().tempShieldSpawnProc;
			ShopManager.instance.tempShieldImproved = false;
			if(!ShopManager.instance.coinsx2PowerupImproved){
				GameManager.SharedInstance ().curCoinsx2PowerupSpawnProc = GameManager.SharedInstance ().coinsx2PowerupSpawnProc;
			}
			GameManager.SharedInstance().IsTemporaryShieldActive = true;
			AudioManager.Instance.PlayClip (AudioManager.Instance.powerupShield, true,  AudioManager.soundType.SFX, true);
		break;
		case powerupType.COINSX2:
				// Double coins follow the same pattern as the shield and then set their own active
				// flag.
				if (!ShopManager.instance.boostImproved) {
					GameManager.SharedInstance ().curBoostSpawnProc = GameManager.SharedInstance ().boostSpawnProc;
				}
				if(!ShopManager.instance.tempShieldImproved){
					GameManager.SharedInstance ().curTempShieldSpawnProc = GameManager.SharedInstance ().tempShieldSpawnProc;
				}
			GameManager.SharedInstance ().curCoinsx2PowerupSpawnProc = GameManager.SharedInstance ().coinsx2PowerupSpawnProc; 
			ShopManager.instance.coinsx2PowerupImproved = false;
			GameManager.SharedInstance().IsCoinsx2PowerupActive = true;
			break;
		}
		// Smoke plays for every type that reaches this point.
		if (smokeParticles) {
			smokeParticles.Play ();
		}
	}
	
	public void EndEffect(){
		// Any boost type is remapped to the variant for the minigame now running. For example, an
		// item typed BOOSTMG2 that ends during MINIGAME04 takes the MINIGAME04 branch. In any
		// other minigame the type stays as it was.
		if(currentPowerupType == powerupType.BOOSTMG1 || currentPowerupType == powerupType.BOOSTMG2 || currentPowerupType == powerupType.BOOSTMG4){
			switch(GameManager.SharedInstance ().currentMinigameType){
				case GameManager.minigameType.MINIGAME01:
					currentPowerupType = powerupType.BOOSTMG1;
					break;
			case GameManager.minigameType.MINIGAME02:
				currentPowerupType = powerupType.BOOSTMG2;
				break;
			case GameManager.minigameType.MINIGAME04:
				currentPowerupType = powerupType.BOOSTMG4;
				break;
			}
		}
		switch(currentPowerupType){
			// Magnet, shield and double coins need no cleanup here; only the smoke and isPicked
			// are handled for them.
			case powerupType.MAGNET:
			break;
			case powerupType.BOOSTMG1:
				if (!mTransform){
					mTransform = this.transform;
				}
				// The MINIGAME01 initial boost is moved back to its resting local height, and this
				// item is hidden.
				if (GameManager.SharedInstance ().minigame01Manager.initialBoost.mTransform) {
					GameManager.SharedInstance ().minigame01Manager.initialBoost.mTransform.localPosition = new Vector3 (0, 6.5f, 0);
				}
				mTransform.localPosition = new Vector3(0, 0, 0);
				gameObject.SetActive(false);
				MG01AnimController.Boost (false); 
				gameObject.SetActive(false);
			break;
			case powerupType.BOOSTMG2:
			case powerupType.BOOSTMG4:
			if (!mTransform){
				mTransform = this.transform;
			}
			gameObject.SetActive(false);
			mTransform.localPosition = new Vector3(0, 0, 0);
			if(alaDelta){
				alaDelta.GetComponent<Animator>().SetBool("Unfold", false);
			}
				gameObject.SetActive(false);
				// Each minigame resets its initial boost's local position and clears its manager's
				// boost reference.
				switch(GameManager.SharedInstance().currentMinigameType){
					case GameManager.minigameType.MINIGAME02:
						if (GameManager.SharedInstance ().minigame02Manager.initialBoost.mTransform) {
							GameManager.SharedInstance ().minigame02Manager.initialBoost.mTransform.localPosition = new Vector3 (0, 1.65f, 0);
						}
						if(alaDeltaHolder){
							alaDeltaHolder.SetTrigger("BOUNCE"); 
						}
						// StopCoroutine with a string stops only coroutines that were started by
						// that same name.
						GameManager.SharedInstance().minigame02Manager.players[0].StopCoroutine("StandUp");
						GameManager.SharedInstance().minigame02Manager.boost = null;
						MG02AnimController.Boost(false); 
						break;
					case GameManager.minigameType.MINIGAME04:
						if (GameManager.SharedInstance ().minigame04Manager.initialBoost.mTransform) {
							GameManager.SharedInstance ().minigame04Manager.initialBoost.mTransform.localPosition = new Vector3 (0, 1.65f, 0);
						}
						GameManager.SharedInstance ().minigame04Manager.boost = null;
						// The MINIGAME04 player is set to jumping and the jump animation plays.
						GameManager.SharedInstance ().minigame04Manager.players [0].isJumping = true;
						MG04AnimController.Instance.buzoAnimator.SetParameter ("SWIM", false);
						MG04AnimController.PlayAnimation ("JUMP",0,0.5f);
						break;
				}
			break;
			case powerupType.SHIELD:
			break;
			case powerupType.COINSX2:
			break;
		}
		if (smokeParticles) {
			smokeParticles.Play ();
		}
		// Cleared last, so the item can be picked again once it is reused.
		isPicked = false;
	}
	
	void Start(){
		mTransform = this.transform;
	}
	
	public void OnTriggerEnter(Collider col){
		// Pickups are ignored while a bomb boost is active.
		if (isPicked || GameManager.SharedInstance ().isBombBoostActive) {
			return;
		}
		if(col.CompareTag("Player")){
			if (itemGlow) {
				itemGlow.enableEmission = false;
			}
			// Every type except the magnet sends PickUp to the player: -10 for double coins and -1
			// for the rest.
			if(currentPowerupType != powerupType.MAGNET){
				if(currentPowerupType == powerupType.COINSX2){
					col.SendMessage("PickUp", -10, SendMessageOptions.DontRequireReceiver);
				}
				else{
					col.SendMessage("PickUp", -1, SendMessageOptions.DontRequireReceiver);
				}
			}
			// Items that are not boosts vanish at once. Boost items stay visible because
			// StartEffect attaches or repositions them.
			if(currentPowerupType != powerupType.BOOSTMG1 && currentPowerupType != powerupType.BOOSTMG2&& currentPowerupType != powerupType.BOOSTMG4){
				gameObject.SetActive(false);
			}
				StartEffect(col.GetComponent<PlayerController>());
				// The stat counts every accepted pickup, including a boost that StartEffect
				// ignores because one is already active.
				GameManager.SharedInstance().collectableManager.AddValue(CollectableManager.statType.POWERUPS_PICKED, 1);
		}
	}
	
}
