using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A trigger on a tutorial track. When the lead player reaches it, the tutorial moves to its phase,
/// waits for its action from the involved characters, shows its hint and slows the game.
/// </summary>
public class TutorialTrigger : MonoBehaviour {

	public TutorialManager.phase phase;
	public TutorialManager.action action;
	// COLLIDER stands for the player that reached the trigger.
	public List<TutorialManager.character> involvedCharacters = new List<TutorialManager.character>();

	// Hint and its arguments, as TutorialManager.CallMethod takes them. None shows no hint.
	public TutorialManager.UITutorialMethods method;
	public PlayerController.lane lane = PlayerController.lane.NONE;
	public int numArrows = 1;
	public bool left;
	public int posArrow = 1;

	// -1 keeps the speed, 0 stops at once, any other value is the slowdown per second.
	public int speedReduction = -1;

	bool triggered;

	void OnEnable(){
		// Tracks are pooled: each time the track is placed the trigger fires again.
		triggered = false;
	}

	void OnTriggerEnter(Collider col){
		if(triggered || !GameManager.SharedInstance().isTutorialActive || !col.CompareTag("Player"))
			return;

		PlayerController pc = col.GetComponent<PlayerController>();
		if(!pc || !pc.IsTriggerLauncher)
			return;
		triggered = true;

		TutorialManager tutorial = GameManager.SharedInstance().tutorialManager;
		tutorial.SetPhase(phase);
		tutorial.currentAction = action;
		tutorial.involvedPlayer.Clear();
		for(int i = 0; i < involvedCharacters.Count; i++){
			PlayerController player = involvedCharacters[i] == TutorialManager.character.COLLIDER ? pc : GetPlayer(involvedCharacters[i]);
			// The lane at the slowdown tells the managers whether the player has already moved.
			player.laneBeforeSpeedReducer = player.currentLane;
			tutorial.involvedPlayer.Add(player);
		}

		if(method != TutorialManager.UITutorialMethods.None)
			tutorial.CallMethod(method, lane, numArrows, left, posArrow);

		if(action != TutorialManager.action.NONE)
			tutorial.EnableAction();

		if(speedReduction >= 0)
			tutorial.ReduceSpeed(speedReduction);
	}

	PlayerController GetPlayer(TutorialManager.character character){
		switch(character){
		case TutorialManager.character.MG1_PIERNAS:
			return GameManager.SharedInstance().minigame01Manager.players.Find(p => p.currentCharacter == PlayerController.character.PIERNAS);
		case TutorialManager.character.MG1_ROSA:
			return GameManager.SharedInstance().minigame01Manager.players.Find(p => p.currentCharacter == PlayerController.character.ROSA);
		case TutorialManager.character.MG1_SMART:
			return GameManager.SharedInstance().minigame01Manager.players.Find(p => p.currentCharacter == PlayerController.character.SMART);
		case TutorialManager.character.MG2_BICI:
			return GameManager.SharedInstance().minigame02Manager.players[0];
		case TutorialManager.character.MG3_BUZO:
			return GameManager.SharedInstance().minigame03Manager.players[0];
		case TutorialManager.character.MG4_BUZO:
			return GameManager.SharedInstance().minigame04Manager.players[0];
		}
		return null;
	}
}
