using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SmoothCamera : MonoBehaviour {

    /// <summary>
    /// The different views of the camera
    /// </summary>
	public enum mode{
		
		/// <summary>
		/// Unity stores serialized enum fields by their numeric value, so renumbering these would
		/// silently remap every camValues entry set in the Inspector; new modes need a fresh number
		/// rather than a shifted one.
		/// </summary>
		MINIGAME01 = 0, MINIGAME02 = 1, MINIGAME03 = 2, MINIGAME04 = 3, PILE_OF_2 = 12, PILE_OF_3 = 4, BOOST_MG2 = 5, CROUCH = 6, DIVE = 13, TRAMPOLINE_BOOST = 7, GOLDEN_TRAMPOLINE_BOOST = 8, 
        MINIGAME_SWITCH = 9, HAMMOCK_DEATH_MG01 = 10, HAMMOCK_DEATH_MG02 = 11, MINIGAME04_INTRO = 14, BOOST_MG4 = 15, BOOST_MG1 = 16, TOKYO_TENTACLE_DEATH = 17
		
	}

	[HideInInspector]
	public Transform mTransform;
	[HideInInspector]
	public Camera cam;

    public bool lookAt;
	public Transform lookAtTarget;

    //Animator
    public Animator camAnimator;
	public bool stop;

    // The list of camera modes and data - also used for controled between worlds
    public List<CameraValues> camValues;

    // Reference to the animations playing the court closes (Change mission animation)
    public ParticleReference particleRef;
	
    //Curent Camera Mode
    public mode currentMode;

	private PlayerController target;

	// Whether the camera is currently switching between minigames.
	private bool switchingMinigame;

	public float heightDamping = 2.0f;
    public float distanceDamping = 4.0f;
    public float rotationDamping = 3.0f;
    public float FOVDamping = 3.0f;
    public float switchingTime = 1.0f;

    /// <summary>
    /// Data for the different camera modes
    /// </summary>
	private float distance = 10.0f;
	private float height = 5.0f;
	private float FOV = 75;

	/// <summary>
	/// Switching between modes of the camera
	/// </summary>
	public void SetMode(mode newMode)
	{
        for (int i = 0; i < camValues.Count; i++)
        {
            if (camValues[i].mode == newMode)
            {
                // currentMode and switchingMinigame are updated even when the entry is not adapted
                // or has no target; a mode with no camValues entry changes nothing at all.
                currentMode = newMode;

                // In case we're switching it means that we need to prepare the camera for it.
                if (newMode == mode.MINIGAME_SWITCH)
                {
                    camAnimator.enabled = true;
					// Animator speed tracks game speed, e.g. a CurGameSpeed of 34 plays the switch
					// clip at double speed.
					camAnimator.speed = GameManager.SharedInstance().CurGameSpeed / 17f;
					if (AmbientManager.Instance.currentWorld == AmbientManager.world.Barcelona)
					{
						camAnimator.Play("SWITCH_GO_BARCELONA", 0);
					}
					else if (AmbientManager.Instance.currentWorld == AmbientManager.world.Tokyo)
					{
						camAnimator.Play("SWITCH_GO_TOKYO", 0);
					}
					else if (AmbientManager.Instance.currentWorld == AmbientManager.world.Moscow)
					{
						camAnimator.Play("SWITCH_GO_TOKYO", 0);
					}
                    switchingMinigame = true;

                    // Disable jump and crouch until the camera is back in position
					for (int j = 0; j < GameManager.SharedInstance().currentMinigameManager.players.Count; j++)
					{
						GameManager.SharedInstance().currentMinigameManager.players[j].canJump = false;
						GameManager.SharedInstance().currentMinigameManager.players[j].canCrouch = false;
					}
				}
				// If we're coming back from a minigame switch it's important to mark it.
				else
				{
                    switchingMinigame = false;
                }

                // The remaining values are only applied when the adapt option is set.
                if (!camValues[i].adapt)
                {
                    return;
                }

                // We need to change the FOV and apropiate some values
                target = camValues[i].target;
                if (!target)
                {
                    return;
                }

                distance = camValues[i].distance;
                height = camValues[i].height;
                if (GameManager.SharedInstance().isBombBoostActive && (newMode == SmoothCamera.mode.BOOST_MG1 || newMode == SmoothCamera.mode.BOOST_MG2 || newMode == SmoothCamera.mode.BOOST_MG4))
                {
                    // Subtracted from the freshly assigned configured height, so repeated calls do
                    // not stack.
                    height -= 2.5f;

                }

                FOV = camValues[i].FOV;

                if (cam)
                {
                    // farClip is indexed per world: 0 for Barcelona, Default and any other world,
                    // 1 London, 2 Tokyo, 3 Moscow, so every entry needs at least four values.
                    switch (AmbientManager.Instance.currentWorld)
                    {
                        case AmbientManager.world.Barcelona:
                        case AmbientManager.world.Default:
                        default:
                            cam.farClipPlane = camValues[i].farClip[0];
                            break;

                        case AmbientManager.world.London:
                            cam.farClipPlane = camValues[i].farClip[1];																 
                            break;

                        case AmbientManager.world.Tokyo:
                            cam.farClipPlane = camValues[i].farClip[2];
                            break;
						case AmbientManager.world.Moscow:
							cam.farClipPlane = camValues[i].farClip[3];
							break;

                    }
                }

                break;
            }
        }
	}

	/// <summary>
	/// Changes the animator state to others.
	/// </summary>
	public IEnumerator SetAnimatorState(string state, float time, bool disableAnimatorAfter)
	{
        Animator(true);

        stop = true;
		lookAt = false;
		
		camAnimator.Play(state, 0, time);

		// Gives the animator a few frames at the requested state before it may be disabled.
		yield return new WaitForSeconds(0.1f);

		// Disabling the animator clears stop so FixedUpdate resumes following; keeping it enabled
		// keeps stop set so the script does not fight the animation.
		stop = !disableAnimatorAfter;

		Animator(!disableAnimatorAfter);
	}

	/// <summary>
	/// Rotate the camera over itself. Used when changing missions
	/// </summary>
	public IEnumerator Rotate(bool enableAnimator, Vector3 origin, Vector3 target, float seconds, bool changeWorldOnFinish)
	{
		UIManager.instance.HideInGame ();
		UIManager.HidePowerupStatus ();

		float startTime = Time.time;
		while (Time.time < startTime + seconds)
		{
			// Each Euler component is lerped on its own, so origin and target must already lie on
			// the intended side of 360, e.g. 350 to 10 turns through 340 degrees, not 20.
			mTransform.localEulerAngles = Vector3.Lerp(origin, target, (Time.time - startTime) / seconds);
			yield return null;
		}
		// The loop ends with a fraction below 1, so the final angle is set exactly; a zero or
		// negative duration jumps straight here.
		mTransform.localEulerAngles = target;

		if (enableAnimator)
		{
			Animator(true);
		}

		if (changeWorldOnFinish)
		{
			yield return new WaitForSeconds(0.6f);
			GameManager.SharedInstance().FireCannon();
			yield return new WaitForSeconds(1f);

			// Change mission animation
			particleRef.CloseCourtain(() =>
			{
				// Check if there's a new world to unlock and go there if so
				AmbientManager.world after = AmbientManager.world.Barcelona;
				// Barcelona doubles as the "nothing pending" value for lastWorldUnlocked, so a
				// freshly unlocked world is visited once and the marker is then reset; unlocking
				// Barcelona itself can never trigger this branch.
				if (GameManager.SharedInstance().lastWorldUnlocked != AmbientManager.world.Barcelona && GameManager.SharedInstance().lastWorldUnlocked != AmbientManager.Instance.currentWorld)
				{
					after = GameManager.SharedInstance().lastWorldUnlocked;
					GameManager.SharedInstance().lastWorldUnlocked = AmbientManager.world.Barcelona;
				}
				// Determine a new world based on the available worlds
				else
				{
					// Worlds are tried in the cycle Barcelona, London, Tokyo, Moscow, skipping
					// those not owned; if none of the others is owned, after keeps its Barcelona
					// default, which may equal the current world.
					switch (AmbientManager.Instance.currentWorld)
					{
						case AmbientManager.world.Barcelona:
							if (GameManager.SharedInstance().HasLondon)
							{
								after = AmbientManager.world.London;
							}
							else if (GameManager.SharedInstance().HasTokyo)
							{
								after = AmbientManager.world.Tokyo;
							}
							else if (GameManager.SharedInstance().HasMoscow)
							{
								after = AmbientManager.world.Moscow;
							}
							break;
						case AmbientManager.world.London:
							if (GameManager.SharedInstance().HasTokyo)
							{
								after = AmbientManager.world.Tokyo;
							}
							else if (GameManager.SharedInstance().HasMoscow)
							{
								after = AmbientManager.world.Moscow;
							}
							else if (GameManager.SharedInstance().HasBarcelona)
							{
								after = AmbientManager.world.Barcelona;
							}
							break;
						case AmbientManager.world.Tokyo:
							if (GameManager.SharedInstance().HasMoscow)
							{
								after = AmbientManager.world.Moscow;
							}
							else if (GameManager.SharedInstance ().HasBarcelona)
							{
								after = AmbientManager.world.Barcelona;
							}
							else if (GameManager.SharedInstance().HasLondon)
							{
								after = AmbientManager.world.London;
							}
							break;
						case AmbientManager.world.Moscow:
							if (GameManager.SharedInstance ().HasBarcelona)
							{
								after = AmbientManager.world.Barcelona;
							}
							else if (GameManager.SharedInstance ().HasLondon)
							{
								after = AmbientManager.world.London;
							}
							else if (GameManager.SharedInstance ().HasTokyo)
							{
								after = AmbientManager.world.Tokyo;
							}
							break;
					}
				}
				// Change the world after a change mission happens
				GameManager.SharedInstance().collectableManager.AddValue(CollectableManager.statType.CHANGE_WORLD, 1);
				AmbientManager.Instance.ChangeWorld(after, true);
			});
		}
	}

	/// <summary>
	/// Lerps the camera from pos1 to pos2 in x seconds
	/// </summary>
	public IEnumerator Raise(float startPos, float endPos, float time)
	{
		float i = 0f;
		float rate = 1f / time;
		while (i < 1f)
		{
			if (GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING)
			{
				// Progress only advances while PLAYING, so a pause freezes the rise; e.g. time 2
				// adds about 0.0083 per frame at 60 fps.
				i += Time.deltaTime * rate;
				mTransform.localPosition = new Vector3(mTransform.localPosition.x, Mathf.Lerp(startPos, endPos, i), mTransform.localPosition.z);
			}
			yield return new WaitForEndOfFrame();
		}
		// Snaps to the exact end height after the last step.
		mTransform.localPosition = new Vector3(mTransform.localPosition.x, endPos, mTransform.localPosition.z);
	}

	/// <summary>
	/// Pauses the camera animator - used when the game is paused.
	/// </summary>
	public void PauseAnimator(bool pause)
	{
		if (pause)
		{
			camAnimator.speed = 0;
		}
		else
		{
			// Resuming always sets speed 1, not the game-speed-scaled value used during switches.
			camAnimator.speed = 1f;
		}
	}

	/// <summary>
	/// Enables or disables the camera animator attached to it.
	/// </summary>
	public void ToggleAnimator()
	{
		camAnimator.enabled = !camAnimator.enabled;
	}

	/// <summary>
	/// Simple Coroutine that disables or enables the Camera Animator after a specified time
	/// </summary>
	public IEnumerator ToggleAnimatorCoroutine(float wait)
	{
		float curWait = 0f;
		
		// curWait never goes negative, so the loop ends only through the break.
		while (curWait > -1)
		{
			yield return new WaitForSeconds(Time.deltaTime);

			if (GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING)
			{
				curWait += Time.deltaTime;
				if (curWait >= wait)
				{
					// This flips rather than sets, so the result depends on the animator state
					// when the wait ends.
					camAnimator.enabled = !camAnimator.enabled;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Changes bool of the camera animator - used when changing missions.
	/// </summary>
	public void Animator(bool active)
	{
		camAnimator.enabled = active;
	}

	/// <summary>
	/// Toggles the stop flag.
	/// </summary>
	public void ToggleStop()
	{
		stop = !stop;
	}

	/// <summary>
	/// Starts the game once the camera animation its finished.
	/// </summary>
	public void IntroFinish()
	{
		GameManager.SharedInstance().StartGame(false);
	}

	/// <summary>
	/// Calls the switch back coroutine.
	/// </summary>
	public void CallSwitchBack(bool isMinigameChange = false)
	{
		// Started by name so it can also be stopped by name; the string must match the method.
		StartCoroutine("SwitchBack", isMinigameChange);
	}


	/// <summary>
	/// Plays the Minigame Changing Sound.
	/// </summary>
	public void PlayChangeMinigameSound()
	{
		float pitchModifier = GameManager.SharedInstance().CurGameSpeed / GameManager.SharedInstance().initialGameSpeed;
		// Pitch follows the speed ratio but is held between 1 and 2.5, e.g. twice the initial
		// speed gives pitch 2.
		AudioManager.Instance.SetPitch(AudioManager.Instance.minigameSwitch, AudioManager.soundType.SFX, Mathf.Clamp(pitchModifier, 1f, 2.5f));
		AudioManager.Instance.PlayClip(AudioManager.Instance.minigameSwitch, false, AudioManager.soundType.SFX, true);
	}

	private void Awake()
	{
		mTransform = transform;
		cam = camera;
	}

	private void Start()
	{
		// The camera does not follow until something clears stop.
		stop = true;

        try
        {
            switch (GameManager.SharedInstance().currentMinigameType)
            {
                case GameManager.minigameType.MINIGAME01:
                    SetMode(mode.MINIGAME01);
                    break;

                case GameManager.minigameType.MINIGAME02:
                    SetMode(mode.MINIGAME02);
                    break;

                case GameManager.minigameType.MINIGAME03:
                    SetMode(mode.MINIGAME03);
                    break;
            }
        }
        catch(System.Exception)
        {
            // Any failure while picking the first mode leaves the camera in its default values;
            // MINIGAME04 has no initial mode here.
            return;
        }
	}

	private void FixedUpdate()
	{
        float currentHeight = mTransform.localPosition.y;
        float wantedHeight = height;
        float currentRotationAngle;
        float currentDistance;
        float wantedDistance;

        // Change mission
        if (lookAt)
		{
			// The look-at branch takes priority over stop and needs no follow target, only
			// lookAtTarget.
			Quaternion wantedRotation = Quaternion.LookRotation(lookAtTarget.position - mTransform.position);
			this.mTransform.rotation = Quaternion.Slerp(this.mTransform.rotation, wantedRotation, Time.deltaTime * 3f);

			currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
			mTransform.localPosition = new Vector3(mTransform.localPosition.x, currentHeight, mTransform.localPosition.z);
			return;
		}

		// Make sure the target is set and no animator is active
		if (!target || stop || switchingMinigame || GameManager.SharedInstance().minigame02Manager.isRotating)
		{
			return;
		}

		currentRotationAngle = mTransform.eulerAngles.y;
		currentDistance = 0;

		// Make sure it follows the character only in the minigame axis
        switch (GameManager.SharedInstance().currentMinigameType)
        {
            case GameManager.minigameType.MINIGAME01:
            case GameManager.minigameType.MINIGAME04:
                // The gap is measured before snapping to the target's axis value, then eased
                // toward the wanted distance and reapplied backwards along the yaw.
                currentDistance = Mathf.Abs(target.transform.position.z - this.transform.position.z);
                mTransform.position = new Vector3(mTransform.position.x, mTransform.position.y, target.transform.position.z);
                break;

            case GameManager.minigameType.MINIGAME02:
                switch (GameManager.SharedInstance().minigame02Manager.currentAxis)
                {
                    case Minigame02Manager.Axis.FRONT:
                    case Minigame02Manager.Axis.BACK:
                        currentDistance = Mathf.Abs(target.transform.position.z - this.transform.position.z);
                        mTransform.position = new Vector3(mTransform.position.x, mTransform.position.y, target.transform.position.z);
                        break;

                    case Minigame02Manager.Axis.RIGHT:
                    case Minigame02Manager.Axis.LEFT:
                        currentDistance = Mathf.Abs(target.transform.position.x - this.transform.position.x);
                        mTransform.position = new Vector3(target.transform.position.x, mTransform.position.y, mTransform.position.z);
                        break;
                }

                break;
        }

        // Apply all changes to the camera
        wantedDistance = distance;

        currentRotationAngle = Mathf.LerpAngle(mTransform.eulerAngles.y, target.transform.eulerAngles.y, rotationDamping * Time.deltaTime);
        currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
        currentDistance = Mathf.Lerp(currentDistance, wantedDistance, distanceDamping * Time.deltaTime);

        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, FOV, FOVDamping * Time.deltaTime);

        Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

        // With distanceDamping 4 and a 0.02 s fixed step, each step closes 8% of the difference
        // between the current and wanted distance.
        mTransform.position -= currentRotation * Vector3.forward * currentDistance;
        // Height is written in local space after the world-space pull-back, so the pull-back never
        // changes the final height.
        mTransform.localPosition = new Vector3(mTransform.localPosition.x, currentHeight, mTransform.localPosition.z);
    }

	/// <summary>
	/// Switches the camera back after a minigame change
	/// </summary>
	private IEnumerator SwitchBack(bool isMinigameChange = false)
	{
		// Wait shrinks as the game speeds up and grows with switchingTime, e.g. BaseGameSpeed 17,
		// CurGameSpeed 34 and switchingTime 1 give 17 / 34 = 0.5 s; only time spent in PLAYING
		// counts, so pausing extends it.
		float wait = switchingTime * GameManager.SharedInstance().BaseGameSpeed / GameManager.SharedInstance().CurGameSpeed;
		float curWait = 0f;

		while (curWait < wait)
		{
			yield return new WaitForSeconds(Time.deltaTime);

			if (GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING)
			{
				curWait += Time.deltaTime;
			}
		}

		if(isMinigameChange)
		{
			Animator(true);
			camAnimator.speed = GameManager.SharedInstance().CurGameSpeed / 17f;
			if (AmbientManager.Instance.currentWorld == AmbientManager.world.Barcelona)
			{
				camAnimator.Play("SWITCH_BACK_BARCELONA", 0, 0f);
			}
			else if (AmbientManager.Instance.currentWorld == AmbientManager.world.Tokyo || AmbientManager.Instance.currentWorld == AmbientManager.world.Moscow)
			{
				camAnimator.Play("SWITCH_BACK_TOKYO", 0, 0f);
			}

			// Turns the animator just enabled above back off after 1.25 s of play time.
			StartCoroutine("ToggleAnimatorCoroutine", 1.25f);
		}
		switchingMinigame = false;
	}

	/// <summary>
	/// Re-enables input after camera changes after a minigame change
	/// </summary>
	public void EnableInput()
	{
		GameManager.SharedInstance().controlBlocked = false;
		GameManager.SharedInstance().currentMinigameManager.isChangeLaneActive = true;

		for (int i = 0; i < GameManager.SharedInstance().currentMinigameManager.players.Count; i++)
		{
			// Undoes the jump and crouch lock set when entering MINIGAME_SWITCH.
			GameManager.SharedInstance().currentMinigameManager.players[i].canJump = true;
			GameManager.SharedInstance().currentMinigameManager.players[i].canCrouch = true;
		}
	}
}
