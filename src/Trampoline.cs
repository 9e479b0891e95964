/*
 * A pooled trampoline. When the player enters, it reports itself and the Track two levels up its
 * hierarchy to the game manager, then fires the animator trigger named after its lane. Reset
 * clears only the troll flag and returns the trampoline under the pool.
 */
using UnityEngine;

public class Trampoline : MonoBehaviour {
	[HideInInspector]
	public Transform mTransform;

	public Animator anim;
	public Renderer materialToTint;
	public PlayerController.lane lane = PlayerController.lane.NONE;

	public float trampolineForce = 5f;
	private bool isTroll;
	public bool IsTroll {
		get { return isTroll; }
		set { isTroll = value; }
	}

	private bool isGolden;
	public bool IsGolden {
		get { return isGolden; }
		set { isGolden = value; }
	}
	
	public void Reset(){
		IsTroll = false;
		mTransform.parent = GameManager.SharedInstance().poolManager.transform;
		gameObject.SetActive(false);
	}
	
	void Awake(){
		mTransform = transform;
	}
	
	public void OnTriggerEnter(Collider col){
		if(col.CompareTag ("Player")){
			GameManager.SharedInstance().OnTrampolineEnter(mTransform.parent.parent.GetComponent<Track>(), this);
			// An unset lane becomes MIDDLE, so the trigger fired is "MIDDLE".
			if(lane == PlayerController.lane.NONE){
				lane = PlayerController.lane.MIDDLE;
			}
			anim.SetTrigger(lane.ToString());
		}
	}
}
