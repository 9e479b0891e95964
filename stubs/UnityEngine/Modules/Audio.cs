// Stand-in for the Unity engine: the audio module (AudioSource, AudioClip). Nothing is heard.
// A source plays from Play() until Stop(), or, unless it loops, until its clip's length divided by |pitch| has
// passed in Time.time (scaled time, so a pause holds it); it is silent while disabled or inactive.
// playOnAwake is kept but never starts anything (the game only sets it to false). A clip is a name and a
// length: the scene makes one with new AudioClip(name, length).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float seconds;
		internal AudioClip(){}
		internal AudioClip(string name, float length){ this.name = name; seconds = length; }
		public float length { get { return seconds; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, playOnAwake = true;
		bool playing;
		float started;

		public bool isPlaying { get {
			if (!playing || clip == null || !enabled || !gameObject.activeInHierarchy) return false;
			return loop || pitch == 0 || Time.time < started + clip.length / Mathf.Abs(pitch);
		} }
		public void Play(){ playing = true; started = Time.time; }
		public void Stop(){ playing = false; }
	}
}
