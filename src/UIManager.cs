/*
 * A partial MonoBehaviour that keeps one scene-wide instance and holds the inspector references
 * for every screen group, from the main menu and in-game overlay to the shop, missions, hook and
 * daily gift. Each frame Update sends the back key to the current screen's close or back method,
 * moves the shop clouds while the shop group is active, and refreshes the in-game texts while that
 * screen shows. Start resizes and rescales several elements by the canvas aspect ratio,
 * interpolating between 4:3 and 16:9. The in-game code fills a bar of single-use items that closes
 * after a countdown, places picked powerups in status slots, and shows tutorial arrows and gesture
 * hands. The static members reach the fields through instance, so they need Awake to have run
 * first.
 */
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
	/// <summary>
	/// Every assignment sends a screen hit named after the new value, even when the value does not
	/// change, so setting it again counts the same screen twice.
	/// </summary>
	public UIGroup currentUI {
		get {
			return _currentUI;
		}
		set {
			_currentUI = value;
			GoogleAnalytics.Client.SendScreenHit(currentUI.ToString());
		}
	}
	internal UIGroup _lastUI;
	/// <summary>
	/// Taken from the canvas height in Start.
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
	/// Set by ShowShopWithAnimation; ExitShop and RotateCamera read it.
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
	/// This and ratioWideScreen are the 4:3 and 16:9 ends of the scale used in Start. They are
	/// compared with the canvas height divided by its width, so they match a portrait canvas.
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
	/// <summary>
	/// PowerupPicked searches these slots in array order, so earlier slots fill first.
	/// </summary>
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
	/// <summary>
	/// ShowSingleUse fills these from index 0 with only the items in stock, so shown items never
	/// leave gaps.
	/// </summary>
	public SingleUseItem[] inGameSingleUseItems;
	/// <summary>
	/// UpdateInGame copies this flag into the switch's active state every frame, so clearing the
	/// flag hides the switch on the next frame.
	/// </summary>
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
	/// NONE while no arrow shows. HideTutorialArrow clears the arrow and the forbidden hands only
	/// for this lane.
	/// </summary>
	public static PlayerController.lane lastLane = PlayerController.lane.NONE;
	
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

	/// <summary>
	/// HideSingleUseReviveBomb puts the dead screen's loading bar back here.
	/// </summary>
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
	/// <summary>
	/// Each cloud's multiplier is drawn between 0.5 and 2 in Awake, so the clouds drift at
	/// different rates.
	/// </summary>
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

	private float cloudBaseSpeed = 40f;
	/// <summary>
	/// IncrementCloudSpeed raises this above cloudBaseSpeed and eases it back. It returns to 40
	/// when the coroutine ends.
	/// </summary>
	private float cloudCurrentSpeed = 40f;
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
	/// Seconds the single-use bar stays on offer. It counts down only while the game state is
	/// PLAYING, so a pause freezes it.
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

	private List<ShopManager.cosmetic> shopHatsCosmeticReferences = new List<ShopManager.cosmetic>();
	private List<int> shopHatsCosmeticReferencesNotOwned = new List<int>();
	private PlayerController.character shopHatsCurrentCharacter = PlayerController.character.PIERNAS;
	private int shopHatsLastCosmetic;
	private ShopManager.cosmetic shopHatsCurrentCosmetic;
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
	/// While this is true, the back key in Update does nothing at all, not even play the back
	/// sound.
	/// </summary>
	bool tutorialShopShowing = false;
	int tutorialShopCurrentStep = 0;
	GameObject currentButton;
	#endregion
	
	/// <summary>
	/// Sets instance before anything else. Every static member reads instance, so another component
	/// calling them before this Awake would find no instance.
	/// </summary>
	void Awake() {

		instance = this;

		// Goes through the property, so the first screen hit is sent here.
		currentUI = UIGroup.main;

		//random speeds for the clouds
		cloud1Speed = UnityEngine.Random.Range(0.5f, 2f);
		// Each call draws independently, so the nine clouds keep separate speeds for the whole
		// session.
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

	private static bool firstMistake = true;

	// Use this for initialization
	void Start()
	{

		// Height over width of the canvas. For a 1080 by 1920 canvas this is 1.7778, the 16:9 end.
		// For 1536 by 2048 it is 1.3333, the 4:3 end.
		float currentRatio = canvasUI.GetComponent<RectTransform>().sizeDelta.y / canvasUI.GetComponent<RectTransform>().sizeDelta.x;
		UIHeight = canvasUI.GetComponent<RectTransform>().sizeDelta.y;

		//USE THIS FOR 4:3
		float title = 370f;
		float container = 470f;

		// The fraction (16:9 − current) / (16:9 − 4:3) is 0 at 16:9 and 1 at 4:3, so titleExtra
		// runs from 50 down to 0 and containerExtra from 30 down to 0. Nothing clamps it: a taller
		// canvas of ratio 2.1667 gives a fraction of −0.875 and a titleExtra of 93.75.
		float titleExtra = 50f - (ratioWideScreen - currentRatio) / (ratioWideScreen - ratioTV) * 50f;
		float containerExtra = 30f - (ratioWideScreen - currentRatio) / (ratioWideScreen - ratioTV) * 30f;
		
		// The four shop section backgrounds share one size: 420 by 500 at 16:9 and 370 by 470 at
		// 4:3.
		shopBackgroundSingleUse.GetComponent<RectTransform>().sizeDelta = new Vector2(title + titleExtra, container + containerExtra);
		shopBackgroundPowerups.GetComponent<RectTransform>().sizeDelta = new Vector2(title + titleExtra, container + containerExtra);
		shopBackgroundHats.GetComponent<RectTransform>().sizeDelta = new Vector2(title + titleExtra, container + containerExtra);
		shopBackgroundSuperpowers.GetComponent<RectTransform>().sizeDelta = new Vector2(title + titleExtra, container + containerExtra);


		//ALWAYS
		float bubbleScale = 0.75f + 0.25f * ((currentRatio - ratioTV) / (ratioWideScreen - ratioTV));

		//4:3: 75%
		//16:9: 100%
		mainBubble.transform.localScale = new Vector3(bubbleScale, bubbleScale, bubbleScale);

		// Here the fraction runs the other way, 0 at 4:3 and 1 at 16:9, so the bubble sits at y −8
		// on 4:3 and at y 124 on 16:9.
		float bubbleY = -8f + 132f * ((currentRatio - ratioTV) / (ratioWideScreen - ratioTV));
		mainBubble.transform.localPosition = new Vector3(mainBubble.transform.localPosition.x, bubbleY, mainBubble.transform.localPosition.z);

		// The hats preview character is scaled 1.0 at 4:3 and 1.3 at 16:9.
		float characterScale = (currentRatio - ratioTV) * 0.3f / (ratioWideScreen - ratioTV) + 1f;
		shopHatsRenderCharacter.localScale = new Vector3(characterScale, characterScale, characterScale);

		// 0.8 at 4:3 and 1.0 at 16:9. A ratio between the two gives a value between, for example
		// 0.9 halfway.
		float fbspotWrapperScale = 1f - (((ratioWideScreen - currentRatio) / (ratioWideScreen - ratioTV)) * 0.2f);
		fbspotWrapper.localScale = new Vector3(fbspotWrapperScale, fbspotWrapperScale, fbspotWrapperScale);

		//confetti relative position
		float xPos = (ratioWideScreen - currentRatio) / (ratioWideScreen - ratioTV);
		float yPos = 7.9f - (((ratioWideScreen - currentRatio) / (ratioWideScreen - ratioTV)) * 0.2f);
		GameManager.SharedInstance().SmoothCamera.particleRef.confeti.transform.position = new Vector3(xPos, yPos, GameManager.SharedInstance().SmoothCamera.particleRef.confeti.transform.position.z);

		// Runs last, after the layout sizes are set.
		DailyGiftCheck();
	}
	
	// Update is called once per frame
	void Update() {
		
		//quit app on back if android
		if (Input.GetKeyDown(KeyCode.Escape)) {

			// The back key is ignored while the shop tutorial shows, so that sequence cannot be
			// left halfway.
			if(tutorialShopShowing)
			{
				return;
			}

			// Screens with no case here, and dead and hook, do nothing on back, but the back sound
			// below still plays for them.
			switch(currentUI)
			{
				// Unity reports the Android back button as Escape, so back on the main menu quits
				// the app.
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
			// Plays after the switch for every screen reached here, whatever the case did.
			AudioManager.Instance.PlayClip(AudioManager.Instance.UIBack, false, AudioManager.soundType.SFX, true, null, 1f, AudioManager.fading.NONE, 0f);
		}

		// The clouds move only while the common shop group is active, whichever shop section
		// shows.
		if(IsShopShowing())
		{
			UpdateCloudMovement();
		}

		// The run's texts follow the game while the in-game screen shows.
		if(currentUI == UIGroup.inGame)
		{
			UpdateInGame();
		}

	}

	/// <summary>
	/// Reads activeSelf of the common group, so a parent being inactive does not change the answer.
	/// </summary>
	public bool IsShopShowing() {
		return groupShopCommon.activeSelf;
	}

	/// <summary>
	/// A shop panel sliding in pushes the clouds by speed, easing back to the base speed over the
	/// slide.
	/// </summary>
	IEnumerator IncrementCloudSpeed(float speed, float seconds) {
		float startTime = Time.time;
		while (Time.time < startTime + seconds) {
			// With speed 60 over 0.4 seconds, the speed starts at 100, reaches 70 at 0.2 seconds
			// and nears 40 at the end.
			cloudCurrentSpeed = Mathf.Lerp(cloudBaseSpeed + speed, cloudBaseSpeed, (Time.time - startTime) / seconds);
			yield return null;
		}
		// Set exactly once the time is up, because the last Lerp step can stop short of 1.
		cloudCurrentSpeed = cloudBaseSpeed;
	}

	/// <summary>
	/// Counts what the player can buy now: per shop section, on the main-menu badge and on the end
	/// screen.
	/// </summary>
	public void UpdateBuyableThings() {
		// Each section badge is hidden at zero but its text is still written, so it is current
		// when it shows again.
		SetInventoryBadge(shopMainInventoryImageSingleUse, shopMainInventoryTextSingleUse, ShopManager.instance.GetBuyableItemCountConsumable());
		SetInventoryBadge(shopMainInventoryImagePowerups, shopMainInventoryTextPowerups, ShopManager.instance.GetBuyableItemCountPowerups());
		SetInventoryBadge(shopMainInventoryImageHats, shopMainInventoryTextHats, ShopManager.instance.GetBuyableItemCountCosmetics());
		SetInventoryBadge(shopMainInventoryImageSuperpowers, shopMainInventoryTextSuperpowers, ShopManager.instance.GetBuyableItemCountSuperpowers());

		// The overall count feeds both the main-menu indicator and the end screen inventory text.
		int total = ShopManager.instance.GetBuyableItemCount();
		SetNewItemsToBuy(total);
		endLevelTextShopInventory.text = total.ToString();
	}

	void SetInventoryBadge(GameObject image, TextMeshProUGUI text, int count) {
		image.SetActive(count > 0);
		text.text = count.ToString();
	}

	/// <summary>
	/// Lerps the local scale from source to target over overTime seconds, one step each frame, then
	/// sets target exactly. With overTime 0 or less the loop never runs and the target is set at
	/// once.
	/// </summary>
	IEnumerator ChangeScale(Transform t, Vector3 source, Vector3 target, float overTime) {
		float startTime = Time.time;
		while (Time.time < startTime + overTime) {
			t.localScale = Vector3.Lerp(source, target,(Time.time - startTime)/overTime);
			yield return null;
		}
		t.transform.localScale = target;
	}

	/// <summary>
	/// True only when the first touch is over a UI object. With no touch it returns false, and it
	/// also returns false while the invisible powerup status button is the selected object.
	/// </summary>
	public static bool IsBeingHovered() {
		if(EventSystem.current.currentSelectedGameObject == instance.powerupStatusInvisibleButton) {
			return false;
		}

		if (Input.touchCount > 0) {
			return EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
         }
		return false;
	}

	/// 
	/// In Game
	/// 

	/// <summary>
	/// With no score yet a run is starting: its head starts are offered for a few seconds and the
	/// last run's powerup statuses are cleared. Resumes and revives keep both.
	/// </summary>
	public void ShowInGame() {
		currentUI = UIGroup.inGame;
		groupInGame.SetActive(true);

		// In practice mode the record shown is the one for the current minigame. Any other
		// minigame type keeps the overall MaxScore.
		float maxScore = GameManager.SharedInstance().MaxScore;
		if (GameManager.SharedInstance().practiceMode) {
			switch (GameManager.SharedInstance().currentMinigameType) {
				case GameManager.minigameType.MINIGAME01:	maxScore = GameManager.SharedInstance().MaxScoreMG1;	break;
				case GameManager.minigameType.MINIGAME02:	maxScore = GameManager.SharedInstance().MaxScoreMG2;	break;
				case GameManager.minigameType.MINIGAME04:	maxScore = GameManager.SharedInstance().MaxScoreMG4;	break;
			}
		}
		UpdateMaxScore(maxScore);
		inGamePracticeGuy.gameObject.SetActive(GameManager.SharedInstance().practiceMode);

		// A score of zero or less means a new run. A resume or revive returns here with a score,
		// so it skips this block.
		if (GameManager.SharedInstance().singleScore <= 0) {
			HidePowerupStatus();
			// The tutorial run clears the statuses but offers no head starts.
			if (!GameManager.SharedInstance().isTutorialActive)
				ShowSingleUse(true, 5);
		}
		else {
			// On a resume the bar comes back only if its countdown had time left.
			groupSingleUse.SetActive(singleUseMenuTimeLeft > 0);
		}

		// Run at once so the texts are right before the first Update.
		UpdateInGame();
	}

	public void HideInGame() {
		groupInGame.SetActive(false);
	}

	void UpdateInGame() {
		// Rewrites score, coins and multiplier every frame this screen shows, so the values follow
		// GameManager with no extra calls.
		inGameTextScore.text = Util.FormatScore(GameManager.SharedInstance().singleScore, true);
		inGameTextCoins.text = Util.FormatLocalizedNumber(GameManager.SharedInstance().TotalCoins);
		inGameTextMultiplier.text = "x" + GameManager.SharedInstance().scoreMultiplier;
		inGameOverlayBomb.SetActive(GameManager.SharedInstance().isBombBoostActive);
		inGameSwitchMultiplier.SetActive(isMultiplierShowing);

		// The head starts stay on offer for singleUseMenuTimeLeft seconds of play.
		if (singleUseMenuTimeLeft > 0 && GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING) {
			// At 60 frames a second, a 5-second offer lasts about 300 playing frames.
			singleUseMenuTimeLeft -= Time.deltaTime;
			// Reached only once per offer: the value is above 0 before this step and at or below 0
			// after it, so the next frame skips the block. Started by name so
			// HideSingleUseImmediate can stop it.
			if (singleUseMenuTimeLeft <= 0)
				StartCoroutine("HideSingleUse", 0f);
		}
	}

	public static void UpdateMaxScore(float maxScore) {
		// The localised record label comes first, then the formatted score.
		instance.inGameTextRecord.text = I2.Loc.ScriptLocalization.Get("UI/T_RECORD") + Util.FormatScore(maxScore, true);
	}

	public static void ShowSwitchMultiplier() {
		instance.isMultiplierShowing = true;
		instance.inGameTextMultiplier.text = "x" + GameManager.SharedInstance().scoreMultiplier;
		// Off and on again, so its animation starts over. SwitchMultiplier.UpdateScore ends it.
		instance.inGameSwitchMultiplier.SetActive(false);
		instance.inGameSwitchMultiplier.SetActive(true);
	}

	/// <summary>
	/// Fills the bar with the items in stock: the head starts and double coins at the start of a
	/// run, the heart and the bomb on the dead screen. With seconds above 0 the bar leaves by
	/// itself after that much play.
	/// </summary>
	public static void ShowSingleUse(bool startOfRun, int seconds) {
		// Passing false clears the slots, stops any pending HideSingleUse and zeroes the countdown
		// but keeps the group. Because the countdown is zeroed here, it must be set after this
		// call.
		instance.HideSingleUseImmediate(false);
		instance.groupSingleUse.SetActive(true);
		instance.inGameSingleUseIntro.SetActive(startOfRun);
		// With 0 seconds the countdown never runs, so the bar stays until something else hides it.
		instance.singleUseMenuTimeLeft = seconds;

		// Slots fill in the order of the calls. With 0 boosts, 2 super boosts and 1 double coins,
		// slot 0 shows the super boost and slot 1 the double coins.
		int slot = 0;
		if (startOfRun) {
			slot = AddSingleUse(slot, Powerup.singleUseType.BOOST, ShopManager.instance.BoostCount);
			slot = AddSingleUse(slot, Powerup.singleUseType.SUPERBOOST, ShopManager.instance.SuperBoostCount);
			slot = AddSingleUse(slot, Powerup.singleUseType.DOUBLE_COINS, ShopManager.instance.DoubleCoinsCount);
		}
		else {
			// The heart is offered only while the run has revives left. The bomb depends only on
			// stock.
			if (GameManager.SharedInstance().currentRevivesLeft > 0)
				slot = AddSingleUse(slot, Powerup.singleUseType.REVIVE, ShopManager.instance.ReviveCount);
			slot = AddSingleUse(slot, Powerup.singleUseType.BOMB, ShopManager.instance.BombCount);
		}
	}

	/// <summary>
	/// Returns the next free slot. Items with no stock, or with no slot left, are skipped and the
	/// slot index is returned unchanged.
	/// </summary>
	static int AddSingleUse(int slot, Powerup.singleUseType type, int inventory) {
		if (inventory <= 0 || slot >= instance.inGameSingleUseItems.Length)
			return slot;
		instance.inGameSingleUseItems[slot].Show(type, inventory);
		return slot + 1;
	}

	/// <summary>
	/// Takes the bar down at once. The group stays up when another ShowSingleUse follows.
	/// </summary>
	public void HideSingleUseImmediate(bool hideGroup) {
		// Stops only a coroutine started by name, which is why UpdateInGame and the revive paths
		// start HideSingleUse that way.
		StopCoroutine("HideSingleUse");
		singleUseMenuTimeLeft = 0;
		for (int i = 0; i < inGameSingleUseItems.Length; i++) {
			inGameSingleUseItems[i].gameObject.SetActive(false);
		}
		if (hideGroup) {
			groupSingleUse.SetActive(false);
			inGameSingleUseIntro.SetActive(false);
		}
	}

	/// <summary>
	/// Started by name, so HideSingleUseImmediate can stop it. The items slide away, then the bar
	/// closes.
	/// </summary>
	IEnumerator HideSingleUse(float delay) {
		// With delay 0 this still waits one frame. The 0.4-second pause below lets each item play
		// its leaving motion before the group is turned off.
		yield return new WaitForSeconds(delay);
		// With the first argument true the two types are not read, so any types would do.
		SingleUseGoAway(true, Powerup.singleUseType.BOOST, Powerup.singleUseType.BOOST);
		yield return new WaitForSeconds(0.4f);
		HideSingleUseImmediate(true);
	}

	static void SingleUseGoAway(bool all, Powerup.singleUseType type1, Powerup.singleUseType type2) {
		for (int i = 0; i < instance.inGameSingleUseItems.Length; i++) {
			SingleUseItem item = instance.inGameSingleUseItems[i];
			// Items already used or already hidden are left alone, so they do not play the leaving
			// motion twice.
			if (item.gameObject.activeSelf && !item.used && (all || item.singleUseType == type1 || item.singleUseType == type2))
				item.GoAway();
		}
	}

	/// <summary>
	/// One head start used: the other one leaves too. Double coins stays on offer.
	/// </summary>
	public static void HideSingleUseBoost() {
		// Passing false limits the leaving to the two head start types, so double coins stays on
		// offer.
		SingleUseGoAway(false, Powerup.singleUseType.BOOST, Powerup.singleUseType.SUPERBOOST);
		instance.inGameSingleUseIntro.SetActive(false);
	}

	/// <summary>
	/// The heart or the bomb brought the run back: the dead screen's timers stop and the bar closes,
	/// as in Revive, and the in-game screen returns.
	/// </summary>
	public static void HideSingleUseReviveBomb() {
		// Stops every coroutine on this component, among them the dead screen's timers,
		// HideSingleUse, cloud easing and HideAfter.
		instance.StopAllCoroutines();

		// StopAllCoroutines also ended the distance update, so it is started again by name with
		// the last friend score.
		if (IsFacebookSpotActive())
			instance.StartCoroutine("UpdateDistance", instance.lastFriendScore);

		// Puts the loading bar back to its stored position so it starts again from there on the
		// next death.
		instance.deadLoadingBlackBar.GetComponent<RectTransform>().anchoredPosition = instance.loadingBarAnchoredPosition;
		instance.HideSingleUseImmediate(true);
		// The score is above zero here, so ShowInGame keeps the statuses and shows no head starts.
		// The bar, just closed, stays closed because its countdown is 0.
		instance.ShowInGame();
	}

	/// <summary>
	/// Shows the picked powerup in a free status slot, or restarts the slot already showing it.
	/// Coin colour has no status.
	/// </summary>
	public static void PowerupPicked(Powerup.powerupType type) {
		GameManager gm = GameManager.SharedInstance();
		Sprite sprite;
		float duration;
		switch (type) {
			case Powerup.powerupType.MAGNET:
				sprite = instance.spritePowerupMagnet;
				// Each level above 1 adds secondsForPowerupLevel. With magnetDuration 10,
				// MagnetLevel 3 and 2 seconds per level, the status runs 10 + 2 × 2 = 14 seconds.
				duration = gm.magnetDuration + (gm.MagnetLevel - 1) * gm.secondsForPowerupLevel;
				break;
			case Powerup.powerupType.SHIELD:
				sprite = instance.spritePowerupShield;
				duration = gm.shieldDuration + (gm.ShieldLevel - 1) * gm.secondsForPowerupLevel;
				break;
			case Powerup.powerupType.COINSX2:
				sprite = instance.spritePowerupDoubleCoins;
				duration = gm.coinsx2Duration + (gm.Coinsx2Level - 1) * gm.secondsForPowerupLevel;
				break;
			case Powerup.powerupType.BOOSTMG1:
			// All three minigame boosts share one sprite and the boost level, but each is matched
			// as its own type when a slot is chosen.
			case Powerup.powerupType.BOOSTMG2:
			case Powerup.powerupType.BOOSTMG4:
				sprite = instance.spritePowerupBoost;
				duration = gm.boostDuration + (gm.BoostLevel - 1) * gm.secondsForPowerupLevel;
				break;
			default:
				return;
		}

		// One pass does both searches. An active slot of the same type wins even if a free slot
		// came before it, so the same powerup never takes two slots. Otherwise the first free slot
		// is used.
		PowerupStatus slot = null;
		for (int i = 0; i < instance.inGamePowerupStatuses.Length; i++) {
			PowerupStatus status = instance.inGamePowerupStatuses[i];
			if (status.isActive && status.type == type) {
				slot = status;
				break;
			}
			if (!status.isActive && slot == null)
				slot = status;
		}
		// When every slot is busy with other types, the pick shows no status.
		if (slot != null)
			slot.Activate(type, sprite, duration);
	}

	/// <summary>
	/// NONE hides every status, as when the world changes.
	/// </summary>
	public static void HidePowerupStatus(Powerup.powerupType type = Powerup.powerupType.NONE) {
		// The default NONE matches any type, so calling with no argument turns off every active
		// status.
		for (int i = 0; i < instance.inGamePowerupStatuses.Length; i++) {
			if (instance.inGamePowerupStatuses[i].isActive && (type == Powerup.powerupType.NONE || instance.inGamePowerupStatuses[i].type == type))
				instance.inGamePowerupStatuses[i].Deactivate();
		}
	}

	/// 
	/// In Game - Tutorial hints
	/// 

	static GameObject TutorialShadowLane(PlayerController.lane lane) {
		// NONE and CENTER, and any other value, fall to the centre lane.
		switch (lane) {
			case PlayerController.lane.LEFT:	return instance.tutorialShadowLaneLeft;
			case PlayerController.lane.RIGHT:	return instance.tutorialShadowLaneRight;
			default:							return instance.tutorialShadowLaneCenter;
		}
	}

	/// <summary>
	/// Shades the lane to leave and points the arrow numArrows lanes to the left or right, from the
	/// lane posArrow (0 left, 1 centre, 2 right).
	/// </summary>
	public static void ShowTutorialArrow(PlayerController.lane lane, int numArrows, bool left, int posArrow) {
		// Recorded so that HideTutorialArrow clears the arrow only when this lane is hidden.
		lastLane = lane;
		TutorialShadowLane(lane).SetActive(true);

		Transform arrow = instance.tutorialImageArrow1.transform;
		arrow.gameObject.SetActive(true);
		// posArrow is cast to a lane and goes through TutorialShadowLane, so any value other than
		// LEFT or RIGHT places the arrow over the centre lane. Only x changes. The arrow's y and z
		// stay.
		arrow.position = new Vector3(TutorialShadowLane((PlayerController.lane)posArrow).transform.position.x, arrow.position.y, arrow.position.z);
		// numArrows below 1 still gives width 1. A negative x scale mirrors the arrow, so 2 arrows
		// to the left give a scale of (−2, 1, 1).
		float width = Mathf.Max(numArrows, 1);
		arrow.localScale = new Vector3(left ? -width : width, 1f, 1f);
	}

	public static void HideTutorialArrow(PlayerController.lane lane) {
		TutorialShadowLane(lane).SetActive(false);
		// Hiding some other lane's shadow leaves the current arrow and hands in place.
		if (lane == lastLane) {
			instance.tutorialImageArrow1.SetActive(false);
			instance.tutorialHandForbidden.SetActive(false);
			instance.tutorialHandForbidden2.SetActive(false);
			lastLane = PlayerController.lane.NONE;
		}
	}

	/// <summary>
	/// The swipe went the right way on a runner that was not asked to move: the forbidden hand on
	/// that side says so, until the arrow's lane is done.
	/// </summary>
	public static void ShowCorrectLane(bool left) {
		// Exactly one forbidden hand shows: the first for left, the second for right.
		instance.tutorialHandForbidden.SetActive(left);
		instance.tutorialHandForbidden2.SetActive(!left);
	}

	/// <summary>
	/// One hand shows every gesture; its animator state names the gesture.
	/// </summary>
	static void ShowTutorialHand(string gesture, bool mirror) {
		instance.tutorialHandWrapper.SetActive(true);
		instance.tutorialHandWrapper.transform.localScale = new Vector3(mirror ? -1f : 1f, 1f, 1f);
		// Plays the named state on layer 0 from time 0, so the gesture starts from its beginning
		// even when the same gesture shows again.
		instance.tutorialHand.GetComponent<Animator>().Play(gesture, 0, 0f);
	}

	/// <summary>
	/// Every Hide method below calls this, so hiding any gesture hides whichever gesture is
	/// showing.
	/// </summary>
	static void HideTutorialHand() {
		instance.tutorialHandWrapper.SetActive(false);
	}

	public static void ShowTutorialTurn(bool left) {
		// Left turns mirror the hand. Every other gesture is shown unmirrored.
		ShowTutorialHand("TURN", left);
	}

	public static void ShowTutorialJump() {
		ShowTutorialHand("JUMP", false);
	}

	public static void ShowTutorialCrouch() {
		ShowTutorialHand("CROUCH", false);
	}

	public static void ShowTutorialWallO() {
		ShowTutorialHand("WALL_O", false);
	}

	public static void ShowTutorialWallZ() {
		ShowTutorialHand("WALL_Z", false);
	}

	public static void ShowTutorialTrampoline() {
		ShowTutorialHand("TRAMPOLINE", false);
	}

	public static void HideTutorialTurn() {
		HideTutorialHand();
	}

	public static void HideTutorialJump() {
		HideTutorialHand();
	}

	public static void HideTutorialCrouch() {
		HideTutorialHand();
	}

	public static void HideTutorialWallO() {
		HideTutorialHand();
	}

	public static void HideTutorialWallZ() {
		HideTutorialHand();
	}

	public static void HideTutorialTrampoline() {
		HideTutorialHand();
	}

	public static void ShowTutorialAccelerometer() {
		instance.tutorialImageAccelerometer.SetActive(true);
		// The scale is set on every call, so the normal size returns after the big variant.
		instance.tutorialImageAccelerometer.transform.localScale = Vector3.one;
	}

	public static void ShowTutorialAccelerometerBig() {
		instance.tutorialImageAccelerometer.SetActive(true);
		instance.tutorialImageAccelerometer.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
	}

	public static void HideTutorialAccelerometer() {
		instance.tutorialImageAccelerometer.SetActive(false);
	}

	public static void ShowTextFreeRide() {
		instance.tutorialTextFreeRide.SetActive(true);
		// Each call starts its own 3-second timer, so after two quick calls the earlier timer
		// hides the text first.
		instance.StartCoroutine(instance.HideAfter(instance.tutorialTextFreeRide, 3f));
	}

	IEnumerator HideAfter(GameObject go, float seconds) {
		yield return new WaitForSeconds(seconds);
		go.SetActive(false);
	}
	
	/// 
	/// Common UIManager Methods
	/// 
	
	public void PlayButtonSound(string buttonType) {
		// Any other string, null included, falls to the default click sound.
		switch(buttonType) {
			case "back":	AudioManager.Instance.PlayClip(AudioManager.Instance.UIBack, false, AudioManager.soundType.SFX, true, null, 1f, AudioManager.fading.NONE, 0f);		break;
			case "buy":		AudioManager.Instance.PlayClip(AudioManager.Instance.UIBuy, false, AudioManager.soundType.SFX, true, null, 1f, AudioManager.fading.NONE, 0f);		break;
			default:		AudioManager.Instance.PlayClip(AudioManager.Instance.UIClick, false, AudioManager.soundType.SFX, true, null, 1f, AudioManager.fading.NONE, 0f);		break;
		}
	}
	
	public void Dummy() {
	}

	private void UpdateMusicSprites() {
		// The pause and options icons are kept in step for both music and effects.
		if(SettingsManager.instance.isMusicActive) {
			pauseImageMusic.sprite = pauseImageMusicOn;
			// The rect is resized to the sprite's own size, so on and off sprites of different
			// sizes each show at native size.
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

	/// 
	/// Social status
	/// 

	public static void UpdateFacebookConnected() {
		instance.SetFacebookStatus(true);
	}

	public static void UpdateFacebookDisconnected() {
		instance.SetFacebookStatus(false);
	}

	/// <summary>
	/// The connect and connected groups on the end screen and the leaderboards are swapped as a
	/// pair, so exactly one of each pair is active.
	/// </summary>
	void SetFacebookStatus(bool connected) {
		endLevelFBConnect.SetActive(!connected);
		endLevelFBConnected.SetActive(connected);
		leaderboardsFBConnect.SetActive(!connected);
		leaderboardsFBConnected.SetActive(connected);
		// The options button reads logout while connected and connect otherwise.
		optionsTextFacebook.text = I2.Loc.ScriptLocalization.Get(connected ? "UI/T_LOGOUT" : "UI/T_CONNECT");
	}

	public static void UpdateGooglePlusStatus() {
		// The status is read from GameSocialManager at the moment of the call, so the text changes
		// only when this is called again.
		instance.optionsTextGooglePlus.text = I2.Loc.ScriptLocalization.Get(GameSocialManager.IsLogged() ? "UI/T_LOGOUT" : "UI/T_CONNECT");
	}
}
