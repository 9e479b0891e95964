/*
 * Plays the splash particle system and its child systems on Launch.
 */
using UnityEngine;

public class WaterSplash : MonoBehaviour
{
	public ParticleSystem splash;

	public void Launch()
	{
		splash.Play(true);
	}
}
