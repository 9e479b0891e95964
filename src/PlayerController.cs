/*
 * Drives one runner character through the minigames. Input calls such as Jump, Crouch, Dive and
 * the lane moves set flags and a vertical velocity in moveDirection. Update then applies gravity
 * and a short hold at the top of a jump, moves the CharacterController by moveDirection, and
 * handles landing, stacking onto other players and deaths from obstacles below. Timed actions run
 * as coroutines that lerp the local position or count unpaused seconds; several are started by
 * name so StopCoroutine can cancel them. Most flags and managers live on the GameManager
 * singleton, deaths are queued in its playersToDie list, and Awake must cache the components
 * before anything else runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 * This class is responsible of controlling the input events and setup the current character
 */
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(Rigidbody))]
public class PlayerController : MonoBehaviour
{
    #region ENUMs
    public enum deathType
    {
        COLLISION,
        FALLING,
        HOLE
    };

    public enum turn
    {
        RIGHT,
        LEFT,
        NONE
    };

    public enum lane
    {
        LEFT,
        MIDDLE,
        RIGHT,
        NONE
    };

    public enum character
    {
        PIERNAS,
        SMART,
        ROSA,
        BICYCLE,
        DIVESUIT,
        NONE
    };

    /// <summary>
    /// FRONT to BOTTOM take the values 0 to 4, while NONE is fixed at 10; ResetPlayer and
    /// RevivePlayer put currentHitSide back to NONE.
    /// </summary>
    public enum hitSide
    {
        FRONT,
        LEFT,
        RIGHT,
        TOP,
        BOTTOM,
        NONE = 10
    };
    #endregion

    #region PUBLIC VARIABLEs
    /// <summary>
    /// Chooses which lane RevivePlayer restores and which animator and material slots
    /// ChangeCosmetic fills for the new model.
    /// </summary>
    public character currentCharacter;
    /// <summary>
    /// The player this one stands on in a stack. Every jump start clears it, and landing on another
    /// player or CheckAnimation sets it again.
    /// </summary>
    public PlayerController downCharacter;

    /// <summary>
    /// SwapLaneInAir writes this only after its move completes. CheckAnimation and the landing code
    /// use it to look up the players sharing the lane.
    /// </summary>
    public lane currentLane = lane.MIDDLE;

    [HideInInspector]
    public turn currentTurnDirection = turn.NONE;
    public hitSide currentHitSide = hitSide.NONE;
    public ShopManager.cosmetic currentCosmetic;
    public Transform cosmeticParent;
    /// <summary>
    /// The model instance under cosmeticParent. ChangeCosmetic reads its animator state before
    /// destroying it, so the replacement can resume the same animation.
    /// </summary>
    public GameObject currentCosmeticPrefab;
    [HideInInspector]
    public Transform mTransform;          //Transform
    /// <summary>
    /// Kill refuses any player whose flag is false; ResetPlayer and RevivePlayer set it back to
    /// true.
    /// </summary>
    public bool isAlive = true;
    /// <summary>
    /// Cleared on the lower player when another player lands on it in the stacking minigame, and
    /// set back to true by ResetPlayer in MINIGAME03.
    /// </summary>
    public bool isHeadOfPile = true;
    /// <summary>
    /// When true, a running SwapLaneInAir stops on its next frame and clears the flag. Move and
    /// ResetPlayer also clear it.
    /// </summary>
    internal bool stopSwapAir = false;
    /// <summary>
    /// Set when a jump starts. Update clears it on landing, except in MINIGAME04, where the water
    /// landing and Dive clear it instead.
    /// </summary>
    public bool isJumping;            //mid jump
    public bool canJump = true;           //mid jump
    /// <summary>
    /// Default upward velocity, used when Jump is called with its -1 sentinel.
    /// </summary>
    public float jumpForce = 15f;         //jump force itself
    /// <summary>
    /// Also sets the base hang time that KeepInAir holds at the apex, shortened as game speed
    /// rises, and lengthens the shadow scaling started by Jump to 1 + jumpTime seconds.
    /// </summary>
    public float jumpTime = 0.5f;         //how long upwards movement lasts in jump
    public bool canCrouch = true;         //mid crouch?
    /// <summary>
    /// Divides the speed ratio that sets how long crouches and dives last, so larger values shorten
    /// them, within the 0.5 to 1 second clamp.
    /// </summary>
    public float crouchingTime = 1f;        //how long crouching is for
    /// <summary>
    /// In the diving minigame this means the diver is under water.
    /// </summary>
    public bool isCrouching;          //check crouch
    public Transform shadow;          //shadow object
    public GameObject shield;
    public GameObject magnet;
    public GameObject currentPassengerSmart;
    public GameObject currentPassengerLegs;
    public GameObject currentPassengerPink;
    public Transform closeCallTrigger;
    /// <summary>
    /// Limits the apex hold in Update to once per airtime. Landing clears it, and stopKeepAir sets
    /// it so that no new hold starts before the next landing.
    /// </summary>
    private bool apexHoldDone;
    /// <summary>
    /// Highest y seen during the current rise. -100 is the unset value and lies below any tracked
    /// height, so the first frame above the threshold always records a height.
    /// </summary>
    private float top = -100;
    /// <summary>
    /// -1 means no queued jump. Raise consumes any larger value when it finishes and resets the
    /// field to -1.
    /// </summary>
    private float jumpAfterRaise = -1f;		//Power with which the player must jump after the raise.
    internal AudioPlayer audioPlayer;         //audio player
    internal ParticleEffects particleEffects; //particle effects
    internal lane laneBeforeSpeedReducer = lane.NONE;
    #endregion

    #region CACHED VARIABLES
    /// <summary>
    /// Guards Awake so the component caching runs once, even when ResetPlayer calls Awake directly.
    /// </summary>
    private bool isInit = false;
    private bool isTriggerLauncher = false;
    private CharacterController controller;
    private BoxCollider boxCollider;
    private CapsuleCollider capsuleCollider;
    private Accelerometer accelerometer;
    /// <summary>
    /// The standing box shape captured in Awake. A crouch swaps in the minigame02Manager crouch
    /// shape, and StandUp or a jump out of a crouch restore these values.
    /// </summary>
    private Vector3 colliderCenter;
    private Vector3 colliderSize;
    private Vector3 controllerPos;
    private float controllerRadius;
    private bool isChangingLane;
    private bool isGrounded;               //check if the player is grounded
    /// <summary>
    /// A per-second velocity that controller.Move applies each Update. The lerp coroutines zero it
    /// when they start, clearing speed built up earlier before they take over the position.
    /// </summary>
    internal Vector3 moveDirection;
    /// <summary>
    /// raising is true while Raise runs. Setting stopRaise makes a running Raise exit at its next
    /// check without snapping to the end or doing its finishing steps.
    /// </summary>
    internal bool raising = false;
    internal bool stopRaise = false;
    /// <summary>
    /// Disabled in Awake. Jumps and dives switch it off, and a Raise with activateTide turns it
    /// back on for the first minigame04 player.
    /// </summary>
    internal Tide tide;
    #endregion

    #region CACHED PROPERTIES
    /// <summary>
    /// Looks up the component lazily when the cached field is unset. The Unity object test also
    /// treats a destroyed component as unset.
    /// </summary>
    public ParticleEffects ParticleEffects
    {
        get
        {
            if (particleEffects)
                return particleEffects;
            else
            {
                particleEffects = GetComponent<ParticleEffects>();
                return particleEffects;
            }
        }
    }
    #endregion

    #region PUBLIC METHODS
    /// <summary>
    /// coinType is either a ParticleEffects.color value for a coin or diamond, or one of the codes
    /// -1 and -10 for item pickups. Both codes play the item effect; -10 picks the powerupPig clip
    /// and -1 the general power-up clip.
    /// </summary>
    public void PickUp(int coinType)
    {
        if (coinType != -1 && coinType != -10)
        {
            // The coin type doubles as the colour of the pickup particle system, so coin codes
            // must line up with ParticleEffects.color values.
            ParticleSystem pickupEffect = particleEffects.GetParticleSystem(ParticleEffects.effect.COIN_PICKUP, (ParticleEffects.color)coinType);

            if (pickupEffect)
            {
                pickupEffect.Play(true);
            }

            // Diamonds add to the total, the stats and the feedback. Any other coin only counts
            // toward the boost coin tally, and only while a boost is active.
            if (coinType == (int)ParticleEffects.color.DIAMOND)
            {
                GameManager.SharedInstance().TotalDiamonds++;
                GameManager.SharedInstance().collectableManager.AddValue(CollectableManager.statType.DIAMONDS_PICKED, 1);
                AudioManager.Instance.PlayClip(AudioManager.Instance.diamondPickup, false, AudioManager.soundType.SFX, true);
                UIManager.ShowFeedback(UIManager.PositiveFeedbackType.pickDiamond);
            }
            else if (GameManager.SharedInstance().IsBoostActive)
            {
                GameManager.SharedInstance().coinPath.CoinsPickedSingleBoost++;
            }
        }
        else
        {
            // Item pickups always use the wall-blue item effect, whichever code was passed.
            ParticleSystem pickupEffect = particleEffects.GetParticleSystem(ParticleEffects.effect.ITEM_PICKUP, ParticleEffects.color.WALL_BLUE);

            if (pickupEffect)
                pickupEffect.Play();

            if (coinType == -10)
            {
                AudioManager.Instance.PlayClip(AudioManager.Instance.powerupPig, false, AudioManager.soundType.SFX, true);
            }
            else
            {
                AudioManager.Instance.PlayClip(AudioManager.Instance.powerupPickup, false, AudioManager.soundType.SFX, true);
            }
        }
    }

    /// <summary>
    /// Starts a jump with the given upward velocity, or with jumpForce when force is left at the -1
    /// sentinel. Outside MINIGAME04 the player must be grounded. In MINIGAME04 the switch below
    /// does the launch itself: from a dive it calls Jump again, otherwise it jumps from the
    /// surface.
    /// </summary>
    public void Jump(float force = -1)
    {
        // No jumps outside the PLAYING state or while controls are blocked.
        if ((GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING) ||
            GameManager.SharedInstance().controlBlocked)
            return;

        // During a tutorial only the prompted jump, or any jump in a free-ride phase, goes ahead;
        // CheckJumpTutorial also advances the tutorial step.
        if (GameManager.SharedInstance().isTutorialActive && !CheckJumpTutorial())
        {
            return;
        }

        if (force == -1)
        {
            force = jumpForce;
        }

        if (canJump && isAlive)
        {
            // Every minigame except MINIGAME04 launches here; MINIGAME04 launches inside the
            // switch below.
            if (GameManager.SharedInstance().currentMinigameType != GameManager.minigameType.MINIGAME04)
            {
                // Only a grounded player can jump, so no second jump is possible in the air.
                if (!isGrounded)
                {
                    return;
                }

                //change jump status
                moveDirection.y = 0;
                // Zeroing first makes the jump velocity independent of any fall speed built up by
                // gravity.
                moveDirection.y += force;
                isJumping = true;
                // A jumping player no longer stands on anyone.
                downCharacter = null;
            }

            switch (GameManager.SharedInstance().currentMinigameType)
            {
                case GameManager.minigameType.MINIGAME02:
                    // A jump re-enables crouching on the first minigame02 player, which lets a
                    // crouch in the air slam the bicycle down through Crouch's isJumping branch.
                    GameManager.SharedInstance().minigame02Manager.players[0].canCrouch = true;

                    ParticleSystem jumpDust = particleEffects.GetParticleSystem(ParticleEffects.effect.JUMP_DUST, ParticleEffects.color.WALL_BLUE);
                    // The dust sits at the player's local position, nudged 0.05 along the dust's
                    // own up axis.
                    jumpDust.transform.localPosition = mTransform.localPosition + jumpDust.transform.up * 0.05f;
                    jumpDust.Play(true);

                    // Jumping out of a crouch cancels the pending StandUp and restarts it with
                    // zero wait. The standing box and close-call trigger come back at once, rather
                    // than after StandUp's 0.2 second delay.
                    if (isCrouching)
                    {
                        // StandUp was started by name, and only that lets StopCoroutine with the
                        // same string cancel it.
                        StopCoroutine("StandUp");
                        StartCoroutine("StandUp", 0f);

                        boxCollider.center = colliderCenter;
                        boxCollider.size = colliderSize;

                        closeCallTrigger.localPosition = new Vector3(closeCallTrigger.localPosition.x, GameManager.SharedInstance().minigame02Manager.closeCallTriggerYPos, closeCallTrigger.localPosition.z);
                        Vector3 size = closeCallTrigger.GetComponent<BoxCollider>().size;
                        size = new Vector3(size.x, GameManager.SharedInstance().minigame02Manager.closeCallTriggerYSize, size.z);
                        closeCallTrigger.GetComponent<BoxCollider>().size = size;

                        MG02AnimController.Jump(true);
                    }
                    else
                    {
                        MG02AnimController.Jump(false);
                    }
                    break;
                case GameManager.minigameType.MINIGAME04:
                    // The diver's capsule is shortened for the jump; the water landing in Update
                    // grows it back to full height.
                    CeaseCapsule();

                    // Outside the tutorial, a ray is cast forward from 1.25 units ahead of the
                    // player on layer 11 only. A hit tagged Obstacle within closeCallDistance
                    // starts GameManager's close-call count, with 0.5 as its last argument.
                    if (!GameManager.SharedInstance().isTutorialActive)
                    {
                        RaycastHit hit;
                        int mask = 1 << 11;
                        Vector3 rayPosition = mTransform.position + 1.25f * mTransform.forward;

                        if (Physics.Raycast(rayPosition, Vector3.forward, out hit, GameManager.SharedInstance().minigame04Manager.closeCallDistance, mask))
                        {
                            if (hit.transform)
                            {
                                if (hit.transform.CompareTag("Obstacle"))
                                {
                                    StartCoroutine(GameManager.SharedInstance().CloseCallCount(this, hit.transform.GetComponent<Obstacle>(), 0.5f));
                                }
                            }
                        }
                    }

                    // Jumping while under water first surfaces the diver. Stopping Breathe cancels
                    // the scheduled ascent, and stopRaise stops any descent or ascent still
                    // moving. The holder's dive tilt is then undone and isCrouching is cleared.
                    if (isCrouching)
                    {
                        StopCoroutine("Breathe");
                        stopRaise = true;

                        GameManager.SharedInstance().minigame04Manager.buzoHolder.localEulerAngles = Vector3.zero;

                        isCrouching = false;

                        GameManager.SharedInstance().SmoothCamera.SetMode(SmoothCamera.mode.MINIGAME04);
                        particleEffects.GetParticleSystem(ParticleEffects.effect.DIVING, ParticleEffects.color.WALL_BLUE).Stop();
                        particleEffects.GetParticleSystem(ParticleEffects.effect.JUMP_FROM_WATER, ParticleEffects.color.WALL_BLUE).Play(true);
                        audioPlayer.CancelCrouchDive();

                        // The recursive call takes the surface branch with the full jumpForce and
                        // runs the shadow, audio and stat steps itself. Returning here keeps those
                        // steps from running twice.
                        Jump(jumpForce);
                        return;
                    }
                    else
                    {
                        StopCoroutine("Breathe");

                        // The jump starts from a fixed height 0.1 above the minigame reference
                        // height, whatever the diver's height was before.
                        mTransform.localPosition = new Vector3(mTransform.localPosition.x, GameManager.SharedInstance().minigame04Manager.minigameReferenceHeight + 0.1f, mTransform.localPosition.z);
                        moveDirection.y = 0;
                        moveDirection.y += force;
                        isJumping = true;
                        downCharacter = null;

                        MG04AnimController.Jump();

                        GameManager.SharedInstance().SmoothCamera.SetMode(SmoothCamera.mode.MINIGAME04);
                        particleEffects.GetParticleSystem(ParticleEffects.effect.SWIM, ParticleEffects.color.WALL_BLUE).Stop();
                        particleEffects.GetParticleSystem(ParticleEffects.effect.JUMP_FROM_WATER, ParticleEffects.color.WALL_BLUE).Play(true);

                        tide.SetTideActive(false);
                        tide.enabled = false;
                    }
                    break;
            }

            //jump shadow fix
            if (shadow && shadow.gameObject.activeSelf)
            {
                StartCoroutine(ScaleShadow(shadow.localScale, shadow.localScale / 3f, 1f + jumpTime));
            }

            // Audio and the JUMPS stat run once for every successful jump, in every minigame.
            audioPlayer.CancelRun();
            audioPlayer.Jump();
            audioPlayer.OuttaWater();
            GameManager.SharedInstance().collectableManager.AddValue(CollectableManager.statType.JUMPS, 1);
        }
    }
    /// <summary>
    /// Progress i advances by fixedDeltaTime/time per step, and only while PLAYING, so a pause
    /// freezes it. The first half lerps from initial toward final; the second half lerps from final
    /// back toward initial with the same i, so the shadow only reaches the midpoint. With initial 3
    /// and final 1: i = 0.25 gives 2.5, i = 0.5 gives 2 and i = 1 gives 3 again.
    /// </summary>
    public IEnumerator ScaleShadow(Vector3 initialScale, Vector3 finalScale, float time)
    {
        float i = 0;
        float rate = 1 / time;

        while (i < 1f)
        {
            if (GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING)
            {
                i += Time.fixedDeltaTime * rate;

                if (i < 0.5f)
                {
                    shadow.localScale = Vector3.Lerp(initialScale, finalScale, i);
                }
                else
                {
                    shadow.localScale = Vector3.Lerp(finalScale, initialScale, i);
                }
            }

            // Steps are spaced by fixedDeltaTime seconds, and the loop ends early once the jump
            // has landed.
            yield return new WaitForSeconds(Time.fixedDeltaTime);

            if (!isJumping)
                break;
        }

        // However the loop ends, the shadow goes back to height 0.13 and its starting scale.
        shadow.position = new Vector3(shadow.position.x, 0.13f, shadow.position.z);
        shadow.localScale = initialScale;
    }

    /// <summary>
    /// The bicycle crouch lowers the collider box and the close-call trigger, switches the camera
    /// and schedules StandUp. Called mid-jump, it instead forces a fast fall at -15. It is ignored
    /// while a boost is active, while already crouching, while turning, or when canCrouch is off.
    /// </summary>
    public void Crouch()
    {
        if (GameManager.SharedInstance().controlBlocked)
        {
            return;
        }
        
        // Any apex hold ends first, so a crouch in the air starts falling at once.
        stopKeepAir();

        if (GameManager.SharedInstance().isTutorialActive && !CheckCrouchTutorial())
        {
            return;
        }

        if (!GameManager.SharedInstance().IsBoostActive)
        {
            if (!isCrouching && isAlive && canCrouch)
            {
                if (MG02AnimController.turnedLeft || MG02AnimController.turnedRight)
                    return;

                Vector3 size = closeCallTrigger.GetComponent<BoxCollider>().size;
                size = new Vector3(size.x, GameManager.SharedInstance().minigame02Manager.closeCallTriggerYSizeCrouch, size.z);
                closeCallTrigger.GetComponent<BoxCollider>().size = size;

                // A crouch in the air forces a fast fall and counts as a bomb fall in the stats.
                if (isJumping)
                {
                    moveDirection.y = -15;
                    MG02AnimController.Crouch(true);
                    audioPlayer.CancelJump();

                    GameManager.SharedInstance().collectableManager.AddValue(CollectableManager.statType.BICYCLE_BOMB_FALLS, 1);
                }
                else
                {
                    MG02AnimController.Crouch(false);
                }

                isCrouching = true;

                // The crouch shape and close-call placement come from minigame02Manager; StandUp
                // restores the standing values cached in Awake.
                boxCollider.center = GameManager.SharedInstance().minigame02Manager.crouchColliderCenter;
                boxCollider.size = GameManager.SharedInstance().minigame02Manager.crouchColliderSize;

                closeCallTrigger.localPosition = new Vector3(closeCallTrigger.localPosition.x, GameManager.SharedInstance().minigame02Manager.closeCallTriggerYPosCrouch, closeCallTrigger.localPosition.z);

                GameManager.SharedInstance().SmoothCamera.SetMode(SmoothCamera.mode.CROUCH);

                // A tutorial crouch lasts exactly crouchingTime seconds of unpaused play.
                if (GameManager.SharedInstance().isTutorialActive)
                {
                    StartCoroutine("StandUp", crouchingTime);
                }
                else
                {
                    // Crouch time shrinks as the game speeds up. With initial speed 10, current
                    // speed 15 and crouchingTime 1 it is 10/15 = 0.67 s. A current speed of 25
                    // gives 0.4, clamped up to 0.5. A current speed at or below the initial one
                    // gives 1 or more, clamped to 1.
                    float downTime = GameManager.SharedInstance().initialGameSpeed / (crouchingTime * GameManager.SharedInstance().CurGameSpeed);
                    downTime = Mathf.Clamp(downTime, 0.5f, 1f);
                    StartCoroutine("StandUp", downTime);
                }
            }
        }
    }
    
    /// <summary>
    /// Waits the given seconds of play time, counting nothing on frames where the game is paused or
    /// the bicycle animator runs below normal speed. It then plays the stand-up animation, restores
    /// the camera and clears isCrouching.
    /// </summary>
    public IEnumerator StandUp(float time)
    {
        float i = 0;

        while (i < time)
        {
            yield return new WaitForSeconds(Time.deltaTime);

            if (GameManager.SharedInstance().isPaused ||
                MG02AnimController.Instance.biciAnimator.Animator.speed < 1f)
            {
                yield return new WaitForSeconds(Time.deltaTime);
            }
            else
            {
                i += Time.deltaTime;
            }
        }

        switch (GameManager.SharedInstance().currentMinigameType)
        {
            case GameManager.minigameType.MINIGAME02:
                MG02AnimController.StandUp();
                break;
        }


        if (!GameManager.SharedInstance().IsBoostActive)
            GameManager.SharedInstance().SmoothCamera.SetMode((SmoothCamera.mode)GameManager.SharedInstance().currentMinigameType);

        isCrouching = false;

        // The standing collider returns 0.2 s later, and only if no new crouch started in that
        // gap, so a quick second crouch keeps the low shape.
        yield return new WaitForSeconds(0.2f);

        if (!isCrouching)
        {
            boxCollider.center = colliderCenter;
            boxCollider.size = colliderSize;

            closeCallTrigger.localPosition = new Vector3(closeCallTrigger.localPosition.x, GameManager.SharedInstance().minigame02Manager.closeCallTriggerYPos, closeCallTrigger.localPosition.z);
            Vector3 size = closeCallTrigger.GetComponent<BoxCollider>().size;
            size = new Vector3(size.x, GameManager.SharedInstance().minigame02Manager.closeCallTriggerYSize, size.z);
            closeCallTrigger.GetComponent<BoxCollider>().size = size;
        }
    }

    /// <summary>
    /// The diver's duck action. It sinks the player to depth below the reference height over 0.2 s,
    /// tilts the holder, switches camera and effects, and schedules Breathe to bring the diver up
    /// after the same speed-scaled time Crouch uses. In the tutorial it only proceeds for the
    /// prompted dive or in free ride. A dive while already under water completes the current step
    /// and still dives.
    /// </summary>
    public void Dive(float depth)
    {
        if (GameManager.SharedInstance().controlBlocked)
        {
            return;
        }

        // Ends any apex hold so gravity is back on before the descent.
        stopKeepAir();

        if (GameManager.SharedInstance().isTutorialActive)
        {
            if (isCrouching)
            {
                GameManager.SharedInstance().tutorialManager.involvedPlayer.Remove(this);
                GameManager.SharedInstance().tutorialManager.IncreaseSpeed();
                GameManager.SharedInstance().tutorialManager.currentAction = TutorialManager.action.NONE;
                GameManager.SharedInstance().tutorialManager.isActionAvailable = false;
                UIManager.HideTutorialCrouch();
                GameManager.SharedInstance().tutorialManager.dontStopMeNow = true;
                GameManager.SharedInstance().tutorialManager.Invoke("ActivateStopping", 0.5f);
            }
            else
            {

                if (!GameManager.SharedInstance().tutorialManager.isActionAvailable && GameManager.SharedInstance().tutorialManager.currentTutorialPhase != TutorialManager.phase.MG4_FREE_RIDE)
                {
                    return;
                }

                if (GameManager.SharedInstance().tutorialManager.currentTutorialPhase != TutorialManager.phase.MG4_DIVING && GameManager.SharedInstance().tutorialManager.currentTutorialPhase != TutorialManager.phase.MG4_FREE_RIDE)
                {
                    return;
                }

                // Only players the tutorial is waiting for may act, or any player when it waits
                // for nobody.
                if (GameManager.SharedInstance().tutorialManager.involvedPlayer.Contains(this) || GameManager.SharedInstance().tutorialManager.involvedPlayer.Count == 0)
                {
                    bool isExpectedAction = false;

                    if (GameManager.SharedInstance().tutorialManager.currentAction == TutorialManager.action.DIVE || GameManager.SharedInstance().tutorialManager.currentTutorialPhase == TutorialManager.phase.MG4_FREE_RIDE)
                    {
                        isExpectedAction = true;
                    }

                    if (isExpectedAction)
                    {
                        GameManager.SharedInstance().tutorialManager.involvedPlayer.Remove(this);
                        GameManager.SharedInstance().tutorialManager.IncreaseSpeed();
                        GameManager.SharedInstance().tutorialManager.currentAction = TutorialManager.action.NONE;
                        GameManager.SharedInstance().tutorialManager.isActionAvailable = false;
                        UIManager.HideTutorialCrouch();
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
        }

        if (isAlive)
        {
            if (!GameManager.SharedInstance().isTutorialActive)
            {
                RaycastHit hit;
                int mask = 1 << 11;
                Vector3 rayPosition = mTransform.position + 1.25f * mTransform.forward;

                if (Physics.Raycast(rayPosition, Vector3.forward, out hit, GameManager.SharedInstance().minigame04Manager.closeCallDistance, mask))
                {
                    if (hit.transform)
                    {
                        if (hit.transform.CompareTag("Obstacle"))
                        {
                            StartCoroutine(GameManager.SharedInstance().CloseCallCount(this, hit.transform.GetComponent<Obstacle>(), 0.5f));
                        }
                    }
                }
            }

            if (isJumping)
            {
                moveDirection.y = 0;
            }

            // Cancels a pending ascent from an earlier dive, so only the new Breathe started below
            // brings the diver up.
            StopCoroutine("Breathe");

            // The capsule stays short for 0.2 s, the length of the descent, and then Invoke
            // restores its full height.
            CeaseCapsule();
            Invoke("GrowCapsule", 0.2f);

            // Descends over 0.2 s. adaptCamera is false, so the boost camera switch is skipped,
            // and the DIVE camera is set further down.
            StartCoroutine(Raise(mTransform.localPosition.y,
                GameManager.SharedInstance().minigame04Manager.minigameReferenceHeight - depth, 0.2f, false));

            StartCoroutine(GameManager.SharedInstance().minigame04Manager.RotatePlayer(GameManager.SharedInstance().minigame04Manager.buzoHolder, GameManager.SharedInstance().minigame04Manager.diveRotAngle, Minigame04Manager.axis.X, 0.25f));

            isCrouching = true;

            isJumping = false;

            MG04AnimController.Dive();

            GameManager.SharedInstance().SmoothCamera.SetMode(SmoothCamera.mode.DIVE);

            float downTime = GameManager.SharedInstance().initialGameSpeed / (crouchingTime * GameManager.SharedInstance().CurGameSpeed);

            downTime = Mathf.Clamp(downTime, 0.5f, 1f);

            // Started by name so that Jump and later dives can stop it with StopCoroutine.
            StartCoroutine("Breathe", downTime);

            tide.SetTideActive(false);
            tide.enabled = false;

            GameManager.SharedInstance().collectableManager.AddValue(CollectableManager.statType.DIVINGS, 1);

            particleEffects.GetParticleSystem(ParticleEffects.effect.SWIM, ParticleEffects.color.WALL_BLUE).Stop();
            particleEffects.GetParticleSystem(ParticleEffects.effect.DIVING, ParticleEffects.color.WALL_BLUE).Play();

            audioPlayer.CancelRun();
            audioPlayer.OuttaWater();
            audioPlayer.CrouchDive();
        }
    }

    /// <summary>
    /// Surfacing after a dive. It waits the given unpaused seconds, lifts the diver back to the
    /// tide surface over 0.2 s, undoes the dive tilt over 1.5 s, and after another 0.2 s of play
    /// switches to swimming. It gives up without surfacing if the player dies or a boost starts,
    /// and does nothing at all while controls are blocked.
    /// </summary>
    public IEnumerator Breathe(float time)
    {
        if (!isAlive || GameManager.SharedInstance().IsBoostActive || GameManager.SharedInstance().controlBlocked)
        {
            yield break;
        }

        float i = 0f;

        while (i < time)
        {
            yield return new WaitForSeconds(Time.deltaTime);

            if (GameManager.SharedInstance().isPaused)
            {
                yield return new WaitForSeconds(Time.deltaTime);
            }
            else
            {
                i += Time.deltaTime;
            }
        }

        if (!isAlive || GameManager.SharedInstance().IsBoostActive)
        {
            yield break;
        }

        //Ascend to surface
        CeaseCapsule();
        // The target height is the tide position plus the reference height. Passing stopCrouching
        // as true makes Raise clear isCrouching only once the diver arrives.
        StartCoroutine(Raise(mTransform.localPosition.y,
            AmbientManager.Instance.tidePos + GameManager.SharedInstance().minigame04Manager.minigameReferenceHeight, 0.2f, false, false, true));

        StartCoroutine(GameManager.SharedInstance().minigame04Manager.RotatePlayer(GameManager.SharedInstance().minigame04Manager.buzoHolder,
            -GameManager.SharedInstance().minigame04Manager.diveRotAngle, Minigame04Manager.axis.X, 1.5f));

        particleEffects.GetParticleSystem(ParticleEffects.effect.DIVING, ParticleEffects.color.WALL_BLUE).Stop();

        // A death or a boost during this short wait cancels the switch to swimming.
        float j = 0f;
        while (j < 0.2f)
        {
            yield return new WaitForSeconds(Time.deltaTime);

            if (GameManager.SharedInstance().isPaused)
            {
                yield return new WaitForSeconds(Time.deltaTime);
            }
            else
            {
                j += Time.deltaTime;
            }

            if (!isAlive || GameManager.SharedInstance().IsBoostActive)
            {
                yield break;
            }
        }


        if (isAlive)
        {
            //Swim
            MG04AnimController.Instance.buzoAnimator.SetParameter("DIVE", false);
            MG04AnimController.Instance.buzoAnimator.SetParameter("SWIM", true);

            GameManager.SharedInstance().SmoothCamera.SetMode(SmoothCamera.mode.MINIGAME04);

            particleEffects.GetParticleSystem(ParticleEffects.effect.BREATHE, ParticleEffects.color.WALL_BLUE).Play();
            particleEffects.GetParticleSystem(ParticleEffects.effect.SWIM, ParticleEffects.color.WALL_BLUE).Play(true);

            audioPlayer.OuttaWater();
            audioPlayer.RunSwim();

            // The capsule returns to full height now that the diver swims at the surface.
            GrowCapsule();
        }
    }

   /// <summary>
   /// Requests the player's death from the given obstacle type and returns true only when the death
   /// is queued. Checks run in order. A dead player, or a singleScore below 5 outside the tutorial,
   /// returns false. Invincibility only lets FALLING and BOMB through. An active temporary or full
   /// shield absorbs any hit except T_WALL and BOMB and is used up. A player already queued is not
   /// queued again.
   /// </summary>
   public bool Kill(Obstacle.obstacleType killer)
    {
        if (isAlive)
        {
            if (GameManager.SharedInstance().singleScore < 5 && !GameManager.SharedInstance().isTutorialActive)
            {
                return false;
            }

            // For example, an invincible player hit by a T_WALL returns false, but a FALLING death
            // goes on to the checks below.
            if (GameManager.SharedInstance().Invincibility || GameManager.SharedInstance().ForcedInvincibility)
            {
                if (killer != Obstacle.obstacleType.FALLING && killer != Obstacle.obstacleType.BOMB)
                {
                    return false;
                }
            }

            // The shield turns the hit into invincibility and sends BeginIntermittence to every
            // player of the current minigame. Removing each handler before adding it keeps exactly
            // one subscription, however many times this runs.
            if (GameManager.SharedInstance().IsTemporaryShieldActive)
            {
                if (killer != Obstacle.obstacleType.T_WALL && killer != Obstacle.obstacleType.BOMB)
                {
                    GameManager.SharedInstance().IsTemporaryShieldActive = false;
                    GameManager.SharedInstance().Invincibility = true;
                    IntermittentEffect.OnStartIntermittence -= GameManager.SharedInstance().BeginPlayerIntermittence;
                    IntermittentEffect.OnStartIntermittence += GameManager.SharedInstance().BeginPlayerIntermittence;
                    IntermittentEffect.OnEndIntermittence -= GameManager.SharedInstance().FinishPlayerIntermittence;
                    IntermittentEffect.OnEndIntermittence += GameManager.SharedInstance().FinishPlayerIntermittence;
                    for (int i = 0; i < GameManager.SharedInstance().currentMinigameManager.players.Count; i++)
                    {
                        GameManager.SharedInstance().currentMinigameManager.players[i].SendMessage("BeginIntermittence", SendMessageOptions.DontRequireReceiver);
                    }
                    UIManager.HidePowerupStatus(Powerup.powerupType.SHIELD);
                    UIManager.ShowFeedback(UIManager.PositiveFeedbackType.pickShieldUse);
                    return false;
                }
            }

            // Works like the temporary shield, but without hiding the power-up status or showing
            // feedback.
            if (GameManager.SharedInstance().IsFullShieldActive)
            {
                if (killer != Obstacle.obstacleType.T_WALL && killer != Obstacle.obstacleType.BOMB)
                {
                    GameManager.SharedInstance().IsFullShieldActive = false;
                    GameManager.SharedInstance().Invincibility = true;
                    IntermittentEffect.OnStartIntermittence -= GameManager.SharedInstance().BeginPlayerIntermittence;
                    IntermittentEffect.OnStartIntermittence += GameManager.SharedInstance().BeginPlayerIntermittence;
                    IntermittentEffect.OnEndIntermittence -= GameManager.SharedInstance().FinishPlayerIntermittence;
                    IntermittentEffect.OnEndIntermittence += GameManager.SharedInstance().FinishPlayerIntermittence;
                    for (int i = 0; i < GameManager.SharedInstance().currentMinigameManager.players.Count; i++)
                    {
                        GameManager.SharedInstance().currentMinigameManager.players[i].SendMessage("BeginIntermittence", SendMessageOptions.DontRequireReceiver);
                    }

                    return false; 
                }
            }

			// A player already waiting to die returns false, so callers that set deathObstacle
			// only on true do not overwrite it.
			if (GameManager.SharedInstance().playersToDie.Contains(this))
			{
				return false;
			}

            switch (GameManager.SharedInstance().currentMinigameType)
            {
                case GameManager.minigameType.MINIGAME04:
					// In the diving minigame, the first player's swim and dive effects stop at
					// once.
					GameManager.SharedInstance().minigame04Manager.players[0].particleEffects.GetParticleSystem(ParticleEffects.effect.SWIM, ParticleEffects.color.WALL_BLUE).Stop(true);
                    GameManager.SharedInstance().minigame04Manager.players[0].particleEffects.GetParticleSystem(ParticleEffects.effect.DIVING, ParticleEffects.color.WALL_BLUE).Stop();
                    break;
            }

            SetupMagnet(false);

			GameManager.SharedInstance ().playersToDie.Add (this);

			// Only the first player added to an empty list starts PerformKilling on GameManager,
			// by name and with the killer type; later additions do not start another.
			if (GameManager.SharedInstance ().playersToDie.Count == 1)
			{
				GameManager.SharedInstance ().StartCoroutine ("PerformKilling",killer);
			}

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Read-only view of the flag Update sets from the CharacterController's Below collision flag
    /// after each move.
    /// </summary>
    public bool IsGrounded
    {
        get { return isGrounded; }
    }

    /// <summary>
    /// Move clears it when a lane change finishes, and ResetPlayer and RevivePlayer clear it too.
    /// </summary>
    public bool IsChangingLane
    {
        set { isChangingLane = value; }
        get { return isChangingLane; }
    }

    /// <summary>
    /// Lerps local x from startPos to endPos over time seconds. Progress advances while PLAYING or
    /// after death, so a live player paused mid-move stops there. Mathf.Lerp clamps its factor, so
    /// the last step cannot pass endPos, and the final assignment snaps to it exactly. With
    /// checkCloseCall it then starts the close-call count for the given player and obstacle.
    /// </summary>
    public IEnumerator SimpleMoveXAxis(float startPos, float endPos, float time, PlayerController player = null,
       Obstacle obs = null, bool checkCloseCall = false)
    {
        float i = 0f;
        float rate = 1f / time;

        while (i < 1f)
        {
            if (GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING ||
                !isAlive)
            {
                i += Time.deltaTime * rate;

                mTransform.localPosition = new Vector3(
                    Mathf.Lerp(startPos, endPos, i),
                    mTransform.localPosition.y,
                    mTransform.localPosition.z);
            }

            // One step per frame, taken at the end of the frame.
            yield return new WaitForEndOfFrame();
        }

        mTransform.localPosition = new Vector3(
            endPos,
            mTransform.localPosition.y,
            mTransform.localPosition.z);

        if (checkCloseCall)
        {
            StartCoroutine(GameManager.SharedInstance().CloseCallCount(player, obs, 0f));
        }
    }

    /// <summary>
    /// The same lerp along local z. Any velocity left in moveDirection is cleared first.
    /// </summary>
    public IEnumerator SimpleMoveZAxis(float startPos, float endPos, float time)
    {
        moveDirection = Vector3.zero;
        float i = 0f;
        float rate = 1f / time;

        while (i < 1f)
        {
            if (GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING ||
                !isAlive)
            {
                i += Time.deltaTime * rate;

                mTransform.localPosition = new Vector3(
                    mTransform.localPosition.x,
                    mTransform.localPosition.y,
                    Mathf.Lerp(startPos, endPos, i));
            }

            yield return new WaitForEndOfFrame();
        }

        mTransform.localPosition = new Vector3(
            mTransform.localPosition.x,
            mTransform.localPosition.y,
            endPos);
    }

    /// <summary>
    /// A lane change that lerps x and y together. In MINIGAME01 it registers this player as the one
    /// changing lane, counts as airborne, and waits one frame before and one after the move;
    /// CheckAnimation then rebuilds the stack animation. Progress only advances while PLAYING. A
    /// death ends the coroutine at once, skipping the snap, the close-call count and the
    /// isChangingLane reset.
    /// </summary>
    public IEnumerator Move(Vector3 startPos, Vector3 endPos, float time,
        PlayerController player = null, Obstacle obs = null, bool checkCloseCall = false)
    {
        switch (GameManager.SharedInstance().currentMinigameType)
        {
            case GameManager.minigameType.MINIGAME01:
                GameManager.SharedInstance().minigame01Manager.PlayerChangingLane = this;

                if (!isJumping)
                {
                    isJumping = true;
                }

                yield return new WaitForEndOfFrame();//THIS IS FOR CORRECT ANIMATION WHEN CHANGING LINE HAVING 2 PLAYERS ON DIFFERENT Z POSITIONS
                break;
        }

        moveDirection = Vector3.zero;
        float i = 0f;
        float rate = 1f / time;

        while (i < 1f)
        {
            if (GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING)
            {
                i += Time.deltaTime * rate;

                mTransform.localPosition = new Vector3(
                    Mathf.Lerp(startPos.x, endPos.x, i),
                    Mathf.Lerp(startPos.y, endPos.y, i),
                    mTransform.localPosition.z);
            }

            yield return new WaitForEndOfFrame();

            if (!isAlive)
                yield break;
        }

        mTransform.localPosition = new Vector3(
            endPos.x,
            endPos.y,
            mTransform.localPosition.z);

        if (GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME01)
        {
            yield return new WaitForEndOfFrame();// Same
            CheckAnimation();
        }

        // A finished lane change drops any pending stop request meant for SwapLaneInAir.
        if (stopSwapAir)
        {
            stopSwapAir = false;
        }

        if (checkCloseCall)
        {
            StartCoroutine (GameManager.SharedInstance ().CloseCallCount (player, obs, 0f));
        }
        // Cleared last, so IsChangingLane stays true until the move and the close-call start are
        // done.
        isChangingLane = false;
    }

    /*
     * NOTE: Boolean params are annoying
     */
    public IEnumerator Raise(float startPos, float endPos, float time, bool adaptCamera = true, bool activateGravity = false, bool stopCrouching = false, bool activateTide = false)
    {
        // Lerps local y from startPos to endPos over time seconds, advancing while PLAYING or
        // after death. adaptCamera first switches to the current minigame's boost camera.
        if (adaptCamera)
        {
            switch (GameManager.SharedInstance().currentMinigameType)
            {
                case GameManager.minigameType.MINIGAME01:
                    GameManager.SharedInstance().SmoothCamera.SetMode(SmoothCamera.mode.BOOST_MG1);
                    break;
                case GameManager.minigameType.MINIGAME02:
                    GameManager.SharedInstance().SmoothCamera.SetMode(SmoothCamera.mode.BOOST_MG2);
                    break;
                case GameManager.minigameType.MINIGAME04:
                    GameManager.SharedInstance().SmoothCamera.SetMode(SmoothCamera.mode.BOOST_MG4);
                    break;
            }
        }


        // Clearing stopRaise at the start means a stop request only affects a Raise already
        // running, never the next one.
        stopRaise = false;
        raising = true;

        moveDirection = Vector3.zero;
        float i = 0f;
        float rate = 1f / time;

        while (i < 1f)
        {
            if (GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING ||
                !isAlive)
            {
                i += Time.deltaTime * rate;

                mTransform.localPosition = new Vector3(
                    mTransform.localPosition.x,
                    Mathf.Lerp(startPos, endPos, i),
                    mTransform.localPosition.z);
            }

            // Checked every frame and again after the loop. A stopped raise leaves the player
            // where it was and skips the snap and every finishing step, including the
            // stopCrouching and tide steps.
            if (stopRaise)
                yield break;

            yield return new WaitForEndOfFrame();
        }

        if (stopRaise)
            yield break;

        mTransform.localPosition = new Vector3(
            mTransform.localPosition.x,
            endPos,
            mTransform.localPosition.z);

        // activateGravity ends a lift by handing the player back to gravity and unblocking
        // control.
        if (activateGravity)
        {
            GameManager.SharedInstance().IsGravityActive = true;
            GameManager.SharedInstance().controlBlocked = false;
        }


        // A queued jump launches with the stored velocity from the arrival height, and the queue
        // is reset to -1.
        if (jumpAfterRaise > -1 && isAlive)
        {
            //change jump status
            moveDirection.y = 0;
            moveDirection.y += jumpAfterRaise;
            isJumping = true;
            downCharacter = null;

            jumpAfterRaise = -1;

			MG04AnimController.Jump ();

			particleEffects.GetParticleSystem(ParticleEffects.effect.SWIM, ParticleEffects.color.WALL_BLUE).Stop();
			particleEffects.GetParticleSystem(ParticleEffects.effect.JUMP_FROM_WATER, ParticleEffects.color.WALL_BLUE).Play(true);
        }

        // Used by Breathe, so the diver counts as under water until the ascent actually reaches
        // the surface.
        if (stopCrouching)
        {
            isCrouching = false;
        }

        if (activateTide)
        {
            // The tide is re-enabled on the first minigame04 player, which is not necessarily this
            // one.
            GameManager.SharedInstance().minigame04Manager.players[0].tide.enabled = true;
            GameManager.SharedInstance().minigame04Manager.players[0].tide.SetTideActive(true);
        }

        raising = false;
    }

    /// <summary>
    /// A sideways move in the air from the current x to endPos, and nothing at all unless PLAYING.
    /// currentLane changes to finalLane only if the move completes; setting stopSwapAir aborts it
    /// and leaves currentLane unchanged.
    /// </summary>
    public IEnumerator SwapLaneInAir(float endPos, float time, lane finalLane)
    {
        if (GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING)
        {
            yield break;
        }

        // Clears an old stop request so it cannot abort this new swap.
        stopSwapAir = false;

        float startPos = mTransform.localPosition.x;
        float i = 0f;
        float rate = 1f / time;

        while (i < 1f)
        {
            if (GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING)
            {
                i += Time.deltaTime * rate;

                mTransform.localPosition = new Vector3(
                    Mathf.Lerp(startPos, endPos, i),
                    mTransform.localPosition.y,
                    mTransform.localPosition.z);
            }
            if (stopSwapAir)
            {
                stopSwapAir = false;
                yield break;
            }

            yield return new WaitForEndOfFrame();
        }
        currentLane = finalLane;
    }

    public bool IsTriggerLauncher
    {
        set { isTriggerLauncher = value; }
        get { return isTriggerLauncher; }
    }

    public Accelerometer Accelerometer
    {
        get { return accelerometer; }
    }

    /// <summary>
    /// Returns the player to a starting state between runs: vertical state, jump and crouch flags,
    /// the per-minigame trigger and capsule shapes, the shadow, the intermittence and the power-up
    /// visuals. resetRotation zeroes local rotation. finishIntermittence decides whether a running
    /// intermittence is finished while the game is PLAYING.
    /// </summary>
    public void ResetPlayer(bool resetRotation = true, bool finishIntermittence = true)
    {
        top = -100;

        // Lets a reset run before Unity has called Awake, because everything below uses the cached
        // components.
        if (!isInit)
            Awake();

        isAlive = true;
        moveDirection = Vector3.zero;

        if (resetRotation)
            mTransform.localEulerAngles = Vector3.zero;

        stopSwapAir = false;

        switch (GameManager.SharedInstance().currentMinigameType)
        {
            case GameManager.minigameType.MINIGAME02:
                if (closeCallTrigger)
                {
                    Vector3 size = closeCallTrigger.GetComponent<BoxCollider>().size;
                    // The MINIGAME02 trigger height is set to 1.6 here, the same value
                    // RevivePlayer uses for the BICYCLE character.
                    size = new Vector3(size.x, 1.6f, size.z);
                    closeCallTrigger.GetComponent<BoxCollider>().size = size;
                }
                break;
            case GameManager.minigameType.MINIGAME03:
                isHeadOfPile = true;
                break;
            case GameManager.minigameType.MINIGAME04:
                particleEffects.GetParticleSystem(ParticleEffects.effect.ELECTRIFY, ParticleEffects.color.WALL_BLUE).Stop();
                GrowCapsule();
                break;
        }

        isJumping = false;
        canJump = true;
        canCrouch = true;

        isChangingLane = false;
        isCrouching = false;
        jumpAfterRaise = -1;

        currentHitSide = hitSide.NONE;

        SendMessage("SetRenderer", true, SendMessageOptions.DontRequireReceiver);

        if (accelerometer)
        {
            accelerometer.ToggleAccelerometer(true);
        }

        if (shadow)
        {
            if (GameManager.SharedInstance().currentMinigameType != GameManager.minigameType.MINIGAME04)
            {
                shadow.gameObject.SetActive(true);
            }
        }

        if (closeCallTrigger)
        {
            // The close-call trigger always goes back to this fixed local position, whatever
            // minigame is running.
            closeCallTrigger.localPosition = new Vector3(0, 0.85f, 2.5f);
        }

        // Removing the handler before adding it keeps a single subscription.
        IntermittentEffect.OnEndIntermittence -= GameManager.SharedInstance().FinishPlayerIntermittence;
        IntermittentEffect.OnEndIntermittence += GameManager.SharedInstance().FinishPlayerIntermittence;
        // Outside PLAYING the intermittence is cancelled outright; while playing it is finished
        // only when finishIntermittence is true.
        if (GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING)
        {
            SendMessage("CancelIntermittence", true, SendMessageOptions.DontRequireReceiver);
        }
        else if (finishIntermittence)
        {
            SendMessage("FinishIntermittence", SendMessageOptions.DontRequireReceiver);
        }

        // Shield and magnet visuals always start hidden.
        SetupShield(false);
        SetupMagnet(false);
    }

    /// <summary>
    /// Brings a dead player back during the same run. The lane is set by character: PIERNAS left,
    /// SMART right, ROSA middle; BICYCLE resets its trigger height instead. It then restores the
    /// jump and crouch flags and the visuals, begins the intermittence and plays the resurrection
    /// effect. Unlike ResetPlayer, it leaves position, velocity and rotation as they are.
    /// </summary>
    public void RevivePlayer()
    {
        switch (currentCharacter)
        {
            case character.PIERNAS:
                currentLane = lane.LEFT;
                break;
            case character.SMART:
                currentLane = lane.RIGHT;
                break;
            case character.ROSA:
                currentLane = lane.MIDDLE;
                break;
            case character.BICYCLE:
                Vector3 size = closeCallTrigger.GetComponent<BoxCollider>().size;
                size = new Vector3(size.x, 1.6f, size.z);
                closeCallTrigger.GetComponent<BoxCollider>().size = size;
                break;
			case character.DIVESUIT:
				break;

        }

        switch (GameManager.SharedInstance().currentMinigameType)
        {
            case GameManager.minigameType.MINIGAME04:
                particleEffects.GetParticleSystem(ParticleEffects.effect.ELECTRIFY, ParticleEffects.color.WALL_BLUE).Stop();
                GrowCapsule();
                break;
        }

        isAlive = true;
        isJumping = false;
        canJump = true;

        isChangingLane = false;
        isCrouching = false;
        canCrouch = true;

        SendMessage("SetRenderer", true, SendMessageOptions.DontRequireReceiver);
        currentHitSide = hitSide.NONE;

        if (accelerometer)
        {
            accelerometer.ToggleAccelerometer(true);
        }

        SetupShield(false);
        SetupMagnet(false);

        jumpAfterRaise = -1;
        if (GameManager.SharedInstance().currentMinigameType != GameManager.minigameType.MINIGAME04)
        {
            shadow.gameObject.SetActive(true);
        }

        IntermittentEffect.OnStartIntermittence -= GameManager.SharedInstance().BeginPlayerIntermittence;
        IntermittentEffect.OnStartIntermittence += GameManager.SharedInstance().BeginPlayerIntermittence;
        IntermittentEffect.OnEndIntermittence -= GameManager.SharedInstance().FinishPlayerIntermittence;
        IntermittentEffect.OnEndIntermittence += GameManager.SharedInstance().FinishPlayerIntermittence;
        // Unlike ResetPlayer, revival always begins the intermittence on this player.
        SendMessage("BeginIntermittence", SendMessageOptions.DontRequireReceiver);

        particleEffects.GetParticleSystem(ParticleEffects.effect.RESURRECTION, ParticleEffects.color.WALL_BLUE).Play(true);
    }

    /// <summary>
    /// Shows or hides the shield renderer, restarting its intermittence when shown, and passes the
    /// renderer to AmbientManager when one exists. Does nothing when no shield object is assigned.
    /// </summary>
    public void SetupShield(bool activate)
    {
        if (shield == null) { return; }

        if (activate)
        {
            shield.GetComponent<IntermittentEffect>().ResetIntermittence();
        }

        shield.renderer.enabled = activate;

        if (AmbientManager.Instance)
        {
            AmbientManager.Instance.SetParameters(shield.renderer);
        }
    }

    /// <summary>
    /// Shows or hides the magnet and its first child. Turning it on can play the pickup effect and
    /// sets full alpha 0.2 s later through EnableMagnetRenderer. Turning it off cancels the
    /// magnet's intermittence and empties the GameManager magnet's coin list. Does nothing when no
    /// magnet is assigned.
    /// </summary>
    public void SetupMagnet(bool activate, bool playSound = true)
    {
        if (magnet == null) { return; }

        magnet.renderer.enabled = activate;
        magnet.transform.GetChild(0).renderer.enabled = activate;

        if (activate)
        {
            if (playSound)
            {
                particleEffects.GetParticleSystem(ParticleEffects.effect.MAGNET_PICKUP, ParticleEffects.color.WALL_BLUE).Play(true);
            }
            Invoke("EnableMagnetRenderer", 0.2f);
        }
        else
        {
            IntermittentEffect.OnEndIntermittence -= GameManager.SharedInstance().FinishPlayerIntermittence;
            IntermittentEffect.OnEndIntermittence += GameManager.SharedInstance().FinishPlayerIntermittence;
            magnet.SendMessage("CancelIntermittence",false,SendMessageOptions.DontRequireReceiver);

            if (GameManager.SharedInstance().magnet)
            {
                GameManager.SharedInstance().magnet.ClearCoinList();
            }
        }


    }

    /// <summary>
    /// Swaps the main character's cosmetic model. It reads the old model's layer-0 animator state
    /// and normalized time, destroys the old model, instantiates the new one under cosmeticParent
    /// and wires it into the animator, material and intermittence references for currentCharacter.
    /// Playing the saved state hash at the saved time lets the new model continue the same
    /// animation instead of restarting it.
    /// </summary>
    public void ChangeCosmetic(Cosmetic cosmeticToLoad)
    {
        bool unloadAssets = false;

        currentCosmetic = cosmeticToLoad.type;
        float animTime = 0;
        int animStateHash = 0;
        if (currentCosmeticPrefab != null)
        {
            animTime = currentCosmeticPrefab.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime;
            animStateHash = currentCosmeticPrefab.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash;

            // Unused assets are unloaded at the end, and only when an old model was replaced.
            unloadAssets = true;

            Destroy(currentCosmeticPrefab);
        }
        GameObject newCosmetic = cosmeticToLoad.InstantiateCosmetic();
        newCosmetic.transform.parent = cosmeticParent;

        currentCosmeticPrefab = newCosmetic;
        newCosmetic.transform.localPosition = Vector3.zero;
        newCosmetic.GetComponent<CharacterAccessoriesReference>().SetParticles(this);

        // The new model's animator controller gets this player before the per-character setup
        // below uses it.
        newCosmetic.GetComponent<AnimatorController>().InitPlayerController(this);
        switch (currentCharacter)
        {
            case PlayerController.character.PIERNAS:
                newCosmetic.GetComponent<Animator>().runtimeAnimatorController = ShopManager.instance.cosmeticAnimatorLegsM01;
                MG01AnimController.Instance.piernasAnimator = newCosmetic.GetComponent<AnimatorController>();
                MaterialManager.Instance.characterLegs = newCosmetic.GetComponent<CharacterAccessoriesReference>().materials;
				break;
            case PlayerController.character.SMART:
                newCosmetic.GetComponent<Animator>().runtimeAnimatorController = ShopManager.instance.cosmeticAnimatorSmartM01;
                MG01AnimController.Instance.smartAnimator = newCosmetic.GetComponent<AnimatorController>();
                MG01AnimController.Instance.smartAnimator.SendMessage("SetGlasses",false,SendMessageOptions.DontRequireReceiver);
				newCosmetic.GetComponent<CharacterAccessoriesReference>().megaphone.SetActive(false);
				MaterialManager.Instance.characterSmart = newCosmetic.GetComponent<CharacterAccessoriesReference>().materials;
				break;
            case PlayerController.character.ROSA:
                newCosmetic.GetComponent<Animator>().runtimeAnimatorController = ShopManager.instance.cosmeticAnimatorPinkM01;
                MG01AnimController.Instance.rosaAnimator = newCosmetic.GetComponent<AnimatorController>();
				MaterialManager.Instance.characterPink = newCosmetic.GetComponent<CharacterAccessoriesReference>().materials;
				break;
            case PlayerController.character.BICYCLE:
                MG02AnimController.Instance.biciAnimator = newCosmetic.GetComponent<AnimatorController>();
				MaterialManager.Instance.characterBike = newCosmetic.GetComponent<CharacterAccessoriesReference>().materials;
				break;
			case PlayerController.character.DIVESUIT:
				MG04AnimController.Instance.buzoAnimator = newCosmetic.GetComponent<AnimatorController>();
				MaterialManager.Instance.characterDivesuit = newCosmetic.GetComponent<CharacterAccessoriesReference>().materials;
				break;
        }
        // Resumes the old state and time on the new model's animator, on layer 0.
        currentCosmeticPrefab.GetComponent<Animator>().Play(animStateHash, 0, animTime);
		GetComponent<IntermittentEffect>().SMRenderers = newCosmetic.GetComponent<CharacterAccessoriesReference>().GetSMRenderers();
		GetComponent<IntermittentEffect>().MRenderers = newCosmetic.GetComponent<CharacterAccessoriesReference>().GetMRenderers();

        // The new model starts with power-up visuals hidden.
        SetupMagnet(false);
        SetupShield(false);

        if (unloadAssets)
        {
            // Frees assets no longer referenced, such as those of the replaced model.
            Resources.UnloadUnusedAssets();
        }

        AmbientManager.Instance.SetParameters();
    }

    /// <summary>
    /// The same swap for a passenger model, with the slot chosen by the cosmetic's associatedChar.
    /// PIERNAS, ROSA and SMART each replace their own passenger object. They register the model
    /// with the MINIGAME02 animator controller and the matching intermittence and material slots,
    /// and hide its magnet backpack when that passenger has one. Unlike ChangeCosmetic, the new
    /// model is instantiated and parented before the old one is measured and destroyed.
    /// </summary>
    public void ChangeCosmeticPassenger(Cosmetic cosmeticToLoad)
    {
        bool unloadAssets = false;
        GameObject newCosmetic = cosmeticToLoad.InstantiateCosmetic();
        newCosmetic.transform.parent = cosmeticParent;

        float animTime = 0;
        int animStateHash = 0;

        switch (cosmeticToLoad.associatedChar)
        {
            case PlayerController.character.PIERNAS:
                if (currentPassengerLegs != null)  {
                    animTime = currentPassengerLegs.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime;
                    animStateHash = currentPassengerLegs.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash;

                    unloadAssets = true;
                    Destroy(currentPassengerLegs);
                }
                currentPassengerLegs = newCosmetic;
                newCosmetic.GetComponent<Animator>().runtimeAnimatorController = ShopManager.instance.cosmeticAnimatorLegsM02;
                MG02AnimController.Instance.piernasAnimator = newCosmetic.GetComponent<AnimatorController>();
				newCosmetic.GetComponent<CharacterAccessoriesReference>().magnetBackpack.SetActive(false);
				GetComponent<IntermittentEffect>().SMRenderersLegs = newCosmetic.GetComponent<CharacterAccessoriesReference>().GetSMRenderers();
				GetComponent<IntermittentEffect>().MRenderersLegs = newCosmetic.GetComponent<CharacterAccessoriesReference>().GetMRenderers();
				MaterialManager.Instance.characterLegs = newCosmetic.GetComponent<CharacterAccessoriesReference>().materials;
                break;
            case PlayerController.character.ROSA:
                if (currentPassengerPink != null)  {
                    animTime = currentPassengerPink.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime;
                    animStateHash = currentPassengerPink.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash;

                    unloadAssets = true;
                    Destroy(currentPassengerPink);
                }
                currentPassengerPink = newCosmetic;
                newCosmetic.GetComponent<Animator>().runtimeAnimatorController = ShopManager.instance.cosmeticAnimatorPinkM02;
                MG02AnimController.Instance.rosaAnimator = newCosmetic.GetComponent<AnimatorController>();
				newCosmetic.GetComponent<CharacterAccessoriesReference>().magnetBackpack.SetActive(false);
				GetComponent<IntermittentEffect>().SMRenderersPink = newCosmetic.GetComponent<CharacterAccessoriesReference>().GetSMRenderers();
				GetComponent<IntermittentEffect>().MRenderersPink = newCosmetic.GetComponent<CharacterAccessoriesReference>().GetMRenderers();
				MaterialManager.Instance.characterPink = newCosmetic.GetComponent<CharacterAccessoriesReference>().materials;
                break;
            case PlayerController.character.SMART:
                if (currentPassengerSmart != null)  {
                    animTime = currentPassengerSmart.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime;
                    animStateHash = currentPassengerSmart.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash;

                    unloadAssets = true;
                    Destroy(currentPassengerSmart);
                }
                currentPassengerSmart = newCosmetic;
                newCosmetic.GetComponent<Animator>().runtimeAnimatorController = ShopManager.instance.cosmeticAnimatorSmartM02;
                MG02AnimController.Instance.smartAnimator = newCosmetic.GetComponent<AnimatorController>();
				// A SMART passenger turns the glasses off on both the MINIGAME01 and MINIGAME02
				// smart animators and shows the megaphone.
				MG01AnimController.Instance.smartAnimator.SendMessage("SetGlasses", false, SendMessageOptions.DontRequireReceiver);
				MG02AnimController.Instance.smartAnimator.SendMessage("SetGlasses", false, SendMessageOptions.DontRequireReceiver);
				newCosmetic.GetComponent<CharacterAccessoriesReference>().megaphone.SetActive(true);
				newCosmetic.GetComponent<CharacterAccessoriesReference>().SetParticlesPassenger(this);
				GetComponent<IntermittentEffect>().SMRenderersSmart = newCosmetic.GetComponent<CharacterAccessoriesReference>().GetSMRenderers();
				GetComponent<IntermittentEffect>().MRenderersSmart = newCosmetic.GetComponent<CharacterAccessoriesReference>().GetMRenderers();
				MaterialManager.Instance.characterSmart = newCosmetic.GetComponent<CharacterAccessoriesReference>().materials;
                break;
        }

        newCosmetic.transform.localPosition = Vector3.zero;
        newCosmetic.GetComponent<AnimatorController>().InitPlayerController(this);
        newCosmetic.GetComponent<Animator>().Play(animStateHash, 0, animTime);
        SetupMagnet(false);
        SetupShield(false);

        if (unloadAssets)
        {
            Resources.UnloadUnusedAssets();
        }

        AmbientManager.Instance.SetParameters();
    }
    #endregion

    #region PRIVATE METHODS
    /// <summary>
    /// Caches components once. The box collider's center and size at this moment become the
    /// standing shape that crouch code restores, so the box needs its standing shape when Awake
    /// runs.
    /// </summary>
    void Awake()
    {
        if (isInit)
        {
            return;
        }

        mTransform = transform;
        accelerometer = GetComponent<Accelerometer> ();
        controller = GetComponent<CharacterController>();
        boxCollider = GetComponent<BoxCollider> ();
        capsuleCollider = GetComponent <CapsuleCollider>();
        if (boxCollider) { colliderCenter = boxCollider.center; colliderSize = boxCollider.size; }

        audioPlayer = GetComponent<AudioPlayer>();
        particleEffects = GetComponent<ParticleEffects>();

        // Magnet and shield start hidden.
        SetupMagnet(false);
        SetupShield(false);

        // The tide component, when present, starts disabled.
        if (GetComponent<Tide>())
        {
            tide = GetComponent<Tide>();
            tide.enabled = false;
        }

        isInit = true;
    }

    /// <summary>
    /// The apex hang waits jumpTime minus a speed-based cut in unpaused seconds, then turns gravity
    /// back on and resets top. The cut is 0.008 per unit of speed above the initial speed and never
    /// negative. With jumpTime 0.5 and speeds 30 and 10, the hang is 0.5 - 0.16 = 0.34 s. With
    /// jumpTime 0.5, a speed 62.5 or more above the initial one skips the hang.
    /// </summary>
    public IEnumerator KeepInAir()
    {
        float fixedJumpTime = (GameManager.SharedInstance().CurGameSpeed - GameManager.SharedInstance().initialGameSpeed) * 0.008f;
        if (fixedJumpTime < 0f) { fixedJumpTime = 0f; }

        float i = 0f;

        while (i < (jumpTime - fixedJumpTime))
        {
            yield return new WaitForSeconds(Time.deltaTime);

            if (GameManager.SharedInstance().isPaused)
            {
                yield return new WaitForSeconds(Time.deltaTime);
            }
            else
            {
                i += Time.deltaTime;
            }
        }

        GameManager.SharedInstance().IsGravityActive = true;

        top = -100;
    }

    /// <summary>
    /// Ends an apex hang early by stopping KeepInAir. Unless a boost is active, it also turns
    /// gravity on, marks the hold as used so Update starts no other before landing, and resets top.
    /// </summary>
    public void stopKeepAir(){
        StopCoroutine("KeepInAir");
        if(GameManager.SharedInstance().IsBoostActive){ return; }
        GameManager.SharedInstance().IsGravityActive = true;
        apexHoldDone = true;
        top = -100;
    }
    #endregion

    #region UNITY CALLBACKS
    /// <summary>
    /// Per-frame physics in order: the apex hold for the current minigame, gravity while airborne,
    /// the CharacterController move and grounded check, and then landing work, which only runs
    /// while PLAYING.
    /// </summary>
    private void Update()
    {
        // A top of exactly 0 is also put back to the unset value.
        if (top == 0)
            top = -100;

        switch (GameManager.SharedInstance().currentMinigameType)
        {
            case GameManager.minigameType.MINIGAME02:
                if (shadow)
                {
                    // The bicycle shadow follows the player along the ground at height 0.3.
                    shadow.position = new Vector3(mTransform.position.x, 0.3f, mTransform.position.z);
                }

                // Apex hold on the bicycle. Above 1 unit, top follows the rising height. On the
                // first frame the height stops rising, the player is pinned at the peak, gravity
                // is switched off and KeepInAir switches it back on later. apexHoldDone limits this to
                // once per airtime and is cleared again on landing.
                if (mTransform.position.y > 1f)
                {
                    if (!apexHoldDone)
                    {
                        if (!GameManager.SharedInstance().IsBoostActive)
                        {
                            if (top < mTransform.position.y)
                            {
                                top = mTransform.position.y;
                            }
                            else
                            {
                                moveDirection.y = 0;
                                mTransform.position = new Vector3(mTransform.position.x, top, mTransform.position.z);
                                GameManager.SharedInstance().IsGravityActive = false;
                                StartCoroutine("KeepInAir");

                                apexHoldDone = true;
                            }
                        }
                    }
                }
                break;
            case GameManager.minigameType.MINIGAME01:
                // The MINIGAME01 shadow keeps its x and z and stays at height 0.13.
                shadow.position = new Vector3(shadow.position.x, 0.13f, shadow.position.z);
                break;
            case GameManager.minigameType.MINIGAME04:
                // The diver's apex hold tracks the height like the bicycle hold above, but with a
                // threshold of -2 and no boost check.
                if (mTransform.position.y > -2.0f)
                {
                    if (!apexHoldDone)
                    {
                        if (top < mTransform.position.y)
                        {
                            top = mTransform.position.y;
                        }
                        else
                        {
                            moveDirection.y = 0;
                            mTransform.position = new Vector3(mTransform.position.x, top, mTransform.position.z);
                            GameManager.SharedInstance().IsGravityActive = false;
                            StartCoroutine("KeepInAir");

                            apexHoldDone = true;
                        }
                    }
                }

                // A dead diver's holder tilt is reset every frame.
                if (!isAlive)
                {
                    GameManager.SharedInstance().minigame04Manager.buzoHolder.localEulerAngles = Vector3.zero;
                }
                break;
        }

        // Gravity is added only while airborne, while GameManager allows it and while no bomb
        // boost runs; apex holds switch IsGravityActive off to suspend it.
        if (!isGrounded && GameManager.SharedInstance().IsGravityActive && !GameManager.SharedInstance().isBombBoostActive)
        {

            switch (GameManager.SharedInstance().currentMinigameType)
            {

                case GameManager.minigameType.MINIGAME01:
                case GameManager.minigameType.MINIGAME02:

                    if (GameManager.SharedInstance().IsGravityActive)
                    {
                        if (GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING ||
                            GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING && GameManager.SharedInstance().warmUp &&
                            !GameManager.SharedInstance().IsBoostActive && !GameManager.SharedInstance().isInitialBoostActive && !GameManager.SharedInstance().isBombBoostActive)
                        {
                            // Gravity builds only while the bicycle animator plays at normal speed
                            // or faster. When it is slowed, the velocity drops to zero, as
                            // Vector2.zero converts to a zero Vector3. MINIGAME01 goes through the
                            // same check.
                            if (MG02AnimController.Instance.biciAnimator.Animator.speed >= 1)
                            {
                                moveDirection.y += GameManager.SharedInstance().gravity * Time.deltaTime;
                            }
                            else
                            {
                                moveDirection = Vector2.zero;
                            }
                        }
                    }
                    break;
                case GameManager.minigameType.MINIGAME04:
                    if (GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING)
                    {
                        if (!GameManager.SharedInstance().IsBoostActive && !GameManager.SharedInstance().isInitialBoostActive && !GameManager.SharedInstance().isBombBoostActive)
                        {
                            // During the intro the diver falls only to 0.15 above the reference
                            // height and stops there.
                            if (GameManager.SharedInstance().minigame04Manager.isIntroPlaying)
                            {
                                if (mTransform.localPosition.y > (GameManager.SharedInstance().minigame04Manager.minigameReferenceHeight + 0.15f))
                                {
                                    moveDirection.y += GameManager.SharedInstance().gravity * Time.deltaTime;
                                }
                                else
                                {
                                    moveDirection = Vector3.zero;
                                }
                            }
                            else if (mTransform.localPosition.y > (AmbientManager.Instance.tidePos + GameManager.SharedInstance().minigame04Manager.minigameReferenceHeight + 0.15f) &&
                                GameManager.SharedInstance().CurGameSpeed > 0)
                            {
                                // Above the surface band (tide position plus reference height plus
                                // 0.15), and while the game is moving, the diver falls under
                                // gravity unless its animator is slowed.
                                if (MG04AnimController.Instance.buzoAnimator.Animator.speed >= 1)
                                {
                                    moveDirection.y += GameManager.SharedInstance().gravity * Time.deltaTime;
                                }
                                else
                                {
                                    moveDirection = Vector3.zero;
                                }
                            }
                            else
                            {
                                // At or below that band the diver is in the water. The apex hold
                                // is allowed again, and a fall that reaches below the surface plus
                                // 0.5 counts as a landing.
                                if (isAlive)
                                {
                                    apexHoldDone = false;

                                    if (mTransform.localPosition.y < (AmbientManager.Instance.tidePos + GameManager.SharedInstance().minigame04Manager.minigameReferenceHeight + 0.5f))
                                    {
                                        if (moveDirection.y < 0f)
                                        {
                                            // Landing clears velocity and the jump flag, grows the
                                            // capsule back and snaps the diver to the reference
                                            // height. It also resets the lane-change-in-jump
                                            // counter and allows control and jumping again.
                                            moveDirection = Vector3.zero;

                                            if (isJumping)
                                            {
                                                isJumping = false;
                                            }

                                            GrowCapsule();

                                            mTransform.localPosition = new Vector3(mTransform.localPosition.x, GameManager.SharedInstance().minigame04Manager.minigameReferenceHeight, mTransform.localPosition.z);
                                            GameManager.SharedInstance().minigame04Manager.laneChangesWhileJumping = 0;
                                            GameManager.SharedInstance().controlBlocked = false;
                                            canJump = true;

                                            // A diver landing while not under water goes back to
                                            // the swimming animation, effects and sound.
                                            if (!isCrouching)
                                            {
                                                if (GameManager.SharedInstance().minigame04Manager.inBoost)
                                                {
                                                    GameManager.SharedInstance().minigame04Manager.inBoost = false;

                                                }
                                                MG04AnimController.PlayAnimation("JUMP_RECUP", 0, 0f);

                                                MG04AnimController.Instance.buzoAnimator.SetParameter("SWIM", true);

                                                particleEffects.GetParticleSystem(ParticleEffects.effect.DIVING, ParticleEffects.color.WALL_BLUE).Stop();
                                                particleEffects.GetParticleSystem(ParticleEffects.effect.FALL_INTO_WATER, ParticleEffects.color.WALL_BLUE).Play(true);
                                                particleEffects.GetParticleSystem(ParticleEffects.effect.SWIM, ParticleEffects.color.WALL_BLUE).Play(true);
                                                audioPlayer.RunSwim();
                                            }

                                            audioPlayer.IntoWater();
                                            particleEffects.GetParticleSystem(ParticleEffects.effect.FALL_INTO_WATER, ParticleEffects.color.WALL_BLUE).Play(true);
                                        }
                                    }

                                }
                            }
                        }
                    }
                    break;
            }
        }

        // moveDirection is a per-second velocity, scaled by the frame time for this frame's move.
        CollisionFlags flags = controller.Move(moveDirection * Time.deltaTime);

        // Grounded only when this move collided below; Jump, the landing code and the gravity
        // check read the result on later calls.
        isGrounded = ((flags & CollisionFlags.Below) != 0);

        // Everything below, including landing work and the fall-out death, runs only while
        // PLAYING.
        if (GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING)
            return;

        if (isGrounded)
        {
            // Landing re-arms the apex hold for the next jump.
            apexHoldDone = false;

            //NOTE: If the player wasn't choosing lane before jumping() he must not have
            //set minigame01Manager.PlayerChangingLane to true and therefore he cannot set it to false.
            if (GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME01 &&
                GameManager.SharedInstance().minigame01Manager.PlayerChangingLane != null &&
                GameManager.SharedInstance().minigame01Manager.PlayerChangingLane == this)
            {
                GameManager.SharedInstance().minigame01Manager.PlayerChangingLane = null;
            }

            if (shadow && !shadow.gameObject.activeSelf && isAlive && GameManager.SharedInstance().currentMinigameType != GameManager.minigameType.MINIGAME01 &&
                GameManager.SharedInstance().currentMinigameType != GameManager.minigameType.MINIGAME04)
            {
                shadow.gameObject.SetActive(true);
            }

            if (isJumping)
            {
                if (shadow && !shadow.gameObject.activeSelf && GameManager.SharedInstance().currentMinigameType != GameManager.minigameType.MINIGAME01 && GameManager.SharedInstance().currentMinigameType != GameManager.minigameType.MINIGAME04)
                    shadow.gameObject.SetActive(true);

                // In MINIGAME04 isJumping is cleared by the water landing in the gravity block
                // instead.
                if (GameManager.SharedInstance().currentMinigameType != GameManager.minigameType.MINIGAME04)
                {
                    isJumping = false;
                }

                if (GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME01 &&
                    GameManager.SharedInstance().minigame01Manager.isJumpActive)
                {
                    // Stacking: a ray cast down from one unit above the player finds what it
                    // landed on. Landing on a Player marks that player as below and hides this
                    // shadow. The lane count and a second ray upward pick the tower. Two in the
                    // lane make a tower of two. Three with someone above make this the middle of a
                    // tower of two. Three with nobody above make this the top of a tower of three.
                    RaycastHit hit;
                    if (Physics.Raycast(mTransform.position + mTransform.up, Vector3.down, out hit))
                    {
                        if (hit.transform.CompareTag("Player"))
                        {
                            PlayerController downPlayer = hit.transform.GetComponent<PlayerController>();
                            downPlayer.isHeadOfPile = false;
                            shadow.gameObject.SetActive(false);
                            downCharacter = downPlayer;

                            bool playerAbove = false;
                            RaycastHit hitAbove;

                            if (Physics.Raycast(mTransform.position + mTransform.up, Vector3.up, out hitAbove) &&
                                hitAbove.transform.CompareTag("Player"))
                            {
                                playerAbove = true;
                            }

                            if (GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(currentLane).Count == 2)
                            {
                                GameManager.SharedInstance().minigame01Manager.SynchronizeTowerOf2Animation(this, downPlayer);
                            }
                            else if (GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(currentLane).Count == 3)
                            {
                                if (playerAbove)
                                    GameManager.SharedInstance().minigame01Manager.SynchronizeTowerOf2Animation(this, downPlayer);
                                else
                                    GameManager.SharedInstance().minigame01Manager.SynchronizeTowerOf3Animation(downPlayer, this);
                            }
                        }
                        else
                        {
                            shadow.gameObject.SetActive(true);
                            GameManager.SharedInstance().minigame01Manager.SynchronizeNoTower(this);
                        }
                    }
                    else
                    {
                        shadow.gameObject.SetActive(true);
                        GameManager.SharedInstance().minigame01Manager.SynchronizeNoTower(this);
                    }
                }

                if (GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME02)
                {
                    audioPlayer.RunSwim();

                    RaycastHit hit;
                    // Obstacles are searched up to 10 units below, on layers 9 and 11 only.
                    int mask = 1 << 9 | 1 << 11;

                    if (Physics.Raycast(mTransform.position + mTransform.up, Vector3.down, out hit, 10f, mask))
                    {
                        if (hit.transform != null && hit.transform.GetComponent<Obstacle>())
                        {
                            // A hit named HOLE, in any letter case, kills as HOLE and stores the
                            // hit itself as deathObstacle. Any other obstacle kills with its own
                            // type and stores its parent's Obstacle. Kill comes second in each
                            // condition, so deathObstacle is set only when the death is accepted,
                            // and the return ends this frame's work.
                            if (hit.transform.name.ToUpper() == "HOLE" && Kill(Obstacle.obstacleType.HOLE))
                            {
                                GameManager.SharedInstance().deathObstacle = hit.transform.GetComponent<Obstacle>();
                                return;
                            }

                            if (hit.transform.GetComponent<Obstacle>() && Kill(hit.transform.GetComponent<Obstacle>().type))
                            {
                                GameManager.SharedInstance().deathObstacle = hit.transform.parent.GetComponent<Obstacle>();
                                return;
                            }
                        }
                    }

                    // A turn requested in the air is applied on landing, unless minigame02Manager
                    // reports that it has already rotated.
                    if (!GameManager.SharedInstance().minigame02Manager.hasRotated)
                    {
                        switch (GameManager.SharedInstance().minigame02Manager.turnWhenGrounded)
                        {
                            case PlayerController.turn.RIGHT:
                                MG02AnimController.canTurn = true;
                                MG02AnimController.TurnRight(true);
                                break;
                            case PlayerController.turn.LEFT:
                                MG02AnimController.canTurn = true;
                                MG02AnimController.TurnLeft(true);
                                break;
                            case PlayerController.turn.NONE:
                                break;
                        }
                    }
                }
            }

            if (GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME04)
            {
                RaycastHit hit;
                int mask = 1 << 11;

                // Diver landing: a ray 10 units down on layer 11. An accepted kill gets
                // type-specific follow-up. ORCA gets a CustomCollision message. SURFACE lifts the
                // holder one unit, stores the parent's Obstacle and calls Unsoften. TENTACLE needs
                // nothing more.
                if (Physics.Raycast(mTransform.position + Vector3.up, Vector3.down, out hit, 10f, mask))
                {
                    if (hit.transform != null && hit.transform.GetComponent<Obstacle>())
                    {
                        Obstacle.obstacleType type = hit.transform.GetComponent<Obstacle>().type;
                        
                        if (Kill(hit.transform.GetComponent<Obstacle>().type))
                        {
                            switch (type)
                            {
                                case Obstacle.obstacleType.TENTACLE:
                                    break;

                                case Obstacle.obstacleType.ORCA:
                                    GameManager.SharedInstance().deathObstacle = hit.transform.GetComponent<Obstacle>();
                                    hit.transform.SendMessage("CustomCollision", this, SendMessageOptions.DontRequireReceiver);
                                    break;
                                case Obstacle.obstacleType.SURFACE:
                                    GameManager.SharedInstance().minigame04Manager.buzoHolder.localPosition += Vector3.up;
                                    GameManager.SharedInstance().deathObstacle = hit.transform.parent.GetComponent<Obstacle>();
                                    hit.transform.GetComponent<Obstacle>().Unsoften();
								break;
                            }
                            return;
                        }
                    }
                }
            }

        }

        // Falling below y -20 requests a FALLING death. That passes invincibility, but not Kill's
        // low-score check.
        if (mTransform.position.y < -20)
        {
            Kill(Obstacle.obstacleType.FALLING);
        }
    }

    /// <summary>
    /// Decides whether a jump may go ahead in the tutorial, and advances the tutorial when it is
    /// the expected jump. A jump press while already airborne during a JUMP step finishes the step
    /// at once. Otherwise the jump needs an available action or a free-ride phase, a phase matching
    /// this minigame, and this player among those the tutorial waits for, or an empty list.
    /// </summary>
    bool CheckJumpTutorial()
    {
        if (isJumping && GameManager.SharedInstance().tutorialManager.currentAction == TutorialManager.action.JUMP)
        {
            GameManager.SharedInstance().tutorialManager.IncreaseSpeed();
            GameManager.SharedInstance().tutorialManager.currentAction = TutorialManager.action.NONE;
            GameManager.SharedInstance().tutorialManager.isActionAvailable = false;
            UIManager.HideTutorialJump();
            GameManager.SharedInstance().tutorialManager.dontStopMeNow = true;
            GameManager.SharedInstance().tutorialManager.Invoke("ActivateStopping", 0.5f);
        }
        else
        {
            if (!GameManager.SharedInstance().tutorialManager.isActionAvailable && GameManager.SharedInstance().tutorialManager.currentTutorialPhase != TutorialManager.phase.MG2_FREE_RIDE && GameManager.SharedInstance().tutorialManager.currentTutorialPhase != TutorialManager.phase.MG4_FREE_RIDE)
            {
                return false;
            }

            if (GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME02 && GameManager.SharedInstance().tutorialManager.currentTutorialPhase != TutorialManager.phase.MG2_JUMPING && GameManager.SharedInstance().tutorialManager.currentTutorialPhase != TutorialManager.phase.MG2_FREE_RIDE)
            {
                return false;
            }
            
            if (GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME04 && GameManager.SharedInstance().tutorialManager.currentTutorialPhase != TutorialManager.phase.MG4_JUMPING && GameManager.SharedInstance().tutorialManager.currentTutorialPhase != TutorialManager.phase.MG4_FREE_RIDE)
            {
                return false;
            }

            if (GameManager.SharedInstance().tutorialManager.involvedPlayer.Contains(this) || GameManager.SharedInstance().tutorialManager.involvedPlayer.Count == 0)
            {
                bool isExpectedAction = false;

                if (GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME02 && GameManager.SharedInstance().tutorialManager.currentTutorialPhase == TutorialManager.phase.MG2_FREE_RIDE)
                {
                    isExpectedAction = true;
                }
                
                if (GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME04 && GameManager.SharedInstance().tutorialManager.currentTutorialPhase == TutorialManager.phase.MG4_FREE_RIDE)
                {
                    isExpectedAction = true;
                }

                if (GameManager.SharedInstance().tutorialManager.currentAction == TutorialManager.action.JUMP)
                {
                    isExpectedAction = true;
                }

                if (isExpectedAction)
                {
                    // Each involved player is removed as it jumps. The tutorial only speeds up and
                    // hides the prompt once the last one has, so a step with several players waits
                    // for all of them.
                    GameManager.SharedInstance().tutorialManager.involvedPlayer.Remove(this);
                    if (GameManager.SharedInstance().tutorialManager.involvedPlayer.Count == 0)
                    {
                        GameManager.SharedInstance().tutorialManager.IncreaseSpeed();
                        GameManager.SharedInstance().tutorialManager.currentAction = TutorialManager.action.NONE;
                        GameManager.SharedInstance().tutorialManager.isActionAvailable = false;
                        UIManager.HideTutorialJump();
                    }
                }
                else
                {
                    return false;
                }

            }
            else
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The crouch version of the same gate for the bicycle tutorial. A matching crouch completes
    /// the step at once instead of waiting for the other involved players.
    /// </summary>
    bool CheckCrouchTutorial()
    {
        if (isCrouching && GameManager.SharedInstance().tutorialManager.currentAction == TutorialManager.action.CROUCH)
        {
            GameManager.SharedInstance().tutorialManager.involvedPlayer.Remove(this);
            GameManager.SharedInstance().tutorialManager.IncreaseSpeed();
            GameManager.SharedInstance().tutorialManager.currentAction = TutorialManager.action.NONE;
            GameManager.SharedInstance().tutorialManager.isActionAvailable = false;
            UIManager.HideTutorialCrouch();
            GameManager.SharedInstance().tutorialManager.dontStopMeNow = true;
            GameManager.SharedInstance().tutorialManager.Invoke("ActivateStopping", 0.5f);
        }
        else
        {
            if (!GameManager.SharedInstance().tutorialManager.isActionAvailable && GameManager.SharedInstance().tutorialManager.currentTutorialPhase != TutorialManager.phase.MG2_FREE_RIDE)
            {
                return false;
            }

            if (GameManager.SharedInstance().tutorialManager.currentTutorialPhase != TutorialManager.phase.MG2_CROUCHING && GameManager.SharedInstance().tutorialManager.currentTutorialPhase != TutorialManager.phase.MG2_FREE_RIDE)
            {
                return false;
            }

            if (GameManager.SharedInstance().tutorialManager.involvedPlayer.Contains(this) || GameManager.SharedInstance().tutorialManager.involvedPlayer.Count == 0)
            {
                bool isExpectedAction = false;

                if (GameManager.SharedInstance().tutorialManager.currentAction == TutorialManager.action.CROUCH || GameManager.SharedInstance().tutorialManager.currentTutorialPhase == TutorialManager.phase.MG2_FREE_RIDE)
                {
                    isExpectedAction = true;
                }

                if (isExpectedAction)
                {
                    GameManager.SharedInstance().tutorialManager.involvedPlayer.Remove(this);
                    GameManager.SharedInstance().tutorialManager.IncreaseSpeed();
                    GameManager.SharedInstance().tutorialManager.currentAction = TutorialManager.action.NONE;
                    GameManager.SharedInstance().tutorialManager.isActionAvailable = false;
                    UIManager.HideTutorialCrouch();
                }
                else
                {
                    return false;
                }

            }
            else
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Runs 0.2 s after the magnet is shown. It sets the _Alpha shader property to 1 on the magnet
    /// and its first child and hands both renderers to AmbientManager.
    /// </summary>
    private void EnableMagnetRenderer()
    {
		magnet.renderer.material.SetFloat ("_Alpha", 1);
		magnet.transform.GetChild (0).renderer.material.SetFloat ("_Alpha", 1);
        if (AmbientManager.Instance)
        {
            AmbientManager.Instance.SetParameters(magnet.renderer, magnet.transform.GetChild(0).renderer);
        }    
	}


    /// <summary>
    /// After a lane change, works out where this player sits in its lane's stack by comparing local
    /// heights. It sets downCharacter to the player directly below and picks the tower animation
    /// from the resulting level.
    /// </summary>
    void CheckAnimation()
    {
        // playersAbove is how many lane players are above this one, so Count - playersAbove below is this
        // player's level counted from the bottom.
        int playersAbove = 0; // 0 == -2, 1 == -1, 2 == 0
        // Alone in the lane means ground level with nothing below.
        if (GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(currentLane).Count == 1)
        {
			downCharacter = null;
            playersAbove = 0;
        }
        else if (GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(currentLane).Count == 2)
        {
            PlayerController otherPlayer;
            if (GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(currentLane)[0] != this)
                otherPlayer = GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(currentLane)[0];
            else
                otherPlayer = GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(currentLane)[1];

            // With two in the lane, the higher player stands on the other.
            if (otherPlayer.mTransform.localPosition.y < mTransform.localPosition.y)
            {
                downCharacter = otherPlayer;
                playersAbove = 0;
            }
            else
            {
				downCharacter = null;
                playersAbove = 1;
            }
        }
        else
        {
            PlayerController player1 = null;
            PlayerController player2 = null;

            // With three in the lane, the other two are taken in list order as player1 and
            // player2.
            if (GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(currentLane)[0] == this)
            {
                player1 = GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(currentLane)[1];
                player2 = GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(currentLane)[2];
            }
            else if (GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(currentLane)[1] == this)
            {
                player1 = GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(currentLane)[0];
                player2 = GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(currentLane)[2];
            }
            else if (GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(currentLane)[2] == this)
            {
                player1 = GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(currentLane)[0];
                player2 = GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(currentLane)[1];
            }

            if (player1 == null || player2 == null)
            {
                return;
            }

            // The highest of three stands on the higher of the other two, the lowest has two above
            // it, and a middle player stands on whichever other player is lower. Equal heights
            // match none of these and leave playersAbove at 0.
            if (mTransform.localPosition.y > player1.mTransform.localPosition.y &&
                mTransform.localPosition.y > player2.mTransform.localPosition.y)
            {
                if (player1.mTransform.localPosition.y > player2.mTransform.localPosition.y)
                {
                    downCharacter = player1;
                }
                else
                {
                    downCharacter = player2;
                }

				playersAbove = 0;
            }
            else if (mTransform.localPosition.y < player1.mTransform.localPosition.y &&
                mTransform.localPosition.y < player2.mTransform.localPosition.y)
            {
				downCharacter = null;
				playersAbove = 2;
            }
            else if (player2.mTransform.localPosition.y < mTransform.localPosition.y &&
                mTransform.localPosition.y < player1.mTransform.localPosition.y)
            {
                downCharacter = player2;
                playersAbove = 1;
            }
            else if (player1.mTransform.localPosition.y < mTransform.localPosition.y &&
                mTransform.localPosition.y < player2.mTransform.localPosition.y)
            {
                downCharacter = player1;
                playersAbove = 1;
            }
        }

        // A dead player only hides its shadow; no tower animation is set.
        if (!isAlive)
        {
            shadow.gameObject.SetActive(false);
            return;
        }

        // The level decides the animation. For example, the middle of three gives 3 - 1 = 2, a
        // tower of two on downCharacter. Level 3 is the top of a tower of three. Level 1 stands on
        // the ground and shows its shadow.
        if (GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(currentLane).Count - playersAbove == 2)
        {
            shadow.gameObject.SetActive(false);
            GameManager.SharedInstance().minigame01Manager.SynchronizeTowerOf2Animation(this, downCharacter);

			audioPlayer.CancelRun ();
        }
        else if (GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(currentLane).Count - playersAbove == 3)
        {
            shadow.gameObject.SetActive(false);
            GameManager.SharedInstance().minigame01Manager.SynchronizeTowerOf3Animation(downCharacter, this);

            audioPlayer.CancelRun();
        }
        else
        {
            shadow.gameObject.SetActive(true);
            GameManager.SharedInstance().minigame01Manager.SynchronizeNoTower(this);
        }
    }

	/// <summary>
	/// Full diver capsule height of 2.5, while CeaseCapsule below sets 1 for jumps and dives. Both
	/// do nothing for a player without a capsule collider.
	/// </summary>
	void GrowCapsule()
	{
		if (capsuleCollider)
		{
			capsuleCollider.height = 2.5f;
		}
	}

	void CeaseCapsule()
	{
		if (capsuleCollider)
        {
			capsuleCollider.height = 1f;
		}
	}
    #endregion
}
