/*
 * Plays the confetti particles held by the game camera's particle reference.
 */
using UnityEngine;

public class SpotConfetti : MonoBehaviour {

	public void LaunchConfetti()
	{
		GameManager.SharedInstance ().SmoothCamera.particleRef.confeti.Play ();
	}
}
