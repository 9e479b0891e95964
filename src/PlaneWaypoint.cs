/*
 * Holds what Plane reads at each waypoint: pause time, plus default and rare animations with
 * thresholds.
 */
using UnityEngine;
using System;

[Serializable]
public class PlaneWaypoint : MonoBehaviour {
	
	[HideInInspector]
	public Transform mTransform;
	public float pauseTime;
    public string animName;
    public string[] rareAnimName;
    public float[] rareAnimProc;
	
	public void OnEnable() {
		mTransform = transform;
	}
	
}
