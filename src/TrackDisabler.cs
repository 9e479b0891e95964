/*
 * On each physics step, casts a ray 50 units down and passes any Track-tagged hit with a Track
 * component to the level manager's DisableTrack.
 */
using UnityEngine;

public class TrackDisabler : MonoBehaviour
{

	[HideInInspector]
	public Transform mTransform;

	RaycastHit hit;
	
	void Start()
	{
		mTransform = transform;
	}

	void FixedUpdate()
	{
		if(Physics.Raycast(mTransform.position, Vector3.down, out hit, 50))
		{
			if(hit.transform.CompareTag("Track"))
			{
				Track track = hit.transform.GetComponent<Track>();
				if(track != null)
				{
					GameManager.SharedInstance().levelManager.DisableTrack(track);
				}
			}
		}
	}
}
