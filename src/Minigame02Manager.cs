using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

//--------------------------------------------------------------------
/// <summary>
/// Manages the third person gameplay.
/// </summary>
//--------------------------------------------------------------------
public class Minigame02Manager : MinigameManager
{

    public enum Axis
    {
        FRONT,
        RIGHT,
        LEFT,
        BACK
    }

    [HideInInspector]
    public Powerup boost;

    public Vector3 crouchColliderCenter;

    public Vector3 crouchColliderSize;

    public float closeCallTriggerYSize;

    public float closeCallTriggerYSizeCrouch;

    public float closeCallTriggerYPos;

    public float closeCallTriggerYPosCrouch;

    /// <summary>
    /// Current axis towards which the 
    /// player is currently runnning.
    /// </summary>
    public Axis currentAxis;

    /// <summary>
    /// True if the player died against 
    /// an obstacle when currentll runnning on 
    /// an 'T' track, false if not.
    /// </summary>
    public bool diedAgainstT = false;

    /// <summary>
    /// Record the time that it took to complete the turn distance
    /// </summary>
    private float newTime;
    
    /// <summary>
    /// Timer to track the rotation progress
    /// </summary>
    private float curTime;

    /// <summary>
    /// Remembers the offet of the lane
    /// </summary>
    private float laneOffset;

    /// <summary>
    /// Track with inverted lane,
    /// needed to know where should the 
    /// player rotate
    /// </summary>
    internal Track TtrackPivot;

    /// <summary>
    /// Time to round all the way around on the track.
    /// </summary>
    private float time = 1.0f;

    /// <summary>
    /// True if the lateral swiping action is
    /// currently active, false if not.
    /// </summary>
    private bool isLateralSwipeActive = false;

    /// <summary>
    /// Angle corresponding to the current 
    /// axis during rotation.
    /// </summary>
    private float rotationAngle;

    /// <summary>
    /// True if the player has rotated
    /// towards a different axis, false if not.
    /// </summary>
    internal bool hasRotated = false;

    /// <summary>
    /// True if the player is currently rotating
    /// to a different axis, false if not.
    /// </summary>
    internal bool isRotating = false;

    /// <summary>
    /// True if the rotation state is currently
    /// active, false if not.
    /// </summary>
    internal bool canRotate = false;

    /// <summary>
    /// List of allowed directions on T tracks
    /// </summary>
    internal List<PlayerController.turn> allowedDirections = new List<PlayerController.turn>();
    /// <summary>
    /// A side swipe made mid-jump is stored here instead of starting the turn animation. It is
    /// cleared when a turn completes, on reset and on revive.
    /// </summary>
    internal PlayerController.turn turnWhenGrounded = PlayerController.turn.NONE;

    /// <summary>
    /// Activates the lateral swiping action
    /// which will be detected in the event
    /// OnSwipe.
    /// </summary>
    public void ActivateSwipe()
    {
        // Lateral swipes count only inside this window. The 90 passed to the swipe detector is
        // undone by passing 0 in DeactivateSwipe, ResetGame and ReviveGame.
        isLateralSwipeActive = true;
        MG02AnimController.canTurn = true;
        Swipe.SetSwipeAngleMG2(90.0f);
    }

    /// <summary>
    /// Deactivates the lateral swiping action
    /// which will be NOT detected in the event
    /// OnSwipe.
    /// </summary>
    public void DeactivateSwipe()
    {
        isLateralSwipeActive = false;
        MG02AnimController.canTurn = false;
        Swipe.SetSwipeAngleMG2(0.0f);

        // Jump and crouch stay off while the swipe window closes before a turn has finished. They
        // come back only once hasRotated is set.
        if (!hasRotated)
        {
            players[0].canJump = false;
            players[0].canCrouch = false;
        }
        else
        {
            players[0].canJump = true;
            players[0].canCrouch = true;
        }
    }

    /// <summary>
    /// Event called when the game is reset.
    /// </summary>
    public override void ResetGame(bool resetPlayerPos = true)
    {
        // The base reset runs first, and the fields here are set after it, so this minigame's
        // state is what remains.
        base.ResetGame(resetPlayerPos);

        //If there was boost, end it
        if (boost)
            boost.EndEffect();
    
        //Remove any T track pivots
        GameManager.SharedInstance().coinPath.SetPivot(null);

        //Reset player
        players[0].ResetPlayer(true, false);

        //Reset to initial state
        currentAxis = Axis.FRONT;
        isRotating = false;
        hasRotated = false;
        canRotate = false;
        diedAgainstT = false;

        //Reset variables
        curTime = 0;
        turnWhenGrounded = PlayerController.turn.NONE;
        players[0].currentTurnDirection = PlayerController.turn.NONE;
        allowedDirections.Clear();

        //Reset rotations
        players[0].mTransform.localPosition = new Vector3(players[0].mTransform.localPosition.x, minigameReferenceHeight, players[0].mTransform.localPosition.z);

        // The rider and the accelerometer holder are both zeroed so the next run starts facing
        // FRONT, matching currentAxis.
        players[0].mTransform.localEulerAngles = Vector3.zero;
        players[0].Accelerometer.holder.localEulerAngles = Vector3.zero;

        // This is the shadow's default scale. ReviveGame uses the same value.
        players[0].shadow.localScale = new Vector3(1.25f, 4.6f, 1.25f);
        currentAxis = Axis.FRONT;
        //Reset Swipe settings
        Swipe.SetSwipeAngleMG2(0.0f);

        //Reset event
        SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);

        //Calibrate on game start
        players[0].SendMessage("Calibrate", SendMessageOptions.DontRequireReceiver);

        //Re-enable accelerometer
        players[0].Accelerometer.ToggleAccelerometer(true);

        //Reset ambient
        if (AmbientManager.Instance.currentSkybox)
        {
            // The skybox's own yaw is saved and restored after the ambient is zeroed, so clearing
            // the parent does not move the sky the player last saw.
            float skyboxYaw = AmbientManager.Instance.currentSkybox.localEulerAngles.y;
            GameManager.SharedInstance().ambient.localEulerAngles = Vector3.zero;
            AmbientManager.Instance.currentSkybox.localEulerAngles = new Vector3(0, skyboxYaw, 0);

        }

        // The intro animation is skipped only when GameManager says so. Revive always skips it.
        MG02AnimController.Reset(GameManager.SharedInstance().skipIntro);

    }

    /// <summary>
    /// Event called when revived.
    /// </summary>
    public override void ReviveGame()
    {
        base.ReviveGame();

        // A stopped pull toward the T pivot ensures a revive does not keep drawing the rider
        // toward an old junction, and a turn stored mid-jump is dropped.
        curTime = 0;
        turnWhenGrounded = PlayerController.turn.NONE;

        //Remove any T track pivots
        GameManager.SharedInstance().coinPath.SetPivot(null);

        //Remove every previous allowed direction
        allowedDirections.Clear();

        //Set to false
        for (int i = 0; i < GameManager.SharedInstance().levelManager.trackList.Count; i++)
        {
            // Every T track in the list is marked not turned, so junctions can trigger a turn
            // again after revive.
            if (GameManager.SharedInstance().levelManager.trackList[i].special == Track.trackSpecial.T)
            {
                GameManager.SharedInstance().levelManager.trackList[i].hasRotated = false;
            }
        }

        //To ease the player's struggle bring him back if he died on the T track
        if (diedAgainstT)
        {
            Debug.Log("trltrltkrltk");
            // After dying at a T, the manager is moved 20 units back along the rider's forward
            // direction to give room before the junction.
            mTransform.position -= 20.0f * players[0].mTransform.forward;
            diedAgainstT = false;
        }

        //Reset rotation state
        isRotating = false;
        // The rotation flags are cleared before RevivePlayer, so the revived rider does not resume
        // a half-finished turn.
        hasRotated = false;
        canRotate = false;

        //Revive player
        players[0].RevivePlayer();

        //Reset event
        SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);

        //Enable accelerometer
        players[0].Accelerometer.ToggleAccelerometer(true);

        //Reset shadows
        players[0].shadow.localPosition = Vector3.zero;
        //Shadow rotation needs to be the same as what Accelerometerholder would be if Shadow wasn't a child
        players[0].Accelerometer.holder.localEulerAngles = Vector3.zero;
        players[0].shadow.localScale = new Vector3(1.25f, 4.6f, 1.25f);
        players[0].currentTurnDirection = PlayerController.turn.NONE;
        //Reset Swipe settings
        Swipe.SetSwipeAngleMG2(0.0f);
        MG02AnimController.Reset(true);
    }

    /// <summary>
    /// Rotates the the environment towards 
    /// the next axis to follow (right or left).
    /// </summary>
    /// <param name="angle">
    /// New angle the forward vector of the player 
    /// must assume (90 for right, -90 for left).
    /// </param>
    public void Rotate(float angle)
    {
        //Rotate to the next axis
        rotationAngle = angle + players[0].mTransform.localEulerAngles.y;
        canRotate = true;

        //Tracking the rotation progress
        newTime = time / GameManager.SharedInstance().CurGameSpeed;
        curTime = time;
       
        //Remembers the offet of the lane
        //Needed to position the player correctly after the rorattion
        switch (currentAxis)
        {
            case Axis.FRONT:
                // The rider's sideways coordinate is stored as a signed lane offset relative to
                // the current axis. RIGHT and BACK negate it so that the same offset means the
                // same side of the track after any turn.
                laneOffset = players[0].mTransform.localPosition.x;
                break;
            case Axis.RIGHT:
                laneOffset = -players[0].mTransform.localPosition.z;
                break;
            case Axis.LEFT:
                laneOffset = players[0].mTransform.localPosition.z;
                break;
            case Axis.BACK:
                laneOffset = -players[0].mTransform.localPosition.x;
                break;
        }

        // Clockwise turns, given as 90 or -270, step the axis FRONT→RIGHT→BACK→LEFT. Any angle
        // other than these four values leaves currentAxis unchanged while the rotation still runs.
        if (angle == 90 || angle == -270)
        {
            switch (currentAxis)
            {
                case Axis.FRONT:
                    currentAxis = Axis.RIGHT;
                    break;
                case Axis.RIGHT:
                    currentAxis = Axis.BACK;
                    break;
                case Axis.LEFT:
                    currentAxis = Axis.FRONT;
                    break;
                case Axis.BACK:
                    currentAxis = Axis.LEFT;
                    break;
            }
        }
        else if (angle == 270 || angle == -90)
        {
            // Counter-clockwise turns, given as 270 or -90, step the axis in the opposite order.
            switch (currentAxis)
            {
                case Axis.FRONT:
                    currentAxis = Axis.LEFT;
                    break;
                case Axis.RIGHT:
                    currentAxis = Axis.FRONT;
                    break;
                case Axis.LEFT:
                    currentAxis = Axis.BACK;
                    break;
                case Axis.BACK:
                    currentAxis = Axis.RIGHT;
                    break;
            }
        }
    }

    /// <summary>
    /// Indicates to the Rotation Manager that has hasn't 
    /// rotated yet.
    /// </summary>
    public void RotationReset()
    {
        hasRotated = false;
    }

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        mTransform = transform;

        //Reset event
        SendMessage("Initialize", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Start is called before the first frame update;
    /// disables this manager outside its minigame.
    /// </summary>
    public void Start()
    {
        // Outside MINIGAME02 the whole object is disabled, so its Update and swipe handlers never
        // run.
        if (GameManager.SharedInstance().currentMinigameType != GameManager.minigameType.MINIGAME02)
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    public void Update()
    {
        // Movement and turning advance only while MINIGAME02 is playing. A paused game keeps its
        // rotation state as it is.
        if (GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME02 &&
            GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING)
        {
            if (canRotate)
            {
                isRotating = true;

                float turnSign;

                // The sign picks the shorter-looking direction by comparing raw Euler values. It
                // is taken before rotationAngle is wrapped into 0..360, so a target of -90 from a
                // heading of 0 gives -1 and the rider turns left.
                if (rotationAngle < players[0].mTransform.localEulerAngles.y)
                    turnSign = -1.0f;
                else
                    turnSign = 1.0f;

                /// If the rotation angle is smaller than zero,
                /// increment by 360 so the if-statement below doesn't fail.
                if (rotationAngle < 0)
                    rotationAngle += 360;

                // The turn keeps going until the heading is within 10 degrees of the target. Then
                // the else branch snaps it exactly. Without this tolerance, frame-sized steps
                // could overshoot and never land on the exact angle.
                if (players[0].mTransform.localEulerAngles.y > rotationAngle + 10f || players[0].mTransform.localEulerAngles.y < rotationAngle - 10f)
                {
                    // The step in degrees per frame is the game speed, clamped to 0..30, times
                    // trackRotationFactor times deltaTime. For example, at speed 40 (clamped to
                    // 30), a factor of 3 and a 0.02 s frame, each step is 1.8 degrees. A speed of
                    // 0 stalls the turn.
                    players[0].mTransform.Rotate(players[0].mTransform.up, turnSign * Mathf.Clamp(GameManager.SharedInstance().CurGameSpeed, 0, 30) * GameManager.SharedInstance().trackRotationFactor * Time.deltaTime, Space.Self);

                    // The ambient turns by the same amount as the rider so the scenery stays
                    // aligned with the new heading.
                    GameManager.SharedInstance().ambient.Rotate(Vector3.up, turnSign * Mathf.Clamp(GameManager.SharedInstance().CurGameSpeed, 0, 30) * GameManager.SharedInstance().trackRotationFactor * Time.deltaTime, Space.Self);
                    // The skybox turns the opposite way from the ambient. Since it sits under the
                    // ambient, the two cancel and the sky looks fixed while the world turns. Keep
                    // both sign changes together.
                    AmbientManager.Instance.currentSkybox.Rotate(Vector3.up, -turnSign * Mathf.Clamp(GameManager.SharedInstance().CurGameSpeed, 0, 30) * GameManager.SharedInstance().trackRotationFactor * Time.deltaTime, Space.Self);

                    MG02AnimController.StraightBicycle();
                }
                else
                {
                    // This is the end-of-turn branch. It runs once per turn because canRotate is
                    // cleared here.
                    isRotating = false;
                    canRotate = false;
                    hasRotated = true;

                    //Call this here so it doesn't repeat multiple times during the rotation
                    if (GameManager.SharedInstance().levelManager.twoSwitch)
                    {
                        GameManager.SharedInstance().levelManager.twoSwitch = false;
                        GameManager.SharedInstance().levelManager.ClearForcedTrack();
                    }

                    turnWhenGrounded = PlayerController.turn.NONE;
                    allowedDirections.Clear();

                    // Both rider and ambient are set exactly to the target, which removes the up
                    // to 10 degrees of leftover error from the tolerance check.
                    players[0].mTransform.localEulerAngles = new Vector3(0, rotationAngle, 0);
                    GameManager.SharedInstance().ambient.localEulerAngles = new Vector3(0, rotationAngle, 0);
                    

                    // DeactivateSwipe sees hasRotated true here, so jump and crouch come back on.
                    // The two lines below set them again explicitly.
                    DeactivateSwipe();
                    players[0].canJump = true;
                    players[0].canCrouch = true;

                    //Re-enable accelerometer
                    players[0].Accelerometer.ToggleAccelerometer(true);
                    // The accelerometer is toggled on now, and EnableAccelerometer runs again one
                    // second later, so tilt input settles after the heading has snapped.
                    players[0].Accelerometer.Invoke("EnableAccelerometer", 1.0f);
                    Accelerometer.Instance.sensitivity = Accelerometer.Instance.lastSensitivity;
                    Accelerometer.Instance.lastSensitivity = 0;

                    // The saved lane offset is put back on the axis that now runs sideways, and
                    // the forward coordinate is zeroed. This is the inverse of the mapping in
                    // Rotate. For example, a rider at x = 1.5 on FRONT who turns right ends at z =
                    // -1.5 on RIGHT.
                    switch (currentAxis)
                    {
                        case Axis.FRONT:
                            players[0].mTransform.localPosition = new Vector3(laneOffset, players[0].mTransform.localPosition.y, 0);
                            break;
                        case Axis.RIGHT:
                            players[0].mTransform.localPosition = new Vector3(0, players[0].mTransform.localPosition.y, -laneOffset);
                            break;
                        case Axis.LEFT:
                            players[0].mTransform.localPosition = new Vector3(0, players[0].mTransform.localPosition.y, laneOffset);
                            break;
                        case Axis.BACK:
                            players[0].mTransform.localPosition = new Vector3(-laneOffset, players[0].mTransform.localPosition.y, 0);
                            break;
                    }

                    //Spawn a new path
                    if (GameManager.SharedInstance().levelManager.trackList.Count < GameManager.SharedInstance().levelManager.maxNumTracks)
                    {
                        for (int i = 0; i < GameManager.SharedInstance().levelManager.openEnds.Count; i++)
                        {
                            GameManager.SharedInstance().levelManager.AddNewTrack(GameManager.SharedInstance().levelManager.openEnds[i], UnityEngine.Random.value < GameManager.SharedInstance().levelManager.hardTrackProc ? Track.trackDifficulty.HARD : Track.trackDifficulty.EASY);
                        }
                    }         
                }
            }
            else
            {
                // The manager moves along the rider's forward direction only when not turning, so
                // the rider does not drift during the rotation.
                if (move)
                    mTransform.Translate(players[0].mTransform.forward * GameManager.SharedInstance().CurGameSpeed * Time.deltaTime, Space.Self);
            }

            // curTime starts at time (1.0) and drops by deltaTime / newTime each frame. For
            // example, at speed 20, newTime = 0.05, so a 0.016 s frame removes 0.32 and the pull
            // ends in about four frames. During that time the manager is pulled toward the T-track
            // pivot and the camera is centred on x.
            if (curTime > 0)
            {
                // TtrackPivot must be set before Rotate starts this pull. When deltaTime / newTime
                // exceeds 1, Lerp clamps it to 1 and the manager jumps straight to the pivot.
                mTransform.position = Vector3.Lerp(mTransform.position, TtrackPivot.mTransform.position, Time.deltaTime / newTime);
                GameManager.SharedInstance().SmoothCamera.mTransform.localPosition = new Vector3(Mathf.Lerp(GameManager.SharedInstance().SmoothCamera.mTransform.localPosition.x, 0, Time.deltaTime / newTime), GameManager.SharedInstance().SmoothCamera.mTransform.localPosition.y, GameManager.SharedInstance().SmoothCamera.mTransform.localPosition.z);
                curTime -= Time.deltaTime / newTime;

                // Below 0.05, the Lerp would only creep closer, so position and camera x are
                // snapped to their final values.
                if (curTime < 0.05f)
                {
                    mTransform.position = TtrackPivot.mTransform.position;
                    GameManager.SharedInstance().SmoothCamera.mTransform.localPosition = new Vector3(0, GameManager.SharedInstance().SmoothCamera.mTransform.localPosition.y, GameManager.SharedInstance().SmoothCamera.mTransform.localPosition.z);
                }
            }
        }
    }

    /// <summary>
    /// This function is called when the object becomes enabled and active.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
    }

    /// <summary>
    /// Event called when swipe to the right 
    /// breaks the threshold.
    /// </summary>
    public override void OnSwipeRight()
    {
        base.OnSwipeRight();

        //If the player may turn to this side, start the turn
        if (isLateralSwipeActive && allowedDirections.Contains(PlayerController.turn.RIGHT))
        {
            players[0].currentTurnDirection = PlayerController.turn.RIGHT;

            // While a boost is active, the direction is recorded but no animation is started here.
            if (!GameManager.SharedInstance().IsBoostActive)
            {
                if (GameManager.SharedInstance().isTutorialActive)
                {
                    // In the tutorial, swipes before the turn action is offered are ignored,
                    // except during free ride.
                    if (!GameManager.SharedInstance().tutorialManager.isActionAvailable && GameManager.SharedInstance().tutorialManager.currentTutorialPhase != TutorialManager.phase.MG2_FREE_RIDE)
                        return;
                    
                    if (GameManager.SharedInstance().tutorialManager.currentTutorialPhase == TutorialManager.phase.MG2_T_TRACKS || GameManager.SharedInstance().tutorialManager.currentTutorialPhase == TutorialManager.phase.MG2_FREE_RIDE)
                    {
                        // Each player in involvedPlayer must turn. The speed increase and action
                        // reset happen only when the last one is removed.
                        if (GameManager.SharedInstance().tutorialManager.involvedPlayer.Contains(players[0]))
                        {
                            bool couldTurn = false;
                            if (GameManager.SharedInstance().tutorialManager.currentAction == TutorialManager.action.TURN_AT_A_T || GameManager.SharedInstance().tutorialManager.currentTutorialPhase == TutorialManager.phase.MG2_FREE_RIDE)
                                couldTurn = true;

                            // A swipe that matches an animation already in the RIGHT state also
                            // counts. ActivateStopping is delayed 0.5 s while dontStopMeNow blocks
                            // an early stop.
                            if (MG02AnimController.Instance.currentState == MG02AnimController.animState.RIGHT)
                            {
                                UIManager.HideTutorialTurn();
                                couldTurn = true;
                                GameManager.SharedInstance().tutorialManager.dontStopMeNow = true;//avoids another premature stop
                                GameManager.SharedInstance().tutorialManager.Invoke("ActivateStopping", 0.5f);
                            }

                            if (couldTurn)
                            {
                                GameManager.SharedInstance().tutorialManager.involvedPlayer.Remove(players[0]);

                                if (GameManager.SharedInstance().tutorialManager.involvedPlayer.Count == 0)
                                {
                                    GameManager.SharedInstance().tutorialManager.IncreaseSpeed();

                                    GameManager.SharedInstance().tutorialManager.currentAction = TutorialManager.action.NONE;
                                    GameManager.SharedInstance().tutorialManager.isActionAvailable = false;

                                    UIManager.HideTutorialTurn();

                                    if (players[0].isJumping)
                                    {
                                        turnWhenGrounded = PlayerController.turn.RIGHT;
                                    }
                                    else
                                    {
                                        //Start turning animation
                                        MG02AnimController.TurnRight(players[0].isCrouching);
                                    }
                                }
                            }
                            else
                            {
                                // This returns before DeactivateSwipe, so the window stays open
                                // for another try.
                                return;
                            }
                        }
                        else if (GameManager.SharedInstance().tutorialManager.currentTutorialPhase == TutorialManager.phase.MG2_FREE_RIDE)
                        {
                            if (players[0].isJumping)
                            {
                                turnWhenGrounded = PlayerController.turn.RIGHT;
                            }
                            else
                            {
                                //Start turning animation
                                MG02AnimController.TurnRight(players[0].isCrouching);
                            }
                        }
                    }
                }
                else
                {
                    if (players[0].isJumping)
                    {
                        turnWhenGrounded = PlayerController.turn.RIGHT;
                    }
                    else
                    {
                        //Start turning animation
                        MG02AnimController.TurnRight(players[0].isCrouching);
                    }
                    UIManager.ShowFeedback(UIManager.PositiveFeedbackType.bikeSkid);
                }
                
            }

            DeactivateSwipe();
        }
    }

    /// <summary>
    /// Event called when swipe to the left 
    /// breaks the threshold.
    /// </summary>
    public override void OnSwipeLeft()
    {
        base.OnSwipeLeft();

        //If the player may turn to this side, start the turn
        if (isLateralSwipeActive && allowedDirections.Contains(PlayerController.turn.LEFT))
        {
            players[0].currentTurnDirection = PlayerController.turn.LEFT;

            if (!GameManager.SharedInstance().IsBoostActive)
            {
                if (GameManager.SharedInstance().isTutorialActive)
                {
                    // This follows the same tutorial rules as the right swipe, mirrored for left.
                    if (!GameManager.SharedInstance().tutorialManager.isActionAvailable && GameManager.SharedInstance().tutorialManager.currentTutorialPhase != TutorialManager.phase.MG2_FREE_RIDE)
                        return;
                    
                    if (GameManager.SharedInstance().tutorialManager.currentTutorialPhase == TutorialManager.phase.MG2_T_TRACKS || GameManager.SharedInstance().tutorialManager.currentTutorialPhase == TutorialManager.phase.MG2_FREE_RIDE)
                    {
                        if (GameManager.SharedInstance().tutorialManager.involvedPlayer.Contains(players[0]))
                        {
                            bool couldTurn = false;
                            if (GameManager.SharedInstance().tutorialManager.currentAction == TutorialManager.action.TURN_AT_A_T || GameManager.SharedInstance().tutorialManager.currentTutorialPhase == TutorialManager.phase.MG2_FREE_RIDE)
                                couldTurn = true;

                            // A swipe that matches an animation already in the LEFT state also
                            // counts, with the same delayed ActivateStopping.
                            if (MG02AnimController.Instance.currentState == MG02AnimController.animState.LEFT)
                            {
                                UIManager.HideTutorialTurn();
                                couldTurn = true;
                                GameManager.SharedInstance().tutorialManager.dontStopMeNow = true;//avoids another premature stop
                                GameManager.SharedInstance().tutorialManager.Invoke("ActivateStopping", 0.5f);
                            }

                            if (couldTurn)
                            {
                                GameManager.SharedInstance().tutorialManager.involvedPlayer.Remove(players[0]);

                                if (GameManager.SharedInstance().tutorialManager.involvedPlayer.Count == 0)
                                {
                                    GameManager.SharedInstance().tutorialManager.IncreaseSpeed();

                                    GameManager.SharedInstance().tutorialManager.currentAction = TutorialManager.action.NONE;
                                    GameManager.SharedInstance().tutorialManager.isActionAvailable = false;

                                    UIManager.HideTutorialTurn();

                                    if (players[0].isJumping)
                                    {
                                        turnWhenGrounded = PlayerController.turn.LEFT;
                                    }
                                    else
                                    {
                                        //Start turning animation
                                        MG02AnimController.TurnLeft(players[0].isCrouching);
                                    }
                                }
                            }
                            else
                            {
                                // This returns before DeactivateSwipe, so the window stays open
                                // for another try.
                                return;
                            }
                        }
                        else if (GameManager.SharedInstance().tutorialManager.currentTutorialPhase == TutorialManager.phase.MG2_FREE_RIDE)
                        {
                            if (players[0].isJumping)
                            {
                                turnWhenGrounded = PlayerController.turn.LEFT;
                            }
                            else
                            {
                                //Start turning animation
                                MG02AnimController.TurnLeft(players[0].isCrouching);
                            }
                        }
                    }
                }
                else
                {
                    if (players[0].isJumping)
                    {
                        turnWhenGrounded = PlayerController.turn.LEFT;
                    }
                    else
                    {
                        //Start turning animation
                        MG02AnimController.TurnLeft(players[0].isCrouching);
                    }
                    UIManager.ShowFeedback(UIManager.PositiveFeedbackType.bikeSkid);
                }
            }

            DeactivateSwipe();
        }
    }

    /// <summary>
    /// Event called when swipe to the up 
    /// breaks the threshold.
    /// </summary>
    public override void OnSwipeUp()
    {
        base.OnSwipeUp();

        // Up and down swipes act only when a rider exists. The -1 is passed to Jump as is.
        if (players[0] != null)
            players[0].Jump(-1f);
    }

    /// <summary>
    /// Event called when swipe to the down 
    /// breaks the threshold.
    /// </summary>
    public override void OnSwipeDown()
    {
        base.OnSwipeDown();

        if (players[0] != null)
            players[0].Crouch();
    }
}
