using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game bar of a running powerup: its icon and a bar that shrinks as its time runs out.
/// Show only hides or shows it (pause); Activate and Deactivate start and end it.
/// </summary>
public class PowerupStatus : MonoBehaviour {
	public Image icon;
	// Scaled along x from 1 (full time left) to 0.
	public Transform bar;

	[HideInInspector]
	public Powerup.powerupType type = Powerup.powerupType.NONE;
	[HideInInspector]
	public bool isActive;

	float duration;
	float timeLeft;

	/// <summary>
	/// A duration of 0 or less keeps the bar full until Deactivate, for a powerup that ends on
	/// its own (a shield used up by a hit). Activating it again restarts the time.
	/// </summary>
	public void Activate(Powerup.powerupType newType, Sprite sprite, float seconds){
		type = newType;
		duration = seconds;
		timeLeft = seconds;
		isActive = true;
		icon.sprite = sprite;
		bar.localScale = Vector3.one;
		Show(true);
	}

	public void Deactivate(){
		isActive = false;
		type = Powerup.powerupType.NONE;
		Show(false);
	}

	public void Show(bool show){
		gameObject.SetActive(show);
	}

	void Update(){
		// Like the magnet, the time only runs while playing and not while the world changes.
		if(duration <= 0 || GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING || GameManager.SharedInstance().isChangingWorld){
			return;
		}
		timeLeft -= Time.deltaTime;
		if(timeLeft <= 0){
			Deactivate();
			return;
		}
		bar.localScale = new Vector3(timeLeft / duration, 1, 1);
	}
}
