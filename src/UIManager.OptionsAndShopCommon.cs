/*
 * Drives the options, practice and shared shop screens of the UI singleton, plus a few main-menu
 * and debug buttons. Most public methods are button handlers. Each one switches the currentUI
 * state and activates or deactivates a panel, then reads its values from GameManager,
 * Accelerometer, FacebookManager, GameSocialManager or the localization manager. Static helpers
 * reach the shared instance so other systems can update the badge, flag or debug labels. The shop
 * part tracks currentUI and _lastUI so Back and Hide can return to the right sub-shop.
 * UpdateCloudMovement and ResetExpandedItems animate the shop's clouds and collapsible item lists.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public partial class UIManager : MonoBehaviour {

    #region PRIVATE_METHODS

    /// <summary>
    /// Coroutine that slides the main drawer arrow from source to target over overTime seconds,
    /// using Time.time so it follows game time. For example, with overTime 0.5, at 0.25 s the
    /// fraction is 0.5 and the arrow is halfway.
    /// </summary>
    private IEnumerator MoveArrowDrawer(Vector3 source, Vector3 target, float overTime)
    {
        float startTime = Time.time;
        // If overTime is zero or negative the loop never runs and the arrow jumps straight to
        // target.
        while (Time.time < startTime + overTime)
        {
            instance.mainButtonArrowDrawer.transform.position = Vector3.Lerp(source, target, (Time.time - startTime) / overTime);
            yield return null;
        }
        // The last frame usually ends with a fraction just below 1, so the position is snapped to
        // target to finish exactly there.
        instance.mainButtonArrowDrawer.transform.position = target;
    }

    #endregion

    #region PUBLIC_METHODS

    // MAIN

    public void OpenLeaderboards()
    {
        ShowMissions(false);
    }

	public void OpenFacebook() {
		Application.OpenURL("https://facebook.example/studio");
	}

	public void OpenTwitter() {
		Application.OpenURL("https://twitter.example/studio");
	}

	public void OpenMail() {
		GameSocialManager.ShowAchievements();
	}

	/// <summary>
	/// Zero or a negative count hides the badge, and its text is left as it was. A positive count
	/// shows the badge and writes the number, so 3 displays "3".
	/// </summary>
	public static void SetNewItemsToBuy(int newItems) {
		if (newItems > 0) {
			instance.mainImageShopInventory.gameObject.SetActive(true);

			instance.mainTextShopInventory.text = newItems.ToString ();
		} else {
			instance.mainImageShopInventory.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Jumps to the first minigame type and keeps the forced sequence index in step with it.
	/// </summary>
	public void ChangeMinigame01()
	{
        // Switching is refused when the forced minigame sequence holds no entry of the target type.
        if (!GameManager.SharedInstance().minigameSequence.Contains(GameManager.minigameType.MINIGAME01))
        {
            Debug.LogError("No es posible cambiar de minijuego cuando se tiene una secuencia de minijuegos forzada.");
            return;
        }

        // The two true arguments are passed the same way by every ChangeMinigame button and by the
        // practice selectors.
        GameManager.SharedInstance().ChangeMinigame(GameManager.minigameType.MINIGAME01, true, true);

        // The sequence index moves forward, wrapping around, until it reaches an entry of this
        // minigame type. The next step in the sequence then continues from here.
        do
        {
            // Because this is a do-while, the index always advances at least once. If the current
            // entry already matches, the search goes on to the next matching entry, or back to the
            // same one when it is the only one. Example: sequence [01, 02, 01] at index 0 goes to
            // 1 (02), then to 2 (01) and stops. At index 2 it wraps to 0 and stops. The Contains
            // check above is what ensures a matching entry exists for the loop to find.
            GameManager.SharedInstance().currentMinigameSequenceIndex++;
            if (GameManager.SharedInstance().currentMinigameSequenceIndex >= GameManager.SharedInstance().minigameSequence.Count)
            {
                GameManager.SharedInstance().currentMinigameSequenceIndex = 0;
            }
        } while (GameManager.SharedInstance().minigameSequence[GameManager.SharedInstance().currentMinigameSequenceIndex] != GameManager.minigameType.MINIGAME01);
	}

	/// <summary>
	/// Same as ChangeMinigame01, but targets the second minigame type in both the switch and the
	/// index search.
	/// </summary>
	public void ChangeMinigame02()
	{
        if (!GameManager.SharedInstance().minigameSequence.Contains(GameManager.minigameType.MINIGAME02))
        {
            Debug.LogError("No es posible cambiar de minijuego cuando se tiene una secuencia de minijuegos forzada.");
            return;
        }

        GameManager.SharedInstance().ChangeMinigame(GameManager.minigameType.MINIGAME02, true, true);

        // Uses the same wrap-around search as ChangeMinigame01.
        do
        {
            GameManager.SharedInstance().currentMinigameSequenceIndex++;
            if (GameManager.SharedInstance().currentMinigameSequenceIndex >= GameManager.SharedInstance().minigameSequence.Count)
            {
                GameManager.SharedInstance().currentMinigameSequenceIndex = 0;
            }
        } while (GameManager.SharedInstance().minigameSequence[GameManager.SharedInstance().currentMinigameSequenceIndex] != GameManager.minigameType.MINIGAME02);
    }

	/// <summary>
	/// Same pattern for the third minigame type.
	/// </summary>
	public void ChangeMinigame03()
	{
        if (!GameManager.SharedInstance().minigameSequence.Contains(GameManager.minigameType.MINIGAME03))
        {
            Debug.LogError("No es posible cambiar de minijuego cuando se tiene una secuencia de minijuegos forzada.");
            return;
        }

        GameManager.SharedInstance().ChangeMinigame(GameManager.minigameType.MINIGAME03, true, true);

        // Uses the same wrap-around search.
        do
        {
            GameManager.SharedInstance().currentMinigameSequenceIndex++;
            if (GameManager.SharedInstance().currentMinigameSequenceIndex >= GameManager.SharedInstance().minigameSequence.Count)
            {
                GameManager.SharedInstance().currentMinigameSequenceIndex = 0;
            }
        } while (GameManager.SharedInstance().minigameSequence[GameManager.SharedInstance().currentMinigameSequenceIndex] != GameManager.minigameType.MINIGAME03);
    }

	/// <summary>
	/// Same pattern for the fourth minigame type.
	/// </summary>
	public void ChangeMinigame04()
	{
        if (!GameManager.SharedInstance().minigameSequence.Contains(GameManager.minigameType.MINIGAME04))
        {
            Debug.LogError("No es posible cambiar de minijuego cuando se tiene una secuencia de minijuegos forzada.");
            return;
        }

        GameManager.SharedInstance().ChangeMinigame(GameManager.minigameType.MINIGAME04, true, true);

        // Uses the same wrap-around search.
        do
        {
            GameManager.SharedInstance().currentMinigameSequenceIndex++;
            if (GameManager.SharedInstance().currentMinigameSequenceIndex >= GameManager.SharedInstance().minigameSequence.Count)
            {
                GameManager.SharedInstance().currentMinigameSequenceIndex = 0;
            }
        } while (GameManager.SharedInstance().minigameSequence[GameManager.SharedInstance().currentMinigameSequenceIndex] != GameManager.minigameType.MINIGAME04);
    }

	// DEBUG 

	public void ToggleInvincibility()
	{
		// Copies the debug toggle's current state into GameManager. The guard skips this when no
		// GameManager is available.
		if (GameManager.SharedInstance() != null) {
			GameManager.SharedInstance().ForcedInvincibility = debugToggleInvincibility.isOn;
		}
	}

	/// <summary>
	/// This static overload does not change invincibility. It only shows or hides the debug toggle
	/// itself.
	/// </summary>
	public static void ToggleInvincibility(bool value)
	{
		instance.debugToggleInvincibility.gameObject.SetActive (value);
	}

	public static void SetCurrentTrack(string lastTrackName, string currentTrackName)
	{
		// Unity appends "(Clone)" to the names of instantiated objects, so it is stripped to show
		// the plain track names.
		instance.textLastTrack.text = lastTrackName.Replace ("(Clone)", string.Empty);
		instance.textCurrentTrack.text = currentTrackName.Replace ("(Clone)", string.Empty);
	}


	// OPTIONS

	public void ShowOptions() {
		// Opening the options panel refreshes every widget from its current state: music sprites,
		// tutorial check, social login labels, sensitivity bar and language flag. The labels
		// therefore reflect login status as it is when the panel opens.
		currentUI = UIGroup.options;

		groupOptions.SetActive (true);

		UpdateMusicSprites ();

		if (GameManager.SharedInstance().isTutorialActive) {
			optionsCheckTutorial.sprite = checkOn;
		} else {
			optionsCheckTutorial.sprite = checkOff;
		}

		if ( FacebookManager.Instance.isLoggedIn ) {
			optionsTextFacebook.text = ScriptLocalization.Get("UI/T_LOGOUT");
		} else {
			optionsTextFacebook.text = ScriptLocalization.Get("UI/T_CONNECT");
		}

		if ( GameSocialManager.IsLogged() ) {
			optionsTextGooglePlus.text = ScriptLocalization.Get("UI/T_LOGOUT");
		} else {
			optionsTextGooglePlus.text = ScriptLocalization.Get("UI/T_CONNECT");
		}

		UpdateAccelerometerBar ();

		UpdateFlag (LocalizationManager.CurrentLanguage);

	}

	/// <summary>
	/// Returns to the main UI group and notifies SettingsManager that the options screen was left.
	/// </summary>
	public void HideOptions() {
		currentUI = UIGroup.main;
		groupOptions.SetActive (false);
		SettingsManager.instance.ExitOptions ();
	}

	/// <summary>
	/// Toggles the Facebook session: logs out if logged in, otherwise starts a login. Without an
	/// internet connection it does nothing.
	/// </summary>
	public void FacebookConnect() {
		if (Util.IsInternetAvalaible ()) {

			if (FacebookManager.Instance.isLoggedIn) {
				FacebookManager.Instance.Logout ();
			} else {
				FacebookManager.Instance.Login ();
			}
		}
	}

	/// <summary>
	/// Same toggle for the GameSocialManager session. The false passed to Authenticate is kept as
	/// it is.
	/// </summary>
	public void GoogleConnect() {
		if (Util.IsInternetAvalaible ()) {
			if (GameSocialManager.IsLogged ()) {
				GameSocialManager.Logout ();
			} else {
				GameSocialManager.Authenticate (false);
			}
		}
	}

	public void RestorePurchases () {
		InAppManager.Instance.RestoreTransactions ();
	}

	public void ActivateOrDeactivateTutorial() {
		// Flips the tutorial flag through GameManager, then reads the flag back to pick the check
		// sprite.
		GameManager.SharedInstance().ToggleTutorial (!GameManager.SharedInstance().isTutorialActive);

		if (GameManager.SharedInstance().isTutorialActive) {
			optionsCheckTutorial.sprite = checkOn;
		} else {
			optionsCheckTutorial.sprite = checkOff;
		}
	}

	public void ShowIntroVideo() {
		Application.OpenURL("https://video.example/intro");
	}

	public void ChangeAccelerometerSensitivity() {

		// Cycles Low to Mid to High and back to Low. Mid, and any value matching none of the three
		// presets, falls into the else branch and becomes High.
		if (Accelerometer.Instance.sensitivity == Accelerometer.Instance.sensitivityLow) {
			Accelerometer.Instance.sensitivity = Accelerometer.Instance.sensitivityMid;
		} else if (Accelerometer.Instance.sensitivity == Accelerometer.Instance.sensitivityHigh) {
			Accelerometer.Instance.sensitivity = Accelerometer.Instance.sensitivityLow;
		} else {
			Accelerometer.Instance.sensitivity = Accelerometer.Instance.sensitivityHigh;
		}

		UpdateAccelerometerBar ();

		// The bar is redrawn before SettingsManager is told the options changed.
		SettingsManager.instance.OptionsChanged ();
	}

	/// <summary>
	/// Shows one bar segment for Low, all three for High and two for anything else, so Mid shows
	/// two. The array needs at least three entries.
	/// </summary>
	private void UpdateAccelerometerBar() {

		if (Accelerometer.Instance.sensitivity == Accelerometer.Instance.sensitivityLow) {
			optionsAccelerometerSensitivityBar [0].SetActive (true);
			optionsAccelerometerSensitivityBar [1].SetActive (false);
			optionsAccelerometerSensitivityBar [2].SetActive (false);
		} else if (Accelerometer.Instance.sensitivity == Accelerometer.Instance.sensitivityHigh) {
			optionsAccelerometerSensitivityBar [0].SetActive (true);
			optionsAccelerometerSensitivityBar [1].SetActive (true);
			optionsAccelerometerSensitivityBar [2].SetActive (true);
		} else {
			optionsAccelerometerSensitivityBar [0].SetActive (true);
			optionsAccelerometerSensitivityBar [1].SetActive (true);
			optionsAccelerometerSensitivityBar [2].SetActive (false);
		}
	}

	public static void UpdateFlag(string lang) {
		// Static entry point that can run before the UI exists, so it returns quietly when there
		// is no instance.
		if ( !instance ) { return; }

		switch (lang) {
		case "es-ES":
			instance.optionsImageFlag.sprite = instance.flagMiniES;
			break;
		case "en-US":
			instance.optionsImageFlag.sprite = instance.flagMiniEN;
			break;
		case "pt-BR":
			instance.optionsImageFlag.sprite = instance.flagMiniBR;
			break;
		case "zh-CN":
			instance.optionsImageFlag.sprite = instance.flagMiniCN;
			break;
		case "de-DE":
			instance.optionsImageFlag.sprite = instance.flagMiniDE;
			break;
		case "fr-FR":
			instance.optionsImageFlag.sprite = instance.flagMiniFR;
			break;
		case "it-IT":
			instance.optionsImageFlag.sprite = instance.flagMiniIT;
			break;
		case "ja-JP":
			instance.optionsImageFlag.sprite = instance.flagMiniJP;
			break;
		case "ko-KR":
			instance.optionsImageFlag.sprite = instance.flagMiniKR;
			break;
		case "ru-RU":
			instance.optionsImageFlag.sprite = instance.flagMiniRU;
			break;
		// Language codes not listed leave the previously shown flag unchanged.
		default:
			break;
		}
	}

	public void ShowLangOptions(){
		// HideOptions sets currentUI to main and calls ExitOptions. The next line then overrides
		// currentUI with the language group.
		HideOptions ();
		currentUI = UIGroup.language;
		groupLanguage.SetActive (true);
	}

	public void HideLangOptions(){
		groupLanguage.SetActive (false);
		// ShowOptions sets currentUI back to options and refreshes the options panel, including
		// the flag.
		ShowOptions ();
	}

	public void SetLanguage(string lang){
		// The language is set before the panel is rebuilt, so the refresh in ShowOptions runs
		// after the change.
		SettingsManager.SetLanguage (lang);
		HideLangOptions ();
	}

	// Practice

	public void ShowPractice()
	{
		currentUI = UIGroup.practice;
		groupPractice.SetActive(true);

		// The unlock overlay is shown only when practice has not been obtained. HidePractice
		// always hides it.
		if (!GameManager.SharedInstance().HasPractice)
		{
			practiceGroupUnlock.SetActive(true);
		}
	}

	public void HidePractice()
	{
		currentUI = UIGroup.main;
		groupPractice.SetActive(false);
		practiceGroupUnlock.SetActive(false);
	}

	public void UnlockPractice()
	{
		// Attempts to buy practice through the shop. The callback hides the unlock overlay on the
		// shared instance; the false argument is passed as is.
		ShopManager.instance.PurchaseSuperPower(ShopManager.superPower.PRACTICE, false, delegate
		{
			instance.practiceGroupUnlock.SetActive(false);
		}
		);
	}

	public void SelectPracticeRun() {
        // Records the current minigame before practice overrides it.
        GameManager.SharedInstance().minigameTypeBeforePractice = GameManager.SharedInstance().currentMinigameType;

		// Desactiva tutorial
		if ( GameManager.SharedInstance().isTutorialActive ) {
			GameManager.SharedInstance().isTutorialActive = false;
			// Disabling the tutorial is saved to preferences, so it stays off after practice. The
			// string passed to SaveData includes this component's GameObject name.
			CustomPlayerPrefs.SetBool ("tutorial", GameManager.SharedInstance().isTutorialActive);
			
			CustomPlayerPrefs.SaveData (name + ", " + "Tutorial DISABLED");
		}

        // practiceMode is set before the level reset and game start, so those calls already see
        // practice mode.
        GameManager.SharedInstance().practiceMode = true;

		GameManager.SharedInstance().levelManager.ResetLevel (true);

		GameManager.SharedInstance().SetGame(true);

		// Unlike the ChangeMinigame buttons, this does not move the sequence index.
		GameManager.SharedInstance().ChangeMinigame(GameManager.minigameType.MINIGAME01, true, true);

		// Esconde menus
		HidePractice();
		// Hides the practice panel and drawer, then starts play.
		OpenOrCloseDrawer();
		Play();
    }

	/// <summary>
	/// Same steps as SelectPracticeRun, but starts the second minigame type.
	/// </summary>
	public void SelectPracticeBike()
	{
        GameManager.SharedInstance().minigameTypeBeforePractice = GameManager.SharedInstance().currentMinigameType;

        // Desactiva tutorial
        if (GameManager.SharedInstance().isTutorialActive) {
			GameManager.SharedInstance().isTutorialActive = false;
			CustomPlayerPrefs.SetBool ("tutorial", GameManager.SharedInstance().isTutorialActive);
			
			CustomPlayerPrefs.SaveData (name + ", " + "Tutorial DISABLED");
		}
        
        GameManager.SharedInstance().practiceMode = true;

		GameManager.SharedInstance().levelManager.ResetLevel (true);

		GameManager.SharedInstance().SetGame(true);

		GameManager.SharedInstance().ChangeMinigame (GameManager.minigameType.MINIGAME02, true, true);

		// Esconde menus
		HidePractice();
		OpenOrCloseDrawer();
		Play();
    }

	/// <summary>
	/// Same steps again. This one starts MINIGAME04, not the third type.
	/// </summary>
	public void SelectPracticeSwim()
	{
        GameManager.SharedInstance().minigameTypeBeforePractice = GameManager.SharedInstance().currentMinigameType;

        // Desactiva tutorial
        if (GameManager.SharedInstance().isTutorialActive) {
			GameManager.SharedInstance().isTutorialActive = false;
			CustomPlayerPrefs.SetBool ("tutorial", GameManager.SharedInstance().isTutorialActive);
			
			CustomPlayerPrefs.SaveData (name + ", " + "Tutorial DISABLED");
		}

        GameManager.SharedInstance().practiceMode = true;

		GameManager.SharedInstance().levelManager.ResetLevel (true);

		GameManager.SharedInstance().SetGame(true);

		GameManager.SharedInstance().ChangeMinigame (GameManager.minigameType.MINIGAME04, true, true);

		// Esconde menus
		HidePractice();
		OpenOrCloseDrawer();
		Play();
    }

	// SHOP COMMON

	public void ShowShopCommon() {
		// Opening the common shop layer refreshes both currency counters.
		groupShopCommon.SetActive (true);
		UpdateCoinsInventory ();
		UpdateDiamondsInventory ();
	}

	/// <summary>
	/// Closing it also hides the clouds and refreshes what can be bought.
	/// </summary>
	public void HideShopCommon() {
		groupShopCommon.SetActive (false);
		HideShopCommonClouds ();
		UpdateBuyableThings ();
	}

	public void ShowShopCommonClouds() {
		shopRTCloud1.gameObject.SetActive (true);
		shopRTCloud2.gameObject.SetActive (true);
		shopRTCloud3.gameObject.SetActive (true);
		shopRTCloud4.gameObject.SetActive (true);
		shopRTCloud5.gameObject.SetActive (true);
		shopRTCloud6.gameObject.SetActive (true);
		shopRTCloud7.gameObject.SetActive (true);
		shopRTCloud8.gameObject.SetActive (true);
		shopRTCloud9.gameObject.SetActive (true);
	}

	public void HideShopCommonClouds () {
		shopRTCloud1.gameObject.SetActive (false);
		shopRTCloud2.gameObject.SetActive (false);
		shopRTCloud3.gameObject.SetActive (false);
		shopRTCloud4.gameObject.SetActive (false);
		shopRTCloud5.gameObject.SetActive (false);
		shopRTCloud6.gameObject.SetActive (false);
		shopRTCloud7.gameObject.SetActive (false);
		shopRTCloud8.gameObject.SetActive (false);
		shopRTCloud9.gameObject.SetActive (false);
	}

	public void HideShopCurrent (bool usingLast = false) {
		// usingLast makes this act on the previously recorded group instead of the current one.
		// Groups other than the four sub-shops and the main shop are ignored.
		UIGroup uiToCompare = usingLast ? _lastUI : currentUI;

		switch ( uiToCompare ) {
			case UIGroup.shopMain:
				HideShopMain ();
				break;
			case UIGroup.shopSingleUse:
				HideShopSingleUse (true);
				break;
			case UIGroup.shopPowerups:
				HideShopPowerups (true);
				break;
			case UIGroup.shopHats:
				HideShopHats (true);
				break;
			case UIGroup.shopSuperpowers:
				HideShopSuperpowers (true);
				break;
			default:
				break;
		}
	}

	public void BackShop () {
		// Back is ignored while the shop tutorial is showing.
		if ( tutorialShopShowing ) {
			return;
		}

		switch ( currentUI ) {
			// From the main shop, Back leaves the shop. From any sub-shop, Back returns to the
			// main shop. Other UI groups do nothing.
			case UIGroup.shopMain:
				
				ExitShop ();
				break;
			case UIGroup.shopSingleUse:
				HideShopSingleUse (false);
				ShowShopMain (false);
				break;
			case UIGroup.shopPowerups:
				HideShopPowerups (false);
				ShowShopMain (false);
				break;
			case UIGroup.shopHats:
				HideShopHats (false);
				ShowShopMain (false);
				break;
			case UIGroup.shopSuperpowers:
				HideShopSuperpowers (false);
				ShowShopMain (false);
				break;
			case UIGroup.shopCoins:
				// The coins screen can be opened from several shop screens, so Back reopens
				// whichever one is recorded in _lastUI.
				HideShopCoins ();

				switch ( _lastUI ) {
					case UIGroup.shopMain:
						ShowShopMain (false);
						break;
					case UIGroup.shopSingleUse:
						ShowShopSingleUse (false);
						break;
					case UIGroup.shopPowerups:
						ShowShopPowerups (false);
						break;
					case UIGroup.shopHats:
						ShowShopHats (false, false);
						break;
					case UIGroup.shopSuperpowers:
						ShowShopSuperpowers (false);
						break;
					default:
						break;
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Moves all nine clouds horizontally by cloudCurrentSpeed times each cloud's own factor times
	/// deltaTime. For example, speed 100, factor 1.5 and deltaTime 0.02 move a cloud 3 units left
	/// per frame.
	/// </summary>
	private void UpdateCloudMovement() {

		shopRTCloud1.anchoredPosition = new Vector2 (shopRTCloud1.anchoredPosition.x - cloudCurrentSpeed * cloud1Speed * Time.deltaTime, shopRTCloud1.anchoredPosition.y);
		shopRTCloud2.anchoredPosition = new Vector2 (shopRTCloud2.anchoredPosition.x - cloudCurrentSpeed * cloud2Speed * Time.deltaTime, shopRTCloud2.anchoredPosition.y);
		shopRTCloud3.anchoredPosition = new Vector2 (shopRTCloud3.anchoredPosition.x - cloudCurrentSpeed * cloud3Speed * Time.deltaTime, shopRTCloud3.anchoredPosition.y);
		shopRTCloud4.anchoredPosition = new Vector2 (shopRTCloud4.anchoredPosition.x - cloudCurrentSpeed * cloud4Speed * Time.deltaTime, shopRTCloud4.anchoredPosition.y);
		shopRTCloud5.anchoredPosition = new Vector2 (shopRTCloud5.anchoredPosition.x - cloudCurrentSpeed * cloud5Speed * Time.deltaTime, shopRTCloud5.anchoredPosition.y);
		shopRTCloud6.anchoredPosition = new Vector2 (shopRTCloud6.anchoredPosition.x - cloudCurrentSpeed * cloud6Speed * Time.deltaTime, shopRTCloud6.anchoredPosition.y);
		shopRTCloud7.anchoredPosition = new Vector2 (shopRTCloud7.anchoredPosition.x - cloudCurrentSpeed * cloud7Speed * Time.deltaTime, shopRTCloud7.anchoredPosition.y);
		shopRTCloud8.anchoredPosition = new Vector2 (shopRTCloud8.anchoredPosition.x - cloudCurrentSpeed * cloud8Speed * Time.deltaTime, shopRTCloud8.anchoredPosition.y);
		shopRTCloud9.anchoredPosition = new Vector2 (shopRTCloud9.anchoredPosition.x - cloudCurrentSpeed * cloud9Speed * Time.deltaTime, shopRTCloud9.anchoredPosition.y);


		// When cloudOutOfBounds is the smaller edge, a cloud past it jumps to cloudInitBounds, and
		// one past cloudInitBounds jumps back. This wraps clouds in either direction if
		// cloudCurrentSpeed is negative. Each wrap draws a new factor between 0.5 and 2.
		if (shopRTCloud1.anchoredPosition.x < cloudOutOfBounds) {
			shopRTCloud1.anchoredPosition = new Vector2(cloudInitBounds, shopRTCloud1.anchoredPosition.y);
			cloud1Speed = UnityEngine.Random.Range (0.5f, 2f);
		}
		else if (shopRTCloud1.anchoredPosition.x > cloudInitBounds) {
			shopRTCloud1.anchoredPosition = new Vector2(cloudOutOfBounds, shopRTCloud1.anchoredPosition.y);
			cloud1Speed = UnityEngine.Random.Range (0.5f, 2f);
		}

		if (shopRTCloud2.anchoredPosition.x < cloudOutOfBounds) {
			shopRTCloud2.anchoredPosition = new Vector2(cloudInitBounds, shopRTCloud2.anchoredPosition.y);
			cloud2Speed = UnityEngine.Random.Range (0.5f, 2f);
		}
		else if (shopRTCloud2.anchoredPosition.x > cloudInitBounds) {
			shopRTCloud2.anchoredPosition = new Vector2(cloudOutOfBounds, shopRTCloud2.anchoredPosition.y);
			cloud2Speed = UnityEngine.Random.Range (0.5f, 2f);
		}

		if (shopRTCloud3.anchoredPosition.x < cloudOutOfBounds) {
			shopRTCloud3.anchoredPosition = new Vector2(cloudInitBounds, shopRTCloud3.anchoredPosition.y);
			cloud3Speed = UnityEngine.Random.Range (0.5f, 2f);
		}
		else if (shopRTCloud3.anchoredPosition.x > cloudInitBounds) {
			shopRTCloud3.anchoredPosition = new Vector2(cloudOutOfBounds, shopRTCloud3.anchoredPosition.y);
			cloud3Speed = UnityEngine.Random.Range (0.5f, 2f);
		}

		if (shopRTCloud4.anchoredPosition.x < cloudOutOfBounds) {
			shopRTCloud4.anchoredPosition = new Vector2(cloudInitBounds, shopRTCloud4.anchoredPosition.y);
			cloud4Speed = UnityEngine.Random.Range (0.5f, 2f);
		}
		else if (shopRTCloud4.anchoredPosition.x > cloudInitBounds) {
			shopRTCloud4.anchoredPosition = new Vector2(cloudOutOfBounds, shopRTCloud4.anchoredPosition.y);
			cloud4Speed = UnityEngine.Random.Range (0.5f, 2f);
		}

		if (shopRTCloud5.anchoredPosition.x < cloudOutOfBounds) {
			shopRTCloud5.anchoredPosition = new Vector2(cloudInitBounds, shopRTCloud5.anchoredPosition.y);
			cloud5Speed = UnityEngine.Random.Range (0.5f, 2f);
		}
		else if (shopRTCloud5.anchoredPosition.x > cloudInitBounds) {
			shopRTCloud5.anchoredPosition = new Vector2(cloudOutOfBounds, shopRTCloud5.anchoredPosition.y);
			cloud5Speed = UnityEngine.Random.Range (0.5f, 2f);
		}

		if (shopRTCloud6.anchoredPosition.x < cloudOutOfBounds) {
			shopRTCloud6.anchoredPosition = new Vector2(cloudInitBounds, shopRTCloud6.anchoredPosition.y);
			cloud6Speed = UnityEngine.Random.Range (0.5f, 2f);
		}
		else if (shopRTCloud6.anchoredPosition.x > cloudInitBounds) {
			shopRTCloud6.anchoredPosition = new Vector2(cloudOutOfBounds, shopRTCloud6.anchoredPosition.y);
			cloud6Speed = UnityEngine.Random.Range (0.5f, 2f);
		}

		if (shopRTCloud7.anchoredPosition.x < cloudOutOfBounds) {
			shopRTCloud7.anchoredPosition = new Vector2(cloudInitBounds, shopRTCloud7.anchoredPosition.y);
			cloud7Speed = UnityEngine.Random.Range (0.5f, 2f);
		}
		else if (shopRTCloud7.anchoredPosition.x > cloudInitBounds) {
			shopRTCloud7.anchoredPosition = new Vector2(cloudOutOfBounds, shopRTCloud7.anchoredPosition.y);
			cloud7Speed = UnityEngine.Random.Range (0.5f, 2f);
		}

		if (shopRTCloud8.anchoredPosition.x < cloudOutOfBounds) {
			shopRTCloud8.anchoredPosition = new Vector2(cloudInitBounds, shopRTCloud8.anchoredPosition.y);
			cloud8Speed = UnityEngine.Random.Range (0.5f, 2f);
		}
		else if (shopRTCloud8.anchoredPosition.x > cloudInitBounds) {
			shopRTCloud8.anchoredPosition = new Vector2(cloudOutOfBounds, shopRTCloud8.anchoredPosition.y);
			cloud8Speed = UnityEngine.Random.Range (0.5f, 2f);
		}

		if (shopRTCloud9.anchoredPosition.x < cloudOutOfBounds) {
			shopRTCloud9.anchoredPosition = new Vector2(cloudInitBounds, shopRTCloud9.anchoredPosition.y);
			cloud9Speed = UnityEngine.Random.Range (0.5f, 2f);
		}
		else if (shopRTCloud9.anchoredPosition.x > cloudInitBounds) {
			shopRTCloud9.anchoredPosition = new Vector2(cloudOutOfBounds, shopRTCloud9.anchoredPosition.y);
			cloud9Speed = UnityEngine.Random.Range (0.5f, 2f);
		}
	}

	/// <summary>
	/// Collapses any expanded entries in the power-ups or single-use list. Other screens leave
	/// shopArray null and return at once.
	/// </summary>
	public static void ResetExpandedItems() {
		RectTransform[] shopArray = null;

		switch ( instance.currentUI ) {
			case UIGroup.shopPowerups:
				shopArray = instance.shopPowerupsItems;
				break;
			case UIGroup.shopSingleUse:
				shopArray = instance.shopSingleUseItems;
				break;
		}

		if ( shopArray == null ) {
			return;
		}

		bool wasOpened = false;

		// Once an expanded item is found, every later item is moved 110 units up over 0.1 s to
		// close the gap. The check comes before the current item's own test, so the expanded item
		// itself is not moved. Example with items 0 to 4 and item 2 open: items 3 and 4 move up
		// and the container shrinks by 110.
		for ( int i = 0; i < shopArray.Length; i++ ) {

			if ( wasOpened ) {
				// The coroutine is started on the instance because this method is static.
				instance.StartCoroutine(instance.MoveItem(shopArray [i], shopArray [i].anchoredPosition, new Vector2(shopArray [i].anchoredPosition.x, shopArray [i].anchoredPosition.y - -110), 0.1f) );
			}

			if ( shopArray[i].GetComponentInChildren<Toggle>().isOn ) {
				// The tag is changed before isOn is cleared, since clearing isOn raises the
				// toggle's value-changed event.
				shopArray [i].GetComponentInChildren<Toggle> ().tag = "ManualToggle";

				shopArray [i].GetComponentInChildren<Toggle> ().isOn = false;
				shopArray [i].GetComponentInChildren<Animator> ().SetTrigger ("Contract");
				// The parent container's height is reduced by the same 110 units that the item had
				// added.
				shopArray [i].transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2( shopArray [i].transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta.x,  shopArray [i].transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta.y - 110);

				wasOpened = true;
			}
		}
	}

    #endregion
}
