using UnityEngine;

public partial class UIManager : MonoBehaviour 
{
	/// <summary>
	/// Feedback cases shown to the player for good plays; kept as its own enum so callers can name
	/// a case without a string.
	/// </summary>
	public enum PositiveFeedbackType
	{
		closeCall,
		towerChangeLane,
		pickDiamond,
		airChangeTwoLanes,
		pickAllBoostCoins,
		pickShieldDontUse,
		pickShieldUse,
		pick30Coins,
		newRecord,
		bikeSkid
	}
	
	/// <summary>
	/// Each screen or panel group the UI can switch between.
	/// </summary>
	public enum UIGroup
	{
		main,
		inGame,
		dead,
		pause,
		endLevel,
		options,
		language,
		practice,
		shopMain,
		shopSingleUse,
		shopPowerups,
		shopHats,
		shopSuperpowers,
		shopCoins,
		noCoins,
		noDiamonds,
		hook,
		credits,
		missions,
		leaderboards,
		appRater
	}
	
}
