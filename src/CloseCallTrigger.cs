/*
 * When an Obstacle-tagged collider that has an Obstacle component enters, this starts the game
 * manager's close-call coroutine for the parent's PlayerController.
 */
using UnityEngine;

public class CloseCallTrigger : MonoBehaviour
{
	void OnTriggerEnter(Collider col)
	{
		if(col.CompareTag("Obstacle"))
		{
			Obstacle obstacle = col.transform.GetComponent<Obstacle>();
			if(obstacle)
			{
				this.StartCoroutine(GameManager.SharedInstance().CloseCallCount(transform.parent.GetComponent<PlayerController>(),obstacle, 0.5f));
			}
		}
	}
}
