/*
 * Runs a claw-machine prize minigame. Start builds the spawn-point, prize and spare-prize lists
 * from the children of three holder transforms, so Start must run before Show. Show places each
 * visible prize at a random free spawn point and turns on the camera, background, controller and
 * music. ActivateHook spends one hook coin to arm the controller. Rotate and Update turn the
 * machine in 90-degree steps, and each step changes which button and joystick are active. PrizeWon
 * records a catch and updates stats, and Hide calls Reset to put the machine, hook and spawn
 * points back in their starting state.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PrizeSpawnPoint
{
    public Transform mTransform;
    public bool isFull;

	public PrizeSpawnPoint(Transform trf,bool full)
    {
        this.mTransform = trf;
        this.isFull = full;
    }

    public void Reset()
    {
        this.isFull = false;
    }

}

public class HookManager : MonoBehaviour
{

	public bool hideAtStart = true;

	[HideInInspector] public Transform mTransform;

    public bool isTutorialActive;

	public Transform joystickRef;
    public HookController controller;

	public float joystickMaxAngle = 325f;
	public float machineRotFactor = 0.5f;

	public GameObject background;
	public HookPrize coinPrize;

	public Vector4 limits = new Vector4(0.4f, -0.4f, 0.4f, -0.4f);
	public Transform prizeSpawn;
	public Transform prizeHolder;
	public Transform sparePrizeHolder;
	public Animator[] buttons;
	public HookJoystick[] joysticks;
	public Camera cam;

    private static HookManager instance = null;

    private Vector3 initControllerRot;
    private bool rotate = false;
    private float angle;
    private float curAngle;
    internal int buttonIndex = 0;

	internal int maxCosmeticPrizesEver = 2;

	public List<HookPrize> prizesWon = new List<HookPrize>();

	private List<HookPrize> prizes = new List<HookPrize>();
	private List<HookPrize> sparePrizes = new List<HookPrize>();
	private List<PrizeSpawnPoint> prizeSpawnPoints = new List<PrizeSpawnPoint>();
	/// <summary>
	/// Indices into prizeSpawnPoints that are still open. Show and Reset refill it with 0..Count-1,
	/// and each placed prize removes the index it took.
	/// </summary>
	private List<int> freeSpawnPointIndex = new List<int>();

	internal lastUI lastUISeen;

	/// <summary>
	/// With hideDiamonds, DIAMOND prizes are neither placed nor shown, and every spare prize is
	/// placed and shown instead. There must be at least as many spawn points as prizes being
	/// placed, since each one takes its own point.
	/// </summary>
	public void Show(lastUI last, bool hideDiamonds = false)
	{
		GameManager.SharedInstance().currentGameState = GameManager.gameState.HOOK;
        lastUISeen = last;

		freeSpawnPointIndex.Clear();
		for (int i = 0; i < prizeSpawnPoints.Count; i++)
		{
			prizeSpawnPoints[i].isFull = false;
			freeSpawnPointIndex.Add(i);
		}
		for (int i = 0; i < prizes.Count; i++) 
		{
			bool show = true;
			if (hideDiamonds && prizes [i].type == HookPrize.prizeType.DIAMOND)
				show = false;
			if (show) 
			{
				bool placed = false;

				do {
					int index = UnityEngine.Random.Range (0, freeSpawnPointIndex.Count);
					if (!prizeSpawnPoints [freeSpawnPointIndex [index]].isFull) 
					{
						prizes [i].transform.position = prizeSpawnPoints [freeSpawnPointIndex [index]].mTransform.position;
						prizeSpawnPoints [freeSpawnPointIndex [index]].isFull = true;
						// Removes by value. The indices are unique, so only the entry just used
						// goes, and later draws pick from the remaining open points.
						freeSpawnPointIndex.Remove (freeSpawnPointIndex [index]);

						placed = true;
					} 
				} while(!placed);
			}

		}

		if (hideDiamonds) 
		{
			for (int i = 0; i < sparePrizes.Count; i++) 
			{
				bool placed = false;
				do {
					int index = UnityEngine.Random.Range (0, freeSpawnPointIndex.Count);
					if (!prizeSpawnPoints [freeSpawnPointIndex [index]].isFull) 
					{
						sparePrizes [i].transform.position = prizeSpawnPoints [freeSpawnPointIndex [index]].mTransform.position;
						prizeSpawnPoints [freeSpawnPointIndex [index]].isFull = true;
						freeSpawnPointIndex.Remove (freeSpawnPointIndex [index]);

						placed = true;
					} 
				} while(!placed);
			}
		}


        this.cam.enabled = true;
		this.background.SetActive (true);
		this.controller.gameObject.SetActive(true);
		this.controller.Init();
		// Captured after controller.Init so that Reset can restore this exact pose when the
		// machine is hidden.
		this.initControllerRot = controller.mTransform.localEulerAngles;

		for (int i = 0; i < prizes.Count; i++) 
		{
			bool show = true;
			if (hideDiamonds && prizes [i].type == HookPrize.prizeType.DIAMOND)
				show = false;

			// Init runs on every prize, hidden diamonds included; only the visible ones are
			// activated.
			prizes[i].Init();

			if (show)
				prizes[i].gameObject.SetActive(true);
		}
		for (int i = 0; i < sparePrizes.Count; i++) 
		{
			sparePrizes[i].Init();

			if (hideDiamonds)
				sparePrizes[i].gameObject.SetActive(true);
		}
		this.controller.hook.gameObject.SetActive(true);
		for (int i = 0; i < joysticks.Length; i++) 
		{
			joysticks [i].SaveInitialRotation ();
		}

        // Music is swapped only when an AudioManager exists, so the minigame still opens without
        // sound.
        if (AudioManager.Instance)
        {
            AudioManager.Instance.StopClip(AudioManager.Instance.menuMusic[AudioManager.Instance.menuMusicIndex], AudioManager.soundType.MUSIC);
            AudioManager.Instance.StopClip(AudioManager.Instance.mainMusic[AudioManager.Instance.mainMusicIndex], AudioManager.soundType.MUSIC);
            AudioManager.Instance.PlayClip(AudioManager.Instance.hookMusic, true, AudioManager.soundType.MUSIC, true);
        }

		UIManager.ShowHook ();
		SetDragLow ();
		// Invoke looks the method up by name, so renaming SetDragHigh breaks this call without a
		// compile error.
		Invoke ("SetDragHigh", 2f);
	}

	public void Hide()
	{
		this.cam.enabled = false;
		this.Reset();
		this.background.SetActive (false);
		this.controller.gameObject.SetActive(false);

        if (AudioManager.Instance)
        {
            AudioManager.Instance.StopClip(AudioManager.Instance.hookMusic, AudioManager.soundType.MUSIC);
            AudioManager.Instance.PlayClip(AudioManager.Instance.menuMusic[AudioManager.Instance.menuMusicIndex], true, AudioManager.soundType.MUSIC, true);
        }

		GameManager.SharedInstance().currentGameState = GameManager.gameState.MENU;
		GameManager.SharedInstance().UnloadHook();
	}

    /// <summary>
    /// Does nothing without a GameManager or with zero hook coins, so the coin count never drops
    /// below zero here. In tutorial mode both joystick and button start disabled, and
    /// ActivateTutorial enables the joystick once a rotation finishes.
    /// </summary>
    public void ActivateHook(bool showTutorial = false)
    {
		if (!GameManager.SharedInstance () || GameManager.SharedInstance().TotalHookCoins <= 0)
			return;
		
        controller.activeButton = buttons[buttonIndex];
        controller.activeJoystick = joysticks[buttonIndex];
        controller.activeJoystick.SaveInitialRotation();

        if (showTutorial)
        {
            this.isTutorialActive = true;
            UIManager.ShowTutorialHookRotate();
            this.controller.isJoystickActive = false;
            this.controller.isButtonActive = false;
        }

        else
        {
            this.isTutorialActive = false;
            this.controller.isJoystickActive = true;
            this.controller.isButtonActive = true;
        }

        GameManager.SharedInstance().TotalHookCoins--;
        controller.isActive = true;
    }

    public void ActivateTutorial()
    {
        // Acts only once per tutorial: after the joystick is enabled, the second condition fails
        // on later calls.
        if (this.isTutorialActive && controller.isJoystickActive == false)
        {
            UIManager.ShowTutorialHook(this.controller.activeJoystick.transform.position
                                     , this.controller.activeJoystick.GetComponentInChildren<MeshRenderer>().bounds.size
                                     , cam);
            controller.isJoystickActive = true;
        }
    }

    /// <summary>
    /// Ignored while the controller is inactive or a turn is still running. Because Update snaps
    /// curAngle to angle before clearing rotate, targets stack cleanly, for example 0 to 90 to 180.
    /// Button and joystick indices wrap around: with four buttons, RIGHT from 3 gives 0, and LEFT
    /// from 0 gives 3.
    /// </summary>
    public void Rotate(rotation rot)
    {
        if (!controller.isActive)
            return;

        if (rotate)
            return;

        // The controller stays locked until Update brings the turn within 2.5 degrees.
        controller.isActive = false;

        switch (rot)
        {
            case rotation.RIGHT:
                
                angle = curAngle + 90;
                buttonIndex++;
                if (buttonIndex > buttons.Length - 1)
                {
                    buttonIndex = 0;
                }
                break;

            case rotation.LEFT:
                
                angle = curAngle - 90;
                buttonIndex--;
                if (buttonIndex < 0)
                {
                    buttonIndex = buttons.Length - 1;
                }
                
                break;
        }
        controller.activeButton = buttons[buttonIndex];
		controller.activeJoystick = joysticks [buttonIndex];
        rotate = true;
    }

	public void PrizeWon(HookPrize prize)
	{
        if (AudioManager.Instance)
            AudioManager.Instance.PlayClip(AudioManager.Instance.hookPrize, false, AudioManager.soundType.SFX, true);
		controller.isActive = false;
		prizesWon.Add(prize);
		prize.gameObject.SetActive(false);
		this.controller.hook.hitPrize = null;


		if (GameManager.SharedInstance ()) {
			GameManager.SharedInstance().collectableManager.AddValue(CollectableManager.statType.GET_ITEM_FROM_HOOK_PRIZE, 1);
		}

		// Counting happens only for prizes won after arriving from the missions screen; a count of
		// -1 or lower switches it off.
		if (GameManager.SharedInstance ().hookPrizeCount > -1 && lastUISeen == lastUI.MISSIONS)
			GameManager.SharedInstance ().hookPrizeCount++;

		// The reward and subtype are calculated before the checks below, because those checks read
		// subType and amount.
		prize.CalculatePrizeReward ();
		prize.CalculateSubType ();

		if (prize.subType == HookPrize.prizeSubType.COSMETIC) {
			GameManager.SharedInstance ().cosmeticHookPrizesEver++;
			SettingsManager.SaveSingleGameStat ("totalHookCoins", GameManager.SharedInstance ().TotalHookCoins, false);
			SettingsManager.SaveSingleGameStat ("cosmeticHookPrizesEver", GameManager.SharedInstance ().cosmeticHookPrizesEver, false);
			Debug.Log ("Cosmetic won. Total: " + GameManager.SharedInstance ().cosmeticHookPrizesEver);
		}

		// The threshold is inclusive: 5000 coins completes the achievement, 4999 does not.
		if (prize.type == HookPrize.prizeType.COIN && prize.amount >= 5000) {
			GameSocialManager.CompleteAchievement ("YOUR_ACHIEVEMENT_ID_WIN_5K_COINS", true);
		}

		UIManager.HookPrizeWon (prize.type, prize.subType, prize.cosmeticPrize, prize.amount, prize.subTypeAmount);
	}

    #region helpers
    public void Reset()
    {
        // The machine turns back to its front, as at the first game.
        this.mTransform.localEulerAngles = Vector3.zero;
        this.controller.mTransform.localEulerAngles = this.initControllerRot;
        this.curAngle = 0;
        // Only the yaw is zeroed; the background keeps its x and z tilt.
        this.background.transform.localEulerAngles = new Vector3 (background.transform.localEulerAngles.x, 0, background.transform.localEulerAngles.z);
        this.buttonIndex = 0;
        this.controller.mTransform.position = controller.initPos;
        this.controller.isActive = false;
        this.controller.hook.Reset();

		// Spawn points are only marked free here; the prizes are not moved until the next Show
		// repositions them.
		freeSpawnPointIndex.Clear();
		for (int i = 0; i < prizeSpawnPoints.Count; i++)
		{
			prizeSpawnPoints[i].isFull = false;
			freeSpawnPointIndex.Add(i);
		}
		for (int i = 0; i < prizes.Count; i++) 
		{
			prizes [i].Reset();
		}
    }
	#endregion

	#region start,update

	void Start()
	{
		// SharedInstance returns null until this runs, and it refers to the last HookManager whose
		// Start ran.
		instance = this;

		this.mTransform = transform;

		if (GameManager.SharedInstance())
			GameManager.SharedInstance().hookManager = this;

        if(this.hideAtStart)
        {
            this.cam.enabled = false;
            this.controller.gameObject.SetActive(false);
            this.controller.hook.gameObject.SetActive(false);
            this.controller.isActive = false;
            this.background.SetActive(false);
        }

		for (int i = 0; i < prizeSpawn.childCount; i++)
		{
			// Spawn points follow the child order of prizeSpawn; the index stored in
			// freeSpawnPointIndex is that child index.
			prizeSpawnPoints.Add(new PrizeSpawnPoint(prizeSpawn.GetChild(i), false));
		}

		for (int i = 0; i < prizeHolder.childCount; i++)
		{
			HookPrize prize = prizeHolder.GetChild(i).GetComponent<HookPrize>();
			// Each prize is added in child order, so prizes[i] is the prize on child i of
			// prizeHolder.
			prizes.Add(prize);
			if (this.hideAtStart)
			{
				prizes[i].gameObject.SetActive(false);
			}
		}

		for (int i = 0; i < sparePrizeHolder.childCount; i++)
		{
			HookPrize prize = sparePrizeHolder.GetChild(i).GetComponent<HookPrize>();
			sparePrizes.Add(prize);
			if (this.hideAtStart)
			{
				sparePrizes[i].gameObject.SetActive(false);
			}
		}
	}

	#endregion

    /// <summary>
    /// Each frame closes the fraction machineRotFactor * deltaTime of the remaining gap. With 0.5
    /// and a deltaTime of 0.02 that is 1% per frame, so a 90-degree turn needs about 357 frames to
    /// get within 2.5 degrees. Controller and background turn together so they stay aligned.
    /// </summary>
    void Update()
    {
        if (rotate)
        {

			if (Mathf.Abs (curAngle - angle) > 2.5f) {
				curAngle = Mathf.Lerp (curAngle, angle, this.machineRotFactor * Time.deltaTime);
				controller.mTransform.localEulerAngles = new Vector3 (controller.mTransform.localEulerAngles.x, curAngle, controller.mTransform.localEulerAngles.z);
				background.transform.localEulerAngles = new Vector3 (background.transform.localEulerAngles.x, curAngle, background.transform.localEulerAngles.z);
			} else if (Mathf.Abs(curAngle - angle) > 0.5f) {
				curAngle = Mathf.Lerp (curAngle, angle, this.machineRotFactor * Time.deltaTime);
				controller.mTransform.localEulerAngles = new Vector3 (controller.mTransform.localEulerAngles.x, curAngle, controller.mTransform.localEulerAngles.z);
				background.transform.localEulerAngles = new Vector3 (background.transform.localEulerAngles.x, curAngle, background.transform.localEulerAngles.z);
				// The controller is usable again during the final approach, from 2.5 down to 0.5
				// degrees, before the angle snaps.
				controller.isActive = true;
			} else { // fix exact angle
				curAngle = angle;
				controller.mTransform.localEulerAngles = new Vector3 (controller.mTransform.localEulerAngles.x, angle, controller.mTransform.localEulerAngles.z);
				background.transform.localEulerAngles = new Vector3 (background.transform.localEulerAngles.x, angle, background.transform.localEulerAngles.z);

                rotate = false;

                // Finishing a turn is what advances the tutorial to its joystick step.
                HookManager.SharedInstance().ActivateTutorial();
			}
		}
	}

	public static HookManager SharedInstance()
	{
		return instance;
	}

	/// <summary>
	/// A drag and angular drag of 200 heavily damp the motion of every active prize; inactive
	/// prizes keep their current values.
	/// </summary>
	void SetDragHigh()
	{
		for (int i = 0; i < prizes.Count; i++) 
		{
			if (prizes [i].go.activeSelf) {
				prizes [i].rigid.drag = 200f;
				prizes [i].rigid.angularDrag = 200f;
			}
		}

		for (int i = 0; i < sparePrizes.Count; i++) 
		{
			if (sparePrizes [i].go.activeSelf) {
				sparePrizes [i].rigid.drag = 200f;
				sparePrizes [i].rigid.angularDrag = 200f;
			}
		}
	}

	/// <summary>
	/// Runs as Show finishes, so for two seconds the active prizes move almost freely: no linear
	/// drag and an angular drag of 0.05.
	/// </summary>
	void SetDragLow()
	{
		for (int i = 0; i < prizes.Count; i++) 
		{
			if (prizes [i].go.activeSelf) {
				prizes [i].rigid.drag = 0f;
				prizes [i].rigid.angularDrag = 0.05f;
			}
		}

		for (int i = 0; i < sparePrizes.Count; i++) 
		{
			if (sparePrizes [i].go.activeSelf) {
				sparePrizes [i].rigid.drag = 0f;
				sparePrizes [i].rigid.angularDrag = 0.05f;
			}
		}
	}

    /// <summary>
    /// Direction passed to Rotate: RIGHT adds 90 degrees and moves to the next button, LEFT
    /// subtracts 90 and moves to the previous one.
    /// </summary>
    public enum rotation
    {
        LEFT
      , RIGHT
    }

	/// <summary>
	/// Screen the minigame was opened from, stored by Show. Only MISSIONS changes behaviour, in
	/// PrizeWon.
	/// </summary>
	public enum lastUI
	{
		SHOP,
		MISSIONS,
		DAILY
	}
}
