using UnityEngine;

/// <summary>
/// Sits beside LevelManager and, while LevelManager.testing is set, supplies the track under
/// test: a free pooled copy of the track given here, every time a track is needed.
/// </summary>
public class TestTrack : MonoBehaviour {
	public Track track;

	static TestTrack instance;

	void Awake(){
		instance = this;
	}

	/// <summary>
	/// Looked up by name, so any pooled copy of the track that is not in use comes back.
	/// </summary>
	public static Track GetTestTrack(){
		return GameManager.SharedInstance().poolManager.GetTrack(instance.track.name.Split('(')[0], instance.track.special, instance.track.difficulty, instance.track.content);
	}
}
