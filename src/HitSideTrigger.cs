/*
 * Writes this trigger's configured side into the parent PlayerController's currentHitSide when an
 * obstacle enters, and clears it when one leaves.
 */
using UnityEngine;

public class HitSideTrigger : MonoBehaviour 
{
	public PlayerController.hitSide currentSide;
	
	private PlayerController player;
	
	void Start()
	{
		// The parent must exist and carry a PlayerController; the trigger handlers use player
		// unchecked.
		player = transform.parent.GetComponent<PlayerController>();
	}
	
	public void OnTriggerEnter(Collider col)
	{
		if(col.CompareTag("Obstacle"))
		{
			// The first side to touch wins. While invincible, no side is recorded.
			if( player.currentHitSide == PlayerController.hitSide.NONE && ! GameManager.SharedInstance().Invincibility )
				player.currentHitSide = currentSide;
		}
	}
	
	public void OnTriggerExit(Collider col)
	{
		if(col.CompareTag("Obstacle"))
		{			
			// Any obstacle leaving clears the side, whichever trigger set it.
			if( player.currentHitSide != PlayerController.hitSide.NONE )
				player.currentHitSide = PlayerController.hitSide.NONE;
		}
	}
}
