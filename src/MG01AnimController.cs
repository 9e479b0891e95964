/*
 * Drives the run, turn, death, boost and bomb animations of three characters in the first minigame
 * through one singleton instance. Static methods reach that instance and either pick one of its
 * three AnimatorController fields by character or apply the same state or speed to all three.
 * Pausing saves each animator's speed into a three-slot array that unpausing reads back, so a
 * pause must come before its unpause. Coroutines that lerp a transform's position, plus each
 * character's own Raise coroutine during ramps, are started on this MonoBehaviour. Most static
 * methods use Instance and all three fields without null checks, so the component must be awake
 * and fully wired.
 */
using UnityEngine;
using System.Collections;

public class MG01AnimController : MonoBehaviour
{

    #region Singleton

    /// <summary>
    /// Awake always overwrites this, while OnEnable sets it only when it is still null, so the most
    /// recently awakened component is the one every static method uses.
    /// </summary>
    public static MG01AnimController Instance = null;

    #endregion

    #region Public variables
    /// <summary>
    /// Each wrapper exposes one character's Animator and its Player. The group methods below touch
    /// all three, so none may be left unassigned.
    /// </summary>
    public AnimatorController piernasAnimator;
    public AnimatorController rosaAnimator;
    public AnimatorController smartAnimator;
    /// <summary>
    /// Holds the last value passed to PauseAnimations.
    /// </summary>
    public static bool stopAnimations = false;

    #endregion

    #region Private variables

    /// <summary>
    /// Slot 0 is piernas, 1 is rosa and 2 is smart. Only PauseAnimations(true) fills it, so before
    /// any pause it holds zeros.
    /// </summary>
    float[] currentAnimSpeed = new float[3];

    #endregion

    #region Public methods
    /// <summary>
    /// Sets the speed of an animator with a waiting time. Its a couroutine.
    /// </summary>
    /// <param name="anim">Anim.</param>
    /// <param name="desiredSpeed">Desired speed.</param>
    /// <param name="waitingTime">Waiting time.</param>
    public IEnumerator SetAnimatorSpeed(Animator anim, float desiredSpeed, float waitingTime)
    {
        // WaitForSeconds counts scaled time, so the new speed is applied only after that much game
        // time has passed. The method has no effect unless it is run through StartCoroutine.
        yield return new WaitForSeconds(waitingTime);

        anim.speed = desiredSpeed;
    }

    /// <summary>
    /// Maps the character to its wrapper. Any other enum value returns null without touching
    /// Instance, so callers must check the result.
    /// </summary>
    public static AnimatorController GetAnimatorController(PlayerController.character character)
    {
        switch (character)
        {

            case PlayerController.character.PIERNAS:
                return MG01AnimController.Instance.piernasAnimator;

            case PlayerController.character.SMART:
                return MG01AnimController.Instance.smartAnimator;

            case PlayerController.character.ROSA:
                return MG01AnimController.Instance.rosaAnimator;

            default:
                return null;
        }
    }

    /// <summary>
    /// Runs the hammock death in order: wait 1 s, switch the camera mode, hide the hammock effect,
    /// show the renderer, play DEATH_HAMACA and a sound, wait 1.5 s, then hide the renderer and
    /// play the star particles.
    /// </summary>
    public IEnumerator PlayHammockAnim(PlayerController player)
    {
        // A null player ends the coroutine before any camera or effect change.
        if (player == null) yield break;

        yield return new WaitForSeconds(1f);

        //Stop following
        GameManager.SharedInstance().SmoothCamera.lookAt = false;
        GameManager.SharedInstance().SmoothCamera.stop = false;
        GameManager.SharedInstance().SmoothCamera.SetMode(SmoothCamera.mode.HAMMOCK_DEATH_MG01);

        // The obstacle and its effect object can each be absent. The implicit Unity object test
        // then skips the hide.
        if (GameManager.SharedInstance().minigame01Manager.deathObstacle && GameManager.SharedInstance().minigame01Manager.deathObstacle.hammockEffect)
        {
            GameManager.SharedInstance().minigame01Manager.deathObstacle.hammockEffect.SetActive(false);
        }

        player.SendMessage("SetRenderer", true, SendMessageOptions.DontRequireReceiver);

        // Death does nothing outside MINIGAME01, so in other minigames the camera and sound steps
        // still run without the death animation.
        Death(player.currentCharacter, "DEATH_HAMACA", 0, 0f);
        if (AudioManager.Instance.obsCollisionShotLong != null)
        {
            AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionShotLong, false, AudioManager.soundType.SFX, true);
        }

        // Only these three characters wait the extra 1.5 s. Any other value hides the renderer
        // straight after the sound.
        switch (player.currentCharacter)
        {
            case PlayerController.character.PIERNAS:
            case PlayerController.character.SMART:
            case PlayerController.character.ROSA:
                yield return new WaitForSeconds(1.5f);
                break;
        }

        player.SendMessage("SetRenderer", false, SendMessageOptions.DontRequireReceiver);

        // A null particle system skips the Play call.
        if (player.particleEffects.GetParticleSystem(ParticleEffects.effect.STAR, ParticleEffects.color.WALL_BLUE) != null)
        {
            player.particleEffects.GetParticleSystem(ParticleEffects.effect.STAR, ParticleEffects.color.WALL_BLUE).Play();
        }
    }

    /// <summary>
    /// A normalizedTime of 0 starts the state from its first frame.
    /// </summary>
    public static void PlayAnimation(Animator anim, string animName, int layer, float normalizedTime)
    {
        anim.Play(animName, layer, normalizedTime);
    }

    public static void Run()
    {

        // Outside MINIGAME01 the call returns early and leaves the animators untouched.
        if (GameManager.SharedInstance().currentMinigameType != GameManager.minigameType.MINIGAME01)
        {
            return;
        }

        // Speeds go back to 1 before RUN plays, so a speed left at 0 by PauseAnimations or changed
        // by SetAnimSpeed does not freeze or rush the run.
        MG01AnimController.Instance.piernasAnimator.Animator.speed = 1f;
        MG01AnimController.Instance.rosaAnimator.Animator.speed = 1f;
        MG01AnimController.Instance.smartAnimator.Animator.speed = 1f;

        MG01AnimController.PlayAnimation(MG01AnimController.Instance.piernasAnimator.Animator, "RUN", 0, 0f);
        MG01AnimController.PlayAnimation(MG01AnimController.Instance.rosaAnimator.Animator, "RUN", 0, 0f);
        MG01AnimController.PlayAnimation(MG01AnimController.Instance.smartAnimator.Animator, "RUN", 0, 0f);

        // Only the smart character gets glasses. DontRequireReceiver makes the message a no-op if
        // nothing on that object handles SetGlasses.
        MG01AnimController.Instance.smartAnimator.SendMessage("SetGlasses", true, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Sets the LEFT trigger on the chosen character only. Any other enum value is ignored.
    /// </summary>
    public static void Left(PlayerController.character character)
    {
        switch (character)
        {
            case PlayerController.character.PIERNAS:
                MG01AnimController.Instance.piernasAnimator.Animator.SetTrigger("LEFT");
                break;

            case PlayerController.character.SMART:
                MG01AnimController.Instance.smartAnimator.Animator.SetTrigger("LEFT");
                break;

            case PlayerController.character.ROSA:
                MG01AnimController.Instance.rosaAnimator.Animator.SetTrigger("LEFT");
                break;
        }
    }

    /// <summary>
    /// Same as Left with the RIGHT trigger.
    /// </summary>
    public static void Right(PlayerController.character character)
    {
        switch (character)
        {
            case PlayerController.character.PIERNAS:
                MG01AnimController.Instance.piernasAnimator.Animator.SetTrigger("RIGHT");
                break;

            case PlayerController.character.SMART:
                MG01AnimController.Instance.smartAnimator.Animator.SetTrigger("RIGHT");
                break;

            case PlayerController.character.ROSA:
                MG01AnimController.Instance.rosaAnimator.Animator.SetTrigger("RIGHT");
                break;
        }
    }

    /// <summary>
    /// deathType is played as a state name. With the defaults it starts from the first frame of
    /// layer 0, and outside MINIGAME01 nothing plays.
    /// </summary>
    public static void Death(PlayerController.character character, string deathType, int layer = 0, float time = 0f)
    {
        if (GameManager.SharedInstance().currentMinigameType != GameManager.minigameType.MINIGAME01)
        {
            return;
        }

        switch (character)
        {
            case PlayerController.character.PIERNAS:
                MG01AnimController.Instance.piernasAnimator.Animator.Play(deathType, layer, time);
                break;

            case PlayerController.character.SMART:
                MG01AnimController.Instance.smartAnimator.Animator.Play(deathType, layer, time);
                break;

            case PlayerController.character.ROSA:
                MG01AnimController.Instance.rosaAnimator.Animator.Play(deathType, layer, time);
                break;
        }
    }

    /// <summary>
    /// true plays ABDUCTED for all three from the start, and false returns all three to RUN. Speed
    /// is left as it is, so an animator at speed 0 stays frozen.
    /// </summary>
    public static void Boost(bool isActive)
    {
        if (isActive)
        {
            MG01AnimController.Instance.piernasAnimator.Animator.Play("ABDUCTED", 0, 0f);
            MG01AnimController.Instance.rosaAnimator.Animator.Play("ABDUCTED", 0, 0f);
            MG01AnimController.Instance.smartAnimator.Animator.Play("ABDUCTED", 0, 0f);
        }
        else
        {
            MG01AnimController.Instance.piernasAnimator.Animator.Play("RUN", 0, 0f);
            MG01AnimController.Instance.rosaAnimator.Animator.Play("RUN", 0, 0f);
            MG01AnimController.Instance.smartAnimator.Animator.Play("RUN", 0, 0f);
        }
    }

    /// <summary>
    /// Unlike in PlayHammockAnim, the star system is not null-checked here, so each player must
    /// have the blue star particle system.
    /// </summary>
    public static void Reset(bool playOnAwake)
    {

        MG01AnimController.Instance.piernasAnimator.Player.particleEffects.GetParticleSystem(ParticleEffects.effect.STAR, ParticleEffects.color.WALL_BLUE).Stop();
        MG01AnimController.Instance.rosaAnimator.Player.particleEffects.GetParticleSystem(ParticleEffects.effect.STAR, ParticleEffects.color.WALL_BLUE).Stop();
        MG01AnimController.Instance.smartAnimator.Player.particleEffects.GetParticleSystem(ParticleEffects.effect.STAR, ParticleEffects.color.WALL_BLUE).Stop();

        // Speed is reset first so the chosen state plays at normal rate even after a pause left it
        // at 0.
        MG01AnimController.Instance.piernasAnimator.Animator.speed = 1f;
        MG01AnimController.Instance.rosaAnimator.Animator.speed = 1f;
        MG01AnimController.Instance.smartAnimator.Animator.speed = 1f;


        // true starts the run with RunSwim audio and shows the glasses. false puts all three in
        // WARMUP and hides the glasses.
        if (playOnAwake)
        {
            MG01AnimController.Instance.piernasAnimator.Animator.Play("RUN", 0);
            MG01AnimController.Instance.smartAnimator.Animator.Play("RUN", 0);
            MG01AnimController.Instance.rosaAnimator.Animator.Play("RUN", 0);

            MG01AnimController.Instance.piernasAnimator.Player.audioPlayer.RunSwim();
            MG01AnimController.Instance.rosaAnimator.Player.audioPlayer.RunSwim();
            MG01AnimController.Instance.smartAnimator.Player.audioPlayer.RunSwim();

            MG01AnimController.Instance.smartAnimator.SendMessage("SetGlasses", true, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            MG01AnimController.Instance.piernasAnimator.Animator.Play("WARMUP", 0);
            MG01AnimController.Instance.smartAnimator.Animator.Play("WARMUP", 0);
            MG01AnimController.Instance.rosaAnimator.Animator.Play("WARMUP", 0);

            MG01AnimController.Instance.smartAnimator.SendMessage("SetGlasses", false, SendMessageOptions.DontRequireReceiver);
        }
    }

    public static void PauseAnimations(bool pause)
    {
        stopAnimations = pause;

        if (stopAnimations)
        {
            // Speeds are saved before zeroing. Pausing twice saves the zeros: a speed of 1.2
            // becomes 0 on the first pause, 0 is stored on the second, and the unpause then
            // restores 0.
            MG01AnimController.Instance.currentAnimSpeed[0] = MG01AnimController.Instance.piernasAnimator.Animator.speed;
            MG01AnimController.Instance.currentAnimSpeed[1] = MG01AnimController.Instance.rosaAnimator.Animator.speed;
            MG01AnimController.Instance.currentAnimSpeed[2] = MG01AnimController.Instance.smartAnimator.Animator.speed;

            MG01AnimController.Instance.piernasAnimator.Animator.speed = 0f;
            MG01AnimController.Instance.rosaAnimator.Animator.speed = 0f;
            MG01AnimController.Instance.smartAnimator.Animator.speed = 0f;
        }
        else
        {
            // These restore whatever the last pause saved, which is zero if no pause has happened
            // yet.
            MG01AnimController.Instance.piernasAnimator.Animator.speed = MG01AnimController.Instance.currentAnimSpeed[0];
            MG01AnimController.Instance.rosaAnimator.Animator.speed = MG01AnimController.Instance.currentAnimSpeed[1];
            MG01AnimController.Instance.smartAnimator.Animator.speed = MG01AnimController.Instance.currentAnimSpeed[2];
        }
    }

    /// <summary>
    /// The saved array is not updated, so unpausing after this call restores the speeds from pause
    /// time rather than this speed.
    /// </summary>
    public static void SetAnimSpeed(float speed)
    {
        MG01AnimController.Instance.piernasAnimator.Animator.speed = speed;
        MG01AnimController.Instance.rosaAnimator.Animator.speed = speed;
        MG01AnimController.Instance.smartAnimator.Animator.speed = speed;
    }

    /// <summary>
    /// Starts the player's own Raise coroutine from its local y toward 1.35 below the camera's
    /// local y. A player outside the middle lane is also slid to x 0 when the middle lane has no
    /// live players.
    /// </summary>
    public static void RaiseAndCenter(PlayerController player)
    {
        Instance.StartCoroutine(player.Raise(player.mTransform.localPosition.y, GameManager.SharedInstance().SmoothCamera.mTransform.localPosition.y - 1.35f, 0.2f, false));

        // A player already in the middle lane is only raised.
        if (player.currentLane != PlayerController.lane.MIDDLE)
        {
            // The count starts at the number of players in the middle lane and loses one for each
            // dead one, so it ends as the number of live players there. The player moves to the
            // center only when that number is 0, including when the middle lane is empty.
            int livePlayersInCenter = GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(PlayerController.lane.MIDDLE).Count;

            for (int i = 0; i < GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(PlayerController.lane.MIDDLE).Count; i++)
            {
                if (!GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(PlayerController.lane.MIDDLE)[i].isAlive)
                {
                    livePlayersInCenter -= 1;
                }
            }

            // For example, two middle-lane players who are both dead give 2 − 1 − 1 = 0, so the
            // player slides to the center. With one of them alive the count is 1 and the player
            // stays in its lane.
            if (livePlayersInCenter == 0)
            {
                Instance.StartCoroutine(player.SimpleMoveXAxis(player.mTransform.localPosition.x, 0f, 0.2f));
            }
        }
    }

    /// <summary>
    /// Progress i runs from 0 to 1 at rate 1/time per second. With time 0.5 and frames of 0.02 s,
    /// that is about 25 steps. x and z are re-read each frame, so other movement on those axes is
    /// kept.
    /// </summary>
    public IEnumerator Raise(Transform mTransform, float startPos, float endPos, float time, bool adaptCamera = true, bool activateGravity = false)
    {
        // The camera switches to its boost mode before the move starts, unless adaptCamera is
        // false.
        if (adaptCamera)
        {
            GameManager.SharedInstance().SmoothCamera.SetMode(SmoothCamera.mode.BOOST_MG1);
        }

        float i = 0;
        float rate = 1 / time;
        while (i < 1.0f)
        {
            i += Time.deltaTime * rate;
            mTransform.localPosition = new Vector3(mTransform.localPosition.x, Mathf.Lerp(startPos, endPos, i), mTransform.localPosition.z);
            // Waiting for the end of each frame gives one lerp step per rendered frame.
            yield return new WaitForEndOfFrame();
        }

        // Ends exactly on endPos whatever the last step's progress was.
        mTransform.localPosition = new Vector3(mTransform.localPosition.x, endPos, mTransform.localPosition.z);

        // Gravity is switched on only after the move ends, and only when requested.
        if (activateGravity) GameManager.SharedInstance().IsGravityActive = true;
    }

    public IEnumerator SimpleMoveXAxis(Transform mTransform, float startPos, float endPos, float time)
    {
        float x = 0;
        float rateX = 1 / time;
        while (x < 1.0f)
        {
            // Progress advances only while the game state is PLAYING. In any other state the loop
            // keeps yielding, and the slide resumes from the same point.
            if (GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING)
            {
                x += Time.deltaTime * rateX;
                mTransform.localPosition = new Vector3(Mathf.Lerp(startPos, endPos, x), mTransform.localPosition.y, mTransform.localPosition.z);
            }

            yield return new WaitForEndOfFrame();
        }

        mTransform.localPosition = new Vector3(endPos, mTransform.localPosition.y, mTransform.localPosition.z);
    }

    public static void RampDown()
    {
        // Duration shrinks as the game speeds up. A game speed of 12 gives 14.76 / 12 ≈ 1.23 s,
        // and CurGameSpeed must not be zero.
        float time = (14.76f / GameManager.SharedInstance().CurGameSpeed);
        // Gravity is turned off before the descent starts.
        GameManager.SharedInstance().IsGravityActive = false;

        // Each character drops 6.5 units below its world y. The coroutines run on this instance,
        // so deactivating its GameObject stops them.
        Instance.StartCoroutine(Instance.piernasAnimator.Player.Raise(Instance.piernasAnimator.Player.mTransform.position.y, Instance.piernasAnimator.Player.mTransform.position.y - 6.5f, time, false));
        Instance.StartCoroutine(Instance.rosaAnimator.Player.Raise(Instance.rosaAnimator.Player.mTransform.position.y, Instance.rosaAnimator.Player.mTransform.position.y - 6.5f, time, false));
        Instance.StartCoroutine(Instance.smartAnimator.Player.Raise(Instance.smartAnimator.Player.mTransform.position.y, Instance.smartAnimator.Player.mTransform.position.y - 6.5f, time, false));
    }

    public static void RampUp()
    {
        // Uses the same formula as RampDown, so at one game speed the rise takes as long as the
        // descent.
        float time = (14.76f / GameManager.SharedInstance().CurGameSpeed);

        Instance.StartCoroutine(Instance.piernasAnimator.Player.Raise(Instance.piernasAnimator.Player.mTransform.position.y, 0.1f, time, false, true, false));
        Instance.StartCoroutine(Instance.rosaAnimator.Player.Raise(Instance.rosaAnimator.Player.mTransform.position.y, 0.1f, time, false, true, false));
        Instance.StartCoroutine(Instance.smartAnimator.Player.Raise(Instance.smartAnimator.Player.mTransform.position.y, 0.1f, time, false, true, false));

        // Invoke looks the method up by name, so this string must match ActivateShadow. It fires
        // after the same duration as the rise.
        Instance.Invoke("ActivateShadow", time);
    }

    /// <summary>
    /// Places every player in the minigame's list, not just the three animated characters, at world
    /// y 0.1, the RampUp target. Each shadow that is assigned is turned on.
    /// </summary>
    void ActivateShadow()
    {
        for (int i = 0; i < GameManager.SharedInstance().minigame01Manager.players.Count; i++)
        {
            GameManager.SharedInstance().minigame01Manager.players[i].mTransform.position = new Vector3(GameManager.SharedInstance().minigame01Manager.players[i].mTransform.position.x, 0.1f, GameManager.SharedInstance().minigame01Manager.players[i].mTransform.position.z);

            if (GameManager.SharedInstance().minigame01Manager.players[i].shadow)
            {
                GameManager.SharedInstance().minigame01Manager.players[i].shadow.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// All three play BOMB from its first frame.
    /// </summary>
    public static void Bomb()
    {
        MG01AnimController.Instance.piernasAnimator.Animator.Play("BOMB", 0, 0f);
        MG01AnimController.Instance.rosaAnimator.Animator.Play("BOMB", 0, 0f);
        MG01AnimController.Instance.smartAnimator.Animator.Play("BOMB", 0, 0f);
    }

    public static void BombDeath()
    {
        // Piernas starts DEATH_AIR at 0.44 of the clip, while rosa and smart start at 0.32.
        MG01AnimController.Instance.piernasAnimator.Animator.Play("DEATH_AIR", 0, 0.44f);
        MG01AnimController.Instance.rosaAnimator.Animator.Play("DEATH_AIR", 0, 0.32f);
        MG01AnimController.Instance.smartAnimator.Animator.Play("DEATH_AIR", 0, 0.32f);
    }
    #endregion
    #region Unity methods
    void Awake()
    {
        // Overwrites any earlier instance unconditionally.
        Instance = this;
    }

    void Start()
    {
        // Turns the glasses off at start when the smart wrapper is assigned. Run and Reset(true)
        // turn them back on.
        if (MG01AnimController.Instance.smartAnimator != null)
        {

            MG01AnimController.Instance.smartAnimator.SendMessage("SetGlasses", false, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnEnable()
    {
        // Fills Instance only when it is empty and never replaces an existing one.
        if (Instance == null)
        {
            Instance = this;
        }
    }
    #endregion
}
