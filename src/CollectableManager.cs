using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Missions and achievements. Every statistic the game counts comes here through AddValue or
/// SetValue and goes to the active missions and the achievements of that statType. Up to
/// maxActiveMissions missions are active; the missions screen (MissionInfo) pays a finished one and
/// puts a new one in its slot.
/// </summary>
public class CollectableManager : MonoBehaviour {

	// Categories set the mission's icon
	public enum statCategory { OBJECTS, SKILL1, SKILL2, SKILL3, SOCIAL, SHOP, COSMETICS }
	public enum collectableType { MISSION, ACHIEVEMENT }
	public enum statType {
		COINS_PICKED, DIAMONDS_PICKED, POWERUPS_PICKED, SCORE, SCORE_WHILE_BOOST, SCORE_WITHOUT_POWERUPS, COINS_WHILE_IN_BOOST,
		GAMES_STARTED, GAMES_COMPLETE, DEATHS, RESURRECTIONS, COMPLETE_TRIATHLON, COMPLETE_MISSIONS,
		MINIGAME01_PLAYED, MINIGAME02_PLAYED, MINIGAME04_PLAYED, TOWER_2_FOR_SECONDS, TOWER_3_FOR_SECONDS,
		LANE_CHANGES, CLOSE_CALLS, JUMPS, DIVINGS, OBSTACLES_JUMPED_OVER, OBSTACLES_PASSED_BELOW, HOLES_PASSED_OVER,
		BICYCLE_BOMB_FALLS, SEAGULLS_STARTLED, PICKUP_SHIELD_LET_IT_END, SHORT_HEADSTART_USED, LONG_HEADSTART_USED,
		SINGLE_USE_BOMB_USED, SINGLE_USE_DOUBLECOINS_USED, GET_HOOK_TICKET, GET_ITEM_FROM_HOOK_PRIZE, CHANGE_WORLD,
		OVERTAKE_FAKE_SCORE, OVERTAKE_FRIEND_SCORE, SHARE_FB_TW, INVITE_FRIEND }
	// The condition under which a stat counts (while magnet, in Tokyo...); doubleStatValue gives its numbers
	public enum doubleStatType {
		NONE, MAGNET, BOOST, HEADSTART, MG2, MG4, BARCELONA, TOKYO, BEFORE_SCORE, BEFORE_COINS, BETWEEN_SCORE, BETWEEN_DAY_TIME,
		CHICKEN_SUIT, ROCKER_SUIT, TOKYO_SUIT, LOG_BIKE, VESTUARIO, L_TAXI, L_CABINA_TLF, J_BUDA, J_ORCA, DELFIN }

	public int maxActiveMissions = 3;

	// Saved progress is tied to the position in these lists (SettingsManager), so only append.
	// One-game goals (not persistent) start again at every game.
	public List<Collectable> missionList = new List<Collectable>{
		Mission(statCategory.OBJECTS, statType.COINS_PICKED, doubleStatType.NONE, false, "M_COINS_COLLECTED", "", 100, 100),
		Mission(statCategory.SKILL1, statType.SCORE, doubleStatType.NONE, false, "M_RUN", "", 500, 100),
		Mission(statCategory.SKILL1, statType.OBSTACLES_JUMPED_OVER, doubleStatType.NONE, true, "M_GO_OVER", "", 10, 150),
		Mission(statCategory.OBJECTS, statType.POWERUPS_PICKED, doubleStatType.NONE, true, "M_GET_POWERUP", "", 3, 150),
		Mission(statCategory.SKILL3, statType.DIVINGS, doubleStatType.NONE, true, "M_DIVE_GAME", "", 10, 150),
		Mission(statCategory.SKILL1, statType.LANE_CHANGES, doubleStatType.NONE, false, "M_LANE_CHANGES", "", 20, 150),
		Mission(statCategory.SKILL2, statType.HOLES_PASSED_OVER, doubleStatType.NONE, true, "M_HOLES_PASSED_OVER", "", 5, 200),
		Mission(statCategory.OBJECTS, statType.DIAMONDS_PICKED, doubleStatType.NONE, true, "M_GET_DIAMOND", "", 1, 200),
		Mission(statCategory.SKILL1, statType.TOWER_2_FOR_SECONDS, doubleStatType.NONE, false, "M_TOWER", "", 5, 200),
		Mission(statCategory.SHOP, statType.SHORT_HEADSTART_USED, doubleStatType.HEADSTART, true, "M_USE_SINGLEUSE", "", 1, 200),
		Mission(statCategory.SKILL1, statType.OBSTACLES_PASSED_BELOW, doubleStatType.NONE, true, "M_GO_BELOW_GAME", "", 15, 250),
		Mission(statCategory.OBJECTS, statType.COINS_PICKED, doubleStatType.MG2, false, "M_COINS_COLLECTED_OPTION", "", 100, 250),
		Mission(statCategory.SKILL3, statType.JUMPS, doubleStatType.MG4, true, "M_JUMP_GAME", "", 10, 250),
		Mission(statCategory.SOCIAL, statType.OVERTAKE_FAKE_SCORE, doubleStatType.NONE, false, "M_OVERTAKE_FAKESCORE", "", 1, 250),
		Mission(statCategory.SKILL1, statType.CLOSE_CALLS, doubleStatType.NONE, true, "M_CLOSE_CALL", "", 10, 300),
		Mission(statCategory.OBJECTS, statType.COINS_PICKED, doubleStatType.MAGNET, true, "M_COINS_COLLECTED_POWERUP", "", 200, 300),
		Mission(statCategory.SHOP, statType.SINGLE_USE_BOMB_USED, doubleStatType.NONE, true, "M_USE_SINGLEUSE", "", 1, 300),
		Mission(statCategory.SKILL2, statType.BICYCLE_BOMB_FALLS, doubleStatType.NONE, true, "M_BICYCLE_BOMB_FALLS", "", 10, 300),
		Mission(statCategory.SKILL1, statType.SCORE, doubleStatType.BEFORE_COINS, false, "M_COINS_NOCOLLECTED", "", 300, 300),
		Mission(statCategory.COSMETICS, statType.GAMES_STARTED, doubleStatType.CHICKEN_SUIT, true, "M_PLAY_COSMETIC", "", 2, 300),
		Mission(statCategory.OBJECTS, statType.COINS_PICKED, doubleStatType.MG4, false, "M_COINS_COLLECTED_OPTION", "", 150, 350),
		Mission(statCategory.SKILL1, statType.GAMES_COMPLETE, doubleStatType.NONE, true, "M_PLAY", "", 10, 350),
		Mission(statCategory.SHOP, statType.SINGLE_USE_DOUBLECOINS_USED, doubleStatType.NONE, true, "M_USE_SINGLEUSE", "", 1, 350),
		Mission(statCategory.SKILL1, statType.TOWER_3_FOR_SECONDS, doubleStatType.NONE, false, "M_TOWER", "", 5, 400),
		Mission(statCategory.SKILL1, statType.LANE_CHANGES, doubleStatType.BEFORE_SCORE, false, "M_QUICK_LANE_CHANGES", "500", 20, 400),
		Mission(statCategory.OBJECTS, statType.COINS_PICKED, doubleStatType.BEFORE_SCORE, false, "M_COINS_COLLECTED_BEFORE", "1000", 150, 400),
		Mission(statCategory.SHOP, statType.RESURRECTIONS, doubleStatType.NONE, true, "M_USE_DIAMOND", "", 1, 400),
		Mission(statCategory.OBJECTS, statType.DIAMONDS_PICKED, doubleStatType.NONE, true, "M_GET_DIAMONDS", "", 5, 450),
		Mission(statCategory.SKILL1, statType.GAMES_STARTED, doubleStatType.BETWEEN_DAY_TIME, true, "M_PLAY_RANGE", "9-18", 1, 450),
		Mission(statCategory.SKILL1, statType.DEATHS, doubleStatType.BETWEEN_SCORE, true, "M_DEATH_RANGE", "1000-1500", 1, 450),
		Mission(statCategory.SHOP, statType.LONG_HEADSTART_USED, doubleStatType.NONE, true, "M_USE_SINGLEUSE", "", 1, 500),
		Mission(statCategory.SKILL3, statType.MINIGAME04_PLAYED, doubleStatType.TOKYO, true, "M_PLAY_MINIGAME_THEME", "", 2, 500),
		Mission(statCategory.SKILL1, statType.GAMES_STARTED, doubleStatType.TOKYO, true, "M_PLAY_THEME", "", 2, 500),
		Mission(statCategory.SKILL1, statType.COMPLETE_TRIATHLON, doubleStatType.NONE, false, "M_COMPLETE_TRIATHLON", "", 1, 600),
		Mission(statCategory.SKILL1, statType.PICKUP_SHIELD_LET_IT_END, doubleStatType.NONE, false, "M_PICK_UP_SHIELD_LET_IT_END", "", 1, 600),
		Mission(statCategory.SKILL1, statType.SCORE, doubleStatType.NONE, false, "M_RUN", "", 2000, 600),
		Mission(statCategory.OBJECTS, statType.COINS_PICKED, doubleStatType.NONE, true, "M_COINS_COLLECTED", "", 1000, 700),
	};

	// The stats that no mission uses. Their names are the "Missions/" + nameTerm terms.
	public List<Collectable> achievementList = new List<Collectable>{
		Achievement(statCategory.SKILL1, statType.COMPLETE_MISSIONS, "A_COMPLETE_MISSIONS", 50),
		Achievement(statCategory.SKILL1, statType.SCORE_WITHOUT_POWERUPS, "A_SCORE_WITHOUT_POWERUPS", 5000),
		Achievement(statCategory.SKILL1, statType.MINIGAME01_PLAYED, "A_MINIGAME01_PLAYED", 50),
		Achievement(statCategory.SKILL2, statType.MINIGAME02_PLAYED, "A_MINIGAME02_PLAYED", 50),
		Achievement(statCategory.OBJECTS, statType.GET_ITEM_FROM_HOOK_PRIZE, "A_GET_ITEM_FROM_HOOK_PRIZE", 10),
		Achievement(statCategory.SKILL1, statType.SCORE_WHILE_BOOST, "A_SCORE_WHILE_BOOST", 10000),
		Achievement(statCategory.SOCIAL, statType.SHARE_FB_TW, "A_SHARE_FB_TW", 1),
		Achievement(statCategory.SKILL2, statType.SEAGULLS_STARTLED, "A_SEAGULLS_STARTLED", 100),
		Achievement(statCategory.OBJECTS, statType.COINS_WHILE_IN_BOOST, "A_COINS_WHILE_IN_BOOST", 1000),
		Achievement(statCategory.SKILL1, statType.CHANGE_WORLD, "A_CHANGE_WORLD", 10),
		Achievement(statCategory.OBJECTS, statType.GET_HOOK_TICKET, "A_GET_HOOK_TICKET", 10),
		Achievement(statCategory.SOCIAL, statType.INVITE_FRIEND, "A_INVITE_FRIEND", 5),
		Achievement(statCategory.SOCIAL, statType.OVERTAKE_FRIEND_SCORE, "A_OVERTAKE_FRIEND_SCORE", 10),
	};

	// Slots 0..maxActiveMissions-1 of the missions screen, kept in place when a mission is replaced
	[HideInInspector]
	public List<Collectable> activeMissionList = new List<Collectable>();

	// Rewarded missions since the first game, counted by MissionInfo: every third raises the
	// multiplier and gives a claw ticket
	[HideInInspector]
	public int MissionsCompletedEver = 0;

	bool coinsPickedThisGame = false;

	static Collectable Mission(statCategory category, statType type, doubleStatType doubleType, bool persistent, string nameTerm, string doubleValue, float goal, float reward){
		return new Collectable(category, type, doubleType, collectableType.MISSION, persistent, nameTerm, doubleValue, goal, reward);
	}

	static Collectable Achievement(statCategory category, statType type, string nameTerm, float goal){
		return new Collectable(category, type, doubleStatType.NONE, collectableType.ACHIEVEMENT, true, nameTerm, string.Empty, goal, 0);
	}

	void Awake(){
		for (int i = 0; i < missionList.Count; i++)
			missionList[i].ID = i;
		for (int i = 0; i < achievementList.Count; i++)
			achievementList[i].ID = i;
	}

	/// <summary>
	/// Loads after every Awake, so SettingsManager has chosen the encryption. The active missions
	/// come back from the saved "id$id$id$"; empty slots and those of missions already rewarded
	/// are filled.
	/// </summary>
	void Start(){
		if (SettingsManager.instance.enableIO){
			SettingsManager.LoadMissionList();
			SettingsManager.LoadAchievementList();
			// Finished goals are saved without their value: they are full
			for (int i = 0; i < missionList.Count + achievementList.Count; i++){
				Collectable goal = i < missionList.Count ? missionList[i] : achievementList[i - missionList.Count];
				if (goal.isDone)
					goal.curValue = goal.maxValue;
			}

			foreach (string id in SettingsManager.instance.activeMissionIDs.Split(new char[]{'$'}, StringSplitOptions.RemoveEmptyEntries)){
				int index = int.Parse(id);
				if (index < missionList.Count && !activeMissionList.Contains(missionList[index]) && activeMissionList.Count < maxActiveMissions)
					activeMissionList.Add(missionList[index]);
			}
		}

		if (FillActiveMissions())
			Save();
	}

	/// <summary>
	/// GAMES_STARTED begins a new game: one-game goals start again from zero. GAMES_COMPLETE ends it
	/// and the progress is saved.
	/// </summary>
	public void AddValue(statType type, float value){
		if (type == statType.GAMES_STARTED){
			coinsPickedThisGame = false;
			for (int i = 0; i < activeMissionList.Count; i++){
				if (activeMissionList[i] != null && !activeMissionList[i].isPersistent && !activeMissionList[i].isDone)
					activeMissionList[i].curValue = 0;
			}
		}

		Apply(type, value, false);

		if (type == statType.COINS_PICKED)
			coinsPickedThisGame = true;
		if (type == statType.GAMES_COMPLETE)
			Save();
	}

	/// <summary>
	/// Replaces the progress instead of adding to it, as when a tower breaks (0).
	/// </summary>
	public void SetValue(statType type, float value){
		Apply(type, value, true);
	}

	/// <summary>
	/// Finished missions not yet rewarded: the missions screen comes before the results.
	/// </summary>
	public bool AreThereCompletedMissions(){
		for (int i = 0; i < activeMissionList.Count; i++){
			if (activeMissionList[i] != null && activeMissionList[i].isDone && !activeMissionList[i].isRewarded)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Completes the mission of this slot, paid in the shop. It is rewarded at the end of the next game.
	/// </summary>
	public void ForceCompleteMission(int slot){
		activeMissionList[slot].SetValue(activeMissionList[slot].maxValue);
		Completed(activeMissionList[slot]);
	}

	/// <summary>
	/// Starts the missions again when too few are left. With resetActive false the active missions
	/// keep their state, as the missions screen is about to reward them.
	/// </summary>
	public void ResetAllMissions(bool resetActive){
		if (resetActive)
			activeMissionList.Clear();

		for (int i = 0; i < missionList.Count; i++){
			if (activeMissionList.Contains(missionList[i]))
				continue;
			missionList[i].isDone = false;
			missionList[i].isRewarded = false;
			missionList[i].curValue = 0;
		}

		SettingsManager.DeleteMissionProgress();
		FillActiveMissions();
		Save();
	}

	void Apply(statType type, float value, bool replace){
		for (int i = 0; i < activeMissionList.Count + achievementList.Count; i++){
			Collectable goal = i < activeMissionList.Count ? activeMissionList[i] : achievementList[i - activeMissionList.Count];
			if (goal == null || goal.isDone || goal.statType != type || !Counts(goal))
				continue;

			if (replace)
				goal.SetValue(value);
			else
				goal.AddValue(value);

			if (goal.isDone)
				Completed(goal);
		}
	}

	void Completed(Collectable goal){
		if (goal.type == collectableType.MISSION)
			AddValue(statType.COMPLETE_MISSIONS, 1);
		Save();
	}

	/// <summary>
	/// Whether the stat counts now for this goal, by its doubleStatType. Which obstacle was hit or
	/// whether the wardrobe was opened is not known here, so no goal uses those.
	/// </summary>
	bool Counts(Collectable goal){
		GameManager game = GameManager.SharedInstance();
		switch (goal.doubleStatType){
		case doubleStatType.NONE:
		case doubleStatType.HEADSTART:
			return true;
		case doubleStatType.MAGNET:
			return game.IsMagnetActive;
		case doubleStatType.BOOST:
			return game.IsBoostActive;
		case doubleStatType.MG2:
			return game.currentMinigameType == GameManager.minigameType.MINIGAME02;
		case doubleStatType.MG4:
			return game.currentMinigameType == GameManager.minigameType.MINIGAME04;
		case doubleStatType.BARCELONA:
			return AmbientManager.Instance.currentWorld == AmbientManager.world.Barcelona;
		case doubleStatType.TOKYO:
			return AmbientManager.Instance.currentWorld == AmbientManager.world.Tokyo;
		case doubleStatType.BEFORE_SCORE: // "1000": before running 1000m
			return game.singleScore < float.Parse(goal.doubleStatValue, CultureInfo.InvariantCulture);
		case doubleStatType.BEFORE_COINS:
			return !coinsPickedThisGame;
		case doubleStatType.BETWEEN_SCORE: // "1000-1500"
			return InRange(game.singleScore, goal.doubleStatValue);
		case doubleStatType.BETWEEN_DAY_TIME: // "9-18": from 9:00 to 17:59
			return InRange(DateTime.Now.Hour, goal.doubleStatValue);
		case doubleStatType.CHICKEN_SUIT:
			return Wears(ShopManager.cosmetic.CHICKEN);
		case doubleStatType.ROCKER_SUIT:
			return Wears(ShopManager.cosmetic.ROCKER);
		case doubleStatType.TOKYO_SUIT:
			return ShopManager.instance.currentCosmeticLegs == ShopManager.cosmetic.TOKYO;
		case doubleStatType.LOG_BIKE:
			return ShopManager.instance.currentCosmeticBike == ShopManager.cosmetic.LOG;
		default:
			return false;
		}
	}

	static bool InRange(float value, string range){
		string[] limits = range.Split('-');
		return value >= float.Parse(limits[0], CultureInfo.InvariantCulture) && value < float.Parse(limits[1], CultureInfo.InvariantCulture);
	}

	static bool Wears(ShopManager.cosmetic suit){
		ShopManager shop = ShopManager.instance;
		return shop.currentCosmeticLegs == suit || shop.currentCosmeticSmart == suit || shop.currentCosmeticPink == suit || shop.currentCosmeticBike == suit || shop.currentCosmeticSwim == suit;
	}

	/// <summary>
	/// Fills empty slots and those of rewarded missions with the first unfinished missions not yet
	/// active, in list order. Returns whether a slot changed.
	/// </summary>
	bool FillActiveMissions(){
		bool changed = false;
		for (int i = 0; i < maxActiveMissions; i++){
			if (i < activeMissionList.Count && activeMissionList[i] != null && !(activeMissionList[i].isDone && activeMissionList[i].isRewarded))
				continue;

			Collectable next = missionList.Find(mission => !mission.isDone && !activeMissionList.Contains(mission));
			if (next == null)
				break;

			if (i < activeMissionList.Count)
				activeMissionList[i] = next;
			else
				activeMissionList.Add(next);
			changed = true;
		}
		return changed;
	}

	void Save(){
		SettingsManager.SaveMissionList(false);
		SettingsManager.SaveAchievementList();
	}
}
