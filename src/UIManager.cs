using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using ArabicSupport;

public partial class UIManager : MonoBehaviour {

	//reference to this
	public static UIManager instance;

	#region Auxiliar parameters
	/// 
	/// Auxiliar parameters
	/// 
	
	//show log?
	public bool debugMode;
	#endregion

	#region MenuStructure
	/// 
	/// MenuStructure
	/// 
	
	//main canvas ref
	public Canvas canvasUI;
	
	//current menu structure
	public enum UIGroup { main, inGame, dead, pause, countdown, endLevel, debug, options, language, practice, shopMain, shopSingleUse, shopPowerups, shopHats, shopSuperpowers, shopCoins, noCoins, noDiamonds, hook, credits, missions, leaderboards, popupBuying, popupBuyingError, dailyGift, singleUse, appRater, tutorial};
	private UIGroup _currentUI;
	public UIGroup currentUI {
		get {
			return _currentUI;
		}
		set {
			// Every assignment sends a screen hit, even when the value does not change. That
			// includes the one in Awake, so the main screen is reported once at startup.
			_currentUI = value;
			GoogleAnalytics.Client.SendScreenHit(currentUI.ToString());
		}
	}
	internal UIGroup _lastUI;
	/// <summary>
	/// Canvas height, read in Start. It stays 0 until Start has run.
	/// </summary>
	private float UIHeight = 0f;
	public GameObject groupMain;
	public GameObject groupInGame;
	public GameObject groupDead;
	public GameObject groupPause;
	public GameObject groupCountdown;
	public GameObject groupEndLevel;
	public GameObject groupDebug;
	public GameObject groupOptions;
	public GameObject groupLanguage;
	public GameObject groupPractice;
	public GameObject groupShopCommon;
	public GameObject groupShopMain;
	public GameObject groupShopSingleUse;
	public GameObject groupShopPowerups;
	public GameObject groupShopHats;
	public GameObject groupShopSuperpowers;
	public GameObject groupShopCoins;
	public GameObject groupNoCoins;
	public GameObject groupNoDiamonds;
	public GameObject groupHook;
	public GameObject groupCredits;
	public GameObject groupMissions;
	public GameObject groupLeaderboards;
	public GameObject groupPopupBuying;
	public GameObject groupPopupBuyingError;
	public GameObject groupDailyGift;
	public GameObject groupSingleUse;
	public GameObject groupAppRater;
	public GameObject groupTutorial;

	//to avoid clicking the first shop UI option as we enter the screen
	private float shopPanelMovingTime = 0.4f;

	/// <summary>
	/// Not set anywhere in this file.
	/// </summary>
	private bool fromMain;
	#endregion

	#region MainMenu
	/// 
	/// Main Menu
	/// 
	
	public Material materialCosmetics;
	public Material materialGame1;
	public Material materialGame2;
	public Material materialGameTC;
	
	//bubble animation
	public Image mainBubble;
	
	//drawer panel
	public Image mainImageDrawer;
	public Image mainButtonArrowDrawer;
	private bool drawerClosed = true;
	private bool drawerAnimationFinished = true;
	
	//ratio constants
	private float ratioWideScreen = 1.77777778f;
	/// <summary>
	/// These are 16:9 and 4:3 written as height over width, matching how Start measures the canvas.
	/// </summary>
	private float ratioTV = 1.33333333f;
	
	//inventory
	public Image mainImageShopInventory;
	public TextMeshProUGUI mainTextShopInventory;
	
	//video diamonds
	public GameObject mainButtonVideoDiamonds;
	public TextMeshProUGUI mainTextVideoDiamonds;
	
	//main bubble
	public Image mainImageBubble;
	public TextMeshProUGUI mainTextBubble;
	public Color mainImageBubbleColorMoscow;

	
	#endregion
	#region InGame
	/// 
	/// In Game
	/// 
	
	public GameObject inGameOverlayBomb;

	//bottom left texts
	public TextMeshProUGUI inGameTextCoins;
	public TextMeshProUGUI inGameTextScore;
	public TextMeshProUGUI inGameTextRecord;

	public Image inGamePracticeGuy;
	
	//powerup statuses
	public GameObject powerupStatusInvisibleButton;
	public PowerupStatus[] inGamePowerupStatuses;
	
	public Sprite spritePowerupBoost;
	public Sprite spritePowerupDoubleCoins;
	public Sprite spritePowerupMagnet;
	public Sprite spritePowerupShield;
	
	//single use items
	public GameObject inGameSingleUseIntro;
	public GameObject inGameSwitchMultiplier;
	public TextMeshProUGUI inGameTextMultiplier;
	public GameObject inGameMedallionUsed;
	public SingleUseItem[] inGameSingleUseItems;
	internal bool isMultiplierShowing;
	
	public Sprite spriteSingleUseBoost;
	public Sprite spriteSingleUseSuperBoost;
	public Sprite spriteSingleUseDoubleCoins;
	public Sprite spriteSingleUseBomb;
	public Sprite spriteSingleUseRevive;
	
	#endregion
	#region Ingame - Positive feedback
	/// 
	/// In Game   -    Positive feedback
	/// 
	
	//character animation
	public GameObject inGamePositiveFeedback;
	public TextMeshProUGUI inGamePositiveFeedbackText;
	public GameObject[] ingamePositiveFeedbackCharacters;
	
	//coins multiplier
	public GameObject inGameMultiplierCoins;
	public TextMeshProUGUI inGameMultiplierCoinsText;
	
	#endregion
	#region InGame - Tutorial
	/// 
	/// In Game   -    Tutorial
	/// 
	
	//shadow lanes
	public GameObject tutorialShadowLaneCenter;
	public GameObject tutorialShadowLaneRight;
	public GameObject tutorialShadowLaneLeft;
	
	//center image
	public GameObject tutorialImageArrow1;
	public GameObject tutorialImageAccelerometer;

	//hand movement
	public GameObject tutorialHandWrapper;
	public GameObject tutorialHand;
	
	//free ride text
	public GameObject tutorialTextFreeRide;
	
	//forbidden hands
	public GameObject tutorialHandForbidden;
	public GameObject tutorialHandForbidden2;
	
	/// <summary>
	/// Static, so the lane stays across scene reloads until something resets it.
	/// </summary>
	public static PlayerController.lane lastLane = PlayerController.lane.none;
	
	#endregion
	#region BestScoreScreen
	/// 
	/// BestScoreScreen
	/// 
	
	public RectTransform fbspotWrapper;
	public GameObject fbspotGroup;
	public GameObject[] fbspotCharacters;
	
	//references
	public Image fbspotImageFriend;
	public Image fbspotImageTrumpet;
	public TextMeshProUGUI fbspotRecord;
	public TextMeshProUGUI fbspotFriendName;
	public TextMeshProUGUI fbspotDistance;

	private int lastCharIndex;
	
	#endregion
	#region DeadScreen
	/// 
	///  Dead Screen
	/// 
	
	public TextMeshProUGUI deadTextDiamondInventory;
	public Image deadLoadingBlackBar;
	public TextMeshProUGUI deadTextReviveCost;
	public RectTransform deadButtonReviveDiamond;
	public RectTransform deadButtonReviveVideo;
	public GameObject deadGroupLoadingAd;

	private Vector3 loadingBarAnchoredPosition;
	#endregion
	#region PauseScreen
	/// 
	///  Pause Screen
	/// 
	
	public Image pauseImageMusic;
	public Sprite pauseImageMusicOn;
	public Sprite pauseImageMusicOff;
	public Image pauseImageFx;
	public Sprite pauseImageFxOn;
	public Sprite pauseImageFxOff;

	public MissionInfo pauseMission1;
	public MissionInfo pauseMission2;
	public MissionInfo pauseMission3;
	#endregion
	#region Countdown
	/// 
	/// Countdown
	/// 
	
	public TextMeshProUGUI countdownTextCountdown;
	#endregion
	#region EndLevel
	/// 
	///  EndLevel
	/// 
	
	public TextMeshProUGUI endlevelTextRecord;
	public TextMeshProUGUI endlevelTextScore;
	public TextMeshProUGUI endLevelTextShopInventory;
	
	public GameObject endLevelFBConnect;
	public GameObject endLevelFBConnected;
	public GameObject endLevelScrollFB;
	public GameObject endLevelWrapperFriend;
	public GameObject endLevelWrapperInviteFriends;
	public GameObject endLevelWrapperConnecting;
	public Scrollbar endLevelFriendsScrollbar;
	
	public GameObject endLevelGroupShare;
	public GameObject endLevelGroupOffer;
	public GameObject endLevelGroupNoOffer;
	public GameObject endLevelGroupWorld;
	public Image endLevelImageShare;
	public Sprite spriteShareRun;
	public Sprite spriteShareBike;
	public Sprite spriteShareSwim;

	private float secondsSkipped = 0f;

	private float lastFriendScore;
	private bool lastFriendIsFake;

	private bool showImmediate;
	#endregion
	#region OptionsMenu
	/// 
	/// Options Menu
	/// 
	
	public Toggle debugToggleInvincibility;
	public TextMeshProUGUI textCurrentTrack;
	public TextMeshProUGUI textLastTrack;
	
	public RectTransform optionsBackground;
	public GameObject optionsButtonRestorePurchases;
	public GameObject optionsButtonGooglePlus;
	public RectTransform optionsButtonTutorial;
	public Image optionsImageMusic;
	public Image optionsImageFx;
	public Image optionsCheckTutorial;
	public Sprite checkOff;
	public Sprite checkOn;
	public TextMeshProUGUI optionsTextFacebook;
	public TextMeshProUGUI optionsTextGooglePlus;
	public GameObject[] optionsAccelerometerSensitivityBar;
	
	#endregion
	#region LanguageMenu
	/// 
	/// Language Menu
	/// 
	
	public Image optionsImageFlag;
	public Sprite flagMiniES;
	public Sprite flagMiniEN;
	public Sprite flagMiniKR;
	public Sprite flagMiniJP;
	public Sprite flagMiniCN;
	public Sprite flagMiniIT;
	public Sprite flagMiniBR;
	public Sprite flagMiniFR;
	public Sprite flagMiniDE;
	public Sprite flagMiniRU;
	#endregion
	#region Practice
	/// 
	/// Practice
	/// 
	
	public GameObject practiceGroupUnlock;
	#endregion
	#region Shop
	/// 
	/// Shop
	/// 
	
	public Sprite shopCurrencyCoins;
	public Sprite shopCurrencyDiamonds;
	public Sprite shopCurrencyCash;
	
	//cloud rect transforms
	public RectTransform shopRTCloud1;
	private float cloud1Speed;
	public RectTransform shopRTCloud2;
	private float cloud2Speed;
	public RectTransform shopRTCloud3;
	private float cloud3Speed;
	public RectTransform shopRTCloud4;
	private float cloud4Speed;
	public RectTransform shopRTCloud5;
	private float cloud5Speed;
	public RectTransform shopRTCloud6;
	private float cloud6Speed;
	public RectTransform shopRTCloud7;
	private float cloud7Speed;
	public RectTransform shopRTCloud8;
	private float cloud8Speed;
	public RectTransform shopRTCloud9;
	private float cloud9Speed;

	/// <summary>
	/// The current speed starts equal to the base speed.
	/// </summary>
	private float cloudBaseSpeed = 40f;
	private float cloudCurrentSpeed = 40f;
	/// <summary>
	/// The two bounds are canvas x values in units.
	/// </summary>
	private float cloudOutOfBounds = -550f;
	private float cloudInitBounds = 1050f;

	//currency backgrounds
	public RectTransform shopBackgroundCoins;
	public TextMeshProUGUI shopTextCoins;
	public RectTransform shopBackgroundDiamonds;
	public TextMeshProUGUI shopTextDiamonds;
	
	//main background Images
	public Image shopBackgroundSingleUse;
	public Image shopBackgroundPowerups;
	public Image shopBackgroundHats;
	public Image shopBackgroundSuperpowers;
	
	//main menu images
	public GameObject shopMainInventoryImageSingleUse;
	public GameObject shopMainInventoryImagePowerups;
	public GameObject shopMainInventoryImageHats;
	public GameObject shopMainInventoryImageSuperpowers;
	
	//main menu texts
	public TextMeshProUGUI shopMainInventoryTextSingleUse;
	public TextMeshProUGUI shopMainInventoryTextPowerups;
	public TextMeshProUGUI shopMainInventoryTextHats;
	public TextMeshProUGUI shopMainInventoryTextSuperpowers;
	
	//singleuse menu
	public RectTransform[] shopSingleUseItems;
	public Scrollbar shopSingleUseScrollbar;
	/// <summary>
	/// Public, so the value set in the inspector is the starting value.
	/// </summary>
	public float singleUseMenuTimeLeft;
	
	//powerups menu
	public RectTransform[] shopPowerupsItems;
	public Scrollbar shopPowerupsScrollbar;
	public Sprite spriteWorldBarcelona;
	public Sprite spriteWorldLondon;
	public Sprite spriteWorldTokyo;
	public Sprite spriteWorldMoscow;
	
	//superpowers menu
	public Scrollbar shopSuperpowersScrollbar;
	public Sprite spriteSuperpowerMedallion;
	public Sprite spriteSuperpowerMidas;
	public Sprite spriteSuperpowerNoAds;
	public Sprite spriteSuperpowerPracticeMode;
	public Sprite spriteSuperpowerUnlockWorlds;

	public bool shopHatsAutoRotateCharacter = true;

	//hats menu

	//disabled color
	public Color shopHatsDisabledColor;

	//select characters buttons
	public Image shopHatsButtonPink;
	public Image shopHatsButtonSmart;
	public Image shopHatsButtonLegs;
	public Image shopHatsButtonDiver;
	public Image shopHatsButtonBike;

	//all cosmetics
	public Image[] shopHatsCosmetics;

	//pop info
	public GameObject shopHatsPopInfo;
	public TextMeshProUGUI shopHatsTextCosmeticTitle;
	
	//price group
	public GameObject shopHatsPriceGroup;
	public Image shopHatsPriceCurrency;
	public TextMeshProUGUI shopHatsPriceValue;

	//cosmetic selected buy options
	public GameObject shopHatsButtonBuy;
	public GameObject shopHatsButtonConnectFB;
	public GameObject shopHatsImageCheck;

	//textbox on the button
	public TextMeshProUGUI shopHatsTextButtonBuy;

	//character to render cosmetics
	public RectTransform shopHatsRenderCharacter;

	/// <summary>
	/// The lists start empty on each instance.
	/// </summary>
	private List<ShopManager.cosmetic> shopHatsCosmeticReferences = new List<ShopManager.cosmetic>();
	private List<int> shopHatsCosmeticReferencesNotOwned = new List<int>();
	private PlayerController.character shopHatsCurrentCharacter = PlayerController.character.runner;
	private int shopHatsLastCosmetic;
	private ShopManager.cosmetic shopHatsCurrentCosmetic;
	/// <summary>
	/// Starts at the first entry.
	/// </summary>
	private int shopHatsCosmeticReferencesSelected = 0;
	private GameObject shopHatsCurrentPrefab;
	private Cosmetic cosmeticToLoad;
	private bool updateAnimTimes;
	
	//coins menu
	public RectTransform shopCoinsScrollContent;
	
	//coins to video
	public GameObject shopCoinsWrapperVideo;
	public GameObject shopCoinsWrapperFB;
	public GameObject shopCoinsWrapperTW;

	internal bool coinsRewardedFB;
	internal bool coinsRewardedTW;
	
	//coins menu references
	public TextMeshProUGUI shopCoinsCoinsTier1Amount;
	public TextMeshProUGUI shopCoinsCoinsTier1Price;
	public TextMeshProUGUI shopCoinsCoinsTier2Amount;
	public TextMeshProUGUI shopCoinsCoinsTier2Price;
	public TextMeshProUGUI shopCoinsCoinsTier3Amount;
	public TextMeshProUGUI shopCoinsCoinsTier3Price;
	public TextMeshProUGUI shopCoinsCoinsTier4Amount;
	public TextMeshProUGUI shopCoinsCoinsTier4Price;
	public TextMeshProUGUI shopCoinsCoinsTier5Amount;
	public TextMeshProUGUI shopCoinsCoinsTier5Price;
	public TextMeshProUGUI shopCoinsDiamondsTier1Amount;
	public TextMeshProUGUI shopCoinsDiamondsTier1Price;
	public TextMeshProUGUI shopCoinsDiamondsTier2Amount;
	public TextMeshProUGUI shopCoinsDiamondsTier2Price;
	public TextMeshProUGUI shopCoinsDiamondsTier3Amount;
	public TextMeshProUGUI shopCoinsDiamondsTier3Price;
	public TextMeshProUGUI shopCoinsDiamondsTier4Amount;
	public TextMeshProUGUI shopCoinsDiamondsTier4Price;
	public TextMeshProUGUI shopCoinsDiamondsTier5Amount;
	public TextMeshProUGUI shopCoinsDiamondsTier5Price;
	public TextMeshProUGUI shopCoinsCoinsVideoAmount;
	public TextMeshProUGUI shopCoinsCoinsFBAmount;
	public TextMeshProUGUI shopCoinsCoinsTWAmount;
	#endregion
	#region MissionAccomplishedPopup
	/// 
	///  Mission Accomplished popup
	/// 
	
	public GameObject missionAccomplishedGroup;
	public Image missionAccomplishedImage;
	public TextMeshProUGUI missionAccomplishedText;
	public Sprite spriteMissionCosmetics;
	public Sprite spriteMissionObjects;
	public Sprite spriteMissionShop;
	public Sprite spriteMissionSkill1;
	public Sprite spriteMissionSkill2;
	public Sprite spriteMissionSkill3;
	public Sprite spriteMissionSocial;
	#endregion
	#region CreditsScreen
	/// 
	///  Credits Screen
	/// 
	
	public TextMeshProUGUI creditsLeft;
	public TextMeshProUGUI creditsRight;

	private float originalEulerAnglesX;
	#endregion
	#region Hook
	/// 
	///  Hook screen
	/// 
	
	//groups
	public GameObject hookPopupReward;
	public GameObject hookGroupBox;
	public GameObject hookGroupReward;
	
	//hook rays
	public GameObject hookRadiusGlow;
	
	//prize object
	public Image hookImageReward;
	public Sprite spriteImageRewardCoins;
	public Sprite spriteImageRewardDiamonds;
	public TextMeshProUGUI hookTextCount;
	
	//buttons
	public GameObject hookButtonPickClose;
	public GameObject hookButtonPickDaily;
	
	//prize type
	private HookPrize.prizeType lastHookPrizeType;
	private HookPrize.prizeSubType lastHookPrizeSubType;
	private Cosmetic lastPrizeCosmetic;
	#endregion
	#region Missions
	/// 
	///  Missions
	/// 
	
	public GameObject missionsOverlayDark;
	public GameObject missionsButtonContinue;
	public TextMeshProUGUI missionsTextCoinsInventory;
	public Image missionsImageCoinsInventory;
	
	public MissionInfo missionsMission1;
	public MissionInfo missionsMission2;
	public MissionInfo missionsMission3;
	
	private bool updateMissions = true;
	#endregion
	#region Multipliers
	/// 
	/// Multipliers
	/// 
	
	public Image missionsWhiteCoin;
	public GameObject missionsMultiplier;
	public TextMeshProUGUI missionsTextMultiplierValue;
	public Animator missionsImageHook;
	public RectTransform missionsOverlayHook;
	
	private int easterEggCounter;

	#endregion
	#region Leaderboards
	/// 
	///  Leaderboards
	/// 
	
	public GameObject leaderboardsFBConnect;
	public GameObject leaderboardsFBConnected;
	public GameObject leaderboardsScrollFB;
	public Scrollbar leaderboardsFriendsScrollbar;
	#endregion
	#region Daily Gift
	/// 
	/// Daily Gift
	/// 
	
	public Image dailyGiftBack1;
	public Image dailyGiftBack2;
	public Image dailyGiftBack3;
	public Image dailyGiftBack4;
	public Image dailyGiftBack5;
	public Color dailyGiftColorCurrent;
	public HookPrize dailyGiftPrize;
	#endregion
	#region AppRater
	/// 
	/// AppRater
	/// 

	public GameObject appRaterGroup1;
	public GameObject appRaterGroup2;
	#endregion

	#region TutorialMode

	public RectTransform tutorialMask;
	public RectTransform tutorialFrame;
	public RectTransform tutorialButtonCopy;
	public RectTransform tutorialShopStep1;
	public RectTransform tutorialShopStep2;
	public RectTransform tutorialShopStep3;
	public RectTransform tutorialShopStep4;
	public TextMeshProUGUI tutorialShopTextStep;
	public TutorialTransform[] tutorialShopTransforms;
	public RectTransform tutorialHookRotate;

	#endregion

	public long lastGiftLoginTime;
	public int nextDailyGift;
	private int currentDailyGift;

	//regular hook, every x missions
	private int missionsCompleted = 0;
	private bool hookCoinCompleted = false;

	#region Tutorial shop

	/// <summary>
	/// Checked first in Update's back handling, ahead of the current screen.
	/// </summary>
	bool tutorialShopShowing = false;
	int tutorialShopCurrentStep = 0;
	GameObject currentButton;
	#endregion
	
	void Awake() {

		// The static reference points at whichever instance ran Awake last. Other classes reach
		// this manager through it, so it must be set before anything calls the static helpers
		// below.
		instance = this;

		// Goes through the property, so it also sends the first screen hit.
		currentUI = UIGroup.main;

		//random speeds for the clouds
		cloud1Speed = UnityEngine.Random.Range(0.5f, 2f);
		cloud2Speed = UnityEngine.Random.Range(0.5f, 2f);
		cloud3Speed = UnityEngine.Random.Range(0.5f, 2f);
		cloud4Speed = UnityEngine.Random.Range(0.5f, 2f);
		cloud5Speed = UnityEngine.Random.Range(0.5f, 2f);
		cloud6Speed = UnityEngine.Random.Range(0.5f, 2f);
		cloud7Speed = UnityEngine.Random.Range(0.5f, 2f);
		cloud8Speed = UnityEngine.Random.Range(0.5f, 2f);
		cloud9Speed = UnityEngine.Random.Range(0.5f, 2f);
		
		//set different Options per platform. Ads btn. GPlus btn
		optionsButtonRestorePurchases.gameObject.SetActive(false);
		optionsButtonGooglePlus.gameObject.SetActive(true);

	}

	/// <summary>
	/// Static, so once it is cleared it stays cleared for the rest of the app session, across scene
	/// reloads.
	/// </summary>
	private static bool firstMistake = true;

	// Use this for initialization
	void Start()
	{

		// Ratio is height over width, so a portrait 16:9 screen gives about 1.78 and a 4:3 screen
		// about 1.33. Every size below maps that range onto 0 to 1 through (currentRatio -
		// ratioTV) / (ratioWideScreen - ratioTV), a span of about 0.444. Nothing clamps it, so
		// taller or squarer screens extrapolate past both ends.
		float currentRatio = canvasUI.GetComponent<RectTransform>().sizeDelta.y / canvasUI.GetComponent<RectTransform>().sizeDelta.x;
		UIHeight = canvasUI.GetComponent<RectTransform>().sizeDelta.y;

		//USE THIS FOR 4:3
		float title = 370f;
		float container = 470f;

		// Works out to 50 times that fraction: 0 at 4:3 and 50 at 16:9. The panels grow from 370
		// by 470 to 420 by 500. A 2.0 ratio gives a fraction of 1.5 and an extra 75.
		float titleExtra = 50f - (ratioWideScreen - currentRatio) / (ratioWideScreen - ratioTV) * 50f;
		// Same mapping with 30 as the top: 0 at 4:3 and 30 at 16:9.
		float containerExtra = 30f - (ratioWideScreen - currentRatio) / (ratioWideScreen - ratioTV) * 30f;
		
		shopBackgroundSingleUse.GetComponent<RectTransform>().sizeDelta = new Vector2(title + titleExtra, container + containerExtra);
		shopBackgroundPowerups.GetComponent<RectTransform>().sizeDelta = new Vector2(title + titleExtra, container + containerExtra);
		shopBackgroundHats.GetComponent<RectTransform>().sizeDelta = new Vector2(title + titleExtra, container + containerExtra);
		shopBackgroundSuperpowers.GetComponent<RectTransform>().sizeDelta = new Vector2(title + titleExtra, container + containerExtra);


		//ALWAYS
		float aux = 0.75f + 0.25f * ((currentRatio - ratioTV) / (ratioWideScreen - ratioTV));

		//4:3: 75%
		//16:9: 100%
		mainBubble.transform.localScale = new Vector3(aux, aux, aux);

		// The bubble's y moves from -8 at 4:3 up to 124 at 16:9. Its x and z keep what the scene
		// set.
		float auxY = -8f + 132f * ((currentRatio - ratioTV) / (ratioWideScreen - ratioTV));
		mainBubble.transform.localPosition = new Vector3(mainBubble.transform.localPosition.x, auxY, mainBubble.transform.localPosition.z);

		// The cosmetics render character scales from 1 at 4:3 up to 1.3 at 16:9.
		float auxChar = (currentRatio - ratioTV) * 0.3f / (ratioWideScreen - ratioTV) + 1f;
		shopHatsRenderCharacter.localScale = new Vector3(auxChar, auxChar, auxChar);

		// The best-score wrapper shrinks from 1 at 16:9 down to 0.8 at 4:3.
		float fbspotWrapperScale = 1f - (((ratioWideScreen - currentRatio) / (ratioWideScreen - ratioTV)) * 0.2f);
		fbspotWrapper.localScale = new Vector3(fbspotWrapperScale, fbspotWrapperScale, fbspotWrapperScale);

		//confetti relative position
		float xPos = (ratioWideScreen - currentRatio) / (ratioWideScreen - ratioTV);
		float yPos = 7.9f - (((ratioWideScreen - currentRatio) / (ratioWideScreen - ratioTV)) * 0.2f);
		GameManager.SharedInstance().SmoothCamera.particleRef.confeti.transform.position = new Vector3(xPos, yPos, GameManager.SharedInstance().SmoothCamera.particleRef.confeti.transform.position.z);

		// Runs after the layout above, once the canvas size has been read.
		DailyGiftCheck();
	}
	
	// Update is called once per frame
	void Update() {
		
		//quit app on back if android
		if (Input.GetKeyDown(KeyCode.Escape)) {

			// While the shop tutorial is up, back does nothing at all, not even the back sound.
			// This keeps the guided steps from being skipped.
			if(tutorialShopShowing)
			{
				return;
			}

			// Screens with no case here play only the back sound and otherwise ignore the key.
			// Dead and hook are listed with empty cases, so back never leaves them. Countdown,
			// debug, the popups, daily gift, single use and tutorial fall through the same way.
			switch(currentUI)
			{
				// On the main menu, back closes the application.
				case UIGroup.main:		Application.Quit();				break;
				case UIGroup.inGame:	ShowPause();					break;
				case UIGroup.dead:											break;
				case UIGroup.pause:		Resume();						break;
				case UIGroup.endLevel:	Exit();							break;
				case UIGroup.options:	HideOptions();					break;
				case UIGroup.language:	HideLangOptions();				break;
				case UIGroup.practice:	HidePractice();					break;
				case UIGroup.shopMain:	BackShop();						break;
				case UIGroup.shopSingleUse:	BackShop();						break;
				case UIGroup.shopPowerups:	BackShop();						break;
				case UIGroup.shopHats:	BackShop();						break;
				case UIGroup.shopSuperpowers:	BackShop();						break;
				case UIGroup.shopCoins:	BackShop();						break;
				case UIGroup.noCoins:	HideNoCoins();					break;
				case UIGroup.noDiamonds:HideNoDiamonds();				break;
				case UIGroup.hook: 											break;
				case UIGroup.credits:	HideCredits();					break;
				case UIGroup.missions:	HideMissions();					break;
				case UIGroup.leaderboards:	HideLeaderboards();			break;
				case UIGroup.appRater:	AppRaterNone();					break;
			}
			// Plays for every screen that reached the switch, including those where nothing
			// happened.
			AudioManager.Instance.PlayClip(AudioManager.Instance.UIBack, false, AudioManager.soundType.SFX, true, null, 1f, AudioManager.fading.NONE, 0f);
		}

		// Clouds move only while a shop screen shows. Elsewhere they keep their last positions.
		if(IsShopShowing())
		{
			UpdateCloudMovement();
		}

	}

	/// <summary>
	/// Uses Time.time, so the lerp follows scaled time and stalls while timeScale is 0. If overTime
	/// is 0 or less, the loop never runs and the target is applied at once. The last line snaps to
	/// the exact target because the final frame's fraction is usually just under 1.
	/// </summary>
	IEnumerator ChangeScale(Transform t, Vector3 source, Vector3 target, float overTime) {
		float startTime = Time.time;
		while (Time.time < startTime + overTime) {
			t.localScale = Vector3.Lerp(source, target,(Time.time - startTime)/overTime);
			yield return null;
		}
		t.transform.localScale = target;
	}

	public static bool IsBeingHovered() {
		// While the invisible powerup status button is selected, no hover is reported. This comes
		// before the touch test.
		if(EventSystem.current.currentSelectedGameObject == instance.powerupStatusInvisibleButton) {
			return false;
		}

		// Only the first touch is checked. With no touches, such as mouse input in the editor, the
		// answer is always false.
		if (Input.touchCount > 0) {
			return EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
         }
		return false;
	}
	
	/// 
	/// Common UIManager Methods
	/// 
	
	public void PlayButtonSound(string buttonType) {
		// Any string other than "back" or "buy", including an empty one, plays the normal click.
		switch(buttonType) {
			case "back":	AudioManager.Instance.PlayClip(AudioManager.Instance.UIBack, false, AudioManager.soundType.SFX, true, null, 1f, AudioManager.fading.NONE, 0f);		break;
			case "buy":		AudioManager.Instance.PlayClip(AudioManager.Instance.UIBuy, false, AudioManager.soundType.SFX, true, null, 1f, AudioManager.fading.NONE, 0f);		break;
			default:		AudioManager.Instance.PlayClip(AudioManager.Instance.UIClick, false, AudioManager.soundType.SFX, true, null, 1f, AudioManager.fading.NONE, 0f);		break;
		}
	}
	
	public void Dummy() {
	}

	private void UpdateMusicSprites() {
		// Pause and options show the same icons. Both are switched together so they never
		// disagree.
		if(SettingsManager.instance.isMusicActive) {
			pauseImageMusic.sprite = pauseImageMusicOn;
			// Each image is resized to the sprite's own rect, so on and off sprites of different
			// sizes are not stretched to the old size.
			pauseImageMusic.GetComponent<RectTransform>().sizeDelta = new Vector2(pauseImageMusicOn.rect.width, pauseImageMusicOn.rect.height);

			optionsImageMusic.sprite = pauseImageMusicOn;
			optionsImageMusic.GetComponent<RectTransform>().sizeDelta = new Vector2(pauseImageMusicOn.rect.width, pauseImageMusicOn.rect.height);
		}
		else {
			pauseImageMusic.sprite = pauseImageMusicOff;
			pauseImageMusic.GetComponent<RectTransform>().sizeDelta = new Vector2(pauseImageMusicOff.rect.width, pauseImageMusicOff.rect.height);

			optionsImageMusic.sprite = pauseImageMusicOff;
			optionsImageMusic.GetComponent<RectTransform>().sizeDelta = new Vector2(pauseImageMusicOff.rect.width, pauseImageMusicOff.rect.height);
		}
		if(SettingsManager.instance.isSFXActive) {
			pauseImageFx.sprite = pauseImageFxOn;
			pauseImageFx.GetComponent<RectTransform>().sizeDelta = new Vector2(pauseImageFxOn.rect.width, pauseImageFxOn.rect.height);

			optionsImageFx.sprite = pauseImageFxOn;
			optionsImageFx.GetComponent<RectTransform>().sizeDelta = new Vector2(pauseImageFxOn.rect.width, pauseImageFxOn.rect.height);
		}
		else {
			pauseImageFx.sprite = pauseImageFxOff;
			pauseImageFx.GetComponent<RectTransform>().sizeDelta = new Vector2(pauseImageFxOff.rect.width, pauseImageFxOff.rect.height);

			optionsImageFx.sprite = pauseImageFxOff;
			optionsImageFx.GetComponent<RectTransform>().sizeDelta = new Vector2(pauseImageFxOff.rect.width, pauseImageFxOff.rect.height);
		}
	}
}
