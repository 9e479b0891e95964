/*
 * Persists and restores player data through CustomPlayerPrefs: audio and control options, game
 * statistics, mission and achievement progress, purchased inventory and the chosen language. Each
 * part has a Save and a Load path. Loads copy stored values, or defaults, straight into fields of
 * GameManager, ShopManager, UIManager, AdManager, AmbientManager, Accelerometer and
 * FacebookManager. Saves read those fields back into keys. Save methods take a flag so that quit
 * and focus-loss handlers can write every part into memory first and then flush to disk only once.
 * A single enableIO switch on the scene instance gates most disk access, and the static methods
 * depend on that instance existing.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Kept alive across scene loads. Static members reach the scene copy through instance, so it must
/// be set by Awake before any static save or load runs.
/// </summary>
public class SettingsManager : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake; the static save and delete methods read instance.enableIO, so they fail
	/// if called before Awake.
	/// </summary>
	public static SettingsManager instance;

	// Props específicas de esta clase
	public bool encryptData = false;
	/// <summary>
	/// When false, Awake and Start load nothing, and the save paths that check it skip both writes
	/// and flushes. SaveGameStats and the SaveSingleGameStat overloads still write to
	/// CustomPlayerPrefs in memory.
	/// </summary>
	public bool enableIO = true;
	public bool pauseOnLoseFocus = true;
	public bool autoSaveOnLoseFocus = true;
	public bool autoSaveOnCloseApp = true;

	bool lastEncryptData;

	public bool isMusicActive = true;
	public bool isSFXActive = true;

	/// <summary>
	/// Built by SaveMissionList as active mission IDs, each followed by "$". For example, IDs 3 and
	/// 7 give "3$7$". LoadMissionList fills it from storage without parsing it here.
	/// </summary>
	internal string activeMissionIDs = string.Empty;
	/// <summary>
	/// Set by any option change and cleared only after SaveOptions flushes to disk. The quit and
	/// focus handlers save without flushing, so the flag stays set.
	/// </summary>
	bool optionsChanged = false;

	/// <summary>
	/// Encryption is configured before any key is read, so the language lookup below and the Start
	/// loads read in that mode. Only the language loads here.
	/// </summary>
	void Awake(){

		instance = this;
		DontDestroyOnLoad(this);

		// The rest of the stored state loads in Start. By then every Awake in the scene has run.
		if (enableIO){
			CustomPlayerPrefs.EnableEncryption(encryptData);
			LoadLanguage();
		}
	}
	
	/// <summary>
	/// Loads options, stats and inventory with reset false, so each value comes from storage or
	/// from the default given in its getter. Missions and achievements are loaded through the
	/// public static methods, not here.
	/// </summary>
	void Start () {

		if (enableIO){
			LoadOptions(false);
			LoadGameStats(false);
			LoadInventory(false);
		}
	}

	/// <summary>
	/// Marks options dirty only when the value changes, but applies the volume every time. Music is
	/// muted by setting it to 0, and restored to AudioManager's musicDefaultVolume.
	/// </summary>
	public void SetMusic(bool music){

		if (music != isMusicActive)
			OptionsChanged();

		isMusicActive = music;

		if (music){
			AudioManager.Instance.SetAllAudiosVolume(AudioManager.Instance.musicDefaultVolume, AudioManager.soundType.MUSIC);
		}else{
			AudioManager.Instance.SetAllAudiosVolume(0, AudioManager.soundType.MUSIC);
		}
	}

	/// <summary>
	/// Mirrors SetMusic for the SFX channel, using sfxDefaultVolume when enabled and 0 when
	/// disabled.
	/// </summary>
	public void SetSFX(bool SFX){

		if (SFX != isSFXActive)
			OptionsChanged();

		isSFXActive = SFX;

		if (SFX){
			AudioManager.Instance.SetAllAudiosVolume(AudioManager.Instance.sfxDefaultVolume, AudioManager.soundType.SFX);
		}else{
			AudioManager.Instance.SetAllAudiosVolume(0, AudioManager.soundType.SFX);
		}
	}

	/// <summary>
	/// Stores the "FBIntent" flag and flushes to disk at once. This happens outside the options
	/// flow, so it does not depend on optionsChanged. LoadOptions reads the flag back into
	/// FacebookManager.FBIntentTried.
	/// </summary>
	public void SetFBIntent(){
		CustomPlayerPrefs.SetBool("FBIntent", true);
		CustomPlayerPrefs.SaveData(name + ", " + "On FB open");
	}

	/// <summary>
	/// Same pattern for "FBCallback", which LoadOptions reads into
	/// FacebookManager.FBCallbackSuccess.
	/// </summary>
	public void SetFBCallback(){
		CustomPlayerPrefs.SetBool("FBCallback", true);
		CustomPlayerPrefs.SaveData(name + ", " + "On FB Back");
	}

	// ----------------------
	// --- Options logic ---
	// ----------------------

	public void OptionsChanged(){
		optionsChanged = true;
	}

	/// <summary>
	/// Leaving the options screen always flushes if there are pending changes.
	/// </summary>
	public void ExitOptions(){
		SaveOptions();
	}

	/// <summary>
	/// The "encrypted" key is written on every call while IO is enabled. The other option keys are
	/// written only when optionsChanged is set.
	/// </summary>
	void SaveOptions(bool save = true){

		if (!enableIO)
			return;

		// Written before the optionsChanged check, so even an unchanged options save records the
		// current encryption mode.
		CustomPlayerPrefs.SetBool("encrypted", encryptData);

		if (!optionsChanged)
			return;

		CustomPlayerPrefs.SetBool("music", isMusicActive);
		CustomPlayerPrefs.SetBool("SFX", isSFXActive);
		// The tutorial flag is also written by SaveGameStats, under the same key.
		CustomPlayerPrefs.SetBool("tutorial", GameManager.SharedInstance().isTutorialActive);
		CustomPlayerPrefs.SetFloat("accSensitivity", Accelerometer.Instance.sensitivity);

		// Grabamos en disco si toca
		if (save){
			// The dirty flag is cleared only here. A save with save=false leaves it set, so the
			// next flushing call writes the options again.
			CustomPlayerPrefs.SaveData(name + ", " + "Save Options");
			optionsChanged = false;
		}
	}

	/// <summary>
	/// With reset true, every value takes its hard-coded default instead of the stored one. It then
	/// pushes the loaded music and SFX states into AudioManager, because assigning the fields alone
	/// does not change volume.
	/// </summary>
	void LoadOptions(bool reset = false){
		
		isMusicActive = reset ? true : CustomPlayerPrefs.GetBool("music", true);
		isSFXActive = reset ? true : CustomPlayerPrefs.GetBool("SFX", true);
		GameManager.SharedInstance().isTutorialActive = reset ? true : CustomPlayerPrefs.GetBool("tutorial", true);

		// Here reset assigns true to both fields, while the stored-key default is false. The two
		// paths therefore give different values for a fresh profile.
		FacebookManager.Instance.FBIntentTried = reset ? true : CustomPlayerPrefs.GetBool("FBIntent", false);
		FacebookManager.Instance.FBCallbackSuccess = reset ? true : CustomPlayerPrefs.GetBool("FBCallback", false);

		// Sensitivity falls back to the accelerometer's sensitivityMid, both on reset and when the
		// key is missing.
		Accelerometer.Instance.sensitivity = reset ? Accelerometer.Instance.sensitivityMid : CustomPlayerPrefs.GetFloat("accSensitivity", Accelerometer.Instance.sensitivityMid);

		// Same volume rule as SetMusic and SetSFX, applied without touching optionsChanged.
		if (isMusicActive){
			AudioManager.Instance.SetAllAudiosVolume(AudioManager.Instance.musicDefaultVolume, AudioManager.soundType.MUSIC);
		}else{
			AudioManager.Instance.SetAllAudiosVolume(0, AudioManager.soundType.MUSIC);
		}

		if (isSFXActive){
			AudioManager.Instance.SetAllAudiosVolume(AudioManager.Instance.sfxDefaultVolume, AudioManager.soundType.SFX);
		}else{
			AudioManager.Instance.SetAllAudiosVolume(0, AudioManager.soundType.SFX);
		}

	}

	// --------------------------
	// --- Game stats logic ---
	// --------------------------

	public static void SaveGameStats(bool save = true){

		// Enum values are stored as ints and cast back in LoadGameStats. Reordering those enums
		// would change what saved numbers mean.
		CustomPlayerPrefs.SetInt("world", (int)AmbientManager.Instance.currentWorld);

		CustomPlayerPrefs.SetInt("firstMinigameEver", (int)GameManager.SharedInstance().FirstMinigameEver);

		// Datos de modo práctica
		if (GameManager.SharedInstance().practiceMode)
			CustomPlayerPrefs.SetInt("currentMinigame", (int)GameManager.SharedInstance().minigameTypeBeforePractice);
		else
			CustomPlayerPrefs.SetInt("currentMinigame", (int)GameManager.SharedInstance().currentMinigameType);

		CustomPlayerPrefs.SetFloat("distanceToChangeWorld", GameManager.SharedInstance().curDistanceToChangeWorld);
		CustomPlayerPrefs.SetInt("gamesToChangeWorld", GameManager.SharedInstance().curGamesToChangeWorld);

		CustomPlayerPrefs.SetFloat("totalDistanceTraveled", GameManager.SharedInstance().totalDistanceTraveled);
		CustomPlayerPrefs.SetFloat("maxScore", GameManager.SharedInstance().MaxScore);
		CustomPlayerPrefs.SetFloat("scoreMultiplier", GameManager.SharedInstance().scoreMultiplier);
		CustomPlayerPrefs.SetFloat("maxScoreMG1", GameManager.SharedInstance().MaxScoreMG1);
		CustomPlayerPrefs.SetFloat("maxScoreMG2", GameManager.SharedInstance().MaxScoreMG2);
		CustomPlayerPrefs.SetFloat("maxScoreMG4", GameManager.SharedInstance().MaxScoreMG4);

		// totalCoins and totalDiamonds are also written by SaveInventory. Whichever runs last sets
		// the in-memory value before a flush.
		CustomPlayerPrefs.SetInt("totalCoins", GameManager.SharedInstance().TotalCoins);
		CustomPlayerPrefs.SetInt("totalDiamonds", GameManager.SharedInstance().TotalDiamonds);
		CustomPlayerPrefs.SetInt("totalHookCoins", GameManager.SharedInstance().TotalHookCoins);

		CustomPlayerPrefs.SetBool("tutorial", GameManager.SharedInstance().isTutorialActive);

		CustomPlayerPrefs.SetInt("totalGamesPlayed", GameManager.SharedInstance().totalGamesPlayed);
		CustomPlayerPrefs.SetFloat("totalTimePlayed", GameManager.SharedInstance().totalTimePlayed);
		CustomPlayerPrefs.SetFloat("totalTimePlayed1", GameManager.SharedInstance().totalTimePlayedMG01);
		CustomPlayerPrefs.SetFloat("totalTimePlayed2", GameManager.SharedInstance().totalTimePlayedMG02);
		CustomPlayerPrefs.SetFloat("totalTimePlayed4", GameManager.SharedInstance().totalTimePlayedMG04);

		// Stored with SetLong. LoadGameStats reads nextDailyGift back with GetInt.
		CustomPlayerPrefs.SetLong("lastGiftLoginTime", UIManager.instance.lastGiftLoginTime);
		CustomPlayerPrefs.SetLong("nextDailyGift", UIManager.instance.nextDailyGift);
		CustomPlayerPrefs.SetBool("coinsRewardedFB", UIManager.instance.coinsRewardedFB);
		CustomPlayerPrefs.SetBool("coinsRewardedTW", UIManager.instance.coinsRewardedTW);

		// Each cosmetic slot is stored as its ShopManager.cosmetic enum value cast to int.
		CustomPlayerPrefs.SetInt("currentCosmeticLegs", (int)ShopManager.instance.currentCosmeticLegs);
		CustomPlayerPrefs.SetInt("currentCosmeticSmart", (int)ShopManager.instance.currentCosmeticSmart);
		CustomPlayerPrefs.SetInt("currentCosmeticPink", (int)ShopManager.instance.currentCosmeticPink);
		CustomPlayerPrefs.SetInt("currentCosmeticBike", (int)ShopManager.instance.currentCosmeticBike);
		CustomPlayerPrefs.SetInt("currentCosmeticSwim", (int)ShopManager.instance.currentCosmeticSwim);

		CustomPlayerPrefs.SetInt("materialOffsetIndex", AmbientManager.Instance.currentOffsetGoalIndex);

		CustomPlayerPrefs.SetInt("hookPrizeCount", GameManager.SharedInstance().hookPrizeCount);

		// Grabamos en disco si no hay que esperar
		if (save && instance.enableIO)
			CustomPlayerPrefs.SaveData(instance.name + ", " + "Save Game Stats");
		
	}

	/// <summary>
	/// Restores every stat written by SaveGameStats, plus cosmeticHookPrizesEver. With reset true,
	/// each value is replaced by its default. Afterwards it refreshes dependent UI and shop state,
	/// and finally logs the play-time totals.
	/// </summary>
	void LoadGameStats(bool reset = false){

		// World 0 is both the reset value and the default for a missing key.
		AmbientManager.Instance.currentWorld = (AmbientManager.world)(reset ? 0 : CustomPlayerPrefs.GetInt("world", 0));

		GameManager.SharedInstance().totalDistanceTraveled = reset ? 0 : CustomPlayerPrefs.GetFloat("totalDistanceTraveled", GameManager.SharedInstance().totalDistanceTraveled);

		// On reset and when missing, FirstMinigameEver gets 101 cast to GameManager.minigameType.
		GameManager.SharedInstance().FirstMinigameEver = (GameManager.minigameType)(reset ? 101 : CustomPlayerPrefs.GetInt("firstMinigameEver", 101));
		GameManager.SharedInstance().currentMinigameType = (GameManager.minigameType)(reset ? 0 : CustomPlayerPrefs.GetInt("currentMinigame", 0));

		// The remaining distance and game counts default to GameManager's configured
		// distanceToChangeWorld and gamesToChangeWorld, not to zero.
		GameManager.SharedInstance().curDistanceToChangeWorld = reset ? GameManager.SharedInstance().distanceToChangeWorld : CustomPlayerPrefs.GetFloat("distanceToChangeWorld", GameManager.SharedInstance().distanceToChangeWorld);
		GameManager.SharedInstance().curGamesToChangeWorld = reset ? GameManager.SharedInstance().gamesToChangeWorld : CustomPlayerPrefs.GetInt("gamesToChangeWorld", GameManager.SharedInstance().gamesToChangeWorld);

		GameManager.SharedInstance().MaxScore = reset ? 0 : CustomPlayerPrefs.GetFloat("maxScore", 0);
		// The score multiplier defaults to 1, so a fresh profile scores unscaled.
		GameManager.SharedInstance().scoreMultiplier = reset ? 1 : CustomPlayerPrefs.GetFloat("scoreMultiplier", 1);
		GameManager.SharedInstance().MaxScoreMG1 = reset ? 0 : CustomPlayerPrefs.GetFloat("maxScoreMG1", 0);
		GameManager.SharedInstance().MaxScoreMG2 = reset ? 0 : CustomPlayerPrefs.GetFloat("maxScoreMG2", 0);
		GameManager.SharedInstance().MaxScoreMG4 = reset ? 0 : CustomPlayerPrefs.GetFloat("maxScoreMG4", 0);
		// Called after MaxScore is assigned, so the UI shows the loaded value rather than the
		// previous one.
		UIManager.UpdateMaxScore(GameManager.SharedInstance().MaxScore);

		GameManager.SharedInstance().TotalCoins = reset ? 0 : CustomPlayerPrefs.GetInt("totalCoins", 0);
		GameManager.SharedInstance().TotalDiamonds = reset ? 0 : CustomPlayerPrefs.GetInt("totalDiamonds", 0);
		GameManager.SharedInstance().TotalHookCoins = reset ? 0 : CustomPlayerPrefs.GetInt("totalHookCoins", 0);
		GameManager.SharedInstance().cosmeticHookPrizesEver = reset ? 0 : CustomPlayerPrefs.GetInt("cosmeticHookPrizesEver", 0);

		GameManager.SharedInstance().isTutorialActive = reset ? true : CustomPlayerPrefs.GetBool("tutorial", true);

		GameManager.SharedInstance().totalGamesPlayed = reset ? 0 : CustomPlayerPrefs.GetInt("totalGamesPlayed", 0);
		GameManager.SharedInstance().totalTimePlayed = reset ? 0 : CustomPlayerPrefs.GetFloat("totalTimePlayed", 0);
		GameManager.SharedInstance().totalTimePlayedMG01 = reset ? 0 : CustomPlayerPrefs.GetFloat("totalTimePlayed1", 0);
		GameManager.SharedInstance().totalTimePlayedMG02 = reset ? 0 : CustomPlayerPrefs.GetFloat("totalTimePlayed2", 0);
		GameManager.SharedInstance().totalTimePlayedMG04 = reset ? 0 : CustomPlayerPrefs.GetFloat("totalTimePlayed4", 0);

		UIManager.instance.lastGiftLoginTime = reset ? 0 : CustomPlayerPrefs.GetLong("lastGiftLoginTime", 0);
		// nextDailyGift defaults to 1 and is read with GetInt.
		UIManager.instance.nextDailyGift = reset ? 1 : CustomPlayerPrefs.GetInt("nextDailyGift", 1);
		UIManager.instance.coinsRewardedFB = reset ? false : CustomPlayerPrefs.GetBool("coinsRewardedFB", false);
		UIManager.instance.coinsRewardedTW = reset ? false : CustomPlayerPrefs.GetBool("coinsRewardedTW", false);

		ShopManager.instance.currentCosmeticLegs = (ShopManager.cosmetic)(reset ? 0 : CustomPlayerPrefs.GetInt("currentCosmeticLegs", 0));
		ShopManager.instance.currentCosmeticSmart = (ShopManager.cosmetic)(reset ? 0 : CustomPlayerPrefs.GetInt("currentCosmeticSmart", 0));
		ShopManager.instance.currentCosmeticPink = (ShopManager.cosmetic)(reset ? 0 : CustomPlayerPrefs.GetInt("currentCosmeticPink", 0));
		ShopManager.instance.currentCosmeticBike = (ShopManager.cosmetic)(reset ? 0 : CustomPlayerPrefs.GetInt("currentCosmeticBike", 0));
		ShopManager.instance.currentCosmeticSwim = (ShopManager.cosmetic)(reset ? 0 : CustomPlayerPrefs.GetInt("currentCosmeticSwim", 0));
		// Must follow the five slot assignments above, so ShopManager sets up cosmetics from the
		// loaded selections.
		ShopManager.instance.SetInitCosmetics();

		// Read without the reset check, so even a reset load takes the stored value, or 0 if the
		// key is missing.
		GameManager.SharedInstance().hookPrizeCount = CustomPlayerPrefs.GetInt("hookPrizeCount", 0);

		// Util.FormatTime converts each accumulated time total for the log line.
		Debug.Log(string.Format("Total tiempo jugado: {0} \tM01: {1} \tM02: {2} \tM04: {3}",
		                        Util.FormatTime(GameManager.SharedInstance().totalTimePlayed),
		                        Util.FormatTime(GameManager.SharedInstance().totalTimePlayedMG01),
		                        Util.FormatTime(GameManager.SharedInstance().totalTimePlayedMG02),
		                        Util.FormatTime(GameManager.SharedInstance().totalTimePlayedMG04)));
	}

	/// <summary>
	/// Writes one key into memory. With saveToFile and IO enabled, it then runs a full
	/// SaveGameStats with save=true, which rewrites every stat key, including one written here if
	/// they share a key, and flushes.
	/// </summary>
	public static void SaveSingleGameStat(string key, float value, bool saveToFile){
	
		CustomPlayerPrefs.SetFloat(key, value);

		if (saveToFile && instance.enableIO)
			SaveGameStats();
	}

	/// <summary>
	/// Int overload with the same flow. Here saveToFile has no default, unlike the string and bool
	/// overloads.
	/// </summary>
	public static void SaveSingleGameStat(string key, int value, bool saveToFile){
		
		CustomPlayerPrefs.SetInt(key, value);
		
		if (saveToFile && instance.enableIO)
			SaveGameStats();
	}

	/// <summary>
	/// String overload; saveToFile defaults to false, so a plain call only changes memory.
	/// </summary>
	public static void SaveSingleGameStat(string key, string value, bool saveToFile = false){
		
		CustomPlayerPrefs.SetString(key, value);
		
		if (saveToFile && instance.enableIO)
			SaveGameStats();
	}

	/// <summary>
	/// Bool overload with the same default-false behavior.
	/// </summary>
	public static void SaveSingleGameStat(string key, bool value, bool saveToFile = false){
		
		CustomPlayerPrefs.SetBool(key, value);
		
		if (saveToFile && instance.enableIO)
			SaveGameStats();
	}




	// -----------------------------
	// --- Mission and achievement list logic ---
	// -----------------------------

	public static void SaveMissionList(bool save = true){

		// Returns before writing anything, so with IO disabled mission state is not even written
		// into memory.
		if (!instance.enableIO)
			return;

		// The collectable manager's MissionsCompletedEver count is written first, under
		// "missionsCompletedEver".
		CustomPlayerPrefs.SetInt("missionsCompletedEver", GameManager.SharedInstance().collectableManager.MissionsCompletedEver);

		// Completed missions store isDone as true and lose their _curValue key, since
		// LoadMissionList reads progress only for missions that are not done. Missions that are
		// not done write nothing in this loop.
		for (int i=0; i<GameManager.SharedInstance().collectableManager.missionList.Count; i++){
			if (GameManager.SharedInstance().collectableManager.missionList[i].isDone){
				CustomPlayerPrefs.SetBool("Mission_" + GameManager.SharedInstance().collectableManager.missionList[i].ID + "_isDone", GameManager.SharedInstance().collectableManager.missionList[i].isDone);
				CustomPlayerPrefs.DeleteKey("Mission_" + GameManager.SharedInstance().collectableManager.missionList[i].ID + "_curValue");
			}
		}

		// Reset before the loop appends, so the string lists only the current active missions.
		instance.activeMissionIDs = string.Empty;
		for (int i=0; i<GameManager.SharedInstance().collectableManager.activeMissionList.Count; i++){
			// The isRewarded key is written only for done-but-unrewarded active missions, so it
			// stores false. LoadMissionList treats a missing key as rewarded (default true).
			if (GameManager.SharedInstance().collectableManager.activeMissionList[i].isDone && !GameManager.SharedInstance().collectableManager.activeMissionList[i].isRewarded)
				CustomPlayerPrefs.SetBool("Mission_" + GameManager.SharedInstance().collectableManager.activeMissionList[i].ID + "_isRewarded", GameManager.SharedInstance().collectableManager.activeMissionList[i].isRewarded);
			// Only persistent active missions keep their progress value. The progress of
			// non-persistent ones is not saved here.
			if (GameManager.SharedInstance().collectableManager.activeMissionList[i].isPersistent)
				CustomPlayerPrefs.SetFloat("Mission_" + GameManager.SharedInstance().collectableManager.activeMissionList[i].ID + "_curValue", GameManager.SharedInstance().collectableManager.activeMissionList[i].curValue);
			instance.activeMissionIDs += GameManager.SharedInstance().collectableManager.activeMissionList[i].ID + "$";
		}

		CustomPlayerPrefs.SetString("activeMissionIDs", instance.activeMissionIDs);

		// The flush label is the literal class name, not the GameObject name used by the other
		// saves.
		if (save)
			CustomPlayerPrefs.SaveData("SettingsManager" + ", " + "Save Mission List");
	}

	/// <summary>
	/// Removes every key containing "Mission_" anywhere in its name, including _isDone, _isRewarded
	/// and _curValue, but not "missionsCompletedEver" or "activeMissionIDs". Nothing is flushed
	/// here.
	/// </summary>
	public static void DeleteMissionProgress(){

		if (!instance.enableIO)
			return;

		// The table is cloned so that keys can be deleted from the live table while the copy is
		// enumerated. Removing from a Hashtable during its own enumeration throws.
		System.Collections.Hashtable ht = CustomPlayerPrefs.PlayerPrefsHashtable.Clone() as System.Collections.Hashtable;
		foreach(System.Collections.DictionaryEntry item in ht){
			if (item.Key.ToString().Contains("Mission_"))
				CustomPlayerPrefs.DeleteKey(item.Key.ToString());
		}
	}


	/// <summary>
	/// Done achievements store isDone as true and drop their progress key. Unfinished ones store
	/// curValue, so all achievements in the list are written, unlike missions.
	/// </summary>
	public static void SaveAchievementList(bool save = true){

		if (!instance.enableIO)
			return;

		for (int i=0; i<GameManager.SharedInstance().collectableManager.achievementList.Count; i++){
			if (GameManager.SharedInstance().collectableManager.achievementList[i].isDone){
				CustomPlayerPrefs.SetBool("Achievement_" + GameManager.SharedInstance().collectableManager.achievementList[i].ID + "_isDone", GameManager.SharedInstance().collectableManager.achievementList[i].isDone);
				CustomPlayerPrefs.DeleteKey("Achievement_" + GameManager.SharedInstance().collectableManager.achievementList[i].ID + "_curValue");
			}
			else
				CustomPlayerPrefs.SetFloat("Achievement_" + GameManager.SharedInstance().collectableManager.achievementList[i].ID + "_curValue", GameManager.SharedInstance().collectableManager.achievementList[i].curValue);
		}

		if (save)
			CustomPlayerPrefs.SaveData("SettingsManager" + ", " + "Save Achievement List");
	}

	/// <summary>
	/// Same clone-then-delete pass as DeleteMissionProgress, matching keys that contain
	/// "Achievement_".
	/// </summary>
	public static void DeleteAchievementProgress(){

		if (!instance.enableIO)
			return;

		System.Collections.Hashtable ht = CustomPlayerPrefs.PlayerPrefsHashtable.Clone() as System.Collections.Hashtable;
		foreach(System.Collections.DictionaryEntry item in ht){
			if (item.Key.ToString().Contains("Achievement_"))
				CustomPlayerPrefs.DeleteKey(item.Key.ToString());
		}
	}


	/// <summary>
	/// Reads mission state back by list position. Unlike the other loads, it has no reset path.
	/// </summary>
	public static void LoadMissionList(){

		GameManager.SharedInstance().collectableManager.MissionsCompletedEver = CustomPlayerPrefs.GetInt("missionsCompletedEver", 0);

		instance.activeMissionIDs = CustomPlayerPrefs.GetString("activeMissionIDs", string.Empty);

		// Each mission's ID is forced to its list index before its keys are built. Saved keys are
		// therefore tied to list order, and reordering missionList would attach saved progress to
		// other missions.
		for (int i=0; i<GameManager.SharedInstance().collectableManager.missionList.Count; i++){
			if (GameManager.SharedInstance().collectableManager.missionList[i].ID != i)
				GameManager.SharedInstance().collectableManager.missionList[i].ID = i;
			
			GameManager.SharedInstance().collectableManager.missionList[i].isDone = CustomPlayerPrefs.GetBool("Mission_" + GameManager.SharedInstance().collectableManager.missionList[i].ID + "_isDone", false);
			// A mission that is not done gets its stored progress through SetValue (default 0). A
			// done one keeps its progress untouched and loads isRewarded instead, defaulting to
			// true when the key is missing.
			if (!GameManager.SharedInstance().collectableManager.missionList[i].isDone)
				GameManager.SharedInstance().collectableManager.missionList[i].SetValue(CustomPlayerPrefs.GetFloat("Mission_" + GameManager.SharedInstance().collectableManager.missionList[i].ID + "_curValue", 0));
			else
				GameManager.SharedInstance().collectableManager.missionList[i].isRewarded = CustomPlayerPrefs.GetBool("Mission_" + GameManager.SharedInstance().collectableManager.missionList[i].ID + "_isRewarded", true);
		}
	}

	/// <summary>
	/// Same ID-to-index rule as missions. Only unfinished achievements load a progress value,
	/// defaulting to 0.
	/// </summary>
	public static void LoadAchievementList(){

		for (int i=0; i<GameManager.SharedInstance().collectableManager.achievementList.Count; i++){
			if (GameManager.SharedInstance().collectableManager.achievementList[i].ID != i)
				GameManager.SharedInstance().collectableManager.achievementList[i].ID = i;

			GameManager.SharedInstance().collectableManager.achievementList[i].isDone = CustomPlayerPrefs.GetBool("Achievement_" + GameManager.SharedInstance().collectableManager.achievementList[i].ID + "_isDone", false);

			if (!GameManager.SharedInstance().collectableManager.achievementList[i].isDone)
				GameManager.SharedInstance().collectableManager.achievementList[i].SetValue(CustomPlayerPrefs.GetFloat("Achievement_" + GameManager.SharedInstance().collectableManager.achievementList[i].ID + "_curValue", 0));
		}
	}

	/// <summary>
	/// Writes purchases, upgrade levels, consumable counts, unlocked cities, spawn chances,
	/// improvement flags, ad-related dates and owned cosmetics into memory. It flushes only when
	/// saveToFile is true, and the quit and focus handlers call it without that flag. The whoSaved
	/// argument is not read in this method.
	/// </summary>
	public static void SaveInventory(string whoSaved, bool saveToFile=false){

		if (!instance.enableIO)
			return;

		// Guardamos todos los powerups compraConseguidos para el jugador
		CustomPlayerPrefs.SetBool("hasMidas", GameManager.SharedInstance().HasMidas);
		CustomPlayerPrefs.SetBool("hasMedallion", GameManager.SharedInstance().HasMedallion);
		CustomPlayerPrefs.SetBool("hasPractice", GameManager.SharedInstance().HasPractice);
		CustomPlayerPrefs.SetBool("hasNoAds", GameManager.SharedInstance().HasNoAds);
		CustomPlayerPrefs.SetBool("hasUnlockWorlds", GameManager.SharedInstance().HasUnlockWorlds);
		CustomPlayerPrefs.SetInt("totalCoins", GameManager.SharedInstance().TotalCoins);
		CustomPlayerPrefs.SetInt("totalDiamonds", GameManager.SharedInstance().TotalDiamonds);

		CustomPlayerPrefs.SetInt("magnetLevel", GameManager.SharedInstance().MagnetLevel);
		CustomPlayerPrefs.SetInt("boostLevel", GameManager.SharedInstance().BoostLevel);
		CustomPlayerPrefs.SetInt("shieldLevel", GameManager.SharedInstance().ShieldLevel);
		CustomPlayerPrefs.SetInt("coinsx2Level", GameManager.SharedInstance().Coinsx2Level);
		CustomPlayerPrefs.SetInt("coinColorLevel", GameManager.SharedInstance().CoinColorLevel);
		
		CustomPlayerPrefs.SetInt("boostCount", ShopManager.instance.BoostCount);
		CustomPlayerPrefs.SetInt("superBoostCount", ShopManager.instance.SuperBoostCount);
		CustomPlayerPrefs.SetInt("doubleCoinsCount", ShopManager.instance.DoubleCoinsCount);
		CustomPlayerPrefs.SetInt("reviveCount", ShopManager.instance.ReviveCount);
		CustomPlayerPrefs.SetInt("bombCount", ShopManager.instance.BombCount);

		CustomPlayerPrefs.SetBool("hasBarcelona", GameManager.SharedInstance().HasBarcelona);
		CustomPlayerPrefs.SetBool("hasLondon", GameManager.SharedInstance().HasLondon);
		CustomPlayerPrefs.SetBool("hasTokyo", GameManager.SharedInstance().HasTokyo);
		CustomPlayerPrefs.SetBool("hasMoscow", GameManager.SharedInstance().HasMoscow);

		// Guardamos las probabilidades de spawneo en tiempo de juego
		CustomPlayerPrefs.SetFloat("magnetProc", GameManager.SharedInstance().curMagnetSpawnProc);
		CustomPlayerPrefs.SetFloat("boostProc", GameManager.SharedInstance().curBoostSpawnProc);
		CustomPlayerPrefs.SetFloat("tempShieldProc", GameManager.SharedInstance().curTempShieldSpawnProc);
		CustomPlayerPrefs.SetFloat("coinsx2PowerupProc", GameManager.SharedInstance().curCoinsx2PowerupSpawnProc);
		
		// Guardamos la info de los powerups comprados en tiempo de juego
		CustomPlayerPrefs.SetBool("magnetImproved", ShopManager.instance.magnetImproved);
		CustomPlayerPrefs.SetBool("boostImproved", ShopManager.instance.boostImproved);
		CustomPlayerPrefs.SetBool("tempShieldImproved", ShopManager.instance.tempShieldImproved);
		CustomPlayerPrefs.SetBool("coinsx2PowerupImproved", ShopManager.instance.coinsx2PowerupImproved);

		// Fechas importantes para el sistema de grifos
		if (AdManager.Instance){
			CustomPlayerPrefs.SetLong("lastPurchaseDate", AdManager.Instance.lastPurchaseDate);
			CustomPlayerPrefs.SetLong("lastVideoDate", AdManager.Instance.lastVideoDate);
		}

		// One "has"+key bool per entry in tableCosmetics. Keys not in the table at save time are
		// neither written nor removed.
		foreach (string key in ShopManager.instance.tableCosmetics.Keys){
			CustomPlayerPrefs.SetBool("has" + key, ShopManager.instance.tableCosmetics[key].owned);
		}

		if (saveToFile && instance.enableIO)
			CustomPlayerPrefs.SaveData(instance.name + ", " + "Save Inventory");
	}

	/// <summary>
	/// Mirrors SaveInventory. With reset true, each field takes its default. Barcelona is the one
	/// city unlocked by default, and ad dates reset to -1.
	/// </summary>
	public static void LoadInventory(bool reset = false){

		GameManager.SharedInstance().HasMidas = reset ? false : CustomPlayerPrefs.GetBool("hasMidas", false);
		GameManager.SharedInstance().HasMedallion = reset ? false : CustomPlayerPrefs.GetBool("hasMedallion", false);
		GameManager.SharedInstance().HasPractice = reset ? false : CustomPlayerPrefs.GetBool("hasPractice", false);
		GameManager.SharedInstance().HasNoAds = reset ? false : CustomPlayerPrefs.GetBool("hasNoAds", false);
		GameManager.SharedInstance().HasUnlockWorlds = reset ? false : CustomPlayerPrefs.GetBool("hasUnlockWorlds", false);
		
		GameManager.SharedInstance().MagnetLevel = reset ? 0 : CustomPlayerPrefs.GetInt("magnetLevel", 0);
		GameManager.SharedInstance().BoostLevel = reset ? 0 : CustomPlayerPrefs.GetInt("boostLevel", 0);
		GameManager.SharedInstance().ShieldLevel = reset ? 0 : CustomPlayerPrefs.GetInt("shieldLevel", 0);
		GameManager.SharedInstance().Coinsx2Level = reset ? 0 : CustomPlayerPrefs.GetInt("coinsx2Level", 0);
		GameManager.SharedInstance().CoinColorLevel = reset ? 0 : CustomPlayerPrefs.GetInt("coinColorLevel", 0);
		// Must follow the CoinColorLevel assignment, so the distances are computed from the loaded
		// level.
		GameManager.SharedInstance().SetCoinColorDistances();

		ShopManager.instance.BoostCount = reset ? 0 : CustomPlayerPrefs.GetInt("boostCount", 0);
		ShopManager.instance.SuperBoostCount = reset ? 0 : CustomPlayerPrefs.GetInt("superBoostCount", 0);
		ShopManager.instance.DoubleCoinsCount = reset ? 0 : CustomPlayerPrefs.GetInt("doubleCoinsCount", 0);
		ShopManager.instance.ReviveCount = reset ? 0 : CustomPlayerPrefs.GetInt("reviveCount", 0);
		ShopManager.instance.BombCount = reset ? 0 : CustomPlayerPrefs.GetInt("bombCount", 0);

		// Unlike the other cities, a missing hasBarcelona key means unlocked.
		GameManager.SharedInstance().HasBarcelona = reset ? true : CustomPlayerPrefs.GetBool("hasBarcelona", true);
		GameManager.SharedInstance().HasLondon = reset ? false : CustomPlayerPrefs.GetBool("hasLondon", false);
		GameManager.SharedInstance().HasTokyo = reset ? false : CustomPlayerPrefs.GetBool("hasTokyo", false);
		GameManager.SharedInstance().HasMoscow = reset ? false : CustomPlayerPrefs.GetBool("hasMoscow", false);

		// A missing key falls back to the base spawn chance from GameManager.
		GameManager.SharedInstance().curMagnetSpawnProc = reset ? GameManager.SharedInstance().magnetSpawnProc : CustomPlayerPrefs.GetFloat("magnetProc", GameManager.SharedInstance().magnetSpawnProc);
		GameManager.SharedInstance().curBoostSpawnProc = reset ? GameManager.SharedInstance().boostSpawnProc : CustomPlayerPrefs.GetFloat("boostProc", GameManager.SharedInstance().boostSpawnProc);
		GameManager.SharedInstance().curTempShieldSpawnProc = reset ? GameManager.SharedInstance().tempShieldSpawnProc : CustomPlayerPrefs.GetFloat("tempShieldProc", GameManager.SharedInstance().tempShieldSpawnProc);
		GameManager.SharedInstance().curCoinsx2PowerupSpawnProc = reset ? GameManager.SharedInstance().coinsx2PowerupSpawnProc : CustomPlayerPrefs.GetFloat("coinsx2PowerupProc", GameManager.SharedInstance().coinsx2PowerupSpawnProc);

		ShopManager.instance.magnetImproved = reset ? false : CustomPlayerPrefs.GetBool("magnetImproved", false);
		ShopManager.instance.boostImproved = reset ? false : CustomPlayerPrefs.GetBool("boostImproved", false);
		ShopManager.instance.tempShieldImproved = reset ? false : CustomPlayerPrefs.GetBool("tempShieldImproved", false);
		ShopManager.instance.coinsx2PowerupImproved = reset ? false : CustomPlayerPrefs.GetBool("coinsx2PowerupImproved", false);

		// Fechas importantes para el sistema de grifos
		if (AdManager.Instance){
			// -1 is both the reset value and the missing-key default for the two dates.
			AdManager.Instance.lastPurchaseDate = reset ? -1 : CustomPlayerPrefs.GetLong("lastPurchaseDate", -1);
			AdManager.Instance.lastVideoDate = reset ? -1 : CustomPlayerPrefs.GetLong("lastVideoDate", -1);
		}

		foreach (string key in ShopManager.instance.tableCosmetics.Keys){
			// The current owned value is used both on reset and as the missing-key default. A
			// reset therefore keeps whatever ownership the table already holds, and a fresh
			// profile gets the table's own values.
			ShopManager.instance.tableCosmetics[key].owned = reset ? ShopManager.instance.tableCosmetics[key].owned : CustomPlayerPrefs.GetBool("has" + key, ShopManager.instance.tableCosmetics[key].owned);
		}
	}

	/// <summary>
	/// The code is stored before validation, so an unsupported code is still saved, and
	/// LoadLanguage will read it next time. Font, localization and culture change only when I2
	/// reports the language as available.
	/// </summary>
	public static void SetLanguage(string lang) {
		
		CustomPlayerPrefs.SetString("lang", lang);
		if(I2.Loc.LocalizationManager.HasLanguage(lang, true))
		{
			if(FontManager.Instance) FontManager.Instance.ChangeFont(lang);
			I2.Loc.LocalizationManager.CurrentLanguage = lang;
			// Util.currentCulture is built from the same code, so locale-based formatting follows
			// the chosen language.
			Util.currentCulture = new System.Globalization.CultureInfo(lang);
		}
	}

	public static string LoadLanguage(){

		// Esto es un workaround para que se traduzcan textos bien
		// http://answers.unity3d.com/questions/754157/how-to-dynamically-update-all-ngui-labels-when-cha.html
		I2.Loc.ScriptLocalization.Get("T_PRACTICE");

		// A missing "lang" key falls back to Util.GetDeviceLang().
		string lang = CustomPlayerPrefs.GetString("lang", Util.GetDeviceLang());
		if(I2.Loc.LocalizationManager.HasLanguage(lang, true))
		{
			if(FontManager.Instance) FontManager.Instance.ChangeFont(lang);
			// Unlike SetLanguage, this also updates FontManagerLoading, so loading-screen text
			// uses the restored language's font.
			if(FontManagerLoading.Instance) FontManagerLoading.Instance.ChangeFont(lang);
			I2.Loc.LocalizationManager.CurrentLanguage = lang;
			Util.currentCulture = new System.Globalization.CultureInfo(lang);
		}

		// The flag is updated even when the language was not applied, so it reflects the stored or
		// device code.
		UIManager.UpdateFlag(lang);

		return lang;
	}

	/// <summary>
	/// All parts are written into memory with their flush disabled, then one SaveData writes them
	/// together. With IO off or autosave disabled, nothing is saved.
	/// </summary>
	void OnApplicationQuit(){
		if (!enableIO)
			return;
		
		if (autoSaveOnCloseApp){
			// SaveOptions(false) leaves optionsChanged set, but the combined SaveData below still
			// persists what it wrote.
			SaveOptions(false);
			SaveMissionList(false);
			SaveAchievementList(false);
			SaveGameStats(false);
			SaveInventory("SettingsManager.OnApplicationQuit");
			
			CustomPlayerPrefs.SaveData(name + ", " + "On Application Quit");
		}
	}

	/// <summary>
	/// Runs only when focus is lost. It pauses during play before checking the save switches, so
	/// the pause happens even with IO or autosave disabled.
	/// </summary>
	void OnApplicationFocus(bool focus){
		
		if (!focus){

			if (GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING && pauseOnLoseFocus){
				UIManager.ShowPauseScreen();
			}

			if (!autoSaveOnLoseFocus || !enableIO)
				return;

			// Same write-then-single-flush sequence as OnApplicationQuit.
			SaveOptions(false);
			SaveMissionList(false);
			SaveAchievementList(false);
			SaveGameStats(false);
			SaveInventory("SettingsManager.OnApplicationFocus");
			
			CustomPlayerPrefs.SaveData(name + ", " + "On Application Focus");
		}
	}
}
