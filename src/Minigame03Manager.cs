/*
 * Runs a three-lane minigame where the player draws a gesture matching the shape on the wall
 * ahead, then passes through or crashes into it. OnShapeSucceeded checks the gesture against the
 * first entry of wallShapes, records a score, makes that wall's collider a trigger and doubles
 * time scale. WallThrough then removes the entry, restores time scale and schedules AirLanding,
 * while HitAgainstWall plays the crash pose and suspends gravity. ResetGame and ReviveGame cancel
 * the same three pending Invoke calls so a delayed landing, fall or gesture unlock cannot fire
 * into a new run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Minigame03Manager : MinigameManager {

	public Transform characterHolder;
	public TrailRenderer trail;
	public Camera trailCamera;

	public bool isGestureActive;
	public float penaltyTime;
	public LayerMask layerMask;
	public Material trailMat, trailMatBad;

	public Animator[] sharks;

	/// <summary>
	/// Assigned only through the WallTrack setter; ReviveGame reads its first end to place the run
	/// after a crash.
	/// </summary>
	private Track wallTrack;
	/// <summary>
	/// Wall last crashed into, kept so ReviveGame can restart at that wall's track; cleared once
	/// used.
	/// </summary>
	private Shape hitShape;
	private Ray ray;
	public Transform landing;
	private PlayerController.lane landingLane;
	/// <summary>
	/// Best match score for the current wall on a 0 to 100 scale; only a positive value lets
	/// WallThrough call SetCoinPath.
	/// </summary>
	private float lastScore;
	/// <summary>
	/// When true outside the tutorial, a correct gesture no longer turns the wall collider into a
	/// trigger.
	/// </summary>
	private bool jumpedOnATrollTrampoline;

	public float fallSpeedAfterHit = 1f;

	private List<Shape> shapeObstacles = new List<Shape>();
	/// <summary>
	/// Walls awaiting a gesture: index 0 is the one gestures are checked against and the one
	/// WallThrough removes.
	/// </summary>
	public List<Shape> wallShapes = new List<Shape>();
	public List<Shape> WallShapes { get { return wallShapes; } }

	public bool JumpedOnATrollTrampoline { set { jumpedOnATrollTrampoline = value;	} }

	/// <summary>
	/// Pose name taken from the matched wall's name, starting as RUN and reset to it by ResetGame.
	/// </summary>
	private string shapeToPerform = "RUN";

	public string ShapeToPerform { get{ return shapeToPerform; } set{ shapeToPerform = value; } }

	/// <summary>
	/// Appended to the shape name of reversed walls when matching gestures, and to some pose names.
	/// </summary>
	private string suffix = "MIRROR";

	public Track WallTrack{ set { wallTrack = value; } }

	public void SetWall(Shape newShape) {
	}

	public override void ResetGame (bool resetPlayerPos = true) {
		base.ResetGame(resetPlayerPos);

		// Without these, a delayed landing, fall or gesture unlock from the previous run could
		// fire after the reset.
		CancelInvoke("AirLanding");
		CancelInvoke("EnableGestures");
		CancelInvoke("FallAfterHit");

		for (int i = 0; i < shapeObstacles.Count; i++) {
			if (shapeObstacles[i].gameObject.activeSelf) {
				shapeObstacles[i].gameObject.SetActive(false);
			}
		}
		wallShapes.Clear();

		Time.timeScale = 1;
		GameManager.SharedInstance().IsGravityActive = true;
		isChangeLaneActive = true;
		players[0].currentLane = PlayerController.lane.MIDDLE;

		// The previous pose is passed to SetPose before shapeToPerform returns to RUN, the same
		// order OnShapeSucceeded and AirLanding use.
		MG03AnimController.SetPose(shapeToPerform);
		shapeToPerform = "RUN";
		MG03AnimController.Reset(true);

		lastScore = 0;
		isGestureActive = false;
		trail.material = trailMat;
		trail.enabled = false;

		// Parks the shark group below the scene with animators off; SendSharks brings it up beside
		// the player.
		sharks[0].transform.parent.localPosition = new Vector3(0, -15f, 0);
		for (int i = 0; i < sharks.Length; i++) {
			sharks[i].enabled = false;
		}

		players[0].ResetPlayer();
		characterHolder.localEulerAngles = Vector3.zero;
	}

	public override void ReviveGame() {
		base.ReviveGame();

		CancelInvoke("AirLanding");
		CancelInvoke("EnableGestures");
		CancelInvoke("FallAfterHit");
		lastScore = 0;
		isGestureActive = false;
		trail.material = trailMat;
		trail.enabled = false;
		StopAllCoroutines ();
		players[0].stopSwapAir = true;
		// After a crash the run restarts at the first end of that wall's track, otherwise at the
		// level's first track; both references are then cleared so a later revive does not reuse
		// them.
		if (hitShape) {
			hitShape.SendMessageUpwards("GetTrack", SendMessageOptions.DontRequireReceiver);
			transform.position = new Vector3(transform.position.x, transform.position.y, wallTrack.ends[0].position.z);
			hitShape = null;
			wallTrack = null;
		} else {
			transform.position = new Vector3(transform.position.x, transform.position.y, GameManager.SharedInstance().levelManager.trackList[0].mTransform.position.z);
		}
		GameManager.SharedInstance().IsGravityActive = true;
		isChangeLaneActive = true;

		MG03AnimController.Reset(true);

		players[0].mTransform.localPosition = playerInitialPos[0];
		players[0].ResetPlayer();
		characterHolder.localEulerAngles = Vector3.zero;

		players[0].currentLane = PlayerController.lane.MIDDLE;
		players[0].RevivePlayer();
	}

	public void WallThrough(Shape shape) {
		if (GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING) {
			return;
		}
		// Outside the tutorial a golden trampoline sets a full score of 100 whatever the gesture
		// scored.
		if (!GameManager.SharedInstance().isTutorialActive && GameManager.SharedInstance().LastTrampoline.IsGolden) {
			lastScore = 100f;
		}
		if (lastScore > 0) {
			shape.SendMessageUpwards("GetTrack", SendMessageOptions.DontRequireReceiver);
			if (!GameManager.SharedInstance().isTutorialActive) {
				SetCoinPath (lastScore, shape.rewardThreshold);
			}
		}
		Time.timeScale = 1;
		// The reward part above runs for any wall, but queue and gesture state change only for
		// queued walls; RemoveAt(0) drops the front entry, the one OnShapeSucceeded matched.
		if (!wallShapes.Contains(shape)) {
			return;
		}
		wallShapes.RemoveAt(0);
		lastScore = 0;
		MG03AnimController.CancelInvokeMethod("FallAfterHit");
		trail.enabled = false;
		isGestureActive = false;
		isChangeLaneActive = true;

		Invoke("AirLanding", 0);

		// For a side landing the lateral move is timed to end on arrival: z distance over game
		// speed, e.g. 12 units at speed 20 gives 0.6 s; player coroutines are stopped so an
		// earlier lane move cannot run alongside.
		if (landingLane != PlayerController.lane.MIDDLE) {
			float swapTime = (landing.position.z - players[0].transform.position.z) / GameManager.SharedInstance().CurGameSpeed;
			players[0].StopAllCoroutines();
			StartCoroutine(players[0].SwapLaneInAir(landing.localPosition.x, swapTime, landingLane));
		}
	}

	/// <summary>
	/// Stores the landing target and lane that WallThrough reads when the wall is passed.
	/// </summary>
	public void SetLandingParameters(Transform ending, PlayerController.lane lane) {
		landing = ending;
		landingLane = lane;
	}

	/// <summary>
	/// Reached through Invoke after penaltyTime from OnShapeFailed; a dead player gets no gestures
	/// back.
	/// </summary>
	public void EnableGestures() {
		if (players[0].isAlive) {
			trail.material = trailMat;
			isGestureActive = true;
			trail.enabled = true;
		}
	}

	public void FallAfterHit() {
		MG03AnimController.SetPose("HIT_FALL", true);
	}

	public void HitAgainstWall(Shape shape) {
		ParticleEffects.color color = ParticleEffects.color.WALL_BLUE;
		// Walls whose name starts with H get red collision particles, all others blue.
		if (shape.name.Substring(0, 1) == "H") {
			color = ParticleEffects.color.WALL_RED;
		}

		hitShape = shape;

		players[0].moveDirection = Vector3.zero;
		shape.SendMessageUpwards("GetTrack", SendMessageOptions.DontRequireReceiver);

		if (wallTrack && wallTrack.plane && wallTrack.plane.isSpawned) {
			wallTrack.plane.Activate(true);
		}

		isGestureActive = false;
		trail.material = trailMat;
		trail.enabled = false;
		ParticleSystem particles = players[0].ParticleEffects.GetParticleSystem(ParticleEffects.effect.WALL_COLLISION, color);
		particles.transform.position = players[0].transform.position + new Vector3(0, 1.5f, -0.5f);
		particles.transform.rotation = Quaternion.Euler(new Vector3(0, 180f, 0));
		particles.Play(true);

		MG03AnimController.SetPose("HIT");
		// The fall pose follows one second after the hit unless a reset or revive cancels it
		// first.
		Invoke("FallAfterHit", 1f);

		// Gravity stays off until ResetGame or ReviveGame turns it back on.
		GameManager.SharedInstance().IsGravityActive = false;
	}


	public void SendSharks() {
		// Places the shark group's parent 5 units ahead of the player at a fixed height, then
		// restarts every shark's JUMP animation from its first frame.
		sharks[0].transform.parent.localPosition = new Vector3(players[0].mTransform.localPosition.x, -2.5f, players[0].mTransform.localPosition.z + 5f);
		for (int i = 0; i < sharks.Length; i++) {
			sharks[i].enabled = true;
			sharks[i].Play("JUMP", 0, 0f);
		}
	}

	private void SetCoinPath(float score, float threshold) {
		if (!wallTrack) {
			return;
		}
	}

	/// <summary>
	/// Moves one lane per swipe with target x from MG1LanesX (x left, y middle, z right); a swipe
	/// outward from an edge lane leaves nextLane as NONE and returns without moving. A switch
	/// animation already playing is restarted from frame 0 so repeated swipes replay it.
	/// </summary>
	void ChangeLane(Swipe.movementDirection movementDirection) {
		if (GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING
			|| GameManager.SharedInstance().currentMinigameType != GameManager.minigameType.MINIGAME03
			|| !isChangeLaneActive) {
			return;
		}

		float movementModifier = 0;
		PlayerController.lane nextLane = PlayerController.lane.NONE;

		if (movementDirection == Swipe.movementDirection.LEFT) {
			switch (players[0].currentLane) {
				case PlayerController.lane.RIGHT:
					movementModifier = GameManager.SharedInstance().MG1LanesX.y;
					nextLane = PlayerController.lane.MIDDLE;
					break;
				case PlayerController.lane.MIDDLE:
					movementModifier = GameManager.SharedInstance().MG1LanesX.x;
					nextLane = PlayerController.lane.LEFT;
					break;
			}
			if (players[0].IsGrounded) {
				if (MG03AnimController.Instance.buzoAnimator.Animator.GetCurrentAnimatorStateInfo(0).IsName("SWITCH_LEFT")) {
					MG03AnimController.Instance.buzoAnimator.Animator.Play("SWITCH_LEFT", 0, 0.0f);
				} else {
					MG03AnimController.SetPose ("CHANGE_LEFT");
				}
			}
		} else if (movementDirection == Swipe.movementDirection.RIGHT) {
			switch (players[0].currentLane) {
				case PlayerController.lane.LEFT:
					movementModifier = GameManager.SharedInstance().MG1LanesX.y;
					nextLane = PlayerController.lane.MIDDLE;
					break;
				case PlayerController.lane.MIDDLE:
					movementModifier = GameManager.SharedInstance().MG1LanesX.z;
					nextLane = PlayerController.lane.RIGHT;
					break;
			}
			if (players[0].IsGrounded) {
				if (MG03AnimController.Instance.buzoAnimator.Animator.GetCurrentAnimatorStateInfo(0).IsName("SWITCH_RIGHT")) {
					MG03AnimController.Instance.buzoAnimator.Animator.Play("SWITCH_RIGHT", 0, 0.0f);
				} else {
					MG03AnimController.SetPose ("CHANGE_RIGHT");
				}
			}
		}
		if (nextLane == PlayerController.lane.NONE) {
			return;
		}
		players[0].IsChangingLane = true;

		players[0].currentLane = nextLane;
		players[0].stopSwapAir = true;
		// Move time is 3.75 divided by game speed, e.g. 0.25 s at speed 15.
		StartCoroutine(players[0].SimpleMoveXAxis(players[0].mTransform.localPosition.x, movementModifier, 3.75f / GameManager.SharedInstance().CurGameSpeed, null, null, false));
	}

	void AirLanding() {
		MG03AnimController.SetPose(shapeToPerform);
		MG03AnimController.SetPose("AIR_LANDING");
		// Clears the 180 degree turn that OnShapeSucceeded applies for some reversed walls.
		characterHolder.localEulerAngles = Vector3.zero;
	}

	public override void OnSwipeRight() {
		base.OnSwipeRight();
		ChangeLane(Swipe.movementDirection.RIGHT);
	}

	public override void OnSwipeLeft() {
		base.OnSwipeLeft();
		ChangeLane(Swipe.movementDirection.LEFT);
	}

	public void OnShapeSucceeded(string gestureName, float matchScore) {
		if (!isGestureActive
			|| !players[0].isAlive
		) {
			return;
		}
		if (wallShapes.Count > 0) {
			// The expected gesture is the wall's shape in upper case, plus the suffix when the
			// wall is reversed.
			if (wallShapes[0].currentShape.ToString().ToUpper() + (wallShapes[0].isReverse ? suffix : string.Empty) == gestureName) {
				// Keeps the best score across attempts on the same wall; matchScore 0.8 gives 80.
				lastScore = Mathf.Max(lastScore, matchScore * 100);
				if (!jumpedOnATrollTrampoline || GameManager.SharedInstance().isTutorialActive) {
					wallShapes[0].SetColliderTrigger(true);
				}
				MG03AnimController.SetPose(shapeToPerform);

				// Pose is the second underscore-separated part of the wall name; a name without an
				// underscore throws here.
				shapeToPerform = wallShapes[0].name.Split(new char[]{'_'})[1];

				// Reversed walls either take a mirrored pose or turn the character around, which
				// AirLanding undoes.
				if (wallShapes[0].isReverse) {
					if (wallShapes[0].name.Substring(2) == "ONE" || wallShapes[0].name.Substring(2) == "TETRIS") {
						shapeToPerform += suffix;
					} else {
						characterHolder.localEulerAngles = new Vector3(0, 180f, 0);
					}
				}

				MG03AnimController.SetPose(shapeToPerform, true);

				// Time runs at double speed while passing the wall; WallThrough and ResetGame set
				// it back to 1.
				Time.timeScale = 2;
				isGestureActive = false;
				trail.enabled = false;
				GameManager.SharedInstance().SmoothCamera.SetMode((SmoothCamera.mode) GameManager.SharedInstance().currentMinigameType);
			}
		}
	}

	public void OnShapeFailed() {
		// Ignored while gestures are off, so failures during a penalty never queue further
		// EnableGestures calls.
		if (!isGestureActive
		) {
			return;
		}
		trail.material = trailMatBad;
		isGestureActive = false;
		Invoke("EnableGestures", penaltyTime);
	}
}
