using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A row of coins, the children of this object, laid again on a random lane every time its
/// track is shown.
/// </summary>
public class CoinRow : MonoBehaviour {
	List<Coin> coins = new List<Coin>();

	public void Initialize(){
		// The coins are gathered once; Start is called by hand so each one keeps its place in the row.
		if(coins.Count == 0){
			for(int i = 0; i < transform.childCount; i++){
				Coin coin = transform.GetChild(i).GetComponent<Coin>();
				if(coin){
					coin.Start();
					coins.Add(coin);
				}
			}
		}
		// The swim lanes are MG4LanesX; running and cycling share MG1LanesX.
		Vector3 lanesX = GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME04 ? GameManager.SharedInstance().MG4LanesX : GameManager.SharedInstance().MG1LanesX;
		PlayerController.lane rowLane = (PlayerController.lane)Random.Range(0, 3);
		float x = rowLane == PlayerController.lane.LEFT ? lanesX.x : (rowLane == PlayerController.lane.MIDDLE ? lanesX.y : lanesX.z);
		transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
		for(int i = 0; i < coins.Count; i++){
			coins[i].Reset(true);
			coins[i].Lane = rowLane;
			if(coins[i].coinMesh){
				coins[i].coinMesh.mesh = GameManager.SharedInstance().IsCoinsx2PowerupActive ? GameManager.SharedInstance().levelManager.coinDoubleMesh : GameManager.SharedInstance().levelManager.coinSingleMesh;
			}
		}
	}

	public void Unload(){
		for(int i = 0; i < coins.Count; i++){
			coins[i].Reset(false);
		}
	}
}
