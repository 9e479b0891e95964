/*
 * Sends Soften with softenValue to each Obstacle-tagged collider entering this trigger, but only
 * while the game state is PLAYING.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(Rigidbody))]
public class ObstacleSoftener : MonoBehaviour {

	public float softenValue;

	void OnTriggerEnter(Collider col)
	{
		if (col.CompareTag("Obstacle")) {
			if (GameManager.SharedInstance().currentGameState == GameManager.gameState.PLAYING) {
				col.SendMessage("Soften", softenValue, SendMessageOptions.DontRequireReceiver);
			}
		} 			
	}
}
