using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The world the game is set in (Barcelona, London, Tokyo, Moscow): shows the world's scenery and
/// sky, moves the tide and bends the shared materials with the "_QOffset" parameter, cycling
/// through offsetGoals.
/// </summary>
public class AmbientManager : MonoBehaviour {

	public static AmbientManager Instance;

	// Saved as an int ("world"), and farClip tables are indexed in this order, so keep it.
	public enum world { Barcelona, London, Tokyo, Moscow, Default }

	public world currentWorld = world.Barcelona;

	// One entry per world, in enum order
	public GameObject[] worldRoots = new GameObject[0];
	public Transform[] skyboxes = new Transform[0];
	[HideInInspector]
	public Transform currentSkybox;

	// Materials bent by the world offset (tracks, props, characters)
	public List<Material> materials = new List<Material>();

	// The world bends towards each goal in turn; the index is saved as "materialOffsetIndex"
	public Vector3[] offsetGoals = { new Vector3(0, -2, 0), new Vector3(3, -1, 0), new Vector3(0, 1, 0), new Vector3(-3, -1, 0) };
	public float offsetSpeed = 0.5f;
	[HideInInspector]
	public int currentOffsetGoalIndex = 0;
	Vector3 offset;

	// Water height, rising and falling around 0
	public float tideHeight = 0.1f;
	public float tideFrequency = 1f;
	[HideInInspector]
	public float tidePos;

	// The world whose scenery is shown; SettingsManager sets currentWorld directly when it loads
	bool isShown = false;
	world shownWorld;

	void Awake(){
		Instance = this;
	}

	void Start(){
		currentOffsetGoalIndex = CustomPlayerPrefs.GetInt("materialOffsetIndex", 0) % offsetGoals.Length;
		offset = offsetGoals[currentOffsetGoalIndex];
		SetParameters();
	}

	void Update(){
		if (!isShown || shownWorld != currentWorld)
			ShowWorld();

		tidePos = Mathf.Sin(Time.time * tideFrequency) * tideHeight;

		// Move towards the current goal and go on to the next once it is reached
		Vector3 goal = offsetGoals[currentOffsetGoalIndex];
		float step = offsetSpeed * Time.deltaTime;
		float distance = Vector3.Distance(offset, goal);
		if (distance <= step){
			offset = goal;
			currentOffsetGoalIndex = (currentOffsetGoalIndex + 1) % offsetGoals.Length;
		}
		else
			offset = Vector3.Lerp(offset, goal, step / distance);

		SetParameters();
	}

	/// <summary>
	/// From the shop (bought or activated world) or, with fromCannon, after the cannon's curtain in a
	/// run: the countdown to the next change then starts again, unless unlocking the world has
	/// already set a longer one. The world is saved at once.
	/// </summary>
	public void ChangeWorld(world newWorld, bool fromCannon = false){
		currentWorld = newWorld;
		ShowWorld();

		if (fromCannon && GameManager.SharedInstance().curDistanceToChangeWorld <= 0f)
			GameManager.SharedInstance().levelManager.ResetWorldChangeParams();

		SettingsManager.SaveGameStats();
	}

	/// <summary>
	/// Stops (false) or restarts (true) the tide and the bending, as when the tutorial halts the run.
	/// </summary>
	public static void SetEnabled(bool enabled){
		if (Instance)
			Instance.enabled = enabled;
	}

	/// <summary>
	/// Gives the current offset to the materials of these renderers, which have just received their
	/// own material instances. Without renderers, to the shared materials.
	/// </summary>
	public void SetParameters(params Renderer[] renderers){
		if (renderers.Length == 0){
			for (int i = 0; i < materials.Count; i++)
				SetOffset(materials[i]);
		}
		for (int i = 0; i < renderers.Length; i++){
			if (renderers[i] == null)
				continue;
			for (int j = 0; j < renderers[i].sharedMaterials.Length; j++)
				SetOffset(renderers[i].sharedMaterials[j]);
		}
	}

	/// <summary>
	/// The same for the materials of a cosmetic shown in the shop.
	/// </summary>
	public void SetParametersCosmeticShop(Material[] shopMaterials){
		for (int i = 0; i < shopMaterials.Length; i++)
			SetOffset(shopMaterials[i]);
	}

	void SetOffset(Material material){
		if (material)
			material.SetVector("_QOffset", new Vector4(offset.x, offset.y, offset.z, 0));
	}

	/// <summary>
	/// Activates the current world's scenery and sky and hides the others. Tokyo and Moscow
	/// decorations carry particles: as LevelManager does, they play on the first three tracks.
	/// </summary>
	void ShowWorld(){
		for (int i = 0; i < worldRoots.Length; i++){
			if (worldRoots[i])
				worldRoots[i].SetActive(i == (int)currentWorld);
		}
		for (int i = 0; i < skyboxes.Length; i++){
			if (skyboxes[i])
				skyboxes[i].gameObject.SetActive(i == (int)currentWorld);
		}
		currentSkybox = (int)currentWorld < skyboxes.Length ? skyboxes[(int)currentWorld] : null;

		if (GameManager.SharedInstance() && GameManager.SharedInstance().levelManager){
			List<Track> tracks = GameManager.SharedInstance().levelManager.trackList;
			for (int i = 0; i < tracks.Count; i++){
				if (tracks[i] && tracks[i].decoration){
					if (i < 3 && (currentWorld == world.Tokyo || currentWorld == world.Moscow))
						tracks[i].decoration.GetComponent<Decoration>().PlayParticles();
					else
						tracks[i].decoration.GetComponent<Decoration>().StopParticles();
				}
			}
		}

		shownWorld = currentWorld;
		isShown = true;
	}
}
