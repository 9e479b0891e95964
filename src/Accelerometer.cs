/*
 * Moves this object sideways from device tilt and, optionally, rolls a child holder to match the
 * lean. While the game is playing and controls are free, each frame Update reads
 * Input.acceleration, smooths it through LowPassFilter using the refe buffer, subtracts the Y
 * baseline stored by Calibrate, and translates by the X component. Calibrate should run before
 * play so the filter and baseline start from the current pose rather than from zero. Position is
 * then clamped to GameManager.scenaryLimits on whichever axis is lateral to the object's facing.
 */
using UnityEngine;

public class Accelerometer : MonoBehaviour {

    public static Accelerometer Instance;

    public Transform holder;

    /// <summary>
    /// Roll in degrees applied to holder at full tilt, when dir.x is ±1.
    /// </summary>
    public float maxInclinationAngle = 15;

    [HideInInspector]
    public float sensitivity;
    public float sensitivityLow;
    public float sensitivityMid;
    public float sensitivityHigh;
    [HideInInspector]
    public float lastSensitivity;

    public bool isActive = true;
    public bool inclinatePlayer;

    private Vector3 refe = Vector3.zero;
    private Vector3 dir;
    private Transform player;
    /// <summary>
    /// Holder's local euler angles at Awake; every roll is an offset from this, and the holder is
    /// restored to it when tilt stops.
    /// </summary>
    private Vector3 initRot;

    /// <summary>
    /// Latched once the player tilts past 0.25 right or left during the tutorial; when both are
    /// set, the tilt hint is dismissed.
    /// </summary>
    private bool tutorialRight;
    private bool tutorialLeft;

	/// <summary>
	/// Resting Y acceleration captured by Calibrate, subtracted so the calibration pose reads as
	/// zero.
	/// </summary>
	private float offsetY;



    public void Calibrate()
    {
		offsetY = Input.acceleration.y;
		dir = Input.acceleration;
		// init=true seeds the buffer with this reading, so the first output equals it instead of
		// averaging with stale state.
		dir = LowPassFilter(dir, ref refe, 0.1f, true);
    }

    public void ToggleAccelerometer(bool value)
    {
        isActive = value;
    }

    public void EnableAccelerometer()
    {
        isActive = true;
    }

	void Awake ()
    {
        Instance = this;
        player = this.transform;

        if (holder != null)
        {
            initRot = holder.localEulerAngles;
        }
    }

	void Update ()
    {

        if (GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING ||
         GameManager.SharedInstance().controlBlocked || 
		 GameManager.SharedInstance().isInitialBoostActive || 
		 GameManager.SharedInstance().isBombBoostActive)
        {
            return;
        }



        if (!isActive)
        {
            if (GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME02)
            {
                holder.localEulerAngles = initRot;
            }
            return;
        }

        // In the tutorial, tilt is ignored during the SWITCH12 phase or the TURN_AT_A_T
        // action.
        if (!GameManager.SharedInstance().isTutorialActive || (GameManager.SharedInstance().isTutorialActive && GameManager.SharedInstance().tutorialManager.currentTutorialPhase != TutorialManager.phase.SWITCH12 && GameManager.SharedInstance().tutorialManager.currentAction != TutorialManager.action.TURN_AT_A_T))
        {
			dir = Input.acceleration;
			// Blends 10% of the new reading with 90% of the previous output.
			dir = LowPassFilter(dir, ref refe, 0.1f, false);
			dir = dir - new Vector3(0, offsetY, 0);
		
            // clamp acceleration vector to unit sphere
            if (dir.sqrMagnitude > 1)
            { 
				dir.Normalize();
            }

            // Dead zone: when |dir.x| is 0.025 or less, the player neither moves nor rolls.
            if (Mathf.Abs(dir.x) > 0.025f)
            {
				// Translate works in local space. Example: dir.x 0.5, sensitivity 10 and a 0.02 s
				// frame move the player 0.1 units along its own right axis.
				player.Translate(dir.x * sensitivity * Time.deltaTime, 0, 0);
                if (inclinatePlayer)
                {
                    if (holder != null)
                    {
                        // Rolls only while strictly inside the limits; at or past an edge the
                        // holder stays level. Example: dir.x 0.5 with maxInclinationAngle 15 gives
                        // a z offset of -7.5 degrees.
                        if (player.localPosition.x < GameManager.SharedInstance().scenaryLimits.y && player.localPosition.x > GameManager.SharedInstance().scenaryLimits.x)
                        {
                            holder.localEulerAngles = initRot + new Vector3(0, 0, -dir.x * maxInclinationAngle);
                        }
                        else
                        {
                            holder.localEulerAngles = initRot;
                        }
                    }
                }
			}
            else
            {
                if (inclinatePlayer)
                {
                    if (holder != null)
                    {
                        holder.localEulerAngles = initRot;
                    }
                }
            }
            if (GameManager.SharedInstance().isTutorialActive)
            {
                if (!tutorialRight || !tutorialLeft)
                {
                    if (dir.x >= 0.25f)
                    {
                        tutorialRight = true;
                    }

                    if (dir.x <= -0.25f)
                    {
                        tutorialLeft = true;
                    }

                    if (tutorialRight && tutorialLeft)
                    {
                        UIManager.HideTutorialAccelerometer();
                    }
                }
            }
        }
        else if (holder != null)
        {
            holder.localEulerAngles = initRot;
        }


        // The facing picks the clamped axis: facing along Z clamps X, and facing along X clamps Z.
        // Unity's == is approximate equality, and a diagonal facing matches neither, so no clamp
        // applies then. scenaryLimits.x is the minimum and .y the maximum.
        if (player.forward == new Vector3(0, 0, 1) || player.forward == new Vector3(0, 0, -1))
        {
            if (player.localPosition.x < GameManager.SharedInstance().scenaryLimits.x)
            {
                player.localPosition = new Vector3(GameManager.SharedInstance().scenaryLimits.x, player.localPosition.y, player.localPosition.z);
            }

            if (player.localPosition.x > GameManager.SharedInstance().scenaryLimits.y)
            {
                player.localPosition = new Vector3(GameManager.SharedInstance().scenaryLimits.y, player.localPosition.y, player.localPosition.z);
            }
        }
        else if (player.forward == new Vector3(1, 0, 0) || player.forward == new Vector3(-1, 0, 0))
        {
            if (player.localPosition.z < GameManager.SharedInstance().scenaryLimits.x)
            {
                player.localPosition = new Vector3(player.localPosition.x, player.localPosition.y, GameManager.SharedInstance().scenaryLimits.x);
            }

            if (player.localPosition.z > GameManager.SharedInstance().scenaryLimits.y)
            {
                player.localPosition = new Vector3(player.localPosition.x, player.localPosition.y, GameManager.SharedInstance().scenaryLimits.y);
            }
        }
	}

	/// <summary>
	/// Exponential smoothing: output = target*factor + previous*(1-factor), written back to the
	/// buffer. With factor 0.1, a previous x of 0 and a steady reading of 1, successive outputs are
	/// 0.1, 0.19, 0.271 and so on, approaching 1.
	/// </summary>
	Vector3 LowPassFilter(Vector3 targetValue, ref Vector3 intermediateValueBuf, float factor, bool init)
    {
        if (init)
        {
            intermediateValueBuf = targetValue;
        }

		Vector3 output = new Vector3(
			targetValue.x * factor + intermediateValueBuf.x * (1.0f - factor),
			targetValue.y * factor + intermediateValueBuf.y * (1.0f - factor),
			targetValue.z * factor + intermediateValueBuf.z * (1.0f - factor)
        );
        intermediateValueBuf = output;
		return output;
	}
}
