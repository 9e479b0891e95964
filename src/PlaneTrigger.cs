/*
 * When the player enters this trigger, activates the child Plane if it has spawned and is idle,
 * and adds one SEAGULLS_STARTLED stat.
 */
using UnityEngine;

public class PlaneTrigger : MonoBehaviour {

	Plane plane;
	
	void OnEnable()
	{
		plane = transform.GetChild(0).GetComponent<Plane>();
	}
	
	public void OnTriggerEnter(Collider col) 
	{
		if(col.CompareTag("Player"))
		{
			if(plane.isSpawned == true && plane.isActive == false)
			{
				plane.Activate(true);		
				GameManager.SharedInstance().collectableManager.AddValue(CollectableManager.statType.SEAGULLS_STARTLED,1);
			}
		}
	}
}
