/*
 * Runs a three-lane runner in which player characters move between lanes by touch and stack into
 * piles of two or three. A tap picks a lane by screen third and selects its top pile head, and the
 * next swipe hands that character to ChangeLane. ChangeLane updates the shared lane lists,
 * head-of-pile flags, target height, animations, camera mode and stats. While a boost is active,
 * swipes go to ChangeLaneOvni, which shifts everything together. Update moves the whole rig
 * forward and counts seconds spent in piles, and the Synchronize methods keep stacked characters'
 * animators in step.
 */
using UnityEngine;
using System.Collections.Generic;

public class Minigame01Manager : MinigameManager
{
    /// <summary>
    /// Maximum length of the forward raycast in ChangeLane. An obstacle hit within this distance
    /// during a lane change is passed to PlayerController.Move as a close call.
    /// </summary>
    public float closeCallDistance = 3f;

    /// <summary>
    /// Character picked by the latest tap, either in OnTapStart or by the polled GetPlayer. The
    /// swipe handlers consume it and set it back to null after a lane change or a jump.
    /// </summary>
    private PlayerController selectedPlayer;
    private PlayerController playerChangingLane;

    /// <summary>
    /// Touch position captured at tap start; only x is used, to choose the lane by screen third.
    /// </summary>
    private Vector3 mouseDownPos = Vector3.zero;
    /// <summary>
    /// Touch position sampled by the polled GetPlayer and read the same way as mouseDownPos.
    /// </summary>
    private Vector3 mousePos = Vector3.zero;

    /// <summary>
    /// Each list holds the characters currently in that lane, and its count is the pile height used
    /// for camera mode, tower stats and landing height. GetPlayersInLane returns these same
    /// instances, so changes made through it change lane state.
    /// </summary>
    private List<PlayerController> playersOnLeftLane = new List<PlayerController>();
    private List<PlayerController> playersOnMiddleLane = new List<PlayerController>();
    private List<PlayerController> playersOnRightLane = new List<PlayerController>();

    /// <summary>
    /// Lane list chosen by the latest tap. GetNearestPlayer compares it by reference with the three
    /// lane lists, so it must always point at one of them and never at a copy.
    /// </summary>
    private List<PlayerController> laneList = new List<PlayerController>();

    internal List<Obstacle> obsBelow = new List<Obstacle>();

    /// <summary>
    /// Seconds since the last tower-stat increment. Update sets it back to zero after adding one,
    /// so any fractional remainder is dropped.
    /// </summary>
    private float towerOf2Acum;
    private float towerOf3Acum;

    /// <summary>
    /// Direction of the swipe being handled. The swipe handlers and ChangeLane set it, and
    /// GetNearestPlayer reads it, so it must be assigned before that lookup.
    /// </summary>
    internal Swipe.movementDirection moveDir;

    public PlayerController PlayerChangingLane
    {
        get { return playerChangingLane; }
        set { playerChangingLane = value; }
    }

    /// <summary>
    /// Number of consecutive lane changes in sameMovementDir after the first one. ChangeLane shows
    /// feedback when it reaches 5, and Update clears it once acumTimeToGetFeedback reaches
    /// timeToGetFeedback.
    /// </summary>
    public int sameMovementCount = 0;
    private Swipe.movementDirection sameMovementDir = Swipe.movementDirection.NONE;
    /// <summary>
    /// Time since sameMovementCount first went above zero. Later swipes do not restart it, so the 2
    /// second window runs from the second swipe of a streak.
    /// </summary>
    private float acumTimeToGetFeedback = 0f;
    private float timeToGetFeedback = 2f;

    /// <summary>
    /// improvedSwipe lets a swipe with no selected player move the nearest pile head. With
    /// smartSwipe also on, a swipe that would push a player off an outer lane is redirected to
    /// another player.
    /// </summary>
    public bool improvedSwipe = true;
    public bool smartSwipe = true;


    #region override methods

    /// <summary>
    /// Lanes and currentLane are set before base.ResetGame runs, with players[0], [1] and [2] on
    /// left, middle and right. Afterwards every player becomes a pile head, is reset, and is placed
    /// at minigameReferenceHeight, keeping its own x and z.
    /// </summary>
    public override void ResetGame(bool resetPlayerPos = true)
    {
        playersOnLeftLane.Clear();
        playersOnMiddleLane.Clear();
        playersOnRightLane.Clear();

        playersOnLeftLane.Add(players[0]);
        playersOnMiddleLane.Add(players[1]);
        playersOnRightLane.Add(players[2]);

        players[0].currentLane = PlayerController.lane.LEFT;
        players[1].currentLane = PlayerController.lane.MIDDLE;
        players[2].currentLane = PlayerController.lane.RIGHT;

        base.ResetGame(resetPlayerPos);

        towerOf2Acum = towerOf3Acum = 0f;
        sameMovementCount = 0;
        sameMovementDir = Swipe.movementDirection.NONE;

        for (int i = 0; i < players.Count; i++)
        {
            players[i].isHeadOfPile = true;
            players[i].ResetPlayer(true, true);
            players[i].mTransform.localPosition = new Vector3(players[i].mTransform.localPosition.x, this.minigameReferenceHeight, players[i].mTransform.localPosition.z);
        }

        // When MG01AnimController has no instance yet, GetInstance is sent to the components on
        // this GameObject, with no error if none handles it. This happens before
        // SynchronizeNoTower below reads MG01AnimController.Instance.
        if (!MG01AnimController.Instance)
        {
            SendMessage("GetInstance", SendMessageOptions.DontRequireReceiver);
        }

        // SynchronizeNoTower returns at once unless the game state is PLAYING, so a reset outside
        // play changes nothing in this loop.
        for (int i = 0; i < players.Count; i++)
        {
            this.SynchronizeNoTower(players[i]);
        }
    }

    /// <summary>
    /// Rebuilds the starting lanes and counters like ResetGame and revives each player as a pile
    /// head. RestartPlayersPosition then snaps them to the lane x positions through Invoke 0.2
    /// seconds later, not immediately.
    /// </summary>
    public override void ReviveGame()
    {
        playersOnLeftLane.Clear();
        playersOnMiddleLane.Clear();
        playersOnRightLane.Clear();

        playersOnLeftLane.Add(players[0]);
        playersOnMiddleLane.Add(players[1]);
        playersOnRightLane.Add(players[2]);

        players[0].currentLane = PlayerController.lane.LEFT;
        players[1].currentLane = PlayerController.lane.MIDDLE;
        players[2].currentLane = PlayerController.lane.RIGHT;

        base.ReviveGame();

        towerOf2Acum = towerOf3Acum = 0f;
        sameMovementCount = 0;
        sameMovementDir = Swipe.movementDirection.NONE;

        MG01AnimController.Reset(true);

        for (int i = 0; i < players.Count; i++)
        {
            PlayerController player = players[i];
            player.isHeadOfPile = true;
            player.RevivePlayer();
        }

        Invoke("RestartPlayersPosition", 0.2f);
    }

    /// <summary>
    /// Returns a character to plain running. It clears every tower parameter on that character's
    /// animator and replays RUN at the current normalized time, so the cycle keeps its phase,
    /// unless the animator is in BOMB. It acts only while PLAYING. The shadow and run sound come
    /// back only if the player is alive and GameManager has no players queued to die.
    /// </summary>
    public void SynchronizeNoTower(PlayerController playerCharacter)
    {
        if (GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING)
            return;

        switch (playerCharacter.currentCharacter)
        {
            case PlayerController.character.PIERNAS:

                MG01AnimController.Instance.piernasAnimator.SetParameter("2_ON_SMART", false);
                MG01AnimController.Instance.piernasAnimator.SetParameter("2_ON_ROSA", false);
                MG01AnimController.Instance.piernasAnimator.SetParameter("3_ON_ROSA_ON_SMART", false);
                MG01AnimController.Instance.piernasAnimator.SetParameter("3_ON_SMART_ON_ROSA", false);

                // The BOMB check leaves that state playing instead of cutting it off with RUN.
                if (!MG01AnimController.Instance.piernasAnimator.Animator.GetCurrentAnimatorStateInfo(0).IsName("BOMB"))
                {
                    MG01AnimController.Instance.piernasAnimator.Animator.Play("RUN", 0, MG01AnimController.Instance.piernasAnimator.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                }

                break;

            case PlayerController.character.SMART:

                MG01AnimController.Instance.smartAnimator.SetParameter("2_ON_PIERNAS", false);
                MG01AnimController.Instance.smartAnimator.SetParameter("2_ON_ROSA", false);
                MG01AnimController.Instance.smartAnimator.SetParameter("3_ON_ROSA_ON_PIERNAS", false);
                MG01AnimController.Instance.smartAnimator.SetParameter("3_ON_PIERNAS_ON_ROSA", false);

                if (!MG01AnimController.Instance.smartAnimator.Animator.GetCurrentAnimatorStateInfo(0).IsName("BOMB"))
                {
                    MG01AnimController.Instance.smartAnimator.Animator.Play("RUN", 0, MG01AnimController.Instance.smartAnimator.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                }

                break;

            case PlayerController.character.ROSA:

                MG01AnimController.Instance.rosaAnimator.SetParameter("2_ON_PIERNAS", false);
                MG01AnimController.Instance.rosaAnimator.SetParameter("2_ON_SMART", false);
                MG01AnimController.Instance.rosaAnimator.SetParameter("3_ON_SMART_ON_PIERNAS", false);
                MG01AnimController.Instance.rosaAnimator.SetParameter("3_ON_PIERNAS_ON_SMART", false);

                if (!MG01AnimController.Instance.rosaAnimator.Animator.GetCurrentAnimatorStateInfo(0).IsName("BOMB"))
                {
                    MG01AnimController.Instance.rosaAnimator.Animator.Play("RUN", 0, MG01AnimController.Instance.rosaAnimator.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                }

                break;
        }

        if (playerCharacter.isAlive && GameManager.SharedInstance().playersToDie.Count == 0)
        {
            playerCharacter.shadow.gameObject.SetActive(true);
            playerCharacter.audioPlayer.RunSwim();
        }
    }

    /// <summary>
    /// playerCharacter is the one on top and downCharacter the one underneath. The top character's
    /// animator gets the matching 2_ON_ parameter set and the other one cleared, then plays that
    /// state at the lower character's normalizedTime so both run in step. For example, ROSA on
    /// PIERNAS sets 2_ON_PIERNAS on rosaAnimator and reads piernasAnimator's time. Pairs of the
    /// same character match no case, so only the shadow change happens.
    /// </summary>
    public void SynchronizeTowerOf2Animation(PlayerController playerCharacter, PlayerController downCharacter)
    {
        if (GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING)

            return;

        // The top character's shadow is hidden whatever the pair; SynchronizeNoTower turns it back
        // on.
        playerCharacter.shadow.gameObject.SetActive(false);

        switch (downCharacter.currentCharacter)
        {
            case PlayerController.character.PIERNAS:
                switch (playerCharacter.currentCharacter)
                {
                    case PlayerController.character.ROSA: //perna embaixo, rosa em cima
                        MG01AnimController.Instance.rosaAnimator.SetParameter("2_ON_SMART", false);
                        MG01AnimController.Instance.rosaAnimator.SetParameter("2_ON_PIERNAS", true);
                        MG01AnimController.Instance.rosaAnimator.Animator.Play("2_ON_PIERNAS", 0, MG01AnimController.Instance.piernasAnimator.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                        break;

                    case PlayerController.character.SMART: //perna embaixo, smart em cima
                        MG01AnimController.Instance.smartAnimator.SetParameter("2_ON_ROSA", false);
                        MG01AnimController.Instance.smartAnimator.SetParameter("2_ON_PIERNAS", true);
                        MG01AnimController.Instance.smartAnimator.Animator.Play("2_ON_PIERNAS", 0, MG01AnimController.Instance.piernasAnimator.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                        break;
                }
                break;

            case PlayerController.character.SMART:
                switch (playerCharacter.currentCharacter)
                {
                    case PlayerController.character.PIERNAS: //smart embaixo, perna em cima
                        MG01AnimController.Instance.piernasAnimator.SetParameter("2_ON_ROSA", false);
                        MG01AnimController.Instance.piernasAnimator.SetParameter("2_ON_SMART", true);
                        MG01AnimController.Instance.piernasAnimator.Animator.Play("2_ON_SMART", 0, MG01AnimController.Instance.smartAnimator.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                        break;

                    case PlayerController.character.ROSA:   //smart embaixo, rosa em cima
                        MG01AnimController.Instance.rosaAnimator.SetParameter("2_ON_PIERNAS", false);
                        MG01AnimController.Instance.rosaAnimator.SetParameter("2_ON_SMART", true);
                        MG01AnimController.Instance.rosaAnimator.Animator.Play("2_ON_SMART", 0, MG01AnimController.Instance.smartAnimator.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                        break;
                }
                break;

            case PlayerController.character.ROSA:
                switch (playerCharacter.currentCharacter)
                {
                    case PlayerController.character.PIERNAS: // rosa embaixo, perna em cima
                        MG01AnimController.Instance.piernasAnimator.SetParameter("2_ON_SMART", false);
                        MG01AnimController.Instance.piernasAnimator.SetParameter("2_ON_ROSA", true);
                        MG01AnimController.Instance.piernasAnimator.Animator.Play("2_ON_ROSA", 0, MG01AnimController.Instance.rosaAnimator.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                        break;

                    case PlayerController.character.SMART: // rosa embaixo, smart em cima
                        MG01AnimController.Instance.smartAnimator.SetParameter("2_ON_PIERNAS", false);
                        MG01AnimController.Instance.smartAnimator.SetParameter("2_ON_ROSA", true);
                        MG01AnimController.Instance.smartAnimator.Animator.Play("2_ON_ROSA", 0, MG01AnimController.Instance.rosaAnimator.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Only upChar's animator changes. Its state name lists the bottom character and then midChar,
    /// and the phase is copied from the bottom character, the one named by neither argument. For
    /// example, upChar PIERNAS with midChar SMART plays 3_ON_ROSA_ON_SMART at rosaAnimator's
    /// normalizedTime. Both shadows are hidden, and same-character combinations match no case.
    /// </summary>
    public void SynchronizeTowerOf3Animation(PlayerController midChar, PlayerController upChar)
    {
        if (GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING)

            return;

        midChar.shadow.gameObject.SetActive(false);
        upChar.shadow.gameObject.SetActive(false);

        switch (upChar.currentCharacter)
        {
            case PlayerController.character.PIERNAS:
                switch (midChar.currentCharacter)
                {
                    case PlayerController.character.SMART:
                        // The opposite 3_ON_ parameter is cleared before the new one is set, so
                        // only one three-high state is requested at a time.
                        MG01AnimController.Instance.piernasAnimator.SetParameter("3_ON_SMART_ON_ROSA", false);
                        MG01AnimController.Instance.piernasAnimator.SetParameter("3_ON_ROSA_ON_SMART", true);
                        MG01AnimController.Instance.piernasAnimator.Animator.Play("3_ON_ROSA_ON_SMART", 0, MG01AnimController.Instance.rosaAnimator.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                        break;

                    case PlayerController.character.ROSA:
                        MG01AnimController.Instance.piernasAnimator.SetParameter("3_ON_ROSA_ON_SMART", false);
                        MG01AnimController.Instance.piernasAnimator.SetParameter("3_ON_SMART_ON_ROSA", true);
                        MG01AnimController.Instance.piernasAnimator.Animator.Play("3_ON_SMART_ON_ROSA", 0, MG01AnimController.Instance.smartAnimator.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                        break;
                }
                break;



            case PlayerController.character.SMART:
                switch (midChar.currentCharacter)
                {
                    case PlayerController.character.PIERNAS:
                        MG01AnimController.Instance.smartAnimator.SetParameter("3_ON_PIERNAS_ON_ROSA", false);
                        MG01AnimController.Instance.smartAnimator.SetParameter("3_ON_ROSA_ON_PIERNAS", true);
                        MG01AnimController.Instance.smartAnimator.Animator.Play("3_ON_ROSA_ON_PIERNAS", 0, MG01AnimController.Instance.rosaAnimator.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                        break;

                    case PlayerController.character.ROSA:
                        MG01AnimController.Instance.smartAnimator.SetParameter("3_ON_ROSA_ON_PIERNAS", false);
                        MG01AnimController.Instance.smartAnimator.SetParameter("3_ON_PIERNAS_ON_ROSA", true);
                        MG01AnimController.Instance.smartAnimator.Animator.Play("3_ON_PIERNAS_ON_ROSA", 0, MG01AnimController.Instance.piernasAnimator.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                        break;
                }
                break;

            case PlayerController.character.ROSA:
                switch (midChar.currentCharacter)
                {
                    case PlayerController.character.PIERNAS:
                        MG01AnimController.Instance.rosaAnimator.SetParameter("3_ON_PIERNAS_ON_SMART", false);
                        MG01AnimController.Instance.rosaAnimator.SetParameter("3_ON_SMART_ON_PIERNAS", true);
                        MG01AnimController.Instance.rosaAnimator.Animator.Play("3_ON_SMART_ON_PIERNAS", 0, MG01AnimController.Instance.smartAnimator.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                        break;

                    case PlayerController.character.SMART:
                        MG01AnimController.Instance.rosaAnimator.SetParameter("3_ON_SMART_ON_PIERNAS", false);
                        MG01AnimController.Instance.rosaAnimator.SetParameter("3_ON_PIERNAS_ON_SMART", true);
                        MG01AnimController.Instance.rosaAnimator.Animator.Play("3_ON_PIERNAS_ON_SMART", 0, MG01AnimController.Instance.piernasAnimator.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// mTransform is cached here and used by Update to move the rig forward; ResetGame then builds
    /// the starting lanes.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        mTransform = transform;

        ResetGame();
    }

    /// <summary>
    /// Deactivates the whole GameObject when another minigame is current, which also stops this
    /// component's Update.
    /// </summary>
    public void Start()
    {
        if (GameManager.SharedInstance().currentMinigameType != GameManager.minigameType.MINIGAME01)
            gameObject.SetActive(false);
    }

    #endregion

    /// <summary>
    /// Does all its work only while MINIGAME01 is current and the state is PLAYING.
    /// </summary>
    public void Update()
    {
        if (GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME01 && GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING)
        {
            // While a streak is open, time accumulates, and at 2 seconds the streak and its
            // direction are cleared so the next swipe starts a new one. With no streak, the timer
            // is held at zero.
            if (this.sameMovementCount > 0)
            {
                acumTimeToGetFeedback += Time.deltaTime;
                if (acumTimeToGetFeedback >= timeToGetFeedback)
                {
                    sameMovementCount = 0;
                    this.sameMovementDir = Swipe.movementDirection.NONE;
                    acumTimeToGetFeedback = 0;
                }
            }
            else
            {
                acumTimeToGetFeedback = 0;
            }

            if (this.move)
            {
                // Moves the manager transform along players[0]'s forward direction, taken in this
                // transform's local space, at CurGameSpeed per second. For example, speed 10 and
                // deltaTime 0.02 move it 0.2 units.
                this.mTransform.Translate(players[0].mTransform.forward * GameManager.SharedInstance().CurGameSpeed * Time.deltaTime, Space.Self);
            }

            // Tower seconds are not counted during any of the three boosts. With the three
            // characters placed by ResetGame, the two branches cannot both apply: a lane of 3
            // leaves the others empty, and a lane of 2 leaves one with 1. For example, deltaTime
            // 0.4 gives 0.4, 0.8, then 1.2, when one second is added and the accumulator returns
            // to 0, dropping the 0.2.
            if (!GameManager.SharedInstance().IsBoostActive && !GameManager.SharedInstance().isBombBoostActive && !GameManager.SharedInstance().isInitialBoostActive)
            {
                if (playersOnLeftLane.Count == 2 || playersOnMiddleLane.Count == 2 || playersOnRightLane.Count == 2)
                {
                    this.towerOf2Acum += Time.deltaTime;
                    if (towerOf2Acum >= 1f)
                    {
                        GameManager.SharedInstance().collectableManager.AddValue(CollectableManager.statType.TOWER_2_FOR_SECONDS, 1f);
                        towerOf2Acum = 0f;
                    }
                }
                else if (playersOnLeftLane.Count == 3 || playersOnMiddleLane.Count == 3 || playersOnRightLane.Count == 3)
                {
                    this.towerOf3Acum += Time.deltaTime;
                    if (towerOf3Acum >= 1f)
                    {
                        GameManager.SharedInstance().collectableManager.AddValue(CollectableManager.statType.TOWER_3_FOR_SECONDS, 1f);
                        towerOf3Acum = 0f;
                    }
                }
            }
        }
    }

    #region controls handlers

    /// <summary>
    /// Moves one character one lane in the swipe direction. It first checks the game state, the
    /// grounding of players[0] and the tutorial gating. It then updates the lane lists and
    /// pile-head flags, computes the target height, plays the side animation, starts the movement
    /// coroutine with close-call detection, and updates camera mode and stats. A swipe off an outer
    /// lane can be redirected to the player chosen by GetNearestPlayer.
    /// </summary>
    private void ChangeLane(PlayerController player, Swipe.movementDirection movementDirection)
    {
        // Stored before any early return, so GetNearestPlayer sees this swipe's direction when the
        // call is redirected.
        moveDir = movementDirection;

        if (GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING || GameManager.SharedInstance().controlBlocked)
            return;

        // Lane changes are refused while players[0] is not grounded, whichever player was swiped.
        if (!players[0].IsGrounded)
            return;

        // During a tutorial, only the change-lane and free-ride phases accept swipes, and free
        // ride skips all the further checks.
        if (GameManager.SharedInstance().isTutorialActive)
        {
            if (GameManager.SharedInstance().tutorialManager.currentTutorialPhase != TutorialManager.phase.MG1_CHANGE_LANE
                && GameManager.SharedInstance().tutorialManager.currentTutorialPhase != TutorialManager.phase.MG1_FREE_RIDE)
                return;

            if (GameManager.SharedInstance().tutorialManager.currentTutorialPhase != TutorialManager.phase.MG1_FREE_RIDE)
            {
                // In the change-lane phase, a swipe is accepted only while an action is available
                // and only for a player listed in involvedPlayer. Any other player just triggers a
                // correct-lane hint for a matching direction, and the swipe is refused.
                if (!GameManager.SharedInstance().tutorialManager.isActionAvailable)
                    return;

                if (GameManager.SharedInstance().tutorialManager.involvedPlayer.Contains(player))
                {
                    bool resume = false;
                    if (GameManager.SharedInstance().tutorialManager.currentAction == TutorialManager.action.CHANGE_LANE_LEFT && movementDirection == Swipe.movementDirection.LEFT)
                        resume = true;
                    if (GameManager.SharedInstance().tutorialManager.currentAction == TutorialManager.action.CHANGE_LANE_RIGHT && movementDirection == Swipe.movementDirection.RIGHT)
                        resume = true;

                    // A player whose lane already differs from laneBeforeSpeedReducer counts as
                    // done whatever the direction. Its arrows are hidden, dontStopMeNow is set,
                    // and ActivateStopping is invoked on the tutorial manager after 0.5 seconds.
                    if (player.laneBeforeSpeedReducer != player.currentLane)
                    {
                        UIManager.HideTutorialArrow(player.currentLane);
                        UIManager.HideTutorialArrow(player.laneBeforeSpeedReducer);

                        resume = true;

                        GameManager.SharedInstance().tutorialManager.dontStopMeNow = true;
                        GameManager.SharedInstance().tutorialManager.Invoke("ActivateStopping", 0.5f);
                    }

                    // On an accepted swipe, the player's animator is set back to full speed and
                    // the player leaves involvedPlayer. If it was the last one, the tutorial
                    // speeds up and the action closes. Otherwise, if its animator had been slowed,
                    // SetAnimatorSpeed is started for it with 0 and 0.1.
                    if (resume)
                    {
                        bool resumeAnimCorutine = false;

                        if (MG01AnimController.GetAnimatorController(player.currentCharacter).Animator.speed != 1f)
                            resumeAnimCorutine = true;

                        MG01AnimController.GetAnimatorController(player.currentCharacter).Animator.speed = 1f;

                        GameManager.SharedInstance().tutorialManager.involvedPlayer.Remove(player);

                        if (GameManager.SharedInstance().tutorialManager.involvedPlayer.Count == 0)
                        {
                            GameManager.SharedInstance().tutorialManager.IncreaseSpeed();
                            GameManager.SharedInstance().tutorialManager.currentAction = TutorialManager.action.NONE;
                            GameManager.SharedInstance().tutorialManager.isActionAvailable = false;
                        }
                        else
                        {
                            if (resumeAnimCorutine)
                                StartCoroutine(MG01AnimController.Instance.SetAnimatorSpeed(MG01AnimController.GetAnimatorController(player.currentCharacter).Animator, 0, 0.1f));
                        }

                        UIManager.HideTutorialArrow(player.currentLane);
                    }
                    else
                        return;
                }
                else
                {
                    if (GameManager.SharedInstance().tutorialManager.currentAction == TutorialManager.action.CHANGE_LANE_LEFT && movementDirection == Swipe.movementDirection.LEFT)
                        UIManager.ShowCorrectLane(true);
                    if (GameManager.SharedInstance().tutorialManager.currentAction == TutorialManager.action.CHANGE_LANE_RIGHT && movementDirection == Swipe.movementDirection.RIGHT)
                        UIManager.ShowCorrectLane(false);

                    return;
                }
            }
        }

        player.IsChangingLane = true;

        // Outside jump mode, the mover is made a pile head up front; every accepted move sets this
        // again further down.
        if (!this.isJumpActive)
            player.isHeadOfPile = true;

        // These placeholders are replaced by references to the live lane lists, so the Remove and
        // Add below change the lanes themselves.
        List<PlayerController> originList = new List<PlayerController>();
        List<PlayerController> destinationList = new List<PlayerController>();

        float x = 0f;
        float y = 0f;
        PlayerController.lane destinationLane = PlayerController.lane.NONE;

        int jumpingPlayersDest = 0;

        // Lane x values come from MG1LanesX: x for left, y for middle, z for right. A swipe off
        // the outer edge leaves destinationLane at NONE.
        switch (movementDirection)
        {
            case Swipe.movementDirection.LEFT:
                switch (player.currentLane)
                {
                    case PlayerController.lane.MIDDLE:
                        originList = playersOnMiddleLane;
                        destinationList = playersOnLeftLane;
                        x = GameManager.SharedInstance().MG1LanesX.x;
                        destinationLane = PlayerController.lane.LEFT;
                        break;

                    case PlayerController.lane.RIGHT:
                        originList = playersOnRightLane;
                        destinationList = playersOnMiddleLane;
                        x = GameManager.SharedInstance().MG1LanesX.y;
                        destinationLane = PlayerController.lane.MIDDLE;
                        break;

                    case PlayerController.lane.LEFT:
                        // With both swipe flags on, a left swipe on the left lane is handed to the
                        // player GetNearestPlayer picks from the tapped lane. If it finds none,
                        // nothing moves.
                        if (improvedSwipe && smartSwipe)
                        {
                            PlayerController nearestPlayer = GetNearestPlayer();
                            if (nearestPlayer)
                            {
                                ChangeLane(nearestPlayer, moveDir);
                                return;
                            }
                        }
                        break;
                }
                break;

            case Swipe.movementDirection.RIGHT:

                switch (player.currentLane)
                {
                    case PlayerController.lane.LEFT:
                        originList = playersOnLeftLane;
                        destinationList = playersOnMiddleLane;
                        x = GameManager.SharedInstance().MG1LanesX.y;
                        destinationLane = PlayerController.lane.MIDDLE;
                        break;
                    case PlayerController.lane.MIDDLE:
                        originList = playersOnMiddleLane;
                        destinationList = playersOnRightLane;
                        x = GameManager.SharedInstance().MG1LanesX.z;
                        destinationLane = PlayerController.lane.RIGHT;
                        break;
                    case PlayerController.lane.RIGHT:
                        if (improvedSwipe && smartSwipe)
                        {
                            PlayerController nearestPlayer = GetNearestPlayer();
                            if (nearestPlayer)
                            {
                                ChangeLane(nearestPlayer, moveDir);
                                return;
                            }
                        }
                        break;
                }
                break;
        }

        // NONE here means an edge swipe that was not redirected. At this point only IsChangingLane
        // and the head flag above have been touched.
        if (destinationLane == PlayerController.lane.NONE)
            return;

        // The first swipe in a new direction sets the count to 0, and each repeat adds one.
        // Feedback therefore fires on the sixth consecutive same-direction move, as long as Update
        // has not cleared the streak after 2 seconds. For example, six LEFT moves give counts 0,
        // 1, 2, 3, 4, 5.
        if (movementDirection == sameMovementDir)
        {
            sameMovementCount++;
            if (sameMovementCount == 5)
            {
                UIManager.ShowFeedback(UIManager.PositiveFeedbackType.towerChangeLane);
                sameMovementCount = 0;
            }
        }
        else
        {
            sameMovementCount = 0;
            sameMovementDir = movementDirection;
        }

        // The origin lane is checked before the mover leaves, so its count still includes the
        // mover. Leaving a pile of 2 or 3 resets both tower-second stats to 0.
        if (GetPlayersInLane(player.currentLane).Count == 2 || GetPlayersInLane(player.currentLane).Count == 3)
        {
            GameManager.SharedInstance().collectableManager.SetValue(CollectableManager.statType.TOWER_2_FOR_SECONDS, 0);
            GameManager.SharedInstance().collectableManager.SetValue(CollectableManager.statType.TOWER_3_FOR_SECONDS, 0);
        }

        originList.Remove(player);
        player.currentLane = destinationLane;

        // The destination is checked before the mover is added. Joining a lane of 1 therefore does
        // not reset the stats, while joining a pile of 2 does.
        if (GetPlayersInLane(player.currentLane).Count == 2 || GetPlayersInLane(player.currentLane).Count == 3)
        {
            GameManager.SharedInstance().collectableManager.SetValue(CollectableManager.statType.TOWER_2_FOR_SECONDS, 0);
            GameManager.SharedInstance().collectableManager.SetValue(CollectableManager.statType.TOWER_3_FOR_SECONDS, 0);
        }

        //  seta o(s) player(s) de origem
        //  e o(s) player(s) de destino
        //  para head of pile
        if (originList.Count == 1)
        {
            originList[0].isHeadOfPile = true;
            originList[0].canJump = true;
        }
        else if (originList.Count == 2)
        {
            // The origin list has already lost the mover. With two left, the one with the greater
            // local y is the top and becomes head and may jump; a tie goes to index 1.
            if (originList[0].mTransform.localPosition.y > originList[1].mTransform.localPosition.y)
            {
                originList[0].isHeadOfPile = true;
                originList[0].canJump = true;
            }
            else
            {
                originList[1].isHeadOfPile = true;
                originList[1].canJump = true;
            }
        }

        player.canJump = true;
        player.isHeadOfPile = true;

        // Every character already in the destination ends up below the mover, so none stays head.
        // If any of them is jumping, jumpingPlayersDest becomes 1, the height block below is
        // skipped, and y stays 0.
        for (int i = 0; i < destinationList.Count; i++)
        {
            destinationList[i].isHeadOfPile = false;

            if (destinationList[i].isJumping)
                jumpingPlayersDest = 1;
        }

        if (jumpingPlayersDest == 0)
        {
            // The height is computed before the mover is added, and GetLaneHeight is the
            // destination count times PlayerHeight. If the mover stands more than 0.25 above that,
            // it keeps its height, or drops into an empty lane depending on how many remain
            // behind. Otherwise it lands 0.15 above the last listed destination character's top,
            // or at 0.5 in an empty lane. For example, a mover at 0.05 moving into an empty lane
            // gives -0.2 > 0, which is false, so y = 0.5.
            if (player.mTransform.localPosition.y - 0.25f > GetLaneHeight(destinationLane))
            {
                y = player.mTransform.localPosition.y;

                if (destinationList.Count == 0)
                {
                    // A mover leaving a pile of two (one left behind) for an empty lane goes down
                    // by 1. From the top of three (two left behind) it goes down by 2.5.
                    if (originList.Count == 1)
                        y = player.mTransform.localPosition.y - 1f;
                    else if (originList.Count == 2)
                        y = player.mTransform.localPosition.y - 2.5f;
                }
            }
            else
            {
                // Uses the last character in the list, not the highest by y. For example, with one
                // character at y 0.05, the target is 0.05 + PlayerHeight + 0.15.
                if (destinationList.Count > 0)
                    y = destinationList[destinationList.Count - 1].mTransform.localPosition.y + GameManager.SharedInstance().PlayerHeight + 0.15f;
                else
                    y = 0.5f;
            }
        }

        // Added only after y is computed, so the counts above exclude the mover.
        destinationList.Add(player);

        // The side animation plays only when the mover is not jumping. SynchronizeNoTower first
        // drops any tower pose. The full side state then restarts from time 0 if it is already
        // playing, or is triggered through MG01AnimController otherwise.
        if (!player.isJumping)
        {
            switch (movementDirection)
            {
                case Swipe.movementDirection.LEFT:

                    this.SynchronizeNoTower(player);
                    if (MG01AnimController.GetAnimatorController(player.currentCharacter).Animator.GetCurrentAnimatorStateInfo(0).IsName("LEFT_FULL"))
                        MG01AnimController.PlayAnimation(MG01AnimController.GetAnimatorController(player.currentCharacter).Animator, "LEFT_FULL", 0, 0);
                    else
                        MG01AnimController.Left(player.currentCharacter);

                    break;

                case Swipe.movementDirection.RIGHT:

                    this.SynchronizeNoTower(player);

                    if (MG01AnimController.GetAnimatorController(player.currentCharacter).Animator.GetCurrentAnimatorStateInfo(0).IsName("RIGHT_FULL"))
                        MG01AnimController.PlayAnimation(MG01AnimController.GetAnimatorController(player.currentCharacter).Animator, "RIGHT_FULL", 0, 0);
                    else
                        MG01AnimController.Right(player.currentCharacter);

                    break;
            }
        }

        // Skipped in the tutorial. A ray is cast from one unit along the mover's up, forward up to
        // closeCallDistance, on the Obstacle layer, and the hit must also be tagged Obstacle. On a
        // hit, the obstacle and the flag go to Move.
        bool closeCall = false;
        RaycastHit hit = new RaycastHit();
        if (!GameManager.SharedInstance().isTutorialActive)
        {
            LayerMask lm = LayerMask.GetMask(new string[] { "Obstacle" } );
            if (Physics.Raycast(player.mTransform.position + player.mTransform.up, player.mTransform.forward, out hit, closeCallDistance, lm))
            {
                if (hit.transform)
                    if (hit.transform.CompareTag("Obstacle"))
                        closeCall = true;
            }
        }

        // Dividing by speed makes the move last as long as covering 2.25 units forward takes. For
        // example, speed 15 gives 0.15 seconds. The tutorial uses BaseGameSpeed instead.
        float time = 0f;
        if (!GameManager.SharedInstance().isTutorialActive)
            time = 2.25f / GameManager.SharedInstance().CurGameSpeed;
        else
            time = 2.25f / GameManager.SharedInstance().BaseGameSpeed;

        // The move keeps the current z and goes to the lane x and the computed y.
        if (closeCall)
            StartCoroutine(player.Move(player.mTransform.localPosition, new Vector3(x, y, player.mTransform.localPosition.z), time, player, hit.transform.GetComponent<Obstacle>(), closeCall));
        else
            StartCoroutine(player.Move(player.mTransform.localPosition, new Vector3(x, y, player.mTransform.localPosition.z), time, null, null, false));

        player.audioPlayer.ChangeLane();
        AudioManager.Instance.PlayClip(AudioManager.Instance.MG1ChangeLane, false, AudioManager.soundType.SFX, true);

        // The camera follows the tallest pile. A maximum of 1 casts currentMinigameType to a
        // SmoothCamera.mode, 2 uses PILE_OF_2, and any other value uses PILE_OF_3.
        if (GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING)
        {
            int max = Mathf.Max(playersOnLeftLane.Count, Mathf.Max(playersOnMiddleLane.Count, playersOnRightLane.Count));
            if (max == 1)
                GameManager.SharedInstance().SmoothCamera.SetMode((SmoothCamera.mode)GameManager.SharedInstance().currentMinigameType);
            else if (max == 2)
                GameManager.SharedInstance().SmoothCamera.SetMode(SmoothCamera.mode.PILE_OF_2);
            else
                GameManager.SharedInstance().SmoothCamera.SetMode(SmoothCamera.mode.PILE_OF_3);
        }

        // Each accepted lane change adds one LANE_CHANGES. A redirected swipe counts once, through
        // the inner call.
        GameManager.SharedInstance().collectableManager.AddValue(CollectableManager.statType.LANE_CHANGES, 1f);
    }

    /// <summary>
    /// Boost-mode lane change. The initialBoost object and every player slide to the neighbouring
    /// lane x together, over the same duration rule as ChangeLane. It is refused during the initial
    /// boost, at the outer edges, and for any lane other than the three.
    /// </summary>
    private void ChangeLaneOvni(Swipe.movementDirection movementDirection)
    {
        if (GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING || GameManager.SharedInstance().isInitialBoostActive)
            return;

        int multiplier = 1;

        float x = 0f;
        PlayerController.lane destinationLane = PlayerController.lane.NONE;

        switch (movementDirection)
        {
            case Swipe.movementDirection.LEFT:
                switch (initialBoost.currentLane)
                {
                    case PlayerController.lane.LEFT:
                        return;

                    case PlayerController.lane.MIDDLE:
                        x = GameManager.SharedInstance().MG1LanesX.x;
                        destinationLane = PlayerController.lane.LEFT;
                        break;

                    case PlayerController.lane.RIGHT:
                        x = GameManager.SharedInstance().MG1LanesX.y;
                        destinationLane = PlayerController.lane.MIDDLE;
                        break;

                    default:
                        return;
                }
                break;

            case Swipe.movementDirection.RIGHT:

                switch (initialBoost.currentLane)
                {
                    case PlayerController.lane.LEFT:
                        x = GameManager.SharedInstance().MG1LanesX.y;
                        destinationLane = PlayerController.lane.MIDDLE;
                        break;

                    case PlayerController.lane.MIDDLE:
                        x = GameManager.SharedInstance().MG1LanesX.z;
                        destinationLane = PlayerController.lane.RIGHT;
                        break;

                    case PlayerController.lane.RIGHT:
                        return;

                    default:
                        return;
                }
                multiplier *= -1;
                break;
        }

        float time = 0f;
        if (!GameManager.SharedInstance().isTutorialActive)
            time = 2.25f / GameManager.SharedInstance().CurGameSpeed;
        else
            time = 2.25f / GameManager.SharedInstance().BaseGameSpeed;

        StartCoroutine(MG01AnimController.Instance.SimpleMoveXAxis(initialBoost.transform, initialBoost.transform.localPosition.x, x, time));
        for (int i = 0; i < players.Count; i++)
            StartCoroutine(players[i].SimpleMoveXAxis(players[i].mTransform.localPosition.x, x, time, null, null, false));

        // The lane is recorded when the coroutines start, not when they finish, so a second swipe
        // during the slide starts from the new lane.
        initialBoost.currentLane = destinationLane;
    }

    /// <summary>
    /// Restores the same lane layout and head flags as ResetGame, without touching positions,
    /// animations or counters.
    /// </summary>
    public void ResetLanes()
    {
        playersOnLeftLane.Clear();
        playersOnMiddleLane.Clear();
        playersOnRightLane.Clear();

        players[0].currentLane = PlayerController.lane.LEFT;
        players[1].currentLane = PlayerController.lane.MIDDLE;
        players[2].currentLane = PlayerController.lane.RIGHT;

        playersOnLeftLane.Add(players[0]);
        playersOnMiddleLane.Add(players[1]);
        playersOnRightLane.Add(players[2]);

        for (int i = 0; i < players.Count; i++)
            players[i].isHeadOfPile = true;
    }

    /// <summary>
    /// Returns PlayerHeight times the number of characters on newLane that are not jumping. For
    /// example, three on the lane with one jumping gives 2 × PlayerHeight. NONE returns -1.
    /// </summary>
    private float CalculateNewHeight(PlayerController.lane newLane, int numJumpingPlayers)
    {
        switch (newLane)
        {
            case PlayerController.lane.LEFT:
                return GameManager.SharedInstance().PlayerHeight * (playersOnLeftLane.Count - numJumpingPlayers);
            case PlayerController.lane.MIDDLE:
                return GameManager.SharedInstance().PlayerHeight * (playersOnMiddleLane.Count - numJumpingPlayers);
            case PlayerController.lane.RIGHT:
                return GameManager.SharedInstance().PlayerHeight * (playersOnRightLane.Count - numJumpingPlayers);
            default:
                return -1f;
        }
    }

    /// <summary>
    /// Pile height of a lane from its count, for example 2 characters give 2 × PlayerHeight. The
    /// lane must be LEFT, MIDDLE or RIGHT, because GetPlayersInLane returns null for anything else.
    /// </summary>
    private float GetLaneHeight(PlayerController.lane lane)
    {
        return GetPlayersInLane(lane).Count * GameManager.SharedInstance().PlayerHeight;
    }

    /// <summary>
    /// Returns the live list, so callers that add or remove entries change the lane itself.
    /// </summary>
    internal List<PlayerController> GetPlayersInLane(PlayerController.lane lane)
    {
        switch (lane)
        {
            case PlayerController.lane.LEFT:
                return playersOnLeftLane;
            case PlayerController.lane.MIDDLE:
                return playersOnMiddleLane;
            case PlayerController.lane.RIGHT:
                return playersOnRightLane;
            default:
                return null;
        }
    }

    /// <summary>
    /// Polled through InvokeRepeating from OnTapStart when the tapped lane was empty. Each call
    /// reads the first touch and maps its x to a screen third. Once that lane has a pile head, it
    /// selects it and cancels the polling. With no touch it returns and polling continues.
    /// </summary>
    private void GetPlayer()
    {
        if (Input.touchCount > 0)
        {
            mousePos = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 125f);
        }
        else
            return;


        List<PlayerController> playersInLane = new List<PlayerController>();

        // The thirds use integer division. For example, width 1080 gives 360 and 720, and both
        // boundaries belong to the middle lane.
        if (mousePos.x < Screen.width / 3)
        {
            playersInLane = playersOnLeftLane;
        }
        else if (mousePos.x >= Screen.width / 3 && mousePos.x <= Screen.width * 2 / 3)
        {
            playersInLane = playersOnMiddleLane;
        }
        else if (mousePos.x > Screen.width * 2 / 3)
        {
            playersInLane = playersOnRightLane;
        }

        if (playersInLane.Count == 0)
            return;

        for (int i = 0; i < playersInLane.Count; i++)
        {
            if (playersInLane[i].isHeadOfPile)
            {
                selectedPlayer = playersInLane[i];
                CancelInvoke("GetPlayer");
                break;
            }
        }
    }

    /// <summary>
    /// Puts players[0], [1] and [2] at the left, middle and right lane x, at height 0.05 and local
    /// z 0.
    /// </summary>
    private void RestartPlayersPosition()
    {
        players[0].mTransform.localPosition = new Vector3(GameManager.SharedInstance().MG1LanesX.x, 0.05f, 0);
        players[1].mTransform.localPosition = new Vector3(GameManager.SharedInstance().MG1LanesX.y, 0.05f, 0);
        players[2].mTransform.localPosition = new Vector3(GameManager.SharedInstance().MG1LanesX.z, 0.05f, 0);
    }

    /// <summary>
    /// Picks another player for a swipe, using laneList (the tapped lane) and moveDir, and returns
    /// the first pile head found in the lanes searched. Left lane with LEFT searches middle then
    /// right; left with RIGHT searches middle; right with LEFT searches middle; right with RIGHT
    /// searches middle then left. Middle with LEFT searches right, and middle with RIGHT searches
    /// left. It returns null when none is found.
    /// </summary>
    private PlayerController GetNearestPlayer()
    {
        if (laneList == playersOnLeftLane && moveDir == Swipe.movementDirection.LEFT)
        {
            for (int i = 0; i < playersOnMiddleLane.Count; i++)
            {
                if (playersOnMiddleLane[i].isHeadOfPile)
                    return playersOnMiddleLane[i];
            }

            for (int i = 0; i < playersOnRightLane.Count; i++)
            {
                if (playersOnRightLane[i].isHeadOfPile)
                    return playersOnRightLane[i];
            }
        }

        if (laneList == playersOnLeftLane && moveDir == Swipe.movementDirection.RIGHT)
        {
            for (int i = 0; i < playersOnMiddleLane.Count; i++)
            {
                if (playersOnMiddleLane[i].isHeadOfPile)
                    return playersOnMiddleLane[i];
            }
        }

        if (laneList == playersOnRightLane && moveDir == Swipe.movementDirection.LEFT)
        {
            for (int i = 0; i < playersOnMiddleLane.Count; i++)
            {
                if (playersOnMiddleLane[i].isHeadOfPile)
                    return playersOnMiddleLane[i];
            }
        }

        if (laneList == playersOnRightLane && moveDir == Swipe.movementDirection.RIGHT)
        {
            for (int i = 0; i < playersOnMiddleLane.Count; i++)
            {
                if (playersOnMiddleLane[i].isHeadOfPile)
                    return playersOnMiddleLane[i];
            }

            for (int i = 0; i < playersOnLeftLane.Count; i++)
            {
                if (playersOnLeftLane[i].isHeadOfPile)
                    return playersOnLeftLane[i];
            }
        }



        if (laneList == playersOnMiddleLane && moveDir == Swipe.movementDirection.LEFT)
        {
            for (int i = 0; i < playersOnRightLane.Count; i++)
            {
                if (playersOnRightLane[i].isHeadOfPile)
                    return playersOnRightLane[i];
            }
        }

        if (laneList == playersOnMiddleLane && moveDir == Swipe.movementDirection.RIGHT)
        {
            for (int i = 0; i < playersOnLeftLane.Count; i++)
            {
                if (playersOnLeftLane[i].isHeadOfPile)
                    return playersOnLeftLane[i];
            }
        }

        return null;
    }

    #region Gesture Controller
    public override void OnEnable()
    {
        base.OnEnable();
    }

    /// <summary>
    /// Selects the character the next swipe will move. The touch x picks a lane by screen third,
    /// and the highest pile head there, by local y, becomes selectedPlayer. An empty lane starts
    /// GetPlayer polling every 0.1 seconds instead.
    /// </summary>
    public override void OnTapStart()
    {
        base.OnTapStart();

        // With no touch, laneList and selectedPlayer keep whatever the previous tap left.
        if (Input.touchCount > 0)
        {
            mouseDownPos = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 125f);
        }
        else
            return;

        if (mouseDownPos.x < Screen.width / 3)
        {
            laneList = playersOnLeftLane;
        }
        else if (mouseDownPos.x >= Screen.width / 3 && mouseDownPos.x <= Screen.width * 2 / 3)
        {
            laneList = playersOnMiddleLane;
        }
        else if (mouseDownPos.x > Screen.width * 2 / 3)
        {
            laneList = playersOnRightLane;
        }

        if (laneList.Count == 0)
        {
            InvokeRepeating("GetPlayer", 0, 0.1f);
            return;
        }

        List<PlayerController> pileHeads = new List<PlayerController>();

        for (int i = 0; i < laneList.Count; i++)
        {
            if (laneList[i].isHeadOfPile)
                pileHeads.Add(laneList[i]);
        }

        // With two heads, the greater y wins and a tie goes to index 1. With three, only a
        // strictly highest one is chosen, so a tie leaves selectedPlayer unchanged.
        if (pileHeads.Count == 1)
        {
            selectedPlayer = pileHeads[0];
        }
        else if (pileHeads.Count == 2)
        {
            if (pileHeads[0].mTransform.localPosition.y > pileHeads[1].mTransform.localPosition.y)
                selectedPlayer = pileHeads[0];
            else
                selectedPlayer = pileHeads[1];
        }
        else if (pileHeads.Count == 3)
        {
            if (pileHeads[0].mTransform.localPosition.y > pileHeads[1].mTransform.localPosition.y && pileHeads[0].mTransform.localPosition.y > pileHeads[2].mTransform.localPosition.y)
            {
                selectedPlayer = pileHeads[0];

            }
            else if (pileHeads[1].mTransform.localPosition.y > pileHeads[0].mTransform.localPosition.y && pileHeads[1].mTransform.localPosition.y > pileHeads[2].mTransform.localPosition.y)
            {
                selectedPlayer = pileHeads[1];

            }
            else if (pileHeads[2].mTransform.localPosition.y > pileHeads[0].mTransform.localPosition.y && pileHeads[2].mTransform.localPosition.y > pileHeads[1].mTransform.localPosition.y)
            {
                selectedPlayer = pileHeads[2];
            }
        }
	}
    /// <summary>
    /// An active boost moves everything through ChangeLaneOvni. Otherwise a selected player is
    /// moved and then cleared. During a right lane-change tutorial step with nothing selected, only
    /// a hint shows. In all other cases, with improvedSwipe on, GetNearestPlayer picks the mover.
    /// moveDir is cleared afterwards only on the boost and selected-player paths.
    /// </summary>
    public override void OnSwipeRight()
    {
        base.OnSwipeRight();

        moveDir = Swipe.movementDirection.RIGHT;

        if (GameManager.SharedInstance().IsBoostActive)
        {
            this.ChangeLaneOvni(moveDir);
            moveDir = Swipe.movementDirection.NONE;
            return;
        }

        if (selectedPlayer != null)
        {
            ChangeLane(selectedPlayer, moveDir);
            selectedPlayer = null;
            moveDir = Swipe.movementDirection.NONE;
        }
        else if (selectedPlayer == null && GameManager.SharedInstance().isTutorialActive && GameManager.SharedInstance().tutorialManager.currentAction == TutorialManager.action.CHANGE_LANE_RIGHT)
        {
            UIManager.ShowCorrectLane(false);
        }
        else if (!selectedPlayer && improvedSwipe)
        {
            PlayerController nearestPlayer = GetNearestPlayer();

            if(nearestPlayer)
                ChangeLane(nearestPlayer, moveDir);
        }
    }

    /// <summary>
    /// Mirrors OnSwipeRight for the left direction, showing the left-lane tutorial hint.
    /// </summary>
    public override void OnSwipeLeft()
    {
        base.OnSwipeLeft();

        moveDir = Swipe.movementDirection.LEFT;

        if (GameManager.SharedInstance().IsBoostActive)
        {
            this.ChangeLaneOvni(moveDir);
            moveDir = Swipe.movementDirection.NONE;
            return;
        }

        if (selectedPlayer != null)
        {
            ChangeLane(selectedPlayer, moveDir);
            selectedPlayer = null;
            moveDir = Swipe.movementDirection.NONE;
        }
        else if (selectedPlayer == null && GameManager.SharedInstance().isTutorialActive && GameManager.SharedInstance().tutorialManager.currentAction == TutorialManager.action.CHANGE_LANE_LEFT)
        {
            UIManager.ShowCorrectLane(true);
        }
        else if (!selectedPlayer && improvedSwipe)
        {
            PlayerController nearestPlayer = GetNearestPlayer();

            if (nearestPlayer)
                ChangeLane(nearestPlayer, moveDir);
        }
    }

    /// <summary>
    /// Jumps the selected player only while isJumpActive; otherwise selectedPlayer is kept for a
    /// later swipe.
    /// </summary>
    public override void OnSwipeUp()
    {
        base.OnSwipeUp();

        if (selectedPlayer != null && isJumpActive)
        {
            this.selectedPlayer.Jump(-1f);
            selectedPlayer = null;
        }
    }

    #endregion
    #endregion
}
