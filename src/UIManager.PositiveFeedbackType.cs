/*
 * Lists the kinds of positive feedback as an enum nested in the partial UIManager class.
 */
using UnityEngine;

public partial class UIManager : MonoBehaviour 
{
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
	
}
