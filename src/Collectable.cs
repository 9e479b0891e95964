using UnityEngine;
using System;
using I2;
using I2.Loc;

[System.Serializable]
public class  Collectable
{
	public CollectableManager.statCategory category;
	public CollectableManager.collectableType type;
	public CollectableManager.statType statType;
	public CollectableManager.doubleStatType doubleStatType = CollectableManager.doubleStatType.NONE;
	public string doubleStatValue = string.Empty;

	public int ID;
	public bool isPersistent = false;
	public bool isDone = false;
	public string nameTerm;
	public float curValue;
	public float maxValue;
	public float reward;

	/// <summary>
	/// Nothing in this class sets this flag; completing a goal only sets isDone.
	/// </summary>
	[HideInInspector]
	public bool isRewarded = false;

	/// <summary>
	/// ID and curValue are not set here. Progress starts at 0 and is not done.
	/// </summary>
	public Collectable(CollectableManager.statCategory sCategory, CollectableManager.statType sType ,CollectableManager.doubleStatType dsType, CollectableManager.collectableType collecType, bool persistent, string colName, string dStatVal, float maxVal, float rew)
	{
		category = sCategory;
		statType = sType;
		doubleStatType = dsType;
		type = collecType;
		isPersistent = persistent;
		nameTerm = colName;
		doubleStatValue = dStatVal;
		maxValue = maxVal;
		reward = rew;
	}

	public void SetValue(float value)
	{
		// The isDone guard makes completion one-way. Once a goal finishes, later calls cannot
		// change curValue, and the analytics hit and on-screen notice fire only once per
		// collectable.
		if(isDone)
			return;
		
		// The value is replaced, not accumulated. It can go down while the goal is unfinished, and
		// nothing here keeps it at or above zero.
		curValue = value;

		if(GetCompletion >= 1.0f)
		{
			// Overshoot is trimmed so stored progress never exceeds the target. For example,
			// setting 130 against a maxValue of 100 stores 100.
			curValue = maxValue;
			isDone = true;

			if (type == CollectableManager.collectableType.MISSION){ // Send an analytics event
				GoogleAnalytics.Client.SendEventHit ( "Missions", "Accomplished", Util.PadWithZeros(ID, Util.PadSizeMission), -1 );
				UIManager.ShowMissionAccomplished(category, GetName());
			}
		}
	}

	public bool AddValue(float value)
	{
		// An already finished goal reports true without adding anything. Callers therefore cannot
		// tell a fresh completion from an old one by the return value.
		if(isDone)
			return true;
		
		curValue += value;
		
		if(GetCompletion >= 1.0f)
		{
			// This matches SetValue: a value past the target is cut back to maxValue. With 90 of
			// 100 done, adding 25 stores 100, not 115.
			curValue = maxValue;
			isDone = true;
			
			if (type == CollectableManager.collectableType.MISSION){ // Send an analytics event
				GoogleAnalytics.Client.SendEventHit ( "Missions", "Accomplished", Util.PadWithZeros(ID, Util.PadSizeMission), -1 );
				UIManager.ShowMissionAccomplished(category, GetName());
			}
		}
		
		// This returns true on the call that completes the goal and on every call after it.
		return isDone;
	}

	/// <summary>
	/// This is the fraction of the target reached, limited to the range 0 to 1. For example,
	/// curValue 30 with maxValue 120 gives 0.25, and 150 with 120 gives 1. A maxValue of 0 makes
	/// this a division by zero, so such goals should not be created.
	/// </summary>
	public float GetCompletion
	{
		get {return Mathf.Clamp01(curValue / maxValue);}
	}

	public string GetPersistentDescription()
	{
		// Persistent goals span several runs, so they use the plural "games" term. One-run goals
		// use the singular.
		if(isPersistent)
			return ScriptLocalization.Get("Missions/M_GENERIC_GAMES"); // "games"
		else
			return ScriptLocalization.Get("Missions/M_GENERIC_GAME"); // "game"
	}

	/// <summary>
	/// Returns the X description of the statType, supporting singular or plural.
	/// If you want the "X", use singular (false)
	/// If you want the "collect X", use plural (true)
	/// with the value &lt; 2, the text is always singular
	/// </summary>
	/// <returns>Depending on the type, it will be a text of a generic item (magnet, boost, chicken suit) or their plurals (haveXBoosts, collectXCoins...)</returns>
	public string GetDoubleStatDescription(bool canBePlural)
	{
		switch(doubleStatType)
		{
		case CollectableManager.doubleStatType.MAGNET:
			// Only magnets and boosts have plural terms. The plural is used only when the caller
			// allows it and the target is above 1, so a target of exactly 1 stays singular.
			if(canBePlural && maxValue > 1.0f) // canBePlural == true --> "collect 100 X" ; canBePlural == false --> "X"
					return ScriptLocalization.Get("Missions/M_VALUE_MAGNETS"); // magnets
			else
				return ScriptLocalization.Get("Missions/M_VALUE_MAGNET"); // magnet
					
		case CollectableManager.doubleStatType.VESTUARIO:
			return ScriptLocalization.Get("Missions/M_VALUE_WARDROBE"); // wardrobe

		case CollectableManager.doubleStatType.BOOST: 
			if(canBePlural && maxValue > 1.0f)
				return ScriptLocalization.Get("Missions/M_VALUE_BOOSTS"); // boosts
			else
				return ScriptLocalization.Get("Missions/M_VALUE_BOOST"); // boost
			
		case CollectableManager.doubleStatType.CHICKEN_SUIT: 
			return ScriptLocalization.Get("Missions/M_VALUE_CHICKENSUIT"); // chicken suit
			
		case CollectableManager.doubleStatType.L_TAXI: 
			return ScriptLocalization.Get("Missions/M_VALUE_TAXI"); // taxi
			
		case CollectableManager.doubleStatType.L_CABINA_TLF: 
			return ScriptLocalization.Get("Missions/M_VALUE_TLF"); // phone
			
		case CollectableManager.doubleStatType.J_BUDA: 
			return ScriptLocalization.Get("Missions/M_VALUE_BUDA"); // buda
			
		case CollectableManager.doubleStatType.DELFIN:
			return ScriptLocalization.Get("Missions/M_VALUE_DOLPHIN"); // dolphin

		case CollectableManager.doubleStatType.ROCKER_SUIT:
			return ScriptLocalization.Get("Missions/M_VALUE_ROCKERSUIT"); // rocker suit

		case CollectableManager.doubleStatType.TOKYO:
			return ScriptLocalization.Get("Missions/M_VALUE_TOKYO"); // tokyo
			
		case CollectableManager.doubleStatType.TOKYO_SUIT:
			return ScriptLocalization.Get("Missions/M_VALUE_PIERNASTOKYOSUIT"); // leggings
			
		case CollectableManager.doubleStatType.BARCELONA:
			return ScriptLocalization.Get("Missions/M_VALUE_BARCELONA"); // barcelona

		case CollectableManager.doubleStatType.HEADSTART:
			return ScriptLocalization.Get("Missions/M_VALUE_HEADSTART"); // short headstart

		case CollectableManager.doubleStatType.MG4:
			return ScriptLocalization.Get("Missions/M_VALUE_SWIMING"); // swimming

		case CollectableManager.doubleStatType.MG2:
			return ScriptLocalization.Get("Missions/M_VALUE_CYCLING"); // cycling

		case CollectableManager.doubleStatType.LOG_BIKE:
			return ScriptLocalization.Get("Missions/M_VALUE_LOGBIKE"); // log-bike

		case CollectableManager.doubleStatType.J_ORCA:
			return ScriptLocalization.Get("Missions/M_VALUE_ORCA"); // orca
			
		// Types with no entry, NONE included, log the type and give an empty string. Any format
		// slot that uses this result is left blank.
		default: 
			Debug.Log("doubleStatType " + doubleStatType); 
			return string.Empty;
		}
	}

	/// <summary>
	/// Gets the name of the collectable depending on its statType and doubleStatType.
	/// </summary>
	/// <returns>The name of the collectable.</returns>
	public string GetName()
	{
		// Cases that break out of the switch fall through to the nameTerm lookup at the end.
		// nameTerm must name a term under "Missions/" for those types.
		switch(statType)
		{
		case CollectableManager.statType.COINS_PICKED:
			if(doubleStatType == CollectableManager.doubleStatType.NONE)
			{
				// Collect 500 coins [during xxx games]
				return string.Format(ScriptLocalization.Get("Missions/M_COINS_COLLECTED"), Util.FormatLocalizedNumber(maxValue), GetPersistentDescription());
			}
			else if(doubleStatType == CollectableManager.doubleStatType.MG4 || doubleStatType == CollectableManager.doubleStatType.MG2)
			{
				// get X coins swimming/cycling [during xxx games]
				return string.Format(ScriptLocalization.Get("Missions/M_COINS_COLLECTED_OPTION"), Util.FormatLocalizedNumber(maxValue), GetDoubleStatDescription(false), GetPersistentDescription());
			}
			else if(doubleStatType == CollectableManager.doubleStatType.BEFORE_SCORE)
			{
				// The doubleStatValue text is inserted as it is, without number formatting.
				return string.Format(ScriptLocalization.Get("Missions/M_COINS_COLLECTED_BEFORE"), Util.FormatLocalizedNumber(maxValue), doubleStatValue);
			}
			else
			{
				// Collect 500 coins with a magnet
				return string.Format(ScriptLocalization.Get("Missions/M_COINS_COLLECTED_POWERUP"), Util.FormatLocalizedNumber(maxValue), GetDoubleStatDescription(false));
			}

		case CollectableManager.statType.SCORE:
			if(doubleStatType == CollectableManager.doubleStatType.BEFORE_COINS)
			{
				return string.Format(ScriptLocalization.Get("Missions/M_COINS_NOCOLLECTED"), Util.FormatLocalizedNumber(maxValue));
			}
			else
			{
				// Run 500m
				return string.Format(ScriptLocalization.Get("Missions/M_RUN"), Util.FormatLocalizedNumber(maxValue));
			}
			
		case CollectableManager.statType.POWERUPS_PICKED:
			if(doubleStatType == CollectableManager.doubleStatType.NONE)
			{
				// Pick up 50 power ups [during xxx games]
				return string.Format(ScriptLocalization.Get("Missions/M_GET_POWERUP"), Util.FormatLocalizedNumber(maxValue), ScriptLocalization.Get("Missions/M_VALUE_POWERUPS"), GetPersistentDescription());
			}
			else
			{
				// Pick up 50 chicken suits [during xxx games]
				return string.Format(ScriptLocalization.Get("Missions/M_GET_POWERUP"), Util.FormatLocalizedNumber(maxValue), GetDoubleStatDescription(true), GetPersistentDescription());
			}
			
		case CollectableManager.statType.TOWER_2_FOR_SECONDS:
		// The tower size is passed as the first format argument and the duration as the second.
		return string.Format(ScriptLocalization.Get("Missions/M_TOWER"), 2, Util.FormatLocalizedNumber(maxValue));
		case CollectableManager.statType.TOWER_3_FOR_SECONDS:
		return string.Format(ScriptLocalization.Get("Missions/M_TOWER"), 3, Util.FormatLocalizedNumber(maxValue));

		case CollectableManager.statType.COMPLETE_MISSIONS:
			break;

		case CollectableManager.statType.PICKUP_SHIELD_LET_IT_END:
			return string.Format(ScriptLocalization.Get("Missions/M_PICK_UP_SHIELD_LET_IT_END")); // Pick up up the shield and let it end without taking damage
			
		case CollectableManager.statType.LANE_CHANGES:
			if(doubleStatType == CollectableManager.doubleStatType.BEFORE_SCORE)
			{
				return string.Format(ScriptLocalization.Get("Missions/M_QUICK_LANE_CHANGES"), Util.FormatLocalizedNumber(maxValue), doubleStatValue); 
			}
			else
			{
				return string.Format(ScriptLocalization.Get("Missions/M_LANE_CHANGES"), Util.FormatLocalizedNumber(maxValue), GetPersistentDescription()); 
			}
			
		case CollectableManager.statType.CLOSE_CALLS:
			return string.Format(ScriptLocalization.Get("Missions/M_CLOSE_CALL"), Util.FormatLocalizedNumber(maxValue), GetPersistentDescription()); // Dodge 10 obstacles in close call [during xxx games]
			
		case CollectableManager.statType.COMPLETE_TRIATHLON:
			return string.Format(ScriptLocalization.Get("Missions/M_COMPLETE_TRIATHLON")); // Complete the triathlon sections in single run

		case CollectableManager.statType.SCORE_WITHOUT_POWERUPS:
			break;
			
		case CollectableManager.statType.HOLES_PASSED_OVER: 
			// The plural term is used only for targets above 1, so a target of 1 or less reads as
			// singular.
			if(maxValue > 1.0f)
				return string.Format(ScriptLocalization.Get("Missions/M_HOLES_PASSED_OVER"), Util.FormatLocalizedNumber(maxValue), GetPersistentDescription());
			else
				return string.Format(ScriptLocalization.Get("Missions/M_HOLE_PASSED_OVER"), Util.FormatLocalizedNumber(maxValue), GetPersistentDescription());
			
		case CollectableManager.statType.DIVINGS: // Dive under the surface 10 times
			return string.Format(ScriptLocalization.Get("Missions/M_DIVE_GAME"), Util.FormatLocalizedNumber(maxValue), GetPersistentDescription());
			
		case CollectableManager.statType.JUMPS: // Jump above the surface 10 times
			return string.Format(ScriptLocalization.Get("Missions/M_JUMP_GAME"), Util.FormatLocalizedNumber(maxValue), GetPersistentDescription());
			
		case CollectableManager.statType.BICYCLE_BOMB_FALLS: // Accumulate in the bicycle context 20 falls of the bike due to the effects of the bombs
			return string.Format(ScriptLocalization.Get("Missions/M_BICYCLE_BOMB_FALLS"), Util.FormatLocalizedNumber(maxValue), GetPersistentDescription());
			
		case CollectableManager.statType.DIAMONDS_PICKED:
			if(maxValue > 1.0f)
				return string.Format(ScriptLocalization.Get("Missions/M_GET_DIAMONDS"), Util.FormatLocalizedNumber(maxValue), GetPersistentDescription()); // Picks up 12 diamonds during +1 games
			else
				return string.Format(ScriptLocalization.Get("Missions/M_GET_DIAMOND"), Util.FormatLocalizedNumber(maxValue), GetPersistentDescription()); // Pick up one diamond during +1 games
			
			
		case CollectableManager.statType.GAMES_STARTED:
			if(doubleStatType == CollectableManager.doubleStatType.BETWEEN_DAY_TIME) // Play between 9 AM and 6 PM
			{
				// doubleStatValue must hold two parts joined by a dash, such as "9-18", which
				// gives "9" and "18". A value without a dash has no second part, and reading
				// times[1] then throws.
				var times = doubleStatValue.Split('-');
				return string.Format(ScriptLocalization.Get("Missions/M_PLAY_RANGE"), times[0], times[1]);
			}
			else if(doubleStatType == CollectableManager.doubleStatType.TOKYO) // Play 2 games in a mission theme
			{
				return string.Format(ScriptLocalization.Get("Missions/M_PLAY_THEME"), GetDoubleStatDescription(false));
			}
			else
			{
				// Play 2 games with a cosmetic
				return string.Format(ScriptLocalization.Get("Missions/M_PLAY_COSMETIC"), GetDoubleStatDescription(false));
			}
			
		case CollectableManager.statType.RESURRECTIONS: // Continue running after a crash using diamonds' service
		// This is an exact float comparison. Only a target of exactly 1 gives the singular term;
		// every other value, including 0 or 1.5, gives the plural.
		if(maxValue == 1.0f) // "Use diamond"
			return string.Format(ScriptLocalization.Get("Missions/M_USE_DIAMOND"));
		else // Use 2 diamonds
			return string.Format(ScriptLocalization.Get("Missions/M_USE_DIAMONDS"));
			
		case CollectableManager.statType.MINIGAME01_PLAYED:
		case CollectableManager.statType.MINIGAME02_PLAYED:
			break;

		case CollectableManager.statType.MINIGAME04_PLAYED:
			return string.Format(ScriptLocalization.Get("Missions/M_PLAY_MINIGAME_THEME"), ScriptLocalization.Get("Missions/M_VALUE_SWIM"), GetDoubleStatDescription(false)); // Play 2 swimming games in a mission theme
			
		case CollectableManager.statType.GAMES_COMPLETE:
		// The raw float is passed here, unlike the other counts, which go through
		// Util.FormatLocalizedNumber.
		return string.Format(ScriptLocalization.Get("Missions/M_PLAY"), maxValue); // Play 10 games
			
		case CollectableManager.statType.OVERTAKE_FAKE_SCORE: // Overtake the Fake Miles Opponent
			return string.Format(ScriptLocalization.Get("Missions/M_OVERTAKE_FAKESCORE"));
			
		case CollectableManager.statType.DEATHS:
			if(doubleStatType == CollectableManager.doubleStatType.BETWEEN_DAY_TIME) // Play between 9 AM and 6 PM
			{
				var times = doubleStatValue.Split('-');
				return string.Format(ScriptLocalization.Get("Missions/M_PLAY_RANGE"), times[0], times[1]);
			}
			else if(doubleStatType == CollectableManager.doubleStatType.BETWEEN_SCORE)
			{
				// This uses the same "a-b" format as the time range. Both parts are shown as text.
				var values = doubleStatValue.Split('-');
				return string.Format(ScriptLocalization.Get("Missions/M_DEATH_RANGE"), values[0], values[1]);
			}
			else // Crash [during xxx games]
			{
				// The plural form of the description is requested. This only changes the wording
				// for magnets and boosts with a target above 1.
				return string.Format(ScriptLocalization.Get("Missions/M_DEATH_OBSTACLE"), GetDoubleStatDescription(true));
			}
			
		case CollectableManager.statType.GET_ITEM_FROM_HOOK_PRIZE: // "Get" items from a hook prizes
			break;

		case CollectableManager.statType.SINGLE_USE_BOMB_USED: // Use one-time bombs
			return string.Format(ScriptLocalization.Get("Missions/M_USE_SINGLEUSE"), ScriptLocalization.Get("Missions/M_VALUE_BOMB"));
			
		case CollectableManager.statType.SCORE_WHILE_BOOST:
		case CollectableManager.statType.SHARE_FB_TW: // Share an achievement on Facebook or Twitter (only 1 time)
			break;

		case CollectableManager.statType.OBSTACLES_JUMPED_OVER:
			return string.Format(ScriptLocalization.Get("Missions/M_GO_OVER"), Util.FormatLocalizedNumber(maxValue), GetPersistentDescription()); // Dodge 100 obstacles by jumping [during xxx games]
			
		case CollectableManager.statType.OBSTACLES_PASSED_BELOW:
			return string.Format(ScriptLocalization.Get("Missions/M_GO_BELOW_GAME"), Util.FormatLocalizedNumber(maxValue), GetPersistentDescription()); // Dodge 100 obstacles jumping down [during xxx games]

		case CollectableManager.statType.SEAGULLS_STARTLED:
			break;

		case CollectableManager.statType.SHORT_HEADSTART_USED: // Use a short headstart once
			return string.Format(ScriptLocalization.Get("Missions/M_USE_SINGLEUSE"), GetDoubleStatDescription(true));
			
		case CollectableManager.statType.LONG_HEADSTART_USED: // Use a long headstart once
			return string.Format(ScriptLocalization.Get("Missions/M_USE_SINGLEUSE"), ScriptLocalization.Get("Missions/M_VALUE_LONGHEADSTART"));

		case CollectableManager.statType.COINS_WHILE_IN_BOOST:
			break;

		case CollectableManager.statType.SINGLE_USE_DOUBLECOINS_USED: // Use a double coins once
			return string.Format(ScriptLocalization.Get("Missions/M_USE_SINGLEUSE"), ScriptLocalization.Get("Missions/M_VALUE_DOUBLECOINS"));
		}


		// This is the fallback for stat types that have no built text, and for any stat type not
		// listed above.
		return ScriptLocalization.Get("Missions/" + nameTerm);
	}

}
