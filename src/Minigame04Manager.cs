/*
 * Runs a three-lane swimming minigame: each frame the manager moves itself forward at game speed
 * while swipes change lane, jump or dive. ChangeLane filters swipes through game state and, in the
 * tutorial, the tutorial manager's expected action, then starts a timed lateral move toward an
 * MG4LanesX position. A forward raycast turns a lane change near an obstacle into a close call,
 * and changing lane mid-jump tilts the player through RotatePlayer. ResetGame and ReviveGame
 * return lane, height, animation and holder transform to their start, with revive skipping the
 * intro.
 */
using UnityEngine;
using System.Collections;

public class Minigame04Manager : MinigameManager {

	/// <summary>
	/// While true, jumps and dives are ignored; ResetGame clears it.
	/// </summary>
	[HideInInspector]
	public bool inBoost = false;

	[HideInInspector]
	public Powerup boost;

	public Transform buzoHolder;

	/// <summary>
	/// Selects which local Euler component RotatePlayer writes.
	/// </summary>
	public enum axis {
		X,
		Y,
		Z
	}

	/// <summary>
	/// Added to the ambient tide position to give the depth passed to Dive.
	/// </summary>
	public float diveDepth = 3.0f;
	/// <summary>
	/// Length of the forward raycast that detects close calls.
	/// </summary>
	public float closeCallDistance = 3f;
	/// <summary>
	/// Blocks every swipe handler while true; ResetGame sets it and ReviveGame clears it.
	/// </summary>
	public bool isIntroPlaying = true;

	/// <summary>
	/// Tilt used when changing lane mid-jump, halved late in the jump.
	/// </summary>
	public float changeLaneRotAngle = 45;
	private float curChangeLaneRotAngle;
	public float diveRotAngle = 45;

	/// <summary>
	/// Lane changes made while jumping; reset to 0 on reset and revive.
	/// </summary>
	internal int laneChangesWhileJumping;

	public override void ResetGame(bool resetPlayerPos = true) {
		base.ResetGame(resetPlayerPos);

		if (boost) {
			boost.EndEffect();
		}

		inBoost = false;
		isChangeLaneActive = true;
		players[0].currentLane = PlayerController.lane.MIDDLE;

		isIntroPlaying = true;

		laneChangesWhileJumping = 0;

		// Lets other components on this object reinitialize; a missing receiver is not an error.
		SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);

		MG04AnimController.Reset(GameManager.SharedInstance().skipIntro);

		// When the intro will play, the tide is switched off here.
		if (!GameManager.SharedInstance().skipIntro) {
			players[0].tide.SetTideActive(false);
			players[0].tide.enabled = false;
		}
		players[0].ResetPlayer();
		// Keeps x and z but sets the player to the minigame's reference height.
		players[0].mTransform.localPosition = new Vector3(players[0].mTransform.localPosition.x, minigameReferenceHeight, players[0].mTransform.localPosition.z);

		buzoHolder.localPosition = Vector3.zero;
		buzoHolder.localEulerAngles = Vector3.zero;
	}

	public override void ReviveGame() {
		base.ReviveGame();

		isChangeLaneActive = true;
		players[0].currentLane = PlayerController.lane.MIDDLE;
		// Unlike ResetGame, revive also sets local x and z to 0.
		players[0].mTransform.localPosition = new Vector3(0, minigameReferenceHeight, 0);
		isIntroPlaying = false;

		laneChangesWhileJumping = 0;

		SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);

		// Revive starts straight in the swim animation, skipping the intro.
		MG04AnimController.Reset(true);
		MG04AnimController.Instance.buzoAnimator.SetParameter("SWIM", true);
		MG04AnimController.PlayAnimation("SWIM", 0, 0f);

		players[0].RevivePlayer();
		players[0].tide.SetTideActive(false);
		players[0].tide.enabled = false;

		players[0].audioPlayer.RunSwim();
		players[0].particleEffects.GetParticleSystem(ParticleEffects.effect.SWIM, ParticleEffects.color.WALL_BLUE).Play(true);
		buzoHolder.localPosition = Vector3.zero;
		buzoHolder.localEulerAngles = Vector3.zero;
	}

	/// <summary>
	/// Snaps the chosen axis to angle, then eases it to 0 while other components stay as they are.
	/// Each playing frame t grows by deltaTime times rate and newAngle is lerped toward 0 by t, so
	/// the decay compounds; with rate 0.25 the loop ends after about 4 s of play, and the final
	/// step, with t at 1 or more, writes exactly 0. Frames outside PLAYING pause progress without
	/// ending the coroutine.
	/// </summary>
	public IEnumerator RotatePlayer(Transform trf, float angle, axis rotAxis, float rate = 0.25f) {
		switch (rotAxis) {
			case axis.X:
				trf.localEulerAngles = new Vector3(angle, trf.localEulerAngles.y, trf.localEulerAngles.z);
				break;
			case axis.Y:
				trf.localEulerAngles = new Vector3(trf.localEulerAngles.x, angle, trf.localEulerAngles.z);
				break;
			case axis.Z:
				trf.localEulerAngles = new Vector3(trf.localEulerAngles.x, trf.localEulerAngles.y, angle);
				break;
		}

		float t = 0;
		float newAngle = angle;
		while (t < 1f) {
			if (GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING) {
				t += Time.deltaTime * rate;
				newAngle = Mathf.Lerp(newAngle, 0, t);
				switch (rotAxis) {
					case axis.X:
						trf.localEulerAngles = new Vector3(newAngle, trf.localEulerAngles.y, trf.localEulerAngles.z);
						break;
					case axis.Y:
						trf.localEulerAngles = new Vector3(trf.localEulerAngles.x, newAngle, trf.localEulerAngles.z);
						break;
					case axis.Z:
						trf.localEulerAngles = new Vector3(trf.localEulerAngles.x, trf.localEulerAngles.y, newAngle);
						break;
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}

	public override void Awake () {
		base.Awake();
		// Caches the transform that Update moves.
		mTransform = transform;
		SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);
	}

	// Use this for initialization
	public void Start () {
		// Resets first, then deactivates the object when another minigame is current.
		ResetGame();

		if (GameManager.SharedInstance ().currentMinigameType != GameManager.minigameType.MINIGAME04) {
			gameObject.SetActive (false);
		}
	}
	
	// Update is called once per frame
	public void Update () {
		// The A and D keys call the same handlers as left and right swipes.
		if (Input.GetKeyDown(KeyCode.A)) {
			OnSwipeLeft ();
		}

		if (Input.GetKeyDown(KeyCode.D)) {
			OnSwipeRight();
		}

		if (GameManager.SharedInstance ().currentMinigameType == GameManager.minigameType.MINIGAME04
			&& GameManager.SharedInstance ().currentGameState == GameManager.gameState.PLAYING) {
			if (move) {
				// Forward step is speed times deltaTime; particle start speeds follow speed with
				// offsets, e.g. speed 20 gives -17 for swimming and 10 for diving.
				mTransform.Translate (mTransform.forward * GameManager.SharedInstance ().CurGameSpeed * Time.deltaTime, Space.Self);

				players[0].particleEffects.GetParticleSystem(ParticleEffects.effect.SWIM, ParticleEffects.color.WALL_BLUE).startSpeed = -GameManager.SharedInstance().CurGameSpeed + 3;
				players[0].particleEffects.GetParticleSystem(ParticleEffects.effect.DIVING, ParticleEffects.color.WALL_BLUE).startSpeed = -GameManager.SharedInstance().CurGameSpeed + 30;
			}

		}
	}

	void ChangeLane(Swipe.movementDirection movementDirection) {
		// Blocked when not playing, when the player is dead, during the initial boost or while
		// control is blocked.
		if (GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING
			|| !players[0].isAlive
			|| GameManager.SharedInstance().isInitialBoostActive
			|| GameManager.SharedInstance().controlBlocked) {
			return;
		} else {
			// In the tutorial only the change-lane and free-ride phases allow moves; free ride
			// allows any. In change-lane an action must be available; for a player still in
			// involvedPlayer the swipe must match the requested direction, which then clears the
			// action and removes the player, while other players only see the correct lane hint
			// and never move.
			if (GameManager.SharedInstance().isTutorialActive) {

				if (GameManager.SharedInstance().tutorialManager.currentTutorialPhase == TutorialManager.phase.MG4_CHANGE_LANE ||
					GameManager.SharedInstance().tutorialManager.currentTutorialPhase == TutorialManager.phase.MG4_FREE_RIDE) {
					
					if (GameManager.SharedInstance().tutorialManager.currentTutorialPhase != TutorialManager.phase.MG4_FREE_RIDE) {
						if (!GameManager.SharedInstance().tutorialManager.isActionAvailable) {
							return;
						}
						if (GameManager.SharedInstance().tutorialManager.involvedPlayer.Contains(players[0])) {
							bool isExpectedAction = false;
							if (GameManager.SharedInstance().tutorialManager.currentAction == TutorialManager.action.CHANGE_LANE_LEFT &&
								movementDirection == Swipe.movementDirection.LEFT) {
								isExpectedAction = true;
							}
							if (GameManager.SharedInstance().tutorialManager.currentAction == TutorialManager.action.CHANGE_LANE_RIGHT &&
								movementDirection == Swipe.movementDirection.RIGHT) {
								isExpectedAction = true;
							}
							if (isExpectedAction) {
								MG04AnimController.Instance.buzoAnimator.Animator.speed = 1f;

								GameManager.SharedInstance().tutorialManager.involvedPlayer.Remove(players[0]);
								GameManager.SharedInstance().tutorialManager.IncreaseSpeed();
								GameManager.SharedInstance().tutorialManager.currentAction = TutorialManager.action.NONE;
								GameManager.SharedInstance().tutorialManager.isActionAvailable = false;
								UIManager.HideTutorialArrow(players[0].currentLane);
							} else {
								return;
							}
						}
						else {
							if (GameManager.SharedInstance().tutorialManager.currentAction == TutorialManager.action.CHANGE_LANE_LEFT &&
								movementDirection == Swipe.movementDirection.LEFT) {
								UIManager.ShowCorrectLane(true);
							}
							if (GameManager.SharedInstance().tutorialManager.currentAction == TutorialManager.action.CHANGE_LANE_RIGHT &&
								movementDirection == Swipe.movementDirection.RIGHT) {
								UIManager.ShowCorrectLane(false);
							}

							return;
						}
					}
				} else {
					return;
				}
			}
		}
		// Set before picking the lane; the edge-lane returns below clear it again.
		players[0].IsChangingLane = true;

		int rotationMultiplier = 1;
		float movementModifier = 0;
		PlayerController.lane nextLane = PlayerController.lane.NONE;

		switch (movementDirection) {
			case Swipe.movementDirection.LEFT:
				// Swiping left from the left lane does nothing; targets come from MG4LanesX, x for
				// left, y for middle, z for right.
				switch (players[0].currentLane) {
					case PlayerController.lane.LEFT:
						players[0].IsChangingLane = false;
						return;
					case PlayerController.lane.MIDDLE:
						movementModifier = GameManager.SharedInstance().MG4LanesX.x;
						nextLane = PlayerController.lane.LEFT;
						break;
					case PlayerController.lane.RIGHT:
						movementModifier = GameManager.SharedInstance().MG4LanesX.y;
						nextLane = PlayerController.lane.MIDDLE;
						break;
					default:
						return;
				}
				if (!players[0].isJumping) {
					MG04AnimController.Left(GameManager.SharedInstance().IsBoostActive);
				}
				if (!GameManager.SharedInstance().IsBoostActive && !players[0].isJumping) {
					players[0].particleEffects.GetParticleSystem(ParticleEffects.effect.CHANGE_LANE_WATER_LEFT, ParticleEffects.color.WALL_BLUE).Play();
				}

				break;
			case Swipe.movementDirection.RIGHT:
				switch (players[0].currentLane) {
					case PlayerController.lane.LEFT:
						movementModifier = GameManager.SharedInstance().MG4LanesX.y;
						nextLane = PlayerController.lane.MIDDLE;
						break;
					case PlayerController.lane.MIDDLE:
						movementModifier = GameManager.SharedInstance().MG4LanesX.z;
						nextLane = PlayerController.lane.RIGHT;
						break;
					case PlayerController.lane.RIGHT:
						players[0].IsChangingLane = false;
						return;
					default:
						return;
				}
				// Rightward changes tilt the opposite way from leftward ones.
				rotationMultiplier = -1;

				if (!players[0].isJumping) {
					MG04AnimController.Right(GameManager.SharedInstance().IsBoostActive);
				}
				if (!GameManager.SharedInstance().IsBoostActive && !players[0].isJumping) {
					players[0].particleEffects.GetParticleSystem(ParticleEffects.effect.CHANGE_LANE_WATER_RIGHT, ParticleEffects.color.WALL_BLUE).Play();
				}

				break;
		}
		// Only the second lane change within a jump shows the feedback; later ones do not repeat
		// it.
		if (players[0].isJumping) {
			laneChangesWhileJumping++;
			if (laneChangesWhileJumping == 2) {
				UIManager.ShowFeedback(UIManager.PositiveFeedbackType.airChangeTwoLanes);
			}
		}
		bool closeCall = false;
		RaycastHit hit = new RaycastHit();
		if (!GameManager.SharedInstance().isTutorialActive) {
			// Bitmask so the raycast considers only physics layer 11.
			LayerMask layerMask = 1 << 11;
			// Only an Obstacle-tagged hit within closeCallDistance straight ahead is a close call;
			// the tutorial never produces one.
			if (Physics.Raycast(players[0].mTransform.position, players[0].mTransform.forward, out hit, closeCallDistance, layerMask)) {
				if (hit.transform && hit.transform.CompareTag("Obstacle")) {
					closeCall = true;
				}
			}
		}

		float swapTime = 0;
		// Move time is 2.25 over game speed, e.g. 0.15 s at speed 15; the tutorial uses base speed
		// so timing ignores speed changes.
		if (!GameManager.SharedInstance().isTutorialActive) {
			swapTime = 2.25f / GameManager.SharedInstance().CurGameSpeed;
		} else {
			swapTime = 2.25f / GameManager.SharedInstance().BaseGameSpeed;
		}

		if (closeCall) {
			// A close call passes the player and the hit Obstacle component on to the move.
			StartCoroutine(players[0].SimpleMoveXAxis(players[0].mTransform.localPosition.x, movementModifier, swapTime, players[0], hit.transform.GetComponent<Obstacle>(), closeCall));
		} else {
			StartCoroutine(players[0].SimpleMoveXAxis(players[0].mTransform.localPosition.x, movementModifier, swapTime, null, null, false));
		}
		
		if (players[0].isJumping) {
			// Past a quarter of the current jump animation the tilt is halved and reversed.
			if (MG04AnimController.Instance.buzoAnimator.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.25f) {
				rotationMultiplier *= -1;
				curChangeLaneRotAngle = changeLaneRotAngle / 2;
			} else {
				curChangeLaneRotAngle = changeLaneRotAngle;
			}

			StartCoroutine(RotatePlayer(players[0].transform, curChangeLaneRotAngle * rotationMultiplier, axis.Z));
		}
		// Lane, sound and the lane-change statistic update only after the move has started.
		players[0].currentLane = nextLane;
		players[0].audioPlayer.ChangeLane();

		GameManager.SharedInstance().collectableManager.AddValue(CollectableManager.statType.LANE_CHANGES, 1);
	}

	public override void OnEnable () {
		base.OnEnable();
	}

	public override void OnSwipeRight() {
		base.OnSwipeRight();
		if (isIntroPlaying
			|| !players[0].isAlive) {
			return;
		}
		// A swipe toward the edge from the right lane is dropped before reaching ChangeLane.
		if (players[0].currentLane == PlayerController.lane.RIGHT) {
			return;
		}
		ChangeLane(Swipe.movementDirection.RIGHT);
	}

	public override void OnSwipeLeft() {
		base.OnSwipeLeft();
		if (isIntroPlaying
			|| !players[0].isAlive) {
			return;
		}
		if (players[0].currentLane == PlayerController.lane.LEFT) {
			return;
		}
		ChangeLane(Swipe.movementDirection.LEFT);
	}

	public override void OnSwipeUp() {
		base.OnSwipeUp();
		if (isIntroPlaying
			|| inBoost
			|| !players[0].isAlive) {
			return;
		}

		// Jumping needs jumps enabled and the player not already in the air.
		if (isJumpActive && !players[0].isJumping) {
			players[0].Jump();
		}
	}

	public override void OnSwipeDown() {
		base.OnSwipeDown();
		if (isIntroPlaying
			|| inBoost
			|| !players[0].isAlive) {
			return;
		}
		// Dive target follows the tide: diveDepth 3 with tidePos 0.5 gives 3.5.
		if (!players[0].isCrouching) {
			players[0].Dive(diveDepth + AmbientManager.Instance.tidePos);
		}
	}
}
