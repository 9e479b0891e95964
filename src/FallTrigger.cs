/*
 * Reports a trampoline exit to the game manager when the player enters this trigger.
 */
using UnityEngine;

public class FallTrigger : MonoBehaviour {
	public void OnTriggerEnter(Collider col){
		if(col.transform.CompareTag("Player")){
			GameManager.SharedInstance().OnTrampolineExit();
		}
	}
}
