/*
 * Counts obstacles the player gets over or under and adds the totals to collectableManager stats.
 * A JUMP trigger counts only while the player is jumping, and counts holes, found by name, apart
 * from other obstacles. A CROUCH trigger in minigame 01 queues obstacles into obsBelow and counts
 * them at the end of the frame without duplicates. Elsewhere it counts at once while the player is
 * crouching. obstacleParent remembers the parent of the last obstacle touched, so several
 * colliders under one parent count only once. SURFACE obstacles are never counted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JumpCrouchObstacleDetector : MonoBehaviour 
{
	public enum triggerType
	{
		JUMP,
		CROUCH
	};
	
	public triggerType currentTriggerType;
	
	private PlayerController player;
	private Transform obstacleParent;

	public bool debug = true;

	void Start()
	{
		player = GetComponentInParent<PlayerController>();
	}

	IEnumerator CheckValues()
	{
		// Waiting lets every entry from this frame land in obsBelow first. Each entry starts its
		// own coroutine, and the first one clears the list. If two colliders of obstacle A enter
		// together, the list [A, A] gives 1, and the second coroutine adds 0.
		yield return new WaitForEndOfFrame();
		int times = 0;
		List<Obstacle> obs = new List<Obstacle> ();
		for (int i = 0; i < GameManager.SharedInstance().minigame01Manager.obsBelow.Count; i++) {
			if (!obs.Contains (GameManager.SharedInstance().minigame01Manager.obsBelow [i])) {
				obs.Add (GameManager.SharedInstance().minigame01Manager.obsBelow [i]);
				times++;
			}
		}
		GameManager.SharedInstance().minigame01Manager.obsBelow.Clear ();
		GameManager.SharedInstance().collectableManager.AddValue (CollectableManager.statType.OBSTACLES_PASSED_BELOW, times);
	}
	
	void OnTriggerEnter(Collider col)
	{
		if(col.CompareTag("Obstacle") && player.isAlive)
		{
			Obstacle obs = col.transform.GetComponent<Obstacle>();
			
			switch(currentTriggerType)
			{
				case triggerType.JUMP:
				
					if(player.isJumping)
					{
						if(obs)
						{
							// ToUpper makes the match case-insensitive, so "Hole" or "hole" both
							// count.
							if(col.name.ToUpper() == "HOLE" )
							{
								GameManager.SharedInstance().collectableManager.AddValue (CollectableManager.statType.HOLES_PASSED_OVER, 1);
							} 
							else if( obstacleParent != col.transform.parent && obs.type != Obstacle.obstacleType.SURFACE )
							{
								GameManager.SharedInstance().collectableManager.AddValue (CollectableManager.statType.OBSTACLES_JUMPED_OVER, 1);
							}
						}
					}
				
				break;

				case triggerType.CROUCH:
					if (GameManager.SharedInstance ().currentMinigameType == GameManager.minigameType.MINIGAME01) {
						// In minigame 01 the crouch state is not checked; touching this trigger is
						// enough.
						if (obs && obstacleParent != col.transform.parent && obs.type != Obstacle.obstacleType.SURFACE ) {
							GameManager.SharedInstance ().minigame01Manager.obsBelow.Add (obs);
							StartCoroutine ("CheckValues");
						}
					} else {
						if (player.isCrouching) {
							if (obs) {
								if (obstacleParent != col.transform.parent && obs.type != Obstacle.obstacleType.SURFACE) {
									GameManager.SharedInstance ().collectableManager.AddValue (CollectableManager.statType.OBSTACLES_PASSED_BELOW, 1);
								}
							}
						}
					}
				break;
			}
			
			// This updates for every obstacle touched, in either branch, even when nothing was
			// counted.
			obstacleParent = col.transform.parent;
			// All obstacles placed directly under the shared "Obstacles" container have that same
			// parent. Resetting to null stops one of them from blocking the count of the next.
			if (obstacleParent && obstacleParent.name == "Obstacles") {
				obstacleParent = null;
			}
		}
	}
}
