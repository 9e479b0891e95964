// Stand-in for the Unity engine: ParticleSystem. Nothing is emitted; it keeps whether it plays (Play/Stop, with
// the particle systems below it unless told otherwise) and the settings the game writes.
namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }

	public class ParticleSystem : Component
	{
		internal bool isPlaying;
		public bool enableEmission = true;
		public float startSpeed = 5f;
		public ParticleSystemSimulationSpace simulationSpace;

		public void Play(){ Play(true); }
		public void Play(bool withChildren){ Set(withChildren, true); }
		public void Stop(){ Stop(true); }
		public void Stop(bool withChildren){ Set(withChildren, false); }
		void Set(bool withChildren, bool on){
			if (!withChildren) { isPlaying = on; return; }
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = on;
		}
	}
}
