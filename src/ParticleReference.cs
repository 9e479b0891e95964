using UnityEngine;
using System;

/// <summary>
/// Effects carried by the camera: the confetti of a new record and the curtain that closes over
/// the screen while the world changes.
/// </summary>
public class ParticleReference : MonoBehaviour {
	public ParticleSystem confeti;
	// Its "Close" state ends with the CourtainClosed event of the AnimatorController beside it.
	public Animator courtain;

	Action onCourtainClosed;

	/// <summary>
	/// Closes the curtain; onClosed runs once it covers the screen.
	/// </summary>
	public void CloseCourtain(Action onClosed){
		onCourtainClosed = onClosed;
		courtain.gameObject.SetActive(true);
		courtain.SetTrigger("Close");
	}

	/// <summary>
	/// Called by the animation event when the curtain is closed. The callback runs once and the
	/// curtain opens again on the new world.
	/// </summary>
	public void CloseCourtainFinished(){
		Action closed = onCourtainClosed;
		onCourtainClosed = null;
		if(closed != null){
			closed();
		}
		courtain.SetTrigger("Open");
	}
}
