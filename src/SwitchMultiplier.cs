/*
 * Clears the multiplier-showing flag, then applies GameManager's minigame-switch score update.
 */
using UnityEngine;

public class SwitchMultiplier : MonoBehaviour {

	public void UpdateScore(){
		UIManager.instance.isMultiplierShowing = false;
		GameManager.SharedInstance ().UpdateScoreMinigameSwitch ();
	}
}
