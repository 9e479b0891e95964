/*
 * Track-piece trigger that runs one action, chosen by currentType, when a player flagged as
 * trigger launcher passes. The actions are switching minigame, putting the camera into switch
 * mode, playing the switch sound, running ramp animations, blocking control, or showing the switch
 * multiplier. The same dispatch runs from CustomCollision, which other code calls with a
 * PlayerController, and from OnTriggerExit when a Player-tagged collider leaves. Three flags limit
 * the minigame change, the sound and the multiplier to one firing each. OnEnable clears the flags
 * 1.5 seconds after the object is enabled, so a reused trigger can fire again.
 */
using UnityEngine;

public class MinigameSwitch : MonoBehaviour {

	public enum type
	{
		MINIGAME_CHANGER,
		CAMERA_TRIGGER,
		SOUND_TRIGGER,
		DOWN_RAMP_TRIGGER,
		UP_RAMP_TRIGGER,
		BLOCK_CONTROL,
		MULTIPLIER_TRIGGER
	}

	public type currentType;

	/// <summary>
	/// One-shot guards shared by both entry points for MINIGAME_CHANGER, SOUND_TRIGGER and
	/// MULTIPLIER_TRIGGER; the other types act on every call.
	/// </summary>
	bool changedMinigame;
	bool playedsound;

	bool multiplied;

   /// <summary>
   /// Acts only when pc.mTransform is tagged Player and pc is the trigger launcher.
   /// </summary>
   public void CustomCollision(PlayerController pc) {
        if (pc.mTransform.CompareTag("Player") && pc.IsTriggerLauncher) {
            switch (currentType) {
                case type.MINIGAME_CHANGER:
                    if (changedMinigame) return;
                    // The flag is set before switching, so a later call from either entry point
                    // does nothing until ResetVariables runs.
                    changedMinigame = true;
                    // During bomb, regular or initial boost the special change is used; otherwise
                    // the normal switch runs. Both take the target from the switchTo of the
                    // nearest Track among the parents.
                    if (GameManager.SharedInstance().isBombBoostActive ||GameManager.SharedInstance().IsBoostActive || GameManager.SharedInstance().isInitialBoostActive) {
                        GameManager.SharedInstance().ChangeMinigameSpecial(GetComponentInParent<Track>().switchTo);
                    }
                    else {
                        GameManager.SharedInstance().MinigameSwitch(GetComponentInParent<Track>().switchTo);
                    }
                    // Clears the level manager's reference to the pending switch trigger once the
                    // change has been requested.
                    GameManager.SharedInstance().levelManager.MinigameSwitchTrigger = null;
                    break;
                case type.CAMERA_TRIGGER:
					// In the London world the camera trigger does nothing at all.
					if(AmbientManager.Instance.currentWorld == AmbientManager.world.London)
					{
						return;
					}

                    if (GameManager.SharedInstance().isBombBoostActive ||GameManager.SharedInstance().IsBoostActive || GameManager.SharedInstance().isInitialBoostActive) return;
                    // SetMode is called only when the camera is not already in switch mode.
                    if (GameManager.SharedInstance().SmoothCamera.currentMode != SmoothCamera.mode.MINIGAME_SWITCH)
                    {
						GameManager.SharedInstance().SmoothCamera.SetMode(SmoothCamera.mode.MINIGAME_SWITCH);

					}
					// Stops every player from jumping. Lane changing is turned off inside the
					// loop, so with an empty player list it keeps its current value.
					for (int i = 0; i < GameManager.SharedInstance().currentMinigameManager.players.Count; i++) {
						GameManager.SharedInstance().currentMinigameManager.players[i].canJump = false;
						GameManager.SharedInstance().currentMinigameManager.isChangeLaneActive = false;
					}
					break;
                case type.SOUND_TRIGGER:
                    if (playedsound) return;
                    GameManager.SharedInstance().SmoothCamera.PlayChangeMinigameSound();
                    playedsound = true;
                    break;
                case type.DOWN_RAMP_TRIGGER:
                    // Ramp animations are skipped during bomb or regular boost but, unlike the
                    // changer and camera cases, not during the initial boost. Minigame types other
                    // than 01, 02 and 04 play no animation.
                    if (GameManager.SharedInstance().isBombBoostActive || GameManager.SharedInstance().IsBoostActive) return;
                    switch (GameManager.SharedInstance().currentMinigameType) {
                        case GameManager.minigameType.MINIGAME01:
                            MG01AnimController.RampDown();
                            break;
                        case GameManager.minigameType.MINIGAME02:
                            MG02AnimController.RampDown();
                            break;
                        case GameManager.minigameType.MINIGAME04:
                            MG04AnimController.RampDown();
                            break;
                    }
                    // Each player's shadow is hidden on the down ramp; the up-ramp case does not
                    // show them again.
                    for (int i = 0; i < GameManager.SharedInstance().currentMinigameManager.players.Count; i++) {
                        if (GameManager.SharedInstance().currentMinigameManager.players[i].shadow) {
                            GameManager.SharedInstance().currentMinigameManager.players[i].shadow.gameObject.SetActive(false);
                        }
                    }
                    break;
                case type.UP_RAMP_TRIGGER:
                    if (GameManager.SharedInstance().isBombBoostActive || GameManager.SharedInstance().IsBoostActive) return;
                    switch (GameManager.SharedInstance().currentMinigameType) {
                        case GameManager.minigameType.MINIGAME01:
                            MG01AnimController.RampUp();
                            break;
                        case GameManager.minigameType.MINIGAME02:
                            MG02AnimController.RampUp();
                            break;
                        case GameManager.minigameType.MINIGAME04:
                            MG04AnimController.RampUp();
                            break;
                    }
                    break;
                case type.BLOCK_CONTROL:
                    // Nothing in this class sets controlBlocked back to false. In MINIGAME02 the
                    // first player's accelerometer holder rotation is also reset to zero.
                    GameManager.SharedInstance().controlBlocked = true;
                    if (GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME02) {
                        GameManager.SharedInstance().minigame02Manager.players[0].Accelerometer.holder.transform.localEulerAngles = Vector3.zero;
                    }
                    break;
                case type.MULTIPLIER_TRIGGER:
                    // The multiplier is never shown during the tutorial and at most once per
                    // reset.
                    if (GameManager.SharedInstance().isTutorialActive || multiplied) return;
                    multiplied = true;
                    UIManager.ShowSwitchMultiplier();
                    break;
            }
        }
    }

	void OnEnable () {
		// Delay before the one-shot flags clear, counted from enabling.
		Invoke("ResetVariables",1.5f);
	}

	void ResetVariables()
	{
		changedMinigame = false;
		playedsound = false;
		multiplied = false;
	}
	
	void OnTriggerExit(Collider col)
	{
		if (col.CompareTag("Player")) {
			PlayerController pc = col.transform.GetComponent<PlayerController>();
			if (pc.IsTriggerLauncher)
            {
				switch (currentType) {
					case type.MINIGAME_CHANGER:
							if (changedMinigame) return;
							changedMinigame = true;
							// If no parent Track exists, no switch is requested, but the flag is
							// still set and the level manager's trigger reference is still
							// cleared.
							Track track = gameObject.GetComponentInParent<Track>();
								
								if (GameManager.SharedInstance().isBombBoostActive || GameManager.SharedInstance().IsBoostActive || GameManager.SharedInstance().isInitialBoostActive)
                                {
									if (track != null)
									{
										GameManager.SharedInstance().ChangeMinigameSpecial(track.switchTo);
									}
							
								
							} else {
								if(track != null)
								{
									GameManager.SharedInstance().MinigameSwitch(track.switchTo);
								}
							}
								GameManager.SharedInstance().levelManager.MinigameSwitchTrigger = null;
							
						break;
					case type.CAMERA_TRIGGER:
						if(AmbientManager.Instance.currentWorld == AmbientManager.world.London)
						{
							return;
						}

							if (GameManager.SharedInstance().isBombBoostActive ||GameManager.SharedInstance().IsBoostActive || GameManager.SharedInstance().isInitialBoostActive) return;
						
					// This guard covers only the mode check and SetMode call; the player loop
					// below runs whatever its result.
					if(pc.IsTriggerLauncher)
							if (GameManager.SharedInstance().SmoothCamera.currentMode != SmoothCamera.mode.MINIGAME_SWITCH)
						{
							GameManager.SharedInstance().SmoothCamera.SetMode(SmoothCamera.mode.MINIGAME_SWITCH);
						}
						for (int i = 0; i < GameManager.SharedInstance().currentMinigameManager.players.Count; i++) {
							GameManager.SharedInstance().currentMinigameManager.players[i].canJump = false;
							GameManager.SharedInstance().currentMinigameManager.isChangeLaneActive = false;
						}

						break;
					case type.SOUND_TRIGGER:
							if (playedsound)
								return;
							GameManager.SharedInstance().SmoothCamera.PlayChangeMinigameSound();
							playedsound = true;
						break;
					case type.DOWN_RAMP_TRIGGER:
							if (GameManager.SharedInstance().isBombBoostActive ||GameManager.SharedInstance().IsBoostActive) 
							return;
							switch (GameManager.SharedInstance().currentMinigameType) {
								case GameManager.minigameType.MINIGAME01:
									MG01AnimController.RampDown();
									break;
								case GameManager.minigameType.MINIGAME02:
									MG02AnimController.RampDown();
									break;
								case GameManager.minigameType.MINIGAME04:
									MG04AnimController.RampDown();
									break;
							}
							for (int i = 0; i < GameManager.SharedInstance().currentMinigameManager.players.Count; i++) {
								if (GameManager.SharedInstance().currentMinigameManager.players[i].shadow) {
									GameManager.SharedInstance().currentMinigameManager.players[i].shadow.gameObject.SetActive(false);
								}
							}
						break;
					case type.UP_RAMP_TRIGGER:
							if (GameManager.SharedInstance().isBombBoostActive ||GameManager.SharedInstance().IsBoostActive) 
							return;
							
							switch (GameManager.SharedInstance().currentMinigameType) {
								case GameManager.minigameType.MINIGAME01:
									MG01AnimController.RampUp();
									break;
								case GameManager.minigameType.MINIGAME02:
									MG02AnimController.RampUp();
									break;
								case GameManager.minigameType.MINIGAME04:
									MG04AnimController.RampUp();
									break;
							}
						break;
					case type.BLOCK_CONTROL:
						  GameManager.SharedInstance().controlBlocked = true;
						  if(GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME02)
						  {
					      GameManager.SharedInstance().minigame02Manager.players[0].Accelerometer.holder.transform.localEulerAngles = Vector3.zero;
						  }
						break;
					case type.MULTIPLIER_TRIGGER:
						if (GameManager.SharedInstance().isTutorialActive || multiplied) return;
						multiplied = true;
						UIManager.ShowSwitchMultiplier();
						break;
				}				
			}
		} 
	}
}
