/*
 * Reports each collider tagged HookPrize that enters this box trigger to HookManager as a won
 * prize.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class PrizeTrigger : MonoBehaviour
{
	private Vector3 initPos;

	private void OnTriggerEnter(Collider col)
	{
		if (col.CompareTag("HookPrize"))
		{
			HookManager.SharedInstance().PrizeWon(col.transform.GetComponent<HookPrize>());
		}
	}

}
