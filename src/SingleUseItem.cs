/*
 * HUD button for one single-use powerup. Show makes it visible with that powerup's sprite and
 * stock count. Use spends one unit of shop inventory and applies the effect through GameManager.
 * It then slides the button off-screen and hides the matching UI group. The used flag lets Use act
 * only once per Show.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class SingleUseItem : MonoBehaviour {
	public Image imageSingleUse;
	public TextMeshProUGUI inventoryText;

	[HideInInspector]
	public Powerup.singleUseType singleUseType;
	[HideInInspector]
	public bool readyToFill;
	[HideInInspector]
	public bool used;
	RectTransform rt;

	void Awake () {
		rt = GetComponent<RectTransform>();
	}

	public void Show(Powerup.singleUseType singleUseType, int inventory){
		this.gameObject.SetActive (true);
		readyToFill = false;
		this.singleUseType = singleUseType;
		used = false;
		// Puts the button back at y 0, undoing an earlier GoAway that slid it to 600.
		rt.localPosition = new Vector3(rt.localPosition.x, 0, rt.localPosition.z);
		Sprite spriteToUse = null;
		// A type with no case here leaves the image sprite null.
		switch (singleUseType) {
		case Powerup.singleUseType.BOOST:
			spriteToUse = UIManager.instance.spriteSingleUseBoost;
			break; 
		case Powerup.singleUseType.SUPERBOOST:
			spriteToUse = UIManager.instance.spriteSingleUseSuperBoost;
			break;
		case Powerup.singleUseType.DOUBLE_COINS:
			spriteToUse = UIManager.instance.spriteSingleUseDoubleCoins;
			break;
		case Powerup.singleUseType.REVIVE:
			spriteToUse = UIManager.instance.spriteSingleUseRevive;
			break;
		case Powerup.singleUseType.BOMB:
			spriteToUse = UIManager.instance.spriteSingleUseBomb;
			break;
		}
		imageSingleUse.sprite = spriteToUse;
		inventoryText.text = inventory.ToString();
	}

	public void Use(){
		// Set before anything else, so repeated presses during the slide-out do nothing.
		if (used) return;
		used = true;
		switch (singleUseType) {
		case Powerup.singleUseType.BOOST:
			// With zero stock nothing is applied or counted, but the button still slides away
			// below.
			if (ShopManager.instance.BoostCount > 0) {
				GameManager.SharedInstance ().LaunchInitialBoost (500f);
				ShopManager.instance.BoostCount--;
				// Using a boost takes 150 off PartialScore, and 200 in all when TTracksSpawned is
				// above zero; a superboost takes 200, or 275.
				GameManager.SharedInstance ().PartialScore -= 150f;

				if (GameManager.SharedInstance ().levelManager.TTracksSpawned > 0) {
					GameManager.SharedInstance ().PartialScore -= 50f;
				}

				GameManager.SharedInstance ().collectableManager.AddValue (CollectableManager.statType.SHORT_HEADSTART_USED,1f);
			}
			break; 
		case Powerup.singleUseType.SUPERBOOST:
			if (ShopManager.instance.SuperBoostCount > 0) {
				GameManager.SharedInstance ().LaunchInitialBoost (1000f);
				ShopManager.instance.SuperBoostCount--;
				GameManager.SharedInstance ().PartialScore -= 200f;
				if (GameManager.SharedInstance ().levelManager.TTracksSpawned > 0) {
					GameManager.SharedInstance ().PartialScore -= 75f;
				}
				// A superboost is counted as both a short and a long headstart.
				GameManager.SharedInstance ().collectableManager.AddValue (CollectableManager.statType.SHORT_HEADSTART_USED,1f);
				GameManager.SharedInstance ().collectableManager.AddValue (CollectableManager.statType.LONG_HEADSTART_USED,1f);
			}
			break;
		case Powerup.singleUseType.DOUBLE_COINS:
			if (ShopManager.instance.DoubleCoinsCount > 0) {
				GameManager.SharedInstance ().IsCoinsx2Active = true;
				ShopManager.instance.DoubleCoinsCount--;
				GameManager.SharedInstance ().collectableManager.AddValue (CollectableManager.statType.SINGLE_USE_DOUBLECOINS_USED,1f);
			}
			break;
		case Powerup.singleUseType.REVIVE:
			if (ShopManager.instance.ReviveCount > 0) {
				UIManager.instance.HideDead ();
				GameManager.SharedInstance ().ReviveGame ();
				// A revive spends one of the run's remaining revives as well as one from shop
				// stock.
				GameManager.SharedInstance ().currentRevivesLeft--;
				ShopManager.instance.ReviveCount--;
			}
			break;
		case Powerup.singleUseType.BOMB:
			if (ShopManager.instance.BombCount > 0) {
				UIManager.instance.HideDead ();
				GameManager.SharedInstance ().ThrowBomb ();
				ShopManager.instance.BombCount--;
				GameManager.SharedInstance ().collectableManager.AddValue (CollectableManager.statType.SINGLE_USE_BOMB_USED,1f);
			}
			break;
		}
		GoAway ();
		// Boost types hide the boost group, while revive and bomb hide the revive/bomb group;
		// double coins hides neither.
		if (singleUseType == Powerup.singleUseType.BOOST || singleUseType == Powerup.singleUseType.SUPERBOOST) {
			UIManager.HideSingleUseBoost();
		}

		if (singleUseType == Powerup.singleUseType.REVIVE || singleUseType == Powerup.singleUseType.BOMB) {
			UIManager.HideSingleUseReviveBomb();
		}

	}

	public void GoAway(){
		// A coroutine cannot start on an inactive object, so nothing moves then. rt is fetched
		// again in case Awake has not run.
		if (!gameObject.activeSelf) return;
		if(!rt)rt = GetComponent<RectTransform>();
		StartCoroutine(GoAway(rt.localPosition, new Vector3(rt.localPosition.x, 600, rt.localPosition.z), 0.4f));
	}

	IEnumerator GoAway(Vector3 source, Vector3 target, float seconds)
	{
		float startTime = Time.time;
		// Over 0.4 s the button moves from its position to y 600; at 0.2 s the factor is 0.5,
		// putting it halfway. The last line snaps it exactly onto the target.
		while (Time.time < startTime + seconds)
		{
			rt.anchoredPosition = Vector2.Lerp(source, target, ((Time.time - startTime) / seconds));
			yield return null;
		}
		rt.anchoredPosition = target;
	}
}
