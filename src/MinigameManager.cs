/*
 * Base component for a lane-running minigame. It holds the player list and records each player's
 * starting local position in Awake, then restores those positions, its own transform and the
 * shared gravity on reset or revive. SetBoostOnLane snaps the initial boost and every player to a
 * lane x value read from the GameManager singleton, chosen by the current minigame type. OnEnable
 * and OnDisable bind the static Swipe events to virtual handlers that do nothing here, so
 * subclasses override them to react to input. ResetGame and ReviveGame index playerInitialPos by
 * player, so Awake must run first and the player list must not grow afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class MinigameManager : MonoBehaviour {

	public bool move = true;
	public bool isJumpActive = true;
	public bool isChangeLaneActive = true;
	
	[HideInInspector]
	public Transform mTransform;
	public List<PlayerController> players = new List<PlayerController> ();
	/// <summary>
	/// Entries match players by index and only Awake adds to this list.
	/// </summary>
	protected List<Vector3> playerInitialPos = new List<Vector3> ();
	[HideInInspector]
	public Obstacle deathObstacle;
	/// <summary>
	/// Zero means no override: ResetGame and ReviveGame then set gravity to -40.
	/// </summary>
	public float forcedGravity;
	public float changeLaneOffsetY;
	public float minigameReferenceHeight;

	public Powerup initialBoost;
	public List<Powerup.powerupType> availablePowerups = new List<Powerup.powerupType>();

	/// <summary>
	/// With resetPlayerPos false, players keep their place, and only in MINIGAME02 is the first
	/// player's position remapped to match its facing.
	/// </summary>
	public virtual void ResetGame(bool resetPlayerPos = true){
		if (forcedGravity != 0) {
			GameManager.SharedInstance ().gravity = forcedGravity;
		} else {
			GameManager.SharedInstance ().gravity = -40.0f;
		}
		// The root goes back to the origin with no rotation, so the lane x values written into
		// player local positions line up with world x again.
		mTransform.position = new Vector3 (0, 0, 0);
		mTransform.localEulerAngles = new Vector3 (0, 0, 0);
		// Only lane changes are re-enabled here; move and isJumpActive are left as they are.
		isChangeLaneActive = true;

		if (resetPlayerPos) {
			for (int i = 0; i < players.Count; i++) {
				players [i].mTransform.localPosition = playerInitialPos [i];
				players [i].mTransform.localEulerAngles = new Vector3 (0, 0, 0);

				// In MINIGAME02 any passenger objects present also get their local rotation
				// cleared so they face the same way as the reset player.
				if (GameManager.SharedInstance ().currentMinigameType == GameManager.minigameType.MINIGAME02) {
					if (players [i].currentPassengerLegs) {
						players [i].currentPassengerLegs.transform.localEulerAngles = new Vector3 (0, 0, 0);
					}

					if (players [i].currentPassengerPink) {
						players [i].currentPassengerPink.transform.localEulerAngles = new Vector3 (0, 0, 0);
					}

					if (players [i].currentPassengerSmart) {
						players [i].currentPassengerSmart.transform.localEulerAngles = new Vector3 (0, 0, 0);
					}
				}
			}
		} else {
			if (GameManager.SharedInstance ().currentMinigameType == GameManager.minigameType.MINIGAME02) {
				// Only the first player is adjusted: its lateral offset along its current facing
				// is moved onto local x and z is zeroed. Facing -Z at x=2 gives x=-2, facing +X at
				// z=3 gives x=-3, and facing -X at z=3 gives x=3. Any other facing leaves the
				// position unchanged.
				if (players [0].mTransform.forward == new Vector3 (0, 0, -1)) {
					players [0].mTransform.localPosition = new Vector3 (-players [0].mTransform.localPosition.x, players [0].mTransform.localPosition.y, 0);
				}
				if (players [0].mTransform.forward == new Vector3 (1, 0, 0)) {
					players [0].mTransform.localPosition = new Vector3 (-players [0].mTransform.localPosition.z, players [0].mTransform.localPosition.y, 0);
				}
				if (players [0].mTransform.forward == new Vector3 (-1, 0, 0)) {
					players [0].mTransform.localPosition = new Vector3 (players [0].mTransform.localPosition.z, players [0].mTransform.localPosition.y, 0);
				}
			}
		}
	}

	/// <summary>
	/// Gravity and player positions are restored, but rotations and the root transform are left as
	/// they are.
	/// </summary>
	public virtual void ReviveGame(){
		if (forcedGravity != 0) {
			GameManager.SharedInstance ().gravity = forcedGravity;
		} else {
			GameManager.SharedInstance ().gravity = -40.0f;
		}
		for (int i = 0; i < players.Count; i++) {
			players [i].mTransform.localPosition = playerInitialPos [i];
		}
	}

	/// <summary>
	/// Sets the initial boost on lane.
	/// </summary>
	/// <param name="lane">Lane.</param>
	/// <param name="x">x.</param>
	public void SetBoostOnLane(PlayerController.lane lane, float x = 0){
		// This stays 0 for minigame types other than 01, 02 and 04.
		float laneNewX = 0;

		if (lane == PlayerController.lane.LEFT) {
			if (GameManager.SharedInstance ().currentMinigameType == GameManager.minigameType.MINIGAME01 || 
				GameManager.SharedInstance ().currentMinigameType == GameManager.minigameType.MINIGAME02) {
				laneNewX = GameManager.SharedInstance ().MG1LanesX.x;
			} else if (GameManager.SharedInstance ().currentMinigameType == GameManager.minigameType.MINIGAME04) {
				laneNewX = GameManager.SharedInstance ().MG4LanesX.x;
			}
		} else if (lane == PlayerController.lane.RIGHT) {
			if (GameManager.SharedInstance ().currentMinigameType == GameManager.minigameType.MINIGAME01 || 
				GameManager.SharedInstance ().currentMinigameType == GameManager.minigameType.MINIGAME02) {
				laneNewX = GameManager.SharedInstance ().MG1LanesX.z;
			} else if (GameManager.SharedInstance ().currentMinigameType == GameManager.minigameType.MINIGAME04) {
				laneNewX = GameManager.SharedInstance ().MG4LanesX.z;
			}
		} else {
			// For MIDDLE or NONE, x picks the lane: below -0.6 goes left and 0.6 or more goes
			// right. Anything else is middle at x 0, so -0.6 is middle and 0.6 is right. The lane
			// is rewritten so that the switches below use the resolved value.
			if (x < -0.6f) {
				if (GameManager.SharedInstance ().currentMinigameType == GameManager.minigameType.MINIGAME01 || 
					GameManager.SharedInstance ().currentMinigameType == GameManager.minigameType.MINIGAME02) {
					laneNewX = GameManager.SharedInstance ().MG1LanesX.x;
				} else if (GameManager.SharedInstance ().currentMinigameType == GameManager.minigameType.MINIGAME04) {
					laneNewX = GameManager.SharedInstance ().MG4LanesX.x;
				}
				lane = PlayerController.lane.LEFT;
			} else if (x >= 0.6f) {
				if (GameManager.SharedInstance ().currentMinigameType == GameManager.minigameType.MINIGAME01 || 
					GameManager.SharedInstance ().currentMinigameType == GameManager.minigameType.MINIGAME02) {
					laneNewX = GameManager.SharedInstance ().MG1LanesX.z;
				} else if (GameManager.SharedInstance ().currentMinigameType == GameManager.minigameType.MINIGAME04) {
					laneNewX = GameManager.SharedInstance ().MG4LanesX.z;
				}
				lane = PlayerController.lane.RIGHT;
			} else {
				laneNewX = 0;
				lane = PlayerController.lane.MIDDLE;
			}
		}

		// The boost only moves in MINIGAME01, while players always move; y and z are kept and only
		// x is replaced.
		switch (lane) {
		case PlayerController.lane.LEFT :
			if (GameManager.SharedInstance ().currentMinigameType == GameManager.minigameType.MINIGAME01) {
				initialBoost.transform.localPosition = new Vector3 (laneNewX, initialBoost.transform.localPosition.y, initialBoost.transform.localPosition.z);
			}
			for (int i = 0; i < players.Count; i++) {
				players [i].mTransform.localPosition = new Vector3 (laneNewX, players [i].mTransform.localPosition.y, players[i].mTransform.localPosition.z);
			}
			break;

		case PlayerController.lane.MIDDLE :
			if (GameManager.SharedInstance ().currentMinigameType == GameManager.minigameType.MINIGAME01) {
				initialBoost.transform.localPosition = new Vector3 (0, initialBoost.transform.localPosition.y, initialBoost.transform.localPosition.z);
			}
			for (int i = 0; i < players.Count; i++) {
				players [i].mTransform.localPosition = new Vector3 (0, players [i].mTransform.localPosition.y, players [i].mTransform.localPosition.z);
			}
			break;

		case PlayerController.lane.RIGHT :
			if (GameManager.SharedInstance ().currentMinigameType == GameManager.minigameType.MINIGAME01) {
				initialBoost.transform.localPosition = new Vector3 (laneNewX, initialBoost.transform.localPosition.y, initialBoost.transform.localPosition.z);
			}
			for (int i = 0; i < players.Count; i++) {
				players [i].mTransform.localPosition = new Vector3 (laneNewX, players [i].mTransform.localPosition.y, players[i].mTransform.localPosition.z);
			}
			break;
		}

		// The resolved lane is stored on the boost for 01 and 02, but on the first player for 04.
		switch (GameManager.SharedInstance ().currentMinigameType) {
		case GameManager.minigameType.MINIGAME01:
		case GameManager.minigameType.MINIGAME02:
			initialBoost.currentLane = lane;
			break;
		case GameManager.minigameType.MINIGAME04:
			players [0].currentLane = lane;
			break;
		}
	}

	// Use this for initialization
	public virtual void Awake () {

		// Add the initial player positions to the list
		for (int i = 0; i < players.Count; i++) {
			// The transform is cached before any other use, because every later placement goes
			// through mTransform.
			players [i].mTransform = players [i].transform;
			// The starting x comes from the player's lane, with y 0.05 and z 0. Under other
			// minigame types, LEFT and RIGHT players keep their scene position.
			switch (players [i].currentLane) {
			case PlayerController.lane.LEFT:
				switch (GameManager.SharedInstance ().currentMinigameType) {
				case GameManager.minigameType.MINIGAME01:
					players [i].mTransform.localPosition = new Vector3 (GameManager.SharedInstance ().MG1LanesX.x, 0.05f, 0.0f);
					break;
				case GameManager.minigameType.MINIGAME04:
					players [i].mTransform.localPosition = new Vector3 (GameManager.SharedInstance ().MG4LanesX.x, 0.05f, 0.0f);
					break;
				}
				break;
			case PlayerController.lane.MIDDLE:
			case PlayerController.lane.NONE:
				// Every MIDDLE or NONE player takes MG1LanesX.y except the first player of
				// minigame04Manager, which keeps its position. This needs minigame04Manager to be
				// set.
				if (players [i] != GameManager.SharedInstance ().minigame04Manager.players [0]) {
					players [i].mTransform.localPosition = new Vector3 (GameManager.SharedInstance ().MG1LanesX.y, 0.05f, 0.0f);
				}
				break;
			case PlayerController.lane.RIGHT:
				switch (GameManager.SharedInstance ().currentMinigameType) {
				case GameManager.minigameType.MINIGAME01:
					players [i].mTransform.localPosition = new Vector3 (GameManager.SharedInstance ().MG1LanesX.z, 0.05f, 0.0f);
					break;
				case GameManager.minigameType.MINIGAME04:
					players [i].mTransform.localPosition = new Vector3 (GameManager.SharedInstance ().MG4LanesX.z, 0.05f, 0.0f);
					break;
				}
				break;
			}
			// The position is recorded after placement, so resets return to the lane-snapped spot.
			playerInitialPos.Add (players [i].mTransform.localPosition);
		}

		// Only the first player is the trigger launcher, and every other player has the flag
		// cleared.
		for (int i = 0; i < players.Count; i++) {
			if (i == 0) {
				players [i].IsTriggerLauncher = true;
			} else {
				players [i].IsTriggerLauncher = false;
			}
		}
	}
		
	public virtual void OnEnable(){
		// Removing each handler first keeps repeated enables from subscribing twice; removing a
		// handler that is not subscribed does nothing.
		Swipe.OnTapStart -= OnTapStart;
		Swipe.OnTapEnd -= OnTapEnd;
		Swipe.OnSwipeRight -= OnSwipeRight;
		Swipe.OnSwipeLeft -= OnSwipeLeft;
		Swipe.OnSwipeUp -= OnSwipeUp;
		Swipe.OnSwipeDown -= OnSwipeDown;
		Swipe.OnTapStart += OnTapStart;
		Swipe.OnTapEnd += OnTapEnd;
		Swipe.OnSwipeRight += OnSwipeRight;
		Swipe.OnSwipeLeft += OnSwipeLeft;
		Swipe.OnSwipeUp += OnSwipeUp;
		Swipe.OnSwipeDown += OnSwipeDown;
	}

	public virtual void OnDisable(){
		// Unsubscribing stops a disabled manager from receiving input, and the static events then
		// no longer hold a reference to it.
		Swipe.OnTapStart -= OnTapStart;
		Swipe.OnTapEnd -= OnTapEnd;
		Swipe.OnSwipeRight -= OnSwipeRight;
		Swipe.OnSwipeLeft -= OnSwipeLeft;
		Swipe.OnSwipeUp -= OnSwipeUp;
		Swipe.OnSwipeDown -= OnSwipeDown;
	}

	/// <summary>
	/// On the tap start.
	/// </summary>
	public virtual void OnTapStart(){
	}

	/// <summary>
	/// On the tap end.
	/// </summary>
	public virtual void OnTapEnd(){
	}

	/// <summary>
	/// On the swipe right.
	/// </summary>
	public virtual void OnSwipeRight(){
	}

	/// <summary>
	/// On the swipe left.
	/// </summary>
	public virtual void OnSwipeLeft(){
	}

	/// <summary>
	/// On the swipe up.
	/// </summary>
	public virtual void OnSwipeUp(){
	}

	/// <summary>
	/// On the swipe down.
	/// </summary>
	public virtual void OnSwipeDown(){
	}
}
