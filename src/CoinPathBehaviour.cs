/*
 * Serializable pair of a player lane and a coin count, set together by the constructor.
 */
using UnityEngine;
using System;

[Serializable]
public class CoinPathBehaviour
{
	public PlayerController.lane lane = PlayerController.lane.LEFT;
	public int coinCount;
	
	public CoinPathBehaviour(PlayerController.lane _lane, int coins)
	{
		lane = _lane;
		coinCount = coins;	
	}
}
