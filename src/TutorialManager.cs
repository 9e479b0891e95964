/*
 * Drives the tutorial runs: it feeds the level manager a fixed list of tutorial tracks in order,
 * slows the game, possibly to a stop, and brings it back to speed, and shows or hides the UI
 * hints. StartTutorial and ResetTutorial prime the state, and each GetTutorialPhase call spawns
 * the next track. ReduceSpeed hands gradual slowing to Update, and IncreaseSpeed restores speed
 * and animation. SetPhase with DONE runs EndTutorial, which saves the tutorial as finished, moves
 * the minigame sequence on and resets this state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TutorialManager : MonoBehaviour {
	public enum action {NONE, CHANGE_LANE_RIGHT, CHANGE_LANE_LEFT, JUMP, CROUCH, MOVE_ACCELEROMETER, TURN_AT_A_T, PERFORM_SHAPE_O, PERFORM_SHAPE_Z, DIVE};
	public enum phase {NONE, MG1_CHANGE_LANE, MG1_FREE_RIDE, SWITCH12, MG2_ACCELEROMETER, MG2_T_TRACKS, MG2_JUMPING, MG2_CROUCHING, MG2_FREE_RIDE, SWITCH24, MG4_CHANGE_LANE, MG4_JUMPING, MG4_DIVING, MG4_FREE_RIDE, SWITCH41, DONE};
	public enum character {COLLIDER, MG1_PIERNAS, MG1_ROSA, MG1_SMART, MG2_BICI, MG3_BUZO, MG4_BUZO, NONE};
	public enum UITutorialMethods {None, ShowTutorialTurnLeft, ShowTutorialTurnRight, ShowTutorialJump, ShowTutorialCrouch, ShowTutorialAccelerometer, ShowTutorialAccelerometerBig, ShowTutorialArrow, ShowTutorialWallO, ShowTutorialWallZ, ShowTrampoline, FreeRide};

	public List<PlayerController> involvedPlayer = new List<PlayerController>();
	/// <summary>
	/// Set by EnableAction and cleared by SetPhase and ResetTutorial.
	/// </summary>
	public bool isActionAvailable;

	public bool tutorialTracksSpawning = true;
	public float tutorialGameSpeed = 15.0f;
	public float speedDamping = 60;

	public List<MovingObstacle> movingObstacles = new List<MovingObstacle>();

	public action currentAction;
	public phase currentTutorialPhase;

	int tutorialPhase;
	int tutorialDeaths;
	/// <summary>
	/// Index into poolManager.tutorialTracks of the next track GetTutorialPhase spawns; once it
	/// reaches the list's count, random tracks spawn instead.
	/// </summary>
	internal int tutorialPhaseSpawning = 0;

	/// <summary>
	/// Set true by EndTutorial and false by StartTutorial.
	/// </summary>
	[HideInInspector]
	public bool nextChangeGameReduceSpeed;

	internal bool reduceSpeed;
	/// <summary>
	/// While true, ReduceSpeed does nothing; ActivateStopping clears it.
	/// </summary>
	internal bool dontStopMeNow;
	internal bool shopTutorialDue;

	/// <summary>
	/// Slowing rate, in speed units per second, that Update uses; ReduceSpeed overwrites it with
	/// its argument, and only -1 makes Update fall back to speedDamping.
	/// </summary>
	float speedDampingAux = 60;

	internal int[] resetTrackIndex = {-1, -1, -1}; // initial tutorial track of each minigame

	public int TutorialDeaths {
		set { tutorialDeaths = value; } 
		get { return tutorialDeaths; } 
	}

	/// <summary>
	/// With 0 the game stops at once, and in MINIGAME02 the accelerometer is also turned off. Any
	/// other value starts a gradual slowdown that Update applies at that many speed units per
	/// second, e.g. 30 from a speed of 15 reaches zero in half a second. In MINIGAME04 every moving
	/// obstacle is paused in either case.
	/// </summary>
	public void ReduceSpeed(int reduction){
		if(dontStopMeNow || !GameManager.SharedInstance().isTutorialActive){
			return;
		}
		if(reduction == 0){
			GameManager.SharedInstance().CurGameSpeed = 0;

			if(GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME02){
				GameManager.SharedInstance().minigame02Manager.players[0].Accelerometer.ToggleAccelerometer(false);
			}
		}else{
			reduceSpeed = true;
			speedDampingAux = reduction;
		}
		if(GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME04){
			for(int m = 0; m <  movingObstacles.Count; m++){
				if(movingObstacles[m].isActive){
					movingObstacles[m].isActive = false;
				}
			}
		}
	}

	/// <summary>
	/// Undoes ReduceSpeed: it ends any slowdown, restores tutorialGameSpeed, re-enables
	/// AmbientManager, sets animation speed to 1 and reactivates MINIGAME04 obstacles. It does
	/// nothing outside the PLAYING state or when the tutorial is inactive.
	/// </summary>
	public void IncreaseSpeed(){
		if(GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING || !GameManager.SharedInstance().isTutorialActive)	// safe check
			return;

		reduceSpeed = false;
		GameManager.SharedInstance().CurGameSpeed = tutorialGameSpeed;
		AmbientManager.SetEnabled(true);

		switch(GameManager.SharedInstance().currentMinigameType)
		{
		case GameManager.minigameType.MINIGAME01:
			MG01AnimController.SetAnimSpeed (1);
			break;
		case GameManager.minigameType.MINIGAME02:
			MG02AnimController.SetAnimSpeed (1);
			// The accelerometer comes back only when the MINIGAME02 animation is idle or jumping.
			if(MG02AnimController.Instance.currentState == MG02AnimController.animState.IDLE || MG02AnimController.Instance.currentState == MG02AnimController.animState.JUMP){
				GameManager.SharedInstance().minigame02Manager.players[0].Accelerometer.ToggleAccelerometer(true);
			}
			break;
        case GameManager.minigameType.MINIGAME04:
			MG04AnimController.SetAnimSpeed (1);
			break;
		}
		if(GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME04){
			for(int m = 0; m <  movingObstacles.Count; m++){
				if(!movingObstacles[m].isActive){
					movingObstacles[m].isActive = true;
				}
			}
		}
	}

	/// <summary>
	/// Sets the tutorial speed and immediately spawns the track at tutorialPhaseSpawning.
	/// </summary>
	public void StartTutorial(){
		GameManager.SharedInstance().CurGameSpeed = tutorialGameSpeed;

		tutorialTracksSpawning = true;

		currentAction = action.NONE;
		nextChangeGameReduceSpeed = false;

		GetTutorialPhase();
	}

	public void ResetTutorial(){

		currentAction = action.NONE;
		isActionAvailable = false;
		tutorialTracksSpawning = true;

		movingObstacles.Clear();

		GameManager.SharedInstance().CurGameSpeed = tutorialGameSpeed;

		// UI clear
		UIManager.HideTutorialArrow(PlayerController.lane.MIDDLE);
		UIManager.HideTutorialArrow(PlayerController.lane.LEFT);
		UIManager.HideTutorialArrow(PlayerController.lane.RIGHT);
		UIManager.HideTutorialJump();
		UIManager.HideTutorialCrouch();
		UIManager.HideTutorialAccelerometer();
		UIManager.HideTutorialTurn();
		UIManager.HideTutorialWallO();
		UIManager.HideTutorialWallZ();
		UIManager.HideTutorialTrampoline();

		tutorialPhase = 0;

		// Picks the start track for the current minigame, clamping the sequence index to the
		// array's last entry and a -1 entry up to 0; e.g. index 4 with three entries reads entry
		// 2, and its -1 gives track 0.
		if(resetTrackIndex.Length > 0){
			tutorialPhaseSpawning = resetTrackIndex[Mathf.Min(GameManager.SharedInstance().currentMinigameSequenceIndex,resetTrackIndex.Length-1)];
			tutorialPhaseSpawning = Mathf.Max(tutorialPhaseSpawning, 0);
		}else{
			tutorialPhaseSpawning = resetTrackIndex[GameManager.SharedInstance().currentMinigameSequenceIndex];
		}

		currentTutorialPhase = (phase)tutorialPhase;

		tutorialTracksSpawning = true;

		involvedPlayer.Clear();

		// IncreaseSpeed returns at once unless the tutorial is active and the game is PLAYING.
		IncreaseSpeed();
	}

	public void EndTutorial(){
		// UI clear
		UIManager.HideTutorialArrow(PlayerController.lane.MIDDLE);
		UIManager.HideTutorialArrow(PlayerController.lane.LEFT);
		UIManager.HideTutorialArrow(PlayerController.lane.RIGHT);
		UIManager.HideTutorialJump();
		UIManager.HideTutorialCrouch();
		UIManager.HideTutorialAccelerometer();
		UIManager.HideTutorialTurn();
		UIManager.HideTutorialWallO();
		UIManager.HideTutorialWallZ();	
		UIManager.HideTutorialTrampoline();

		UIManager.ShowTextFreeRide();

		nextChangeGameReduceSpeed = true;

		GameManager.SharedInstance().isTutorialActive = false;
		CustomPlayerPrefs.SetBool ("tutorial", GameManager.SharedInstance().isTutorialActive);
		CustomPlayerPrefs.SaveData (name + ", " + "Tutorial DISABLED");
		// The shop tutorial follows, with this run's results (UIManager.ShowEndLevelStatic).
		shopTutorialDue = true;

		// Steps the sequence index forward at least once, wrapping to 0 past the end, until it
		// points at an entry equal to the current minigame type; e.g. with [A, B, A], index 0 and
		// type A, it moves to 1 and then stops at 2.
		do{
			GameManager.SharedInstance().currentMinigameSequenceIndex++;
			if(GameManager.SharedInstance().currentMinigameSequenceIndex >= GameManager.SharedInstance().minigameSequence.Count){
				GameManager.SharedInstance().currentMinigameSequenceIndex = 0;
			}

		}while( GameManager.SharedInstance().minigameSequence[GameManager.SharedInstance().currentMinigameSequenceIndex] != GameManager.SharedInstance().currentMinigameType );
		
		currentTutorialPhase = phase.NONE;

		tutorialPhaseSpawning = 0;

		// Runs after the index moves, so its start-track lookup uses the new sequence index; since
		// isTutorialActive is now false, the IncreaseSpeed call inside it returns at once.
		ResetTutorial();

		GameManager.SharedInstance().levelManager.SetCurrentTTrackProbability(GameManager.SharedInstance().levelManager.TTrackProc);

        GameManager.SharedInstance().SetRandomMinigameSequence(GameManager.SharedInstance().minigameSequence[0], GameManager.minigameType.RANDOM);
	}

	/// <summary>
	/// phase values map one to one onto tutorialPhase integers, in declaration order.
	/// </summary>
	public void SetPhase(phase newPhase){
		currentAction = action.NONE;
		isActionAvailable = false;
		currentTutorialPhase = newPhase;
		tutorialPhase = (int)currentTutorialPhase;

		if(currentTutorialPhase == phase.DONE){
			EndTutorial();
		}
	}

	public void GetTutorialPhase(){
		// Past the last tutorial track, forced tracks are cleared, the spawning minigame is set to
		// the sequence's first entry and a random respawn track is picked; tutorialTracksSpawning
		// set to false marks the switch.
		if(tutorialPhaseSpawning >= GameManager.SharedInstance().poolManager.tutorialTracks.Count){
			tutorialTracksSpawning = false;
			GameManager.SharedInstance().levelManager.ClearForcedTrack();

			GameManager.SharedInstance().currentMinigameSpawning = GameManager.SharedInstance().minigameSequence[0]; // hardcoded

			GameManager.SharedInstance().levelManager.SetTrack(GameManager.SharedInstance().poolManager.GetRandomRespawnTrack(false, false, GameManager.minigameType.RANDOM,false));
		}
		else{
			// The track is looked up by its name cut at the first '(', e.g. "Jump(Clone)" becomes
			// "Jump", and its special flag, difficulty and content are passed along.
			GameManager.SharedInstance().levelManager.SetTrack(GameManager.SharedInstance().poolManager.tutorialTracks[tutorialPhaseSpawning].name.Split('(')[0] , GameManager.SharedInstance().poolManager.tutorialTracks[tutorialPhaseSpawning].special, GameManager.SharedInstance().poolManager.tutorialTracks[tutorialPhaseSpawning].difficulty,  GameManager.SharedInstance().poolManager.tutorialTracks[tutorialPhaseSpawning].content);
			tutorialPhaseSpawning++;
		}
	}

	/// <summary>
	/// Lets ReduceSpeed act again and clears every tutorial hint.
	/// </summary>
	public void ActivateStopping(){

		dontStopMeNow = false;
		
		// UI clear
		UIManager.HideTutorialArrow(PlayerController.lane.MIDDLE);
		UIManager.HideTutorialArrow(PlayerController.lane.LEFT);
		UIManager.HideTutorialArrow(PlayerController.lane.RIGHT);
		UIManager.HideTutorialJump();
		UIManager.HideTutorialCrouch();
		UIManager.HideTutorialAccelerometer();
		UIManager.HideTutorialTurn();
		UIManager.HideTutorialWallO();
		UIManager.HideTutorialWallZ();
		UIManager.HideTutorialTrampoline();

	}

	public void CallMethod(UITutorialMethods method, PlayerController.lane lane = PlayerController.lane.NONE, int numArrows = 0, bool left = false, int posArrow = 1)
	{
		if(!GameManager.SharedInstance().isTutorialActive)	// safe check
			return;

		// Hidden before every case, so the accelerometer hint never stays up alongside a newly
		// requested hint or the free-ride text.
		UIManager.HideTutorialAccelerometer();

		 switch(method)
		{
		case UITutorialMethods.None:
		case UITutorialMethods.FreeRide:
			UIManager.ShowTextFreeRide();
			break;
		case UITutorialMethods.ShowTutorialTurnLeft:
			UIManager.ShowTutorialTurn(true);
			break;
		case UITutorialMethods.ShowTutorialTurnRight:
			UIManager.ShowTutorialTurn(false);
			break;
		case UITutorialMethods.ShowTutorialJump:
			UIManager.ShowTutorialJump();
			break;
		case UITutorialMethods.ShowTutorialCrouch:
			UIManager.ShowTutorialCrouch();
			break;
		case UITutorialMethods.ShowTutorialAccelerometer:
			UIManager.ShowTutorialAccelerometer();
			break;
		case UITutorialMethods.ShowTutorialAccelerometerBig:
			UIManager.ShowTutorialAccelerometerBig();
			break;
		case UITutorialMethods.ShowTutorialArrow:
			UIManager.ShowTutorialArrow(lane, numArrows, left, posArrow);
			break;
		case UITutorialMethods.ShowTutorialWallO:
			UIManager.ShowTutorialWallO();
			break;
		case UITutorialMethods.ShowTutorialWallZ:
			UIManager.ShowTutorialWallZ();
			break;
        case UITutorialMethods.ShowTrampoline:
			UIManager.ShowTutorialTrampoline();
				break;
		// Every enum member has its own case, so only a value cast from outside the enum reaches
		// this throw.
		default:
			throw new System.NullReferenceException("No existe el método " + method.ToString() + " en UIManager.cs.");
		}
	}

	public void EnableAction(){
		isActionAvailable = true;
	}

	// Update is called once per frame
	void Update () {
		if(reduceSpeed && GameManager.SharedInstance().isTutorialActive){
			// Default rate; speedDampingAux replaces it unless it holds -1.
			float speedFactor = GameManager.SharedInstance().tutorialManager.speedDamping;
			if(speedDampingAux != -1)	// hardcoded
				speedFactor = speedDampingAux;

			GameManager.SharedInstance().CurGameSpeed -=  speedFactor * Time.deltaTime;

			switch(GameManager.SharedInstance().currentMinigameType)
			{
			case GameManager.minigameType.MINIGAME01:
				// The animations slow down with the game speed, from 1 at tutorialGameSpeed, e.g.
				// 7.5 of 15 gives 0.5.
				MG01AnimController.SetAnimSpeed (GameManager.SharedInstance().CurGameSpeed / tutorialGameSpeed);
				break;
			case GameManager.minigameType.MINIGAME02:
				MG02AnimController.SetAnimSpeed (GameManager.SharedInstance().CurGameSpeed / tutorialGameSpeed);
				break;
		    case GameManager.minigameType.MINIGAME04:
				MG04AnimController.SetAnimSpeed (GameManager.SharedInstance().CurGameSpeed / tutorialGameSpeed);
				break;
			}

			// Once the speed reaches or passes zero, it is clamped to 0, AmbientManager is
			// disabled and the animation speed is set to that clamped 0.
			if(GameManager.SharedInstance().CurGameSpeed <= 0)
			{
				reduceSpeed = false;
				GameManager.SharedInstance().CurGameSpeed = 0;
				AmbientManager.SetEnabled(false);
				switch(GameManager.SharedInstance().currentMinigameType)
				{
				case GameManager.minigameType.MINIGAME01:
					MG01AnimController.SetAnimSpeed (GameManager.SharedInstance().CurGameSpeed);
					break;
				case GameManager.minigameType.MINIGAME02:
					MG02AnimController.SetAnimSpeed (GameManager.SharedInstance().CurGameSpeed);
					GameManager.SharedInstance().minigame02Manager.players[0].Accelerometer.ToggleAccelerometer(false);
					break;
                case GameManager.minigameType.MINIGAME04:
					MG04AnimController.SetAnimSpeed (GameManager.SharedInstance().CurGameSpeed);
					break;
				}
			}
			// With no pending action, the slowdown is undone in the same frame, so the game keeps
			// slowing only while currentAction holds an action.
			if(currentAction == action.NONE){
				IncreaseSpeed();
			}
		}
	}

}
