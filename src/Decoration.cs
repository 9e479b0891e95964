/*
 * Plays or stops every assigned particle system as a group. isParticlesPlaying records the state,
 * so a repeated Play or Stop call does nothing.
 */
using UnityEngine;

public class Decoration : MonoBehaviour {
	public bool isUsed;

	public bool isParticlesPlaying ;
	public ParticleSystem[] particles;
	public void PlayParticles(){
		if (particles != null && particles.Length > 0 && !isParticlesPlaying) {
			isParticlesPlaying = true;
			for (int i = 0; i < particles.Length; i++) {
				// Empty slots in the array are skipped.
				if (particles [i]) {
					particles [i].Play ();
				}
			}
		}
	}

	public void StopParticles(){
		if (particles != null && particles.Length > 0 && isParticlesPlaying) {
			isParticlesPlaying = false;
			for (int i = 0; i < particles.Length; i++) {
				if (particles [i]) {
					particles [i].Stop ();
				}
			}
		}
	}
}
