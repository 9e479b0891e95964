using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs the game: the warm-up on the menu, the start of a run, pause and countdown, death and
/// revive, the end of a run, the minigame sequence and its switches, speed, powerups, the wallet,
/// worlds and records. Every other manager is reached through it.
/// </summary>
public class GameManager : MonoBehaviour {

	/// <summary>
	/// The numbers are cast to SmoothCamera.mode and saved as int, so MINIGAME01..04 must stay 0..3.
	/// </summary>
	public enum minigameType {
		MINIGAME01 = 0,
		MINIGAME02 = 1,
		MINIGAME03 = 2,
		MINIGAME04 = 3,
		RANDOM = 4
	}

	public enum gameState {
		MENU,
		WARMUP,
		PLAYING,
		PAUSED,
		DEAD,
		HOOK,
		CHANGING_WORLD
	}

	static GameManager instance;

	// Managers and objects of the scene
	public LevelManager levelManager;
	public PoolManager poolManager;
	public PoolManager poolManagerItems;
	public TutorialManager tutorialManager;
	public CollectableManager collectableManager;
	public Minigame01Manager minigame01Manager;
	public Minigame02Manager minigame02Manager;
	public Minigame03Manager minigame03Manager;
	public Minigame04Manager minigame04Manager;
	public SmoothCamera SmoothCamera;
	public CoinPath coinPath;
	public Magnet magnet;
	public HookManager hookManager;
	public Transform ambient;
	[HideInInspector]
	public MinigameManager currentMinigameManager;

	// State of the run
	[HideInInspector]
	public gameState currentGameState = gameState.MENU;
	[HideInInspector]
	public bool isPaused;
	[HideInInspector]
	public bool warmUp;
	[HideInInspector]
	public bool controlBlocked;
	// Goes straight from the menu into a run, without the warm-up and the camera intro
	public bool skipIntro = false;
	// Seconds of the countdown after a pause or a restart
	public float pauseCount = 3f;
	[HideInInspector]
	public bool runAfterResume;
	[HideInInspector]
	public bool swimAfterResume;
	public bool isTutorialActive = true;
	[HideInInspector]
	public bool practiceMode;
	[HideInInspector]
	public bool newRecordUIShown;
	[HideInInspector]
	public bool Invincibility;
	[HideInInspector]
	public bool ForcedInvincibility;
	public bool IsGravityActive = true;

	// Death and revive
	[HideInInspector]
	public List<PlayerController> playersToDie = new List<PlayerController>();
	[HideInInspector]
	public Obstacle deathObstacle;
	public float timeToRevive = 4f;
	[HideInInspector]
	public float curTimeToRevive;
	[HideInInspector]
	public bool decreaseReviveTime;
	// Diamond revives in one run; each one costs twice the one before, starting at 1 diamond
	public int diamondRevivesPerGame = 3;
	public int revivePrice = 1;
	// Hearts (single-use revives) in one run
	public int revivesPerGame = 1;
	[HideInInspector]
	public int currentDiamondRevivesLeft;
	[HideInInspector]
	public int currentRevivesLeft;
	bool reviveScreenShown;

	// Minigames
	[HideInInspector]
	public minigameType currentMinigameType = minigameType.MINIGAME01;
	[HideInInspector]
	public minigameType currentMinigameSpawning = minigameType.MINIGAME01;
	[HideInInspector]
	public minigameType minigameTypeBeforePractice = minigameType.MINIGAME01;
	[HideInInspector]
	public minigameType FirstMinigameEver = (minigameType)101;
	// Run, bike, swim: the order the tutorial teaches them
	public List<minigameType> minigameSequence = new List<minigameType>() { minigameType.MINIGAME01, minigameType.MINIGAME02, minigameType.MINIGAME04 };
	[HideInInspector]
	public int currentMinigameSequenceIndex;
	// Distance run in one minigame before the switch track to the next one is placed
	public float partialScoreLimitToChangeMinigame = 1000f;
	[HideInInspector]
	public float PartialScore;
	float lastPartialScore;
	bool switchScoreMultiplied = true;

	// Speed, gravity and lanes
	public float initialGameSpeed = 20f;
	public float maxGameSpeed = 35f;
	// Speed gained per second of play
	public float speedIncrease = 0.1f;
	[HideInInspector]
	public float BaseGameSpeed = 20f;
	[HideInInspector]
	public float CurGameSpeed = 20f;
	[HideInInspector]
	public float gravity = -40f;
	public float PlayerHeight = 1.5f;
	public float trackRotationFactor = 3f;
	public Vector3 MG1LanesX = new Vector3(-3f, 0f, 3f);
	public Vector3 MG4LanesX = new Vector3(-2.5f, 0f, 2.5f);
	public Vector2 scenaryLimits = new Vector2(-3.5f, 3.5f);

	// Powerups
	public int maxPowerupLevel = 5;
	[HideInInspector]
	public int MagnetLevel;
	[HideInInspector]
	public int BoostLevel;
	[HideInInspector]
	public int ShieldLevel;
	[HideInInspector]
	public int Coinsx2Level;
	[HideInInspector]
	public int CoinColorLevel;
	public float secondsForPowerupLevel = 2f;
	public float magnetDuration = 10f;
	public float boostDuration = 6f;
	public float shieldDuration = 10f;
	public float coinsx2Duration = 10f;
	public float bombBoostDuration = 3f;
	public float boostSpeed = 10f;
	public float boostHeight = 6f;
	[HideInInspector]
	public float curMagnetPower;
	[HideInInspector]
	public bool magnetIntermittence;
	[HideInInspector]
	public bool IsMagnetActive;
	[HideInInspector]
	public bool IsFullShieldActive;
	[HideInInspector]
	public bool isBombBoostActive;
	[HideInInspector]
	public bool isInitialBoostActive;
	[HideInInspector]
	public int boostsSpawned;
	float initialBoostDistance;
	bool isBoostActive;
	bool isTemporaryShieldActive;
	bool isCoinsx2Active;
	bool isCoinsx2PowerupActive;

	// Coin colour: past each of these run distances a coin is worth one more
	public float coinColorDistanceStep = 1000f;
	List<float> coinColorDistances = new List<float>();

	// Spawn probabilities of the powerups, per spot
	public float boostSpawnProc = 0.1f;
	public float magnetSpawnProc = 0.1f;
	public float tempShieldSpawnProc = 0.1f;
	public float coinsx2PowerupSpawnProc = 0.1f;
	public float procToAddAfterMagnet = 0.05f;
	[HideInInspector]
	public float curBoostSpawnProc = 0.1f;
	[HideInInspector]
	public float curMagnetSpawnProc = 0.1f;
	[HideInInspector]
	public float curTempShieldSpawnProc = 0.1f;
	[HideInInspector]
	public float curCoinsx2PowerupSpawnProc = 0.1f;
	public float diamondProc = 0.05f;
	public float rewardDiamondProc = 0.5f;
	[HideInInspector]
	public bool diamondRewarded;

	// Prizes of the claw machine
	public float coinGoodGroup = 0.3f;
	// Up to 5,000 coins once rounded to hundreds, the claw's achievement (HookManager.PrizeWon).
	public Vector2 coinGoodGroupProc = new Vector2(500, 5000);
	public Vector2 coinBadGroupProc = new Vector2(100, 400);
	public float diamondGoodGroup = 0.2f;
	public Vector2 diamondGoodGroupProc = new Vector2(3, 6);
	public Vector2 diamondBadGroupProc = new Vector2(1, 3);
	public Vector2 presentGroupProc = new Vector2(0.2f, 0.5f);
	public Vector2 presentGoodGroupProc = new Vector2(2, 4);
	public Vector2 presentBadGroupProc = new Vector2(1, 2);

	// Wallet and superpowers
	[HideInInspector]
	public int TotalCoins;
	[HideInInspector]
	public int TotalDiamonds;
	[HideInInspector]
	public int TotalHookCoins;
	[HideInInspector]
	public int coinsInARow;
	[HideInInspector]
	public int hookPrizeCount;
	[HideInInspector]
	public int cosmeticHookPrizesEver;
	[HideInInspector]
	public bool HasMidas;
	[HideInInspector]
	public bool HasMedallion;
	[HideInInspector]
	public bool HasPractice;
	[HideInInspector]
	public bool HasNoAds;
	[HideInInspector]
	public bool HasUnlockWorlds;

	// Worlds
	[HideInInspector]
	public bool HasBarcelona = true;
	[HideInInspector]
	public bool HasLondon;
	[HideInInspector]
	public bool HasTokyo;
	[HideInInspector]
	public bool HasMoscow;
	[HideInInspector]
	public AmbientManager.world lastWorldUnlocked = AmbientManager.world.Barcelona;
	public bool isChangeWorldActive = true;
	[HideInInspector]
	public bool isChangingWorld;
	public float distanceToChangeWorld = 3000f;
	public int gamesToChangeWorld = 3;
	[HideInInspector]
	public float curDistanceToChangeWorld = 3000f;
	[HideInInspector]
	public int curGamesToChangeWorld = 3;
	public float distanceToUnlockLondon = 5000f;
	public float distanceToUnlockTokyo = 15000f;
	public float distanceToUnlockMoscow = 30000f;

	// Scores and statistics
	[HideInInspector]
	public float singleScore;
	[HideInInspector]
	public float MaxScore;
	[HideInInspector]
	public float MaxScoreMG1;
	[HideInInspector]
	public float MaxScoreMG2;
	[HideInInspector]
	public float MaxScoreMG4;
	[HideInInspector]
	public float scoreMultiplier = 1f;
	public float maxScoreMultiplier = 10f;
	[HideInInspector]
	public float totalDistanceTraveled;
	[HideInInspector]
	public int totalGamesPlayed;
	[HideInInspector]
	public float totalTimePlayed;
	[HideInInspector]
	public float totalTimePlayedMG01;
	[HideInInspector]
	public float totalTimePlayedMG02;
	[HideInInspector]
	public float totalTimePlayedMG04;
	float runDistance;
	float statScore;
	bool usedPowerups;
	List<minigameType> minigamesThisRun = new List<minigameType>();

	Trampoline lastTrampoline;
	Track lastTrampolineTrack;

	public static GameManager SharedInstance(){
		return instance;
	}

	#region Properties

	/// <summary>
	/// A boost picked on the track or a head start: setting it starts the flight, which ends it.
	/// </summary>
	public bool IsBoostActive {
		get { return isBoostActive; }
		set {
			bool starts = value && !isBoostActive;
			isBoostActive = value;
			if (starts){
				usedPowerups = true;
				StartCoroutine("PowerupBoost");
			}
		}
	}

	public bool IsTemporaryShieldActive {
		get { return isTemporaryShieldActive; }
		set {
			isTemporaryShieldActive = value;
			StopCoroutine("ShieldTimer");
			SetupPlayersShield(value);
			if (value){
				usedPowerups = true;
				StartCoroutine("ShieldTimer");
			}
		}
	}

	/// <summary>
	/// The double coins single-use item: lasts the whole run.
	/// </summary>
	public bool IsCoinsx2Active {
		get { return isCoinsx2Active; }
		set {
			isCoinsx2Active = value;
			levelManager.SwapCoins(isCoinsx2Active || isCoinsx2PowerupActive);
		}
	}

	/// <summary>
	/// The pig picked on the track: doubles coins for coinsx2Duration.
	/// </summary>
	public bool IsCoinsx2PowerupActive {
		get { return isCoinsx2PowerupActive; }
		set {
			isCoinsx2PowerupActive = value;
			StopCoroutine("Coinsx2Timer");
			levelManager.SwapCoins(isCoinsx2Active || isCoinsx2PowerupActive);
			if (value){
				usedPowerups = true;
				StartCoroutine("Coinsx2Timer");
			}
		}
	}

	public Trampoline LastTrampoline {
		get { return lastTrampoline; }
	}

	#endregion

	#region Unity

	void Awake(){
		instance = this;
		if (!collectableManager)
			collectableManager = GetComponent<CollectableManager>();
		BaseGameSpeed = initialGameSpeed;
		CurGameSpeed = initialGameSpeed;
		curDistanceToChangeWorld = distanceToChangeWorld;
		curGamesToChangeWorld = gamesToChangeWorld;
		curBoostSpawnProc = boostSpawnProc;
		curMagnetSpawnProc = magnetSpawnProc;
		curTempShieldSpawnProc = tempShieldSpawnProc;
		curCoinsx2PowerupSpawnProc = coinsx2PowerupSpawnProc;
	}

	void Start(){
		// The saved game is loaded in the Starts of this frame, so the menu is built one frame later.
		StartCoroutine(SetupMenu());
	}

	IEnumerator SetupMenu(){
		yield return null;

		if (isTutorialActive){
			// The tutorial always teaches run, bike and swim in this order.
			minigameSequence = new List<minigameType>() { minigameType.MINIGAME01, minigameType.MINIGAME02, minigameType.MINIGAME04 };
			currentMinigameType = minigameSequence[0];
			poolManager.SortTutorialTracks();
		}
		else {
			if (!minigameSequence.Contains(FirstMinigameEver))
				FirstMinigameEver = minigameSequence.Contains(currentMinigameType) ? currentMinigameType : minigameSequence[0];
			SetRandomMinigameSequence(FirstMinigameEver, minigameType.RANDOM);
			if (!minigameSequence.Contains(currentMinigameType))
				currentMinigameType = minigameSequence[0];
		}
		currentMinigameSequenceIndex = minigameSequence.IndexOf(currentMinigameType);

		SetGame(true);
		ChangeMinigame(currentMinigameType, true, !skipIntro);
		if (skipIntro)
			StartGame(false);
		else
			UIManager.instance.ShowMain();
	}

	void Update(){
		// Revive screen: when the time is up, the run ends.
		if (decreaseReviveTime){
			curTimeToRevive -= Time.deltaTime;
			if (curTimeToRevive <= 0){
				decreaseReviveTime = false;
				EndGame();
			}
		}

		if (currentGameState != gameState.PLAYING || playersToDie.Count > 0)
			return;

		IncreaseSpeed();

		// The minigame managers move their players CurGameSpeed units a second, so this is the
		// distance run in this frame; the bike stands while it turns at a T.
		float distance = CurGameSpeed * Time.deltaTime;
		if (currentMinigameManager && !currentMinigameManager.move || currentMinigameManager == minigame02Manager && minigame02Manager.canRotate)
			distance = 0;

		singleScore += distance;
		PartialScore += distance;
		runDistance += distance;
		totalDistanceTraveled += distance;
		if (!practiceMode && !isTutorialActive)
			curDistanceToChangeWorld -= distance;

		totalTimePlayed += Time.deltaTime;
		switch (currentMinigameType){
		case minigameType.MINIGAME01:
			totalTimePlayedMG01 += Time.deltaTime;
			break;
		case minigameType.MINIGAME02:
			totalTimePlayedMG02 += Time.deltaTime;
			break;
		case minigameType.MINIGAME04:
			totalTimePlayedMG04 += Time.deltaTime;
			break;
		}

		// Score stats go to the missions in whole points.
		int points = Mathf.FloorToInt(singleScore - statScore);
		if (points > 0){
			statScore += points;
			collectableManager.AddValue(CollectableManager.statType.SCORE, points);
			if (isBoostActive || isInitialBoostActive || isBombBoostActive)
				collectableManager.AddValue(CollectableManager.statType.SCORE_WHILE_BOOST, points);
			if (!usedPowerups)
				collectableManager.AddValue(CollectableManager.statType.SCORE_WITHOUT_POWERUPS, points);
		}

		CheckNewRecord();
		CheckCannon();
	}

	#endregion

	#region Run life cycle

	/// <summary>
	/// Prepares the values of a new run: score, revives, powerups and speed.
	/// </summary>
	public void SetGame(bool newGame){
		Time.timeScale = 1f;
		isPaused = false;

		singleScore = 0;
		statScore = 0;
		PartialScore = 0;
		lastPartialScore = 0;
		switchScoreMultiplied = true;
		runDistance = 0;
		coinsInARow = 0;
		newRecordUIShown = false;
		usedPowerups = false;
		minigamesThisRun.Clear();

		playersToDie.Clear();
		deathObstacle = null;
		reviveScreenShown = false;
		decreaseReviveTime = false;
		controlBlocked = false;
		if (newGame){
			currentDiamondRevivesLeft = diamondRevivesPerGame;
			currentRevivesLeft = revivesPerGame;
			isCoinsx2Active = false;
		}

		EndPowerups();
		Invincibility = false;
		IsGravityActive = true;
		isChangingWorld = false;

		BaseGameSpeed = initialGameSpeed;
		CurGameSpeed = isTutorialActive ? tutorialManager.tutorialGameSpeed : initialGameSpeed;
	}

	/// <summary>
	/// Restart (true) starts a new run after the countdown; exit (false) goes back to the menu and
	/// its warm-up, leaving practice mode.
	/// </summary>
	public void ResetGame(bool restart, minigameType type){
		StopAllCoroutines();
		if (isPaused)
			PauseAnimations(false);

		if (!restart && practiceMode){
			practiceMode = false;
			type = minigameTypeBeforePractice;
		}

		// The level goes first: it puts the sequence index back, which the tutorial reads.
		UIManager.instance.HideDead();
		levelManager.ResetLevel();
		if (isTutorialActive)
			tutorialManager.ResetTutorial();

		SetGame(true);
		ChangeMinigame(type, true, !restart && !skipIntro);

		if (restart || skipIntro){
			if (!restart)
				UIManager.instance.groupCountdown.SetActive(true);
			currentGameState = gameState.PAUSED;
			StartCoroutine(CountdownAndStart());
		}
	}

	IEnumerator CountdownAndStart(){
		IEnumerator countdown = Countdown();
		while (countdown.MoveNext())
			yield return countdown.Current;
		StartGame(true);
	}

	IEnumerator Countdown(){
		for (int i = Mathf.RoundToInt(pauseCount); i > 0; i--){
			UIManager.UpdateCountdown(i);
			yield return new WaitForSeconds(1f);
		}
		UIManager.HideCountdownTimer();
	}

	/// <summary>
	/// The menu: the players warm up in place until Play.
	/// </summary>
	void StartWarmUp(){
		currentGameState = gameState.WARMUP;
		warmUp = true;

		switch (currentMinigameType){
		case minigameType.MINIGAME01:
			MG01AnimController.Reset(false);
			break;
		case minigameType.MINIGAME02:
			MG02AnimController.Reset(false);
			break;
		case minigameType.MINIGAME04:
			MG04AnimController.Reset(false);
			break;
		}

		SmoothCamera.Animator(false);
		SmoothCamera.lookAt = false;
		SmoothCamera.stop = true;
		SmoothCamera.SetMode((SmoothCamera.mode)currentMinigameType);
	}

	/// <summary>
	/// Play on the menu: the camera intro runs, and its end (SmoothCamera.IntroFinish) starts the run.
	/// </summary>
	public void StopWarmUp(){
		warmUp = false;
		AudioManager.Instance.StopClip(AudioManager.Instance.menuMusic[AudioManager.Instance.menuMusicIndex], AudioManager.soundType.MUSIC);
		SmoothCamera.StartCoroutine(SmoothCamera.SetAnimatorState("INTRO", 0f, false));
	}

	/// <summary>
	/// Starts running: from the camera intro (false) or after a restart countdown (true).
	/// </summary>
	public void StartGame(bool restart){
		Run();

		switch (currentMinigameType){
		case minigameType.MINIGAME01:
			MG01AnimController.Reset(true);
			break;
		case minigameType.MINIGAME02:
			MG02AnimController.Reset(true);
			break;
		case minigameType.MINIGAME04:
			// The swimmer runs on the dock and jumps in; the jump's events end the intro.
			MG04AnimController.Reset(true);
			MG04AnimController.PrepareForSwitch();
			break;
		}

		if (!isTutorialActive){
			BaseGameSpeed = initialGameSpeed;
			CurGameSpeed = BaseGameSpeed;
		}

		totalGamesPlayed++;
		collectableManager.AddValue(CollectableManager.statType.GAMES_STARTED, 1);
		AddMinigamePlayed(currentMinigameType);

		// Friends to pass on the way, from the last to the best
		levelManager.SetLeaderboardUsersForCurrentGame(FacebookManager.Instance ? FacebookManager.Instance.GenerateUsersForLeaderboard(GetCurrentLeaderboard()) : new List<string>());
		levelManager.maxScoreToCheck = GetCurrentRecord();

		AudioManager.Instance.PlayMainMusicQueued();
	}

	/// <summary>
	/// Playing, with the camera following the players.
	/// </summary>
	void Run(){
		Time.timeScale = 1f;
		isPaused = false;
		warmUp = false;
		currentGameState = gameState.PLAYING;

		SmoothCamera.Animator(false);
		SmoothCamera.lookAt = false;
		SmoothCamera.stop = false;
		SmoothCamera.SetMode((SmoothCamera.mode)currentMinigameType);
	}

	/// <summary>
	/// Pause relies on Time.timeScale 0. Resuming goes through ResumeGame and its countdown.
	/// </summary>
	public void PauseGame(bool pause){
		if (!pause){
			StartCoroutine(ResumeGame(true));
			return;
		}
		if (isPaused)
			return;

		isPaused = true;
		currentGameState = gameState.PAUSED;
		Time.timeScale = 0f;
		PauseAnimations(true);
		SettingsManager.SaveGameStats();
	}

	/// <summary>
	/// Counts pauseCount seconds down (unless skipped) and goes back to playing.
	/// </summary>
	public IEnumerator ResumeGame(bool skipCountdown){
		// The countdown waits in game time, so time runs again while nothing moves.
		Time.timeScale = 1f;
		if (!skipCountdown){
			for (int i = Mathf.RoundToInt(pauseCount); i > 0; i--){
				UIManager.UpdateCountdown(i);
				yield return new WaitForSeconds(1f);
			}
		}
		UIManager.HideCountdownTimer();

		if (isPaused)
			PauseAnimations(false);
		isPaused = false;
		currentGameState = gameState.PLAYING;

		if (swimAfterResume && currentMinigameType == minigameType.MINIGAME04)
			MG04AnimController.Run(true);
		if (runAfterResume){
			switch (currentMinigameType){
			case minigameType.MINIGAME01:
				MG01AnimController.Run();
				break;
			case minigameType.MINIGAME02:
				MG02AnimController.Run();
				break;
			case minigameType.MINIGAME04:
				MG04AnimController.Run(false);
				break;
			}
		}
		swimAfterResume = false;
		runAfterResume = false;
	}

	void PauseAnimations(bool pause){
		switch (currentMinigameType){
		case minigameType.MINIGAME01:
			MG01AnimController.PauseAnimations(pause);
			break;
		case minigameType.MINIGAME02:
			MG02AnimController.PauseAnimations(pause);
			break;
		case minigameType.MINIGAME03:
			MG03AnimController.PauseAnimations(pause);
			break;
		case minigameType.MINIGAME04:
			MG04AnimController.PauseAnimations(pause);
			break;
		}
		SmoothCamera.PauseAnimator(pause);
	}

	/// <summary>
	/// Started by name from PlayerController.Kill for the first player to die. It waits a frame so
	/// the obstacle is recorded and players hit together join the list, then plays the deaths. The
	/// death animations call AnimatorController.CallRevive, which leads to WaitAndShowRevive.
	/// </summary>
	IEnumerator PerformKilling(Obstacle.obstacleType killer){
		yield return new WaitForEndOfFrame();

		currentGameState = gameState.DEAD;
		controlBlocked = true;
		decreaseReviveTime = false;
		EndPowerups();

		for (int i = 0; i < playersToDie.Count; i++){
			playersToDie[i].isAlive = false;
			playersToDie[i].audioPlayer.CancelRun();
			playersToDie[i].audioPlayer.CancelCrouchDive();
		}

		collectableManager.AddValue(CollectableManager.statType.DEATHS, 1);
		AudioManager.Instance.FadeOutClip(AudioManager.Instance.mainMusic[AudioManager.Instance.mainMusicIndex], AudioManager.soundType.MUSIC, 1f);

		PlayDeath(killer);

		// In the tutorial the same stretch starts again, without the revive screen.
		if (isTutorialActive){
			tutorialManager.TutorialDeaths++;
			yield return new WaitForSeconds(2f);
			ResetGame(true, currentMinigameType);
		}
	}

	void PlayDeath(Obstacle.obstacleType killer){
		string deathAnim = "DEATH";
		if (killer == Obstacle.obstacleType.HOLE || killer == Obstacle.obstacleType.FALLING)
			deathAnim = "DEATH_HOLE";

		switch (currentMinigameType){
		case minigameType.MINIGAME01:
			if (killer == Obstacle.obstacleType.BOMB){
				MG01AnimController.BombDeath();
				break;
			}
			for (int i = 0; i < playersToDie.Count; i++){
				if (killer == Obstacle.obstacleType.HAMMOCK)
					StartCoroutine(MG01AnimController.Instance.PlayHammockAnim(playersToDie[i]));
				else
					MG01AnimController.Death(playersToDie[i].currentCharacter, deathAnim);
			}
			break;
		case minigameType.MINIGAME02:
			if (killer == Obstacle.obstacleType.BOMB){
				MG02AnimController.BombDeath();
			}
			else if (killer == Obstacle.obstacleType.HAMMOCK){
				StartCoroutine(MG02AnimController.Instance.PlayHammockAnim(minigame02Manager.players[0]));
			}
			else {
				MG02AnimController.Death(deathAnim);
				StartCoroutine(MG02AnimController.Instance.PlayStarParticles(minigame02Manager.players[0]));
			}
			break;
		case minigameType.MINIGAME04:
			switch (killer){
			case Obstacle.obstacleType.BOMB:
				MG04AnimController.BombDeath();
				break;
			case Obstacle.obstacleType.SHARK:
			case Obstacle.obstacleType.JELLYFISH:
			case Obstacle.obstacleType.OCTOPUS:
			case Obstacle.obstacleType.SQUID:
			case Obstacle.obstacleType.PUFFER_FISH:
			case Obstacle.obstacleType.ORCA:
			case Obstacle.obstacleType.NARVAL:
			case Obstacle.obstacleType.TENTACLE:
			case Obstacle.obstacleType.MINE:
				// Its event throws the swimmer at the camera (ThrowCharacterToCameraMG4).
				MG04AnimController.Death("DEATH_UNDER_THE_SEA");
				if (killer == Obstacle.obstacleType.TENTACLE && AmbientManager.Instance.currentWorld == AmbientManager.world.Tokyo)
					SmoothCamera.SetMode(SmoothCamera.mode.TOKYO_TENTACLE_DEATH);
				break;
			default:
				MG04AnimController.Death(deathAnim);
				break;
			}
			break;
		}
	}

	/// <summary>
	/// After the death animation: the revive screen with its timer, or the end of the run when no
	/// revive is left (or when told to skip it).
	/// </summary>
	public IEnumerator WaitAndShowRevive(float seconds, bool skipRevive){
		// Every dying runner's animation calls this; the first call wins. The tutorial has no revive.
		if (reviveScreenShown || currentGameState != gameState.DEAD || isTutorialActive)
			yield break;
		reviveScreenShown = true;

		yield return new WaitForSeconds(seconds);

		// A revive is left while diamond or video revives are, or a heart is both allowed and in stock;
		// a bomb in stock carries the run on too.
		if (skipRevive || (currentDiamondRevivesLeft <= 0 && (currentRevivesLeft <= 0 || ShopManager.instance.ReviveCount <= 0) && ShopManager.instance.BombCount <= 0)){
			EndGame();
			yield break;
		}

		// ShowDead runs the bar over timeToRevive; the timer and the heart and bomb start with it.
		UIManager.ShowDead(TotalDiamonds, GetRevivePrice());
		UIManager.instance.deadButtonReviveDiamond.gameObject.SetActive(currentDiamondRevivesLeft > 0);
		curTimeToRevive = timeToRevive;
		decreaseReviveTime = true;
		UIManager.ShowSingleUse(false, 0);
	}

	/// <summary>
	/// 1 diamond, then 2, then 4... With the medallion the first revive of a run is free.
	/// </summary>
	int GetRevivePrice(){
		int revivesUsed = diamondRevivesPerGame - currentDiamondRevivesLeft;
		if (HasMedallion && revivesUsed == 0)
			return 0;
		return revivePrice << Mathf.Max(0, revivesUsed);
	}

	/// <summary>
	/// Back into the run where the players died: with diamonds, a video or a heart.
	/// </summary>
	public void ReviveGame(){
		StopCoroutine("PerformKilling");
		decreaseReviveTime = false;
		reviveScreenShown = false;
		playersToDie.Clear();
		controlBlocked = false;
		IsGravityActive = true;

		// Playing first: the revived players start blinking only while playing.
		isPaused = false;
		Time.timeScale = 1f;
		currentGameState = gameState.PLAYING;

		currentMinigameManager.ReviveGame();
		if (currentMinigameType == minigameType.MINIGAME04)
			minigame04Manager.isIntroPlaying = false;

		SmoothCamera.Animator(false);
		SmoothCamera.lookAt = false;
		SmoothCamera.stop = false;
		SmoothCamera.SetMode((SmoothCamera.mode)currentMinigameType);

		AudioManager.Instance.PlayClip(AudioManager.Instance.revive, false, AudioManager.soundType.SFX, true);
		AudioManager.Instance.PlayMainMusicQueued();
	}

	/// <summary>
	/// The bomb from the dead screen: a revive that blows the players up and carries them forward.
	/// </summary>
	public void ThrowBomb(){
		ReviveGame();
		isBombBoostActive = true;
		usedPowerups = true;
		Physics.IgnoreLayerCollision(8, 11, true);

		switch (currentMinigameType){
		case minigameType.MINIGAME01:
			MG01AnimController.Bomb();
			break;
		case minigameType.MINIGAME02:
			MG02AnimController.Bomb();
			break;
		case minigameType.MINIGAME04:
			MG04AnimController.Bomb();
			break;
		}
		StartCoroutine("BombBoost");
	}

	IEnumerator BombBoost(){
		IEnumerator fly = Fly(bombBoostDuration, false);
		while (fly.MoveNext())
			yield return fly.Current;

		isBombBoostActive = false;
		if (!ForcedInvincibility)
			Physics.IgnoreLayerCollision(8, 11, false);
		PlayRun();
	}

	/// <summary>
	/// No revive: records, saves and the end screen (missions first).
	/// </summary>
	void EndGame(){
		decreaseReviveTime = false;
		currentGameState = gameState.MENU;

		float record = GetCurrentRecord();
		if (singleScore > record){
			SetCurrentRecord(singleScore);
			AudioManager.Instance.PlayClip(AudioManager.Instance.jingleNewRecord, false, AudioManager.soundType.SFX, true);
		}
		else {
			AudioManager.Instance.PlayClip(AudioManager.Instance.jingleEndGame, false, AudioManager.soundType.SFX, true);
		}
		UIManager.UpdateMaxScore(GetCurrentRecord());

		// Sends a better score, or else refreshes the friends of the end screen.
		if (FacebookManager.Instance)
			FacebookManager.Instance.SendScore(singleScore, GetCurrentLeaderboard());

		if (!practiceMode && !isTutorialActive && curGamesToChangeWorld > 0)
			curGamesToChangeWorld--;
		if (!practiceMode)
			FirstMinigameEver = minigameSequence[0];

		collectableManager.AddValue(CollectableManager.statType.GAMES_COMPLETE, 1);

		SettingsManager.SaveMissionList(false);
		SettingsManager.SaveAchievementList(false);
		SettingsManager.SaveInventory("GameManager, End Game");
		SettingsManager.SaveGameStats();

		UIManager.instance.HideDead();
		UIManager.instance.HideSingleUseImmediate(true);
		UIManager.ShowEndLevelStatic();
	}

	float GetCurrentRecord(){
		if (practiceMode){
			switch (currentMinigameType){
			case minigameType.MINIGAME01:
				return MaxScoreMG1;
			case minigameType.MINIGAME02:
				return MaxScoreMG2;
			case minigameType.MINIGAME04:
				return MaxScoreMG4;
			}
		}
		return MaxScore;
	}

	void SetCurrentRecord(float score){
		if (practiceMode){
			switch (currentMinigameType){
			case minigameType.MINIGAME01:
				MaxScoreMG1 = score;
				break;
			case minigameType.MINIGAME02:
				MaxScoreMG2 = score;
				break;
			case minigameType.MINIGAME04:
				MaxScoreMG4 = score;
				break;
			}
			return;
		}
		MaxScore = score;
	}

	void CheckNewRecord(){
		if (newRecordUIShown || isTutorialActive)
			return;
		float record = GetCurrentRecord();
		// A first run has no record to beat.
		if (record > 0 && singleScore > record){
			newRecordUIShown = true;
			UIManager.ShowFeedback(UIManager.PositiveFeedbackType.newRecord);
			SmoothCamera.particleRef.confeti.Play();
		}
	}

	public FacebookManager.Leaderboard GetCurrentLeaderboard(){
		if (practiceMode){
			switch (currentMinigameType){
			case minigameType.MINIGAME01:
				return FacebookManager.Leaderboard.PRACTICE_RUN;
			case minigameType.MINIGAME02:
				return FacebookManager.Leaderboard.PRACTICE_BIKE;
			case minigameType.MINIGAME04:
				return FacebookManager.Leaderboard.PRACTICE_SWIM;
			}
		}
		return FacebookManager.Leaderboard.TRIATHLON;
	}

	/// <summary>
	/// From the options: the tutorial starts again from the run, or the sequence is shuffled.
	/// </summary>
	public void ToggleTutorial(bool active){
		isTutorialActive = active;
		SettingsManager.instance.OptionsChanged();

		if (isTutorialActive){
			minigameSequence = new List<minigameType>() { minigameType.MINIGAME01, minigameType.MINIGAME02, minigameType.MINIGAME04 };
			currentMinigameSequenceIndex = 0;
			poolManager.SortTutorialTracks();
		}
		else {
			SetRandomMinigameSequence(currentMinigameType, minigameType.RANDOM);
			currentMinigameSequenceIndex = 0;
		}

		if (currentGameState == gameState.WARMUP || currentGameState == gameState.MENU){
			SetGame(true);
			ChangeMinigame(minigameSequence[currentMinigameSequenceIndex], true, true);
		}
	}

	#endregion

	#region Minigames

	MinigameManager GetMinigameManager(minigameType type){
		switch (type){
		case minigameType.MINIGAME02:
			return minigame02Manager;
		case minigameType.MINIGAME03:
			return minigame03Manager;
		case minigameType.MINIGAME04:
			return minigame04Manager;
		default:
			return minigame01Manager;
		}
	}

	/// <summary>
	/// Puts the level on a minigame: only its manager stays active and is reset; with setupLevel
	/// the tracks are built again, with warmUp the players wait on the menu.
	/// </summary>
	public void ChangeMinigame(minigameType type, bool setupLevel, bool warmUp){
		currentMinigameType = type;
		currentMinigameSpawning = type;
		ActivateMinigameManager(type);
		currentMinigameManager.ResetGame(true);

		SmoothCamera.SetMode((SmoothCamera.mode)type);

		if (setupLevel){
			levelManager.ResetLevel();
			levelManager.trackLength = 0f;
			levelManager.isCannonTrackPlaced = false;
			// The tutorial's first track is forced before the level is built.
			if (isTutorialActive)
				tutorialManager.StartTutorial();
			levelManager.TrackSetup(true);
		}

		if (warmUp)
			StartWarmUp();
	}

	void ActivateMinigameManager(minigameType type){
		MinigameManager manager = GetMinigameManager(type);
		minigame01Manager.gameObject.SetActive(minigame01Manager == manager);
		minigame02Manager.gameObject.SetActive(minigame02Manager == manager);
		if (minigame03Manager)
			minigame03Manager.gameObject.SetActive(minigame03Manager == manager);
		minigame04Manager.gameObject.SetActive(minigame04Manager == manager);
		currentMinigameManager = manager;
	}

	/// <summary>
	/// The sequence starts with first; second follows it unless RANDOM, and the rest are shuffled.
	/// </summary>
	public void SetRandomMinigameSequence(minigameType first, minigameType second){
		List<minigameType> others = new List<minigameType>() { minigameType.MINIGAME01, minigameType.MINIGAME02, minigameType.MINIGAME04 };
		others.Remove(first);

		minigameSequence = new List<minigameType>();
		minigameSequence.Add(first);
		if (second != minigameType.RANDOM && others.Contains(second)){
			minigameSequence.Add(second);
			others.Remove(second);
		}
		while (others.Count > 0){
			int index = Random.Range(0, others.Count);
			minigameSequence.Add(others[index]);
			others.RemoveAt(index);
		}
		currentMinigameSequenceIndex = 0;
	}

	/// <summary>
	/// The switch track's trigger: the run goes on in the next minigame, from the same place.
	/// </summary>
	public void MinigameSwitch(minigameType type){
		SwitchMinigame(type);

		SmoothCamera.SetMode((SmoothCamera.mode)type);
		// Its switch-back animation gives the controls back (SmoothCamera.EnableInput).
		SmoothCamera.CallSwitchBack(true);
	}

	/// <summary>
	/// The switch track reached while flying: the boost ends and the run goes on in the next minigame.
	/// </summary>
	public void ChangeMinigameSpecial(minigameType type){
		StopCoroutine("PowerupBoost");
		StopCoroutine("BombBoost");
		StopCoroutine("InitialBoost");
		EndBoost();
		isBombBoostActive = false;
		if (!ForcedInvincibility)
			Physics.IgnoreLayerCollision(8, 11, false);

		SwitchMinigame(type);

		SmoothCamera.Animator(false);
		SmoothCamera.SetMode((SmoothCamera.mode)type);
		SmoothCamera.EnableInput();
	}

	void SwitchMinigame(minigameType type){
		Vector3 position = currentMinigameManager.mTransform.position;
		// The other minigames run along z: a course the bike turned at T junctions is turned back around it,
		// and the scenery that turned with the bike.
		if (currentMinigameType == minigameType.MINIGAME02){
			Quaternion back = Quaternion.Euler(0, -minigame02Manager.players[0].mTransform.eulerAngles.y, 0);
			poolManager.trackHolder.position = position + back * (poolManager.trackHolder.position - position);
			poolManager.trackHolder.rotation = back * poolManager.trackHolder.rotation;
			ambient.localEulerAngles = Vector3.zero;
		}

		currentMinigameType = type;
		currentMinigameSpawning = type;
		ActivateMinigameManager(type);
		currentMinigameManager.ResetGame(true);
		currentMinigameManager.mTransform.position = position;
		IsGravityActive = true;

		switch (type){
		case minigameType.MINIGAME01:
			MG01AnimController.Reset(true);
			break;
		case minigameType.MINIGAME02:
			MG02AnimController.Reset(true);
			break;
		case minigameType.MINIGAME04:
			// Runs on the dock and jumps into the water; the jump's events end the intro.
			MG04AnimController.Reset(true);
			MG04AnimController.PrepareForSwitch();
			MG04AnimController.JumpIntoWater();
			break;
		}

		// The stretch just run is what the switch multiplier applies to.
		lastPartialScore = PartialScore;
		switchScoreMultiplied = false;
		PartialScore = 0;
		levelManager.placingSwitch = false;
		levelManager.isSwitchTrackPlaced = false;
		levelManager.isSwitchingMinigame = false;

		AddMinigamePlayed(type);
		// The tutorial's switches are its own tracks, so its sequence index follows here; a reset reads it.
		if (isTutorialActive)
			currentMinigameSequenceIndex = minigameSequence.IndexOf(type);
		// The tutorial ends when it comes back to its first minigame.
		if (isTutorialActive && type == minigameSequence[0])
			tutorialManager.SetPhase(TutorialManager.phase.DONE);
	}

	/// <summary>
	/// Counts a minigame begun; run, bike and swim in one run complete the triathlon.
	/// </summary>
	void AddMinigamePlayed(minigameType type){
		if (!minigamesThisRun.Contains(type)){
			minigamesThisRun.Add(type);
			if (minigamesThisRun.Count == 3)
				collectableManager.AddValue(CollectableManager.statType.COMPLETE_TRIATHLON, 1);
		}
		switch (type){
		case minigameType.MINIGAME01:
			collectableManager.AddValue(CollectableManager.statType.MINIGAME01_PLAYED, 1);
			break;
		case minigameType.MINIGAME02:
			collectableManager.AddValue(CollectableManager.statType.MINIGAME02_PLAYED, 1);
			break;
		case minigameType.MINIGAME04:
			collectableManager.AddValue(CollectableManager.statType.MINIGAME04_PLAYED, 1);
			break;
		}
	}

	/// <summary>
	/// At the end of the switch multiplier's display: the stretch just finished counts
	/// scoreMultiplier times.
	/// </summary>
	public void UpdateScoreMinigameSwitch(){
		if (switchScoreMultiplied)
			return;
		switchScoreMultiplied = true;
		singleScore += lastPartialScore * (scoreMultiplier - 1f);
	}

	public void OnTrampolineEnter(Track track, Trampoline trampoline){
		lastTrampolineTrack = track;
		lastTrampoline = trampoline;
		if (currentMinigameType == minigameType.MINIGAME03)
			minigame03Manager.SetLandingParameters(track.ends[0], trampoline.lane);
	}

	public void OnTrampolineExit(){
		lastTrampolineTrack = null;
	}

	#endregion

	#region Speed and boosts

	/// <summary>
	/// The base speed grows with play; boosts fly boostSpeed faster. The tutorial sets its own speed.
	/// </summary>
	void IncreaseSpeed(){
		if (isTutorialActive)
			return;
		BaseGameSpeed = Mathf.Min(maxGameSpeed, BaseGameSpeed + speedIncrease * Time.deltaTime);
		CurGameSpeed = BaseGameSpeed;
		if (isBoostActive || isBombBoostActive || isInitialBoostActive)
			CurGameSpeed += boostSpeed;
	}

	/// <summary>
	/// Head start from the single-use items: a boost that lasts the given distance.
	/// </summary>
	public void LaunchInitialBoost(float distance){
		initialBoostDistance = distance;
		isInitialBoostActive = true;
		usedPowerups = true;

		currentMinigameManager.SetBoostOnLane(PlayerController.lane.MIDDLE);
		if (currentMinigameManager.initialBoost){
			currentMinigameManager.initialBoost.gameObject.SetActive(true);
			currentMinigameManager.initialBoost.StartEffect(currentMinigameManager.players[0]);
		}
		if (currentMinigameType == minigameType.MINIGAME02)
			MG02AnimController.BoostForced();
		if (!isBoostActive)
			IsBoostActive = true;
	}

	IEnumerator PowerupBoost(){
		float duration = boostDuration + (BoostLevel - 1) * secondsForPowerupLevel;
		bool withCoins = !isInitialBoostActive;
		if (isInitialBoostActive)
			duration = initialBoostDistance / (BaseGameSpeed + boostSpeed);

		PlayBoostSound();
		IEnumerator fly = Fly(duration, withCoins);
		while (fly.MoveNext())
			yield return fly.Current;

		EndBoost();
	}

	void PlayBoostSound(){
		switch (currentMinigameType){
		case minigameType.MINIGAME01:
			AudioManager.Instance.PlayClip(AudioManager.Instance.powerupBoostMG1, false, AudioManager.soundType.SFX, true);
			break;
		case minigameType.MINIGAME02:
			AudioManager.Instance.PlayClip(AudioManager.Instance.powerupBoostMG2, false, AudioManager.soundType.SFX, true);
			break;
		case minigameType.MINIGAME04:
			AudioManager.Instance.PlayClip(AudioManager.Instance.powerupBoostMG4, false, AudioManager.soundType.SFX, true);
			break;
		}
	}

	/// <summary>
	/// The players rise to the boost height (the coin path lies there), fly for the given seconds of
	/// play and come down on tracks that are safe to land on.
	/// </summary>
	IEnumerator Fly(float duration, bool withCoins){
		IsGravityActive = false;
		if (withCoins)
			coinPath.Create();

		List<PlayerController> players = currentMinigameManager.players;
		for (int i = 0; i < players.Count; i++){
			players[i].moveDirection = Vector3.zero;
			StartCoroutine(players[i].Raise(players[i].mTransform.localPosition.y, boostHeight + 5f, 0.5f, true));
		}
		float cameraHeight = SmoothCamera.mTransform.localPosition.y;
		StartCoroutine(SmoothCamera.Raise(cameraHeight, cameraHeight + boostHeight, 0.5f));

		float time = 0;
		while (time < duration){
			if (currentGameState == gameState.PLAYING)
				time += Time.deltaTime;
			yield return null;
		}

		levelManager.SetSoftLanding();
		if (withCoins)
			coinPath.Destroy();

		players = currentMinigameManager.players;
		for (int i = 0; i < players.Count; i++){
			StartCoroutine(players[i].Raise(players[i].mTransform.localPosition.y, currentMinigameManager.minigameReferenceHeight, 0.5f, false, true));
		}
		StartCoroutine(SmoothCamera.Raise(SmoothCamera.mTransform.localPosition.y, cameraHeight, 0.5f));
		SmoothCamera.SetMode((SmoothCamera.mode)currentMinigameType);
	}

	/// <summary>
	/// Ends a picked boost or a head start: its powerup puts the animations back.
	/// </summary>
	void EndBoost(){
		if (!isBoostActive && !isInitialBoostActive)
			return;

		Powerup boost = null;
		switch (currentMinigameType){
		case minigameType.MINIGAME01:
			boost = minigame01Manager.initialBoost;
			break;
		case minigameType.MINIGAME02:
			boost = minigame02Manager.boost ? minigame02Manager.boost : minigame02Manager.initialBoost;
			break;
		case minigameType.MINIGAME04:
			boost = minigame04Manager.boost ? minigame04Manager.boost : minigame04Manager.initialBoost;
			minigame04Manager.inBoost = false;
			break;
		}
		if (boost)
			boost.EndEffect();

		// The head start gathered everyone on one lane.
		if (isInitialBoostActive && currentMinigameType == minigameType.MINIGAME01){
			minigame01Manager.ResetLanes();
			StartCoroutine(minigame01Manager.players[0].SimpleMoveXAxis(minigame01Manager.players[0].mTransform.localPosition.x, MG1LanesX.x, 0.3f));
			StartCoroutine(minigame01Manager.players[1].SimpleMoveXAxis(minigame01Manager.players[1].mTransform.localPosition.x, MG1LanesX.y, 0.3f));
			StartCoroutine(minigame01Manager.players[2].SimpleMoveXAxis(minigame01Manager.players[2].mTransform.localPosition.x, MG1LanesX.z, 0.3f));
		}

		isBoostActive = false;
		isInitialBoostActive = false;
		controlBlocked = false;
		IsGravityActive = true;
		PlayRun();
	}

	void PlayRun(){
		switch (currentMinigameType){
		case minigameType.MINIGAME01:
			MG01AnimController.Boost(false);
			break;
		case minigameType.MINIGAME02:
			MG02AnimController.Boost(false);
			break;
		case minigameType.MINIGAME04:
			MG04AnimController.Reset(true, true);
			break;
		}
	}

	/// <summary>
	/// Stops every running powerup, as at the start of a run or at a death. Double coins lasts the run.
	/// </summary>
	void EndPowerups(){
		StopCoroutine("PowerupBoost");
		StopCoroutine("BombBoost");
		StopCoroutine("ShieldTimer");
		StopCoroutine("Coinsx2Timer");
		if (currentMinigameManager)
			EndBoost();
		isBoostActive = false;
		isInitialBoostActive = false;
		isBombBoostActive = false;
		isTemporaryShieldActive = false;
		IsFullShieldActive = false;
		isCoinsx2PowerupActive = false;
		IsMagnetActive = false;
		magnetIntermittence = false;
		UIManager.HidePowerupStatus();
		if (magnet)
			magnet.ClearCoinList();
		if (coinPath && coinPath.mTransform)
			coinPath.Destroy();
		if (levelManager)
			levelManager.SwapCoins(isCoinsx2Active);
		if (!ForcedInvincibility)
			Physics.IgnoreLayerCollision(8, 11, false);
	}

	#endregion

	#region Powerups

	IEnumerator ShieldTimer(){
		yield return new WaitForSeconds(shieldDuration + (ShieldLevel - 1) * secondsForPowerupLevel);
		isTemporaryShieldActive = false;
		SetupPlayersShield(false);
		UIManager.HidePowerupStatus(Powerup.powerupType.SHIELD);
		UIManager.ShowFeedback(UIManager.PositiveFeedbackType.pickShieldDontUse);
		collectableManager.AddValue(CollectableManager.statType.PICKUP_SHIELD_LET_IT_END, 1);
	}

	void SetupPlayersShield(bool active){
		if (!currentMinigameManager)
			return;
		for (int i = 0; i < currentMinigameManager.players.Count; i++)
			currentMinigameManager.players[i].SetupShield(active);
	}

	IEnumerator Coinsx2Timer(){
		yield return new WaitForSeconds(coinsx2Duration + (Coinsx2Level - 1) * secondsForPowerupLevel);
		isCoinsx2PowerupActive = false;
		levelManager.SwapCoins(isCoinsx2Active);
		UIManager.HidePowerupStatus(Powerup.powerupType.COINSX2);
	}

	/// <summary>
	/// What a powerup spot gets: each type is drawn with its probability once enough tracks went
	/// without it. NONE leaves the spot empty.
	/// </summary>
	public Powerup.powerupType GetRandomPowerupType(){
		if (isTutorialActive)
			return Powerup.powerupType.NONE;

		minigameType spawning = currentMinigameSpawning == minigameType.RANDOM ? currentMinigameType : currentMinigameSpawning;
		Powerup.powerupType boostType = Powerup.powerupType.BOOSTMG1;
		if (spawning == minigameType.MINIGAME02)
			boostType = Powerup.powerupType.BOOSTMG2;
		else if (spawning == minigameType.MINIGAME04)
			boostType = Powerup.powerupType.BOOSTMG4;

		List<Powerup.powerupType> candidates = new List<Powerup.powerupType>();
		if (levelManager.curTracksWithoutBoosts >= levelManager.tracksWithoutPowerups && !isBoostActive && Random.value < curBoostSpawnProc)
			candidates.Add(boostType);
		if (MagnetLevel > 0 && levelManager.curTracksWithoutMagnets >= levelManager.tracksWithoutPowerups && !IsMagnetActive && Random.value < curMagnetSpawnProc)
			candidates.Add(Powerup.powerupType.MAGNET);
		if (levelManager.curTracksWithoutShields >= levelManager.tracksWithoutPowerups && !isTemporaryShieldActive && Random.value < curTempShieldSpawnProc)
			candidates.Add(Powerup.powerupType.SHIELD);
		if (levelManager.curTracksWithoutCoinsx2 >= levelManager.tracksWithoutPowerups && !isCoinsx2PowerupActive && Random.value < curCoinsx2PowerupSpawnProc)
			candidates.Add(Powerup.powerupType.COINSX2);

		// A spot counts as a gap for every type it does not get.
		levelManager.curTracksWithoutBoosts++;
		levelManager.curTracksWithoutMagnets++;
		levelManager.curTracksWithoutShields++;
		levelManager.curTracksWithoutCoinsx2++;
		if (candidates.Count == 0)
			return Powerup.powerupType.NONE;

		Powerup.powerupType type = candidates[Random.Range(0, candidates.Count)];
		switch (type){
		case Powerup.powerupType.MAGNET:
			levelManager.curTracksWithoutMagnets = 0;
			break;
		case Powerup.powerupType.SHIELD:
			levelManager.curTracksWithoutShields = 0;
			break;
		case Powerup.powerupType.COINSX2:
			levelManager.curTracksWithoutCoinsx2 = 0;
			break;
		default:
			levelManager.curTracksWithoutBoosts = 0;
			break;
		}
		return type;
	}

	/// <summary>
	/// Each coin colour level adds a run distance past which coins are worth one more.
	/// </summary>
	public void SetCoinColorDistances(){
		coinColorDistances.Clear();
		for (int i = 0; i < CoinColorLevel; i++)
			coinColorDistances.Add(coinColorDistanceStep * (i + 1));
	}

	int GetCoinValue(){
		int value = 1;
		for (int i = 0; i < coinColorDistances.Count; i++){
			if (runDistance >= coinColorDistances[i])
				value++;
		}
		return value;
	}

	public void BeginPlayerIntermittence(){
		Invincibility = true;
	}

	// Stays subscribed: every blinking player raises the end event, and callers subscribe once (-= then +=).
	public void FinishPlayerIntermittence(){
		Invincibility = false;
	}

	/// <summary>
	/// A near miss counts when the player is still alive after the delay.
	/// </summary>
	public IEnumerator CloseCallCount(PlayerController player, Obstacle obstacle, float delay){
		// Whether the players could be hit when the obstacle came near: not while they blink.
		bool blinking = Invincibility;
		if (delay > 0)
			yield return new WaitForSeconds(delay);
		else
			yield return null;

		// A hit that a shield took (the blinking has begun since), or an obstacle met while blinking, is no near miss.
		if (player && player.isAlive && playersToDie.Count == 0 && currentGameState == gameState.PLAYING && obstacle != deathObstacle && !blinking && !Invincibility){
			collectableManager.AddValue(CollectableManager.statType.CLOSE_CALLS, 1);
			UIManager.ShowFeedback(UIManager.PositiveFeedbackType.closeCall);
		}
	}

	#endregion

	#region Wallet

	/// <summary>
	/// Coins picked in a run (true) are worth their colour and doubled by x2 and Midas; gifts (false)
	/// are added as they are.
	/// </summary>
	public void AddCoins(int coins, bool inGame){
		if (inGame){
			coins *= GetCoinValue();
			if (isCoinsx2Active || isCoinsx2PowerupActive)
				coins *= 2;
			if (HasMidas)
				coins *= 2;

			coinsInARow++;
			if (coinsInARow == 30)
				UIManager.ShowFeedback(UIManager.PositiveFeedbackType.pick30Coins);

			collectableManager.AddValue(CollectableManager.statType.COINS_PICKED, coins);
			if (isBoostActive)
				collectableManager.AddValue(CollectableManager.statType.COINS_WHILE_IN_BOOST, coins);
		}
		TotalCoins += coins;
	}

	public void AddCoinsStore(int coins){
		TotalCoins += coins;
		SettingsManager.SaveInventory("GameManager, AddCoinsStore", true);
		UIManager.UpdateCoinsInventory();
	}

	public void AddDiamondsStore(int diamonds){
		TotalDiamonds += diamonds;
		SettingsManager.SaveInventory("GameManager, AddDiamondsStore", true);
		UIManager.UpdateDiamondsInventory();
		UIManager.UpdateDiamondInventory(TotalDiamonds);
	}

	#endregion

	#region Hook and worlds

	/// <summary>
	/// Opens the claw machine; hideDiamonds leaves the diamond prizes out.
	/// </summary>
	public void LoadHook(HookManager.lastUI lastUI, bool hideDiamonds){
		SmoothCamera.cam.enabled = false;
		hookManager.Show(lastUI, hideDiamonds);
	}

	public void UnloadHook(){
		SmoothCamera.cam.enabled = true;
		SettingsManager.SaveGameStats();
	}

	/// <summary>
	/// The cannon track: once the players are half way along it, the camera turns up, the cannon
	/// fires and the curtain brings the next world.
	/// </summary>
	void CheckCannon(){
		if (!levelManager.isCannonTrackPlaced || isChangingWorld)
			return;

		Transform player = currentMinigameManager.players[0].mTransform;
		for (int i = 0; i < levelManager.trackList.Count; i++){
			Track track = levelManager.trackList[i];
			if (track && track.content == Track.trackContent.CANNON && Vector3.Dot(player.position - track.mTransform.position, player.forward) >= track.length * 0.5f){
				isChangingWorld = true;
				currentGameState = gameState.CHANGING_WORLD;
				SmoothCamera.stop = true;
				Vector3 angles = SmoothCamera.mTransform.localEulerAngles;
				StartCoroutine(SmoothCamera.Rotate(false, angles, angles + new Vector3(-25f, 0f, 0f), 1f, true));
				return;
			}
		}
	}

	/// <summary>
	/// Called by the camera turn before the curtain: the players are shot away, and the run goes on
	/// in the new world.
	/// </summary>
	public void FireCannon(){
		for (int i = 0; i < currentMinigameManager.players.Count; i++)
			currentMinigameManager.players[i].SendMessage("SetRenderer", false, SendMessageOptions.DontRequireReceiver);
		AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionShotLong, false, AudioManager.soundType.SFX, true);
		StartCoroutine(WaitWorldChange(AmbientManager.Instance.currentWorld));
	}

	IEnumerator WaitWorldChange(AmbientManager.world before){
		// The curtain's callback changes the world.
		float time = 0;
		while (AmbientManager.Instance.currentWorld == before && time < 4f){
			time += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);

		levelManager.ResetLevel();
		levelManager.trackLength = 0f;
		levelManager.isCannonTrackPlaced = false;
		currentMinigameManager.ResetGame(true);
		for (int i = 0; i < currentMinigameManager.players.Count; i++)
			currentMinigameManager.players[i].SendMessage("SetRenderer", true, SendMessageOptions.DontRequireReceiver);
		levelManager.TrackSetup(false);
		PartialScore = 0;

		SmoothCamera.Animator(false);
		SmoothCamera.mTransform.localEulerAngles = new Vector3(4f, 0f, 0f);
		SmoothCamera.SetMode((SmoothCamera.mode)currentMinigameType);
		SmoothCamera.stop = false;
		UIManager.instance.ShowInGame();
		UIManager.instance.groupCountdown.SetActive(true);

		IEnumerator countdown = Countdown();
		while (countdown.MoveNext())
			yield return countdown.Current;
		isChangingWorld = false;
		Run();
		PlayRun();
	}

	#endregion
}
