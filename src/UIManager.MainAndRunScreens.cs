/*
 * Runs the in-run friend-score panel, the death and revive screen with its timed bar, pause, the
 * pre-play countdown, the end-of-run results with one randomly chosen offer, the Facebook
 * leaderboard list and the main menu drawer. Static entry points act on the shared `instance`, so
 * these calls need it to be set. The coroutines "UpdateDistance", "HideFBSpot" and "HideSingleUse"
 * are started by string name so they can be stopped by the same string; renaming a method breaks
 * that pairing. Both revive paths call StopAllCoroutines, which also stops the friend panel's
 * coroutine, so they restart it from lastFriendScore. Shared state includes showImmediate,
 * lastCharIndex, secondsSkipped, loadingBarAnchoredPosition, drawerClosed and
 * drawerAnimationFinished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public partial class UIManager : MonoBehaviour {
    /// <summary>
    /// Shows the panel for the friend score to beat next. Any running UpdateDistance or HideFBSpot
    /// is stopped before a new UpdateDistance starts, so only one distance loop drives the panel at
    /// a time. flu must not be null.
    /// </summary>
    public static void ShowFacebookSpot(FacebookLeaderboardUser flu, bool showImmediate = false) {
        instance.fbspotGroup.SetActive(true);
        instance.showImmediate = showImmediate;

        // Random.Range with int arguments excludes the upper bound, so the pick is 0 to Length-1.
        // When showImmediate is true, lastCharIndex keeps its earlier value and the same character
        // comes back.
        if (!instance.showImmediate)
            instance.lastCharIndex = Random.Range(0, instance.fbspotCharacters.Length);

        instance.fbspotCharacters[instance.lastCharIndex].SetActive(true);

        instance.fbspotFriendName.text = flu.name;
        instance.fbspotRecord.text = Util.FormatScore(flu.GetScore(), true);

        // StopCoroutine with a string stops only coroutines started with the string overload,
        // which is how both of these are started in this class.
        instance.StopCoroutine("UpdateDistance");
        instance.StopCoroutine("HideFBSpot");

        // Kept so that Revive and ReviveAdComplete can restart UpdateDistance for the same target
        // after StopAllCoroutines.
        instance.lastFriendScore = flu.GetScore();
        instance.StartCoroutine("UpdateDistance", flu.GetScore());

        // Real friends get their photo through SetPhoto. Fake entries use their own pictureSprite
        // and also show the trumpet image.
        if (!flu.fake) {
            instance.lastFriendIsFake = false;
            flu.SetPhoto(instance.fbspotImageFriend);
            instance.fbspotImageTrumpet.enabled = false;
        }
        else {
            instance.lastFriendIsFake = true;
            instance.fbspotImageFriend.sprite = flu.pictureSprite;
            instance.fbspotImageFriend.enabled = true;
            instance.fbspotImageTrumpet.enabled = true;
        }
    }

    /// <summary>
    /// Polls every 0.3 s and shows how far the player is behind record. For example, with record
    /// 500 and singleScore 320, it shows the formatted 180. The loop uses &lt;=, so it ends only
    /// when the score is strictly above record. In immediate mode the loop is skipped and the
    /// overtake display runs at once.
    /// </summary>
    IEnumerator UpdateDistance(float record) {
        if(!showImmediate)
        {
            while (GameManager.SharedInstance().singleScore <= record) {
                instance.fbspotDistance.text = Util.FormatScore(record - GameManager.SharedInstance().singleScore, true);
                yield return new WaitForSeconds(0.3f);
            }
        }
        // Immediate mode is cleared only once the score has actually reached the record. Below the
        // record it stays set, so the auto-hide further down is not scheduled.
        if (GameManager.SharedInstance().singleScore >= record)
        {
            showImmediate = false;
        }
        // The overtake celebration is the localized text, the "Confetti" trigger on the panel's
        // Animator, the trumpet clip and a stat increment.
        instance.fbspotDistance.text = I2.Loc.ScriptLocalization.Get("UI/T_OVERTAKE");
        instance.fbspotGroup.GetComponent<Animator>().SetTrigger("Confetti");
        AudioManager.Instance.PlayClip(AudioManager.Instance.UITrumpet, false, AudioManager.soundType.SFX, true);

        // Overtakes are counted under separate stats for fake and real friends, using the flag
        // saved by ShowFacebookSpot.
        if (instance.lastFriendIsFake)
            GameManager.SharedInstance().collectableManager.AddValue(CollectableManager.statType.OVERTAKE_FAKE_SCORE, 1);
        else
            GameManager.SharedInstance().collectableManager.AddValue(CollectableManager.statType.OVERTAKE_FRIEND_SCORE, 1);
        // Started by name so HideFacebookSpot and ShowFacebookSpot can cancel it during its 1.5 s
        // wait.
        if (!showImmediate)
        {
            StartCoroutine("HideFBSpot", 1.5f);
        }
    }

    /// <summary>
    /// Raises the confetti particle by 1 world unit on Y. restorePositionBoost lowers it by the
    /// same amount, so the two must be called in pairs or the offset builds up.
    /// </summary>
    public static void changePositionBoost()
    {
        GameManager.SharedInstance().SmoothCamera.particleRef.confeti.transform.position = new Vector3(GameManager.SharedInstance().SmoothCamera.particleRef.confeti.transform.position.x, GameManager.SharedInstance().SmoothCamera.particleRef.confeti.transform.position.y + 1f, GameManager.SharedInstance().SmoothCamera.particleRef.confeti.transform.position.z);

    }

    public static void restorePositionBoost()
    {
        GameManager.SharedInstance().SmoothCamera.particleRef.confeti.transform.position = new Vector3(GameManager.SharedInstance().SmoothCamera.particleRef.confeti.transform.position.x, GameManager.SharedInstance().SmoothCamera.particleRef.confeti.transform.position.y - 1f, GameManager.SharedInstance().SmoothCamera.particleRef.confeti.transform.position.z);
    }

    /// <summary>
    /// Shows or hides every character and the texts without touching the group's active state or
    /// the text contents. With true, all characters are activated, not just lastCharIndex.
    /// </summary>
    public static void ToggleFacebookSpot(bool toggle) {
        for (int i = 0; i < instance.fbspotCharacters.Length; i++) {
            instance.fbspotCharacters[i].SetActive(toggle);
        }

        instance.fbspotImageFriend.enabled = toggle;
        instance.fbspotImageTrumpet.enabled = toggle;

        instance.fbspotFriendName.enabled = toggle;
        instance.fbspotRecord.enabled = toggle;
        instance.fbspotDistance.enabled = toggle;
    }

    /// <summary>
    /// Waits the given seconds, then hides the panel. It is launched by name from UpdateDistance.
    /// </summary>
    IEnumerator HideFBSpot(float seconds) {
        yield return new WaitForSeconds(seconds);
        HideFacebookSpot();
    }

    /// <summary>
    /// Both coroutines are stopped first so a pending distance update or delayed hide cannot act on
    /// the cleared panel. The texts and the friend sprite are then emptied.
    /// </summary>
    public static void HideFacebookSpot() {
        instance.StopCoroutine("UpdateDistance");
        instance.StopCoroutine("HideFBSpot");
        instance.fbspotGroup.SetActive(false);
        for (int i = 0; i < instance.fbspotCharacters.Length; i++) {
            instance.fbspotCharacters[i].SetActive(false);
        }

        instance.fbspotFriendName.text = string.Empty;
        instance.fbspotRecord.text = string.Empty;
        instance.fbspotDistance.text = string.Empty;
        instance.fbspotImageFriend.sprite = null;

        instance.fbspotImageFriend.enabled = false;
    }

    /// <summary>
    /// activeSelf reports the group's own flag, so it can be true while a parent object is
    /// inactive.
    /// </summary>
    public static bool IsFacebookSpotActive() {
        return instance.fbspotGroup.activeSelf;
    }

    /// <summary>
    /// Chooses the revive-button layout. A video revive is offered only when revivePrice is 1 and
    /// AdManager reports a revive video ready. In that case the diamond button moves to x -170 and
    /// narrows to 270 to share the row. Otherwise it is centred at x 0 with width 370, and the
    /// video button is hidden.
    /// </summary>
    void ShowDead(int revivePrice) {
        currentUI = UIGroup.dead;

        HideInGame();

        groupDead.SetActive(true);

        if(revivePrice == 1 && AdManager.Instance != null && AdManager.Instance.IsVideoAvalaible(AdManager.VideoRewardSource.revive))
        {
            deadButtonReviveDiamond.anchoredPosition = new Vector2(-170, deadButtonReviveDiamond.anchoredPosition.y);
            deadButtonReviveDiamond.sizeDelta = new Vector2(270, deadButtonReviveDiamond.sizeDelta.y);
            deadButtonReviveVideo.gameObject.SetActive(true);
        }
        else
        {
            deadButtonReviveDiamond.anchoredPosition = new Vector2(0, deadButtonReviveDiamond.anchoredPosition.y);
            deadButtonReviveDiamond.sizeDelta = new Vector2(370, deadButtonReviveDiamond.sizeDelta.y);
            deadButtonReviveVideo.gameObject.SetActive(false);
        }
    }

    internal void HideDead() {
        groupDead.SetActive(false);
    }

    /// <summary>
    /// Order matters: the layout is set first, then the diamond count, the "x" cost label and the
    /// shop's revive price. The black bar is placed at x 425 and animated toward zero over
    /// timeToRevive. Its start position is saved so the revive paths can put it back.
    /// </summary>
    public static void ShowDead(int totalDiamonds, int revivePrice) {
        instance.ShowDead(revivePrice);
        UpdateDiamondInventory(totalDiamonds);

		instance.deadTextReviveCost.text = "x" + revivePrice.ToString();
		ShopManager.instance.reviveDiamondsPrice.value = revivePrice;

		instance.deadLoadingBlackBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(425, 0);
		instance.loadingBarAnchoredPosition = instance.deadLoadingBlackBar.GetComponent<RectTransform>().anchoredPosition;
		instance.StartCoroutine(instance.LoadingBarProgress (instance.deadLoadingBlackBar.GetComponent<RectTransform>().anchoredPosition, Vector3.zero, GameManager.SharedInstance().timeToRevive));
	}

	/// <summary>
	/// Progress is (elapsed + secondsSkipped) / overTime. For example, with overTime 5, 2 s elapsed
	/// and 1 s skipped, t = 0.6, so the bar is 40% of the way from 425, at x 170. When time runs
	/// out, the bar snaps back to source, not to target.
	/// </summary>
	IEnumerator LoadingBarProgress (Vector3 source, Vector3 target, float overTime) {
		float startTime = Time.time;
        // secondsSkipped moves the bar ahead as if that much time had already passed; each bar
        // starts unskipped.
        secondsSkipped = 0;
        while (Time.time + secondsSkipped < startTime + overTime) {
            deadLoadingBlackBar.GetComponent<RectTransform>().anchoredPosition = Vector3.Lerp (source, target, (Time.time - startTime + secondsSkipped) / overTime);
			yield return null;
		}
        deadLoadingBlackBar.GetComponent<RectTransform>().anchoredPosition = source;
	}

    /// <summary>
    /// Advancing secondsSkipped and curTimeToRevive together keeps the bar and GameManager's revive
    /// timer in step. Changing only one would make them drift apart.
    /// </summary>
    public void SkipReviveBar()
    {
        // A tap on the dead screen moves the bar and the revive timer one second ahead.
        secondsSkipped += 1f;
        GameManager.SharedInstance().curTimeToRevive -= 1f;
    }

	/// <summary>
	/// StopAllCoroutines ends every coroutine on this component, including the revive bar,
	/// HideSingleUse and UpdateDistance. The friend panel's loop is therefore restarted right
	/// after.
	/// </summary>
	public void Revive() {
		StopAllCoroutines();

        if (IsFacebookSpotActive())
            instance.StartCoroutine("UpdateDistance", lastFriendScore);

		instance.deadLoadingBlackBar.GetComponent<RectTransform> ().anchoredPosition = instance.loadingBarAnchoredPosition;

		// The revive goes ahead only when Spend returns true. It records a resurrection, uses up
		// one diamond revive, swaps the dead screen for the in-game UI, and then GameManager
		// revives the run.
		if(ShopManager.instance.reviveDiamondsPrice.Spend()) {
			GameManager.SharedInstance().collectableManager.AddValue(CollectableManager.statType.RESURRECTIONS, 1);
			GameManager.SharedInstance().currentDiamondRevivesLeft--;
			HideSingleUseImmediate(true);
			HideDead();
			ShowInGame();
			GameManager.SharedInstance().ReviveGame();
		}
	}

    /// <summary>
    /// Halts the bar and clears decreaseReviveTime, which ResetReviveBar later sets back to true.
    /// The loading overlay shown here is hidden again by ReviveAdComplete.
    /// </summary>
    public void ReviveAd()
    {
        StopAllCoroutines();
        GameManager.SharedInstance ().decreaseReviveTime = false;
        deadGroupLoadingAd.SetActive(true);
        AdManager.Instance.ShowRewardVideo(AdManager.VideoRewardSource.revive);
    }

    /// <summary>
    /// Does the same bookkeeping as Revive without spending diamonds. It also zeroes
    /// singleUseMenuTimeLeft, resets the active minigame's animation controller, and then pauses
    /// and resumes so the normal countdown plays.
    /// </summary>
    public void ReviveAdComplete()
    {
        StopAllCoroutines();

        if (IsFacebookSpotActive())
            StartCoroutine("UpdateDistance", lastFriendScore);

        deadLoadingBlackBar.GetComponent<RectTransform>().anchoredPosition = loadingBarAnchoredPosition;
        deadGroupLoadingAd.SetActive(false);
        GameManager.SharedInstance().collectableManager.AddValue(CollectableManager.statType.RESURRECTIONS, 1);
        GameManager.SharedInstance().currentDiamondRevivesLeft--;
        HideSingleUseImmediate(true);
        HideDead();
        ShowInGame();
        singleUseMenuTimeLeft = 0;
        GameManager.SharedInstance().ReviveGame();

        // Only three minigame types have a controller reset. Any other value resets nothing.
        switch(GameManager.SharedInstance().currentMinigameType)
        {
            case GameManager.minigameType.MINIGAME01:
                MG01AnimController.Reset(true);
                break;
            case GameManager.minigameType.MINIGAME02:
                MG02AnimController.Reset(true);
                break;
            case GameManager.minigameType.MINIGAME04:
                MG04AnimController.Reset(true, true);
                break;
        }

        // PauseGame followed by Resume reuses the pause exit path: ResumeGame, hiding pause,
        // showing in-game, re-showing active power-ups and starting the countdown. The resume
        // flags are set before Resume so they are in place when ResumeGame runs.
        GameManager.SharedInstance().PauseGame(true);
        GameManager.SharedInstance().swimAfterResume = true;
        GameManager.SharedInstance().runAfterResume = false;
        Resume();

        GameManager.SharedInstance().SmoothCamera.lookAt = false;
        GameManager.SharedInstance().SmoothCamera.stop = false;
        GameManager.SharedInstance().SmoothCamera.mTransform.localEulerAngles = new Vector3(4, 0, 0);
        StartCoroutine(GameManager.SharedInstance().SmoothCamera.SetAnimatorState("IDLE", GameManager.SharedInstance().pauseCount, true));
        // The cast assumes SmoothCamera.mode has the same underlying values as minigameType.
        GameManager.SharedInstance().SmoothCamera.SetMode((SmoothCamera.mode)GameManager.SharedInstance().currentMinigameType);
    }

    public static void UpdateDiamondInventory(int totalDiamonds) {
        instance.deadTextDiamondInventory.text = Util.FormatDiamonds(totalDiamonds);
    }

    /// <summary>
    /// Re-enters the dead state without calling ShowDead. It hides the shop and the ad overlay,
    /// refreshes the diamond count and refills GameManager's revive timer. For example, with
    /// timeToRevive 5, HideSingleUse fires at 5.5 s and the bar runs for 7 s. The bar starts from
    /// wherever it currently is, and that spot becomes the new restore point.
    /// </summary>
    public static void ResetReviveBar() {
        instance.currentUI = UIGroup.dead;

        instance.groupShopCommon.SetActive(false);
        instance.deadGroupLoadingAd.SetActive(false);

        UpdateDiamondInventory(GameManager.SharedInstance().TotalDiamonds);

        GameManager.SharedInstance().curTimeToRevive = GameManager.SharedInstance().timeToRevive;
        GameManager.SharedInstance().decreaseReviveTime = true;

        instance.HideSingleUseImmediate(false);

        ShowSingleUse(false, 0);

        instance.StartCoroutine("HideSingleUse", GameManager.SharedInstance().timeToRevive + 0.5f);

        instance.loadingBarAnchoredPosition = instance.deadLoadingBlackBar.GetComponent<RectTransform>().anchoredPosition;
        instance.StartCoroutine(instance.LoadingBarProgress(instance.deadLoadingBlackBar.GetComponent<RectTransform>().anchoredPosition, Vector3.zero, GameManager.SharedInstance().timeToRevive + 2f));
    }

    /// <summary>
    /// Static wrapper so callers without a reference can open the pause screen.
    /// </summary>
    public static void ShowPauseScreen() {
        instance.ShowPause();
    }

    /// <summary>
    /// Does nothing unless the game state is PLAYING. That excludes the countdown, because only
    /// HideCountdown sets PLAYING.
    /// </summary>
    public void ShowPause() {
        if (GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING)
            return;

        currentUI = UIGroup.pause;

        GameManager.SharedInstance().PauseGame(true);

        instance.HideInGame();
        instance.groupSingleUse.SetActive(false);
        // Only power-up statuses flagged isActive are hidden, and Resume re-shows the same set.
        for (int i = 0; i < instance.inGamePowerupStatuses.Length; i++) {
            if(instance.inGamePowerupStatuses[i].isActive)
                instance.inGamePowerupStatuses[i].Show(false);
        }
        instance.groupPause.SetActive(true);

        UpdateMusicSprites();

        // Fills up to three mission slots. A slot gets null when the list is null or too short.
        // For example, a list of 2 gives mission, mission, null.
        SetPauseMissions(GameManager.SharedInstance().collectableManager.activeMissionList != null && GameManager.SharedInstance().collectableManager.activeMissionList.Count > 0 ? GameManager.SharedInstance().collectableManager.activeMissionList[0] : null, GameManager.SharedInstance().collectableManager.activeMissionList != null && GameManager.SharedInstance().collectableManager.activeMissionList.Count > 1 ? GameManager.SharedInstance().collectableManager.activeMissionList[1] : null, GameManager.SharedInstance().collectableManager.activeMissionList != null && GameManager.SharedInstance().collectableManager.activeMissionList.Count > 2 ? GameManager.SharedInstance().collectableManager.activeMissionList[2] : null);
	}

	/// <summary>
	/// Also closes the settings options through SettingsManager whenever pause is hidden.
	/// </summary>
	void HidePause() {
		groupPause.SetActive(false);
        SettingsManager.instance.ExitOptions();
    }

	/// <summary>
	/// Flips the music flag and redraws the toggle sprites.
	/// </summary>
	public void ActivateOrDeactivateMusic() {
        SettingsManager.instance.SetMusic(!SettingsManager.instance.isMusicActive);
        UpdateMusicSprites();
    }

	/// <summary>
	/// Flips the sound-effects flag and redraws the toggle sprites.
	/// </summary>
	public void ActivateOrDeactivateFx() {
        SettingsManager.instance.SetSFX(!SettingsManager.instance.isSFXActive);
        UpdateMusicSprites();
    }

	public void Resume() {
		StartCoroutine(GameManager.SharedInstance().ResumeGame(false));
		HidePause();
		ShowInGame();
		for (int i = 0; i < instance.inGamePowerupStatuses.Length; i++) {
			if(instance.inGamePowerupStatuses[i].isActive)
				instance.inGamePowerupStatuses[i].Show(true);
		}
		ShowCountdown ();
	}
		
	/// <summary>
	/// Every single-use item is hidden before ResetGame(true, current minigame). Pause and results
	/// are then hidden, which also deletes the results chicken, and play restarts with the
	/// countdown.
	/// </summary>
	public void Restart() {
		for (int i = 0; i < instance.inGameSingleUseItems.Length; i++) {
			instance.inGameSingleUseItems [i].gameObject.SetActive (false);
		}

        GameManager.SharedInstance().ResetGame(true, GameManager.SharedInstance().currentMinigameType);
		HidePause();
		HideEndLevel();
		ShowInGame();
		ShowCountdown ();
	}

	/// <summary>
	/// Resets the game with false. When skipIntro is set, it goes straight to the in-game UI
	/// without a countdown; otherwise it shows the main menu.
	/// </summary>
	public void Exit() {
		GameManager.SharedInstance().ResetGame(false, GameManager.SharedInstance().currentMinigameType);
		HidePause();
		HideEndLevel();

        if (GameManager.SharedInstance().skipIntro) {
			ShowInGame();
		} else {
			HideInGame();
			ShowMain();
		}
	}

	public static void SetPauseMissions(Collectable mission1, Collectable mission2, Collectable mission3) {
		instance.pauseMission1.FillData (mission1);
		instance.pauseMission2.FillData (mission2);
		instance.pauseMission3.FillData (mission3);
	}

	void ShowCountdown() {
		groupCountdown.SetActive(true);
	}

	/// <summary>
	/// Setting PLAYING here is what lets ShowPause work again after a countdown.
	/// </summary>
	void HideCountdown() {
		groupCountdown.SetActive(false);
		GameManager.SharedInstance().currentGameState = GameManager.gameState.PLAYING;
	}

	/// <summary>
	/// Hides the countdown without changing the game state, unlike HideCountdown.
	/// </summary>
	public static void HideCountdownTimer() {
		instance.groupCountdown.SetActive(false);
	}

	/// <summary>
	/// Sets the number and starts ChangeScale on the text from Vector3.one to zero over 0.5 s.
	/// </summary>
	public static void UpdateCountdown(int curCount) {
		instance.countdownTextCountdown.text = curCount.ToString();
		instance.StartCoroutine (instance.ChangeScale (instance.countdownTextCountdown.transform, Vector3.one, new Vector3 (0, 0, 0), 0.5f));
	}

	/// <summary>
	/// The currentUI check makes repeat calls do nothing until another screen changes currentUI. In
	/// practice mode, the shown record is the current minigame's own maximum instead of MaxScore.
	/// </summary>
	void ShowEndLevel() {
        if (currentUI == UIGroup.endLevel)
            return;

        currentUI = UIGroup.endLevel;
		HideInGame();
		HideDead();
		groupEndLevel.SetActive(true);

        if (tutorialShopShowing)
            ShowTutorialShop();

        ShopManager.instance.InstantiateCameraChicken();
        ShopManager.instance.ResetChickenAnim();

        float maxScore = GameManager.SharedInstance().MaxScore;

        if (GameManager.SharedInstance().practiceMode) {
            switch (GameManager.SharedInstance().currentMinigameType) {
                case GameManager.minigameType.MINIGAME01:
                    maxScore = GameManager.SharedInstance().MaxScoreMG1;
                    break;
                case GameManager.minigameType.MINIGAME02:
                    maxScore = GameManager.SharedInstance().MaxScoreMG2;
                    break;
                case GameManager.minigameType.MINIGAME04:
                    maxScore = GameManager.SharedInstance().MaxScoreMG4;
                    break;
            }
        }

        instance.endlevelTextRecord.text = I2.Loc.ScriptLocalization.Get("UI/T_RECORD") + Util.FormatScore(maxScore, true);
		instance.endlevelTextScore.text = Util.FormatScore(GameManager.SharedInstance().singleScore, true);

        UpdateBuyableThings();

        // Offer candidates are only what the player does not own yet: super powers and worlds.
        List<ShopManager.superPower> superPowersAvailables = new List<ShopManager.superPower>();

        if(!GameManager.SharedInstance().HasMidas)
            superPowersAvailables.Add(ShopManager.superPower.MIDAS);

        if (!GameManager.SharedInstance().HasMedallion)
            superPowersAvailables.Add(ShopManager.superPower.MEDALLION);

        if(!GameManager.SharedInstance().HasNoAds)
            superPowersAvailables.Add(ShopManager.superPower.NOADS);

        if (!GameManager.SharedInstance().HasPractice)
            superPowersAvailables.Add(ShopManager.superPower.PRACTICE);
        
        List<AmbientManager.world> worldAvailables = new List<AmbientManager.world>();

        if (!GameManager.SharedInstance().HasLondon)
            worldAvailables.Add(AmbientManager.world.London);

        if (!GameManager.SharedInstance().HasTokyo)
            worldAvailables.Add(AmbientManager.world.Tokyo);

        if (!GameManager.SharedInstance().HasMoscow)
            worldAvailables.Add(AmbientManager.world.Moscow);


        // The pick is 0 to 6. 0 shows the no-offer panel, 1 the offer panel and 2 the world panel,
        // each only if there are candidates and no new-record UI was shown. Anything else shows
        // the share panel. For example, random 1 with every super power owned falls through to
        // share.
        int random = Random.Range(0, 7);
        if(random == 0 && superPowersAvailables.Count > 0 && !GameManager.SharedInstance().newRecordUIShown)
        {
            // NOOFFERS
            if (!GameManager.SharedInstance().HasUnlockWorlds)
                superPowersAvailables.Add(ShopManager.superPower.UNLOCKWORLDS);

            endLevelGroupNoOffer.SetActive(true);
            endLevelGroupNoOffer.GetComponent<ShopOffer>().FillDataSuperPower(superPowersAvailables[Random.Range(0, superPowersAvailables.Count)], false);
        }
        else if(random == 1 && superPowersAvailables.Count > 0 && !GameManager.SharedInstance().newRecordUIShown)
        {
            endLevelGroupOffer.SetActive(true);
            endLevelGroupOffer.GetComponent<ShopOffer>().FillDataSuperPower(superPowersAvailables[Random.Range(0, superPowersAvailables.Count)], true);
        }
        else if (random == 2 && worldAvailables.Count > 0 && !GameManager.SharedInstance().newRecordUIShown)
        {
            // WORLD
            endLevelGroupWorld.SetActive(true);
            endLevelGroupWorld.GetComponent<ShopOffer>().FillDataAmbient(worldAvailables[Random.Range(0, worldAvailables.Count)]);
        }
        else
        {
            endLevelGroupShare.SetActive(true);

            // The share image matches the minigame. Other minigame types keep whatever sprite was
            // there before.
            switch (GameManager.SharedInstance().currentMinigameType)
            {
                case GameManager.minigameType.MINIGAME01:
                    endLevelImageShare.sprite = spriteShareRun;
                    break;
                case GameManager.minigameType.MINIGAME02:
                    endLevelImageShare.sprite = spriteShareBike;
                    break;
                case GameManager.minigameType.MINIGAME04:
                    endLevelImageShare.sprite = spriteShareSwim;
                    break;
            }
        }

        // An interstitial is requested after the results unless hookCoinCompleted is set or there
        // is no AdManager.
        if (!hookCoinCompleted && AdManager.Instance != null) {
            AdManager.Instance.ShowInterstitial();
        }
    }

    /// <summary>
    /// All four sub-panels are turned off so the next ShowEndLevel shows only the one it picks. The
    /// camera chicken created in ShowEndLevel is deleted here.
    /// </summary>
    void HideEndLevel() {
        endLevelGroupShare.SetActive(false);
        endLevelGroupOffer.SetActive(false);
        endLevelGroupNoOffer.SetActive(false);
        endLevelGroupWorld.SetActive(false);

        groupEndLevel.SetActive(false);

        ShopManager.instance.DeleteCameraChicken();
    }

    /// <summary>
    /// Completed missions are shown first, before the results screen. The shop tutorial due since
    /// the tutorial's end comes up with these results.
    /// </summary>
    public static void ShowEndLevelStatic() {
        // The flag is cleared before activation, so the shop tutorial is activated once.
        if(GameManager.SharedInstance().tutorialManager.shopTutorialDue) {
            GameManager.SharedInstance().tutorialManager.shopTutorialDue = false;
            ActivateTutorialShop();
        }
        if(GameManager.SharedInstance().collectableManager.AreThereCompletedMissions()) {
            instance.ShowMissions(true);
        }
        else {
            instance.ShowEndLevel();
        }
    }

    /// <summary>
    /// After a purchase, the offer panels are swapped for the share panel with the same
    /// per-minigame sprite that ShowEndLevel uses.
    /// </summary>
    public static void EndLevelOfferBought()
    {
        instance.endLevelGroupShare.SetActive(true);
        instance.endLevelGroupOffer.SetActive(false);
        instance.endLevelGroupNoOffer.SetActive(false);
        instance.endLevelGroupWorld.SetActive(false);

        switch (GameManager.SharedInstance().currentMinigameType)
        {
            case GameManager.minigameType.MINIGAME01:
                instance.endLevelImageShare.sprite = instance.spriteShareRun;
                break;
            case GameManager.minigameType.MINIGAME02:
                instance.endLevelImageShare.sprite = instance.spriteShareBike;
                break;
            case GameManager.minigameType.MINIGAME04:
                instance.endLevelImageShare.sprite = instance.spriteShareSwim;
                break;
        }
    }

    /// <summary>
    /// Looping by index over GetChild works because Destroy is deferred until the end of the frame,
    /// so childCount does not shrink during the loop.
    /// </summary>
    public static void EndLevelConnectingToFB() {
        for (int i = 0; i < instance.endLevelScrollFB.transform.childCount; i++)
            Destroy(instance.endLevelScrollFB.transform.GetChild(i).gameObject);

        GameObject connectingRow = (GameObject)Instantiate(instance.endLevelWrapperConnecting);
        // SetParent keeps the world transform by default, so position and scale are reset
        // afterwards to sit at the list's origin at 1:1 scale.
        connectingRow.GetComponent<RectTransform>().SetParent(instance.endLevelScrollFB.transform);
        connectingRow.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        connectingRow.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
	}

    /// <summary>
    /// Rebuilds the leaderboard list. Fake entries and entries with no positive score get no row.
    /// </summary>
    public static void EndLevelFillFacebookFriends(List<string> friends) {
        for (int i = 0; i < instance.endLevelScrollFB.transform.childCount; i++)
            Destroy(instance.endLevelScrollFB.transform.GetChild(i).gameObject);

        int myPosition = 0;

        for (int i = 0; i < friends.Count; i++) {
            FacebookLeaderboardUser user = FacebookManager.GetLeaderboardUser(friends[i]);

            if (user.fake)
                continue;

            if (user.GetScore() <= 0)
                continue;

            GameObject friendGroup = (GameObject)Instantiate(instance.endLevelWrapperFriend);
            friendGroup.GetComponent<RectTransform>().SetParent(instance.endLevelScrollFB.transform);
            // Rows are spaced 90 units apart by index in friends. For example, index 3 sits at y
            // -270.
            friendGroup.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (90 * i) * -1);
            friendGroup.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            friendGroup.GetComponent<FacebookFriendUI>().Set(user.pictureUrl, user.name, Util.FormatScore(user.GetScore(), true));
            user.SetPhoto(friendGroup.GetComponent<FacebookFriendUI>().friendImage);

            if (user.myself)
                myPosition = i;
        }

        GameObject inviteGroup = (GameObject)Instantiate(instance.endLevelWrapperInviteFriends);
        inviteGroup.GetComponent<RectTransform>().SetParent(instance.endLevelScrollFB.transform);
        // The invite row goes 20 units below the last possible row slot, and the content height
        // (90 per friend plus 130) leaves room for it.
        inviteGroup.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, ((90 * friends.Count) * -1) - 20);
        inviteGroup.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);

        instance.endLevelScrollFB.GetComponent<RectTransform>().sizeDelta = new Vector2(instance.endLevelScrollFB.GetComponent<RectTransform>().sizeDelta.x, 90 * friends.Count + 130);
        // Scrolls toward the player's own row: value = 1 - (myPosition - 1) / (Count - 1.56). For
        // example, 10 friends with myPosition 4 gives 1 - 3/8.44, about 0.645.
        instance.endLevelFriendsScrollbar.value = 1 - ((1f / (friends.Count - (3f - 1.44f))) * (myPosition - 1));
	}

    public void InviteFriends() {
        // Sends a friend-selector request aimed at people who do not use the app yet, with
        // localized title and text and "{}" as the data payload.
        FacebookManager.Instance.CallAppRequestAsFriendSelector(I2.Loc.ScriptLocalization.Get("UI/T_INVITEFRIENDS_TITLE"), I2.Loc.ScriptLocalization.Get("UI/T_INVITEFRIENDS_DESC"), FacebookManager.AppRequestTarget.APP_NON_USERS, "{}", string.Empty);
    }

    public void FacebookShare() {
        // Shares a feed image built from the current minigame and this run's score.
        FacebookManager.Instance.FeedShareImage(GameManager.SharedInstance().currentMinigameType, GameManager.SharedInstance().singleScore);
    }

    /// <summary>
    /// The arrow is first reset to rotation 0 and y 80, then overridden by drawerClosed. Closed
    /// puts the drawer at -510 and the arrow at -360° and y 85; open puts the drawer at 0 and the
    /// arrow at 180° and y 585. Offsets are multiplied by the canvas scaleFactor. For example, at
    /// scaleFactor 2 the closed drawer sits at y -1020.
    /// </summary>
    public void ShowMain() {
        currentUI = UIGroup.main;
        groupMain.SetActive(true);

        ChangeColorMainBubble ();
        mainButtonArrowDrawer.transform.rotation = Quaternion.Euler(0, 0, 0);
        mainButtonArrowDrawer.transform.position = new Vector3(mainButtonArrowDrawer.transform.position.x, 80 * canvasUI.scaleFactor, mainButtonArrowDrawer.transform.position.z);

        Vector3 pos = mainImageDrawer.transform.position;
        Vector3 pos2 = mainButtonArrowDrawer.transform.position;

        if (drawerClosed)
        {
            instance.mainImageDrawer.transform.position = new Vector3(pos.x, -510 * canvasUI.scaleFactor, pos.z);
            instance.mainButtonArrowDrawer.transform.rotation = Quaternion.Euler(0, 0, -360);
            instance.mainButtonArrowDrawer.transform.position = new Vector3(pos2.x, 85 * canvasUI.scaleFactor, pos2.z);
        }
        else
        {
            instance.mainImageDrawer.transform.position = new Vector3(pos.x, 0, pos.z);
            instance.mainButtonArrowDrawer.transform.rotation = Quaternion.Euler(0, 0, 180);
            instance.mainButtonArrowDrawer.transform.position = new Vector3(pos2.x, 585 * canvasUI.scaleFactor, pos2.z);
        }

        CheckFreeCoinsOptions();

        mainTextVideoDiamonds.text = Util.FormatLocalizedNumber(ShopManager.instance.GetDiamondsAmountVideo());

        // Players with no distance travelled see neither the drawer nor the video-diamonds button.
        if (GameManager.SharedInstance().totalDistanceTraveled <= 0) {
            instance.mainImageDrawer.gameObject.SetActive(false);
            instance.mainButtonVideoDiamonds.SetActive(false);
        }
        else
            instance.mainImageDrawer.gameObject.SetActive(true);

        UpdateBuyableThings();

        // The menu ad is skipped when FirstOpeningAd returns true or there is no AdManager.
        if (AdManager.Instance && !AdManager.Instance.FirstOpeningAd()) {
            AdManager.Instance.ShowMenuAd();
        }

        DailyGiftCheck();
    }

    internal void HideMain() {
        groupMain.SetActive(false);
    }

	/// <summary>
	/// Leaves the menu for the in-game UI and stops the warm-up in GameManager.
	/// </summary>
	public void Play() {
		HideMain();
		ShowInGame();
		GameManager.SharedInstance().StopWarmUp();
	}

	/// <summary>
	/// Taps are ignored until MoveDrawer has finished. drawerClosed flips at once, so ShowMain
	/// called mid-animation lays out the new state. The 0.16 s targets match the positions ShowMain
	/// uses.
	/// </summary>
	public void OpenOrCloseDrawer() {
		if (!drawerAnimationFinished)
			return;

		Vector3 pos = mainImageDrawer.transform.position;
		Vector3 pos2 = mainButtonArrowDrawer.transform.position;
		Quaternion rotation = mainButtonArrowDrawer.transform.rotation;
		drawerAnimationFinished = false;

		if(drawerClosed) {
            StartCoroutine(MoveDrawer(pos, new Vector3(pos.x, 0, pos.z), 0.16f));
            StartCoroutine(RotateArrowDrawer(rotation, Quaternion.Euler(0, 0, 180), 0.16f));
            StartCoroutine (MoveArrowDrawer (pos2, new Vector3(pos2.x, 585 * canvasUI.scaleFactor, pos2.z), 0.16f));
        }
        else {
            StartCoroutine(MoveDrawer (pos, new Vector3(pos.x, -510 * canvasUI.scaleFactor, pos.z), 0.16f));
            StartCoroutine(RotateArrowDrawer(rotation, Quaternion.Euler(0, 0, -360), 0.16f));
            StartCoroutine (MoveArrowDrawer (pos2, new Vector3(pos2.x, 85 * canvasUI.scaleFactor, pos2.z), 0.16f));
        }

		drawerClosed = !drawerClosed;
	}

	public void ChangeColorMainBubble () {
        // The Moscow world gets its own bubble colour with white text. Every other world gets a
        // white bubble with black text.
        if (AmbientManager.Instance.currentWorld == AmbientManager.world.Moscow)
        {
            mainImageBubble.color = mainImageBubbleColorMoscow;
            mainTextBubble.color = Color.white;
        }
        else
        {
            mainImageBubble.color = Color.white;
            mainTextBubble.color = Color.black;
        }
	}

	/// <summary>
	/// Ends by snapping to the exact target. This is the only place drawerAnimationFinished is set
	/// back to true, so if the coroutine is stopped early, OpenOrCloseDrawer keeps returning early.
	/// </summary>
	IEnumerator MoveDrawer (Vector3 source, Vector3 target, float overTime) {
		float startTime = Time.time;
		while (Time.time < startTime + overTime) {
			instance.mainImageDrawer.transform.position = Vector3.Lerp (source, target, (Time.time - startTime) / overTime);
			yield return null;
		}
		instance.mainImageDrawer.transform.position = target;
		drawerAnimationFinished = true;
    }

    /// <summary>
    /// Quaternion.Lerp takes the shorter arc between the two rotations, and the final assignment
    /// snaps the arrow exactly onto the target.
    /// </summary>
    IEnumerator RotateArrowDrawer(Quaternion source, Quaternion target, float overTime) {
		float startTime = Time.time;
		while (Time.time < startTime + overTime) {
			instance.mainButtonArrowDrawer.transform.rotation = Quaternion.Lerp (source, target, (Time.time - startTime) / overTime);
			yield return null;
		}
		instance.mainButtonArrowDrawer.transform.rotation = target;
	}
}
