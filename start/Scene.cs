// The scene: what the game's scene file and prefabs would hold, built in code. Every manager and
// component the game's code reaches, wired as an inspector would wire it, with blank placeholders
// for art. Tuning values are set only where the code has no usable default.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

internal static partial class Scene
{
	// Layers as the code tests them (masks 1<<8, 1<<9, 1<<11, 1<<18, 1<<19, GetMask("Obstacle")).
	internal const int PlayerLayer = 8, TrackLayer = 9, ObstacleLayer = 11, PrizeFloorLayer = 18, HookUILayer = 19;

	// Objects built, for the wiring below and for the commands.
	static readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();
	static readonly List<GameObject> roots = new List<GameObject>(), prefabs = new List<GameObject>();

	/// <summary>Builds the whole scene; the game's progress is kept in saveFolder.</summary>
	public static void Build(string saveFolder)
	{
		named.Clear();
		roots.Clear();
		prefabs.Clear();
		EngineHost.Reset();
		Application.persistentDataPath = saveFolder;
		CustomPlayerPrefs.Reset();
		// A new start of the app: no track forced by an earlier scene (the tests build several).
		LevelManager.forcedTrack = null;
		LevelManager.forcedTrackName = string.Empty;
		LayerMask.names[PlayerLayer] = "Player";
		LayerMask.names[TrackLayer] = "Track";
		LayerMask.names[ObstacleLayer] = "Obstacle";
		LayerMask.names[PrizeFloorLayer] = "HookFloor";
		LayerMask.names[HookUILayer] = "HookUI";
		EngineHost.BeginScene();

		GameManager gm = Add<GameManager>(Make("GameManager", null));
		// The fonts of each language, before SettingsManager, whose Awake loads the language: the
		// loading screen's, on its text, and the game UI's, on the canvas texts (below).
		GameObject loading = Make("LoadingScreen", null);
		Add<FontManagerLoading>(loading).texts = new[] { Add<TextMeshProUGUI>(Make("loadingText", loading.transform)) };
		FontManager fonts = Add<FontManager>(Make("FontManager", null));
		Add<SettingsManager>(Make("SettingsManager", null));
		BuildAudio();
		Add<MaterialManager>(Make("MaterialManager", null));
		Add<AmbientManager>(Make("AmbientManager", null));
		Add<CollectableManager>(Make("CollectableManager", null));
		Add<TutorialManager>(Make("TutorialManager", null));
		Add<LevelManager>(Make("LevelManager", null));
		BuildItems();
		BuildTracks();
		BuildPlayers();
		BuildCamera();
		BuildHook();
		BuildSocial();
		BuildUI();
		fonts.texts = canvas.GetComponentsInChildren<TextMeshProUGUI>(true);
		Wire(gm);
		// A sky for each world, under the ambient that turns with the bike at a T junction.
		AmbientManager am = Find("AmbientManager").GetComponent<AmbientManager>();
		am.skyboxes = new Transform[4];
		for (int i = 0; i < 4; i++) {
			am.skyboxes[i] = Make("Skybox" + (AmbientManager.world)i, gm.ambient).transform;
		}
		FillAll();
		foreach (GameObject p in prefabs) {
			EngineHost.MakeAsset(p);
		}
		EngineHost.EndScene();
	}

	/// <summary>
	/// A developer's start option, ticked as in the inspector, before the first frame: --testing sets
	/// LevelManager.testing (every track laid is the TestTrack), --debug-group shows the debug group
	/// (the track names and the invincibility toggle). False for any other argument.
	/// </summary>
	internal static bool Option(string arg)
	{
		switch (arg) {
			case "--testing": Find("LevelManager").GetComponent<LevelManager>().testing = true; return true;
			case "--debug-group": ui.groupDebug.SetActive(true); return true;
		}
		return false;
	}

	//========================================
	// Helpers
	//========================================
	internal static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float z = 0)
	{
		// Under a UI object, a UI object (with a RectTransform).
		GameObject go = parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		if (parent) {
			go.transform.parent = parent;
		}
		else {
			roots.Add(go);
		}
		go.transform.localPosition = new Vector3(x, y, z);
		named[name] = go;
		return go;
	}

	/// <summary>A prefab: a root out of the scene that Instantiate copies.</summary>
	static GameObject Prefab(string name)
	{
		GameObject go = Make(name, null);
		prefabs.Add(go);
		return go;
	}

	internal static T Add<T>(GameObject go) where T : Component
	{
		T c = go.GetComponent<T>();
		return c ? c : go.AddComponent<T>();
	}

	static Component Add(GameObject go, Type t)
	{
		Component c = go.GetComponent(t);
		if (c) {
			return c;
		}
		return go.AddComponent(t);
	}

	static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
	{
		BoxCollider b = Add<BoxCollider>(go);
		b.center = center;
		b.size = size;
		b.isTrigger = trigger;
		return b;
	}

	internal static GameObject Find(string name)
	{
		GameObject go;
		return named.TryGetValue(name, out go) ? go : null;
	}

	/// <summary>
	/// An animator with its states, "NAME:length[:Method,Method]": a clip's length in seconds and the
	/// methods its animation events call at its end (the clips are art, their events scene data).
	/// The first state is the one it starts in.
	/// </summary>
	static Animator States(GameObject go, params string[] states)
	{
		Animator a = Add<Animator>(go);
		foreach (string s in states) {
			string[] p = s.Split(':');
			a.AddState(p[0], float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture));
			if (p.Length > 2) {
				foreach (string m in p[2].Split(',')) {
					a.AddEvent(p[0], 1f, m);
				}
			}
		}
		a.defaultState = states[0].Split(':')[0];
		return a;
	}

	//========================================
	// Blank art and Unity's serialization defaults
	//========================================
	static readonly Type[] artTypes = { typeof(Sprite), typeof(Material), typeof(AudioClip), typeof(Mesh), typeof(Texture2D), typeof(RuntimeAnimatorController), typeof(TMP_FontAsset) };

	static bool IsSerialized(FieldInfo f)
	{
		if (f.IsStatic || f.IsInitOnly || f.IsLiteral) {
			return false;
		}
		return f.IsPublic ? f.GetCustomAttribute<NonSerializedAttribute>() == null : f.GetCustomAttribute<SerializeField>() != null;
	}

	static IEnumerable<FieldInfo> Fields(Type t)
	{
		for (; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (IsSerialized(f)) {
					yield return f;
				}
			}
		}
	}

	/// <summary>
	/// Gives art fields a blank placeholder named after the field, and, as Unity's serializer does,
	/// empty strings, lists and arrays for the serialized fields the scene leaves unset.
	/// </summary>
	static void FillArt(object o, int depth = 0)
	{
		foreach (FieldInfo f in Fields(o.GetType())) {
			object v = f.GetValue(o);
			Type t = f.FieldType;
			if (artTypes.Contains(t)) {
				if (!(v as Object)) {
					f.SetValue(o, Blank(t, f.Name));
				}
			}
			else if (t.IsArray && artTypes.Contains(t.GetElementType())) {
				Array a = v as Array;
				if (a == null || a.Length == 0) {
					a = Array.CreateInstance(t.GetElementType(), 1);
					a.SetValue(Blank(t.GetElementType(), f.Name), 0);
					f.SetValue(o, a);
				}
			}
			else if (v == null && t == typeof(string)) {
				f.SetValue(o, string.Empty);
			}
			else if (v == null && t.IsArray) {
				f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
			}
			else if (v == null && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				f.SetValue(o, Activator.CreateInstance(t));
			}
			else if (v == null && depth < 3 && t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.GetCustomAttribute<SerializableAttribute>() != null && t.GetConstructor(Type.EmptyTypes) != null) {
				v = Activator.CreateInstance(t);
				f.SetValue(o, v);
				FillArt(v, depth + 1);
			}
			else if (v != null && depth < 3 && t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.GetCustomAttribute<SerializableAttribute>() != null) {
				FillArt(v, depth + 1);
			}
		}
	}

	static Object Blank(Type t, string name)
	{
		Object o;
		if (t == typeof(Sprite)) {
			o = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
		}
		else if (t == typeof(Texture2D)) {
			o = new Texture2D(64, 64);
		}
		else {
			o = (Object)Activator.CreateInstance(t, true);
		}
		o.name = name;
		return o;
	}

	// How many entries the code expects in an inspector array, by field name (one otherwise).
	static readonly Dictionary<string, int> arrayLengths = new Dictionary<string, int> {
		{ "coinPickUp", 4 }, { "wallCollision", 2 }, { "changeLaneWater", 2 }, { "fbspotCharacters", 3 },
		{ "inGamePowerupStatuses", 4 }, { "inGameSingleUseItems", 3 }, { "optionsAccelerometerSensitivityBar", 3 },
		{ "ingamePositiveFeedbackCharacters", 4 }, { "shopSingleUseItems", 9 }, { "shopPowerupsItems", 9 },
		{ "shopHatsCosmetics", 6 }, { "tutorialShopTransforms", 4 }, { "level", 5 }, { "buttons", 1 }, { "joysticks", 2 }, { "drift", 2 },
	};

	static bool IsPart(Type t)
	{
		return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
	}

	/// <summary>
	/// The parts a prefab holds for a component: every object or component field the inspector
	/// shows and the scene left unset gets a child named after the field, holding that component;
	/// game components made so get their own parts too. parentFor picks the child's parent.
	/// </summary>
	internal static void Parts(Component c, Transform parent, Func<string, Transform> parentFor = null)
	{
		foreach (FieldInfo f in Fields(c.GetType())) {
			if (f.GetCustomAttribute<HideInInspector>() != null) {
				continue;
			}
			Type t = f.FieldType;
			Transform p = parentFor != null ? parentFor(f.Name) : parent;
			if (IsPart(t) && !(f.GetValue(c) as Object)) {
				f.SetValue(c, Part(t, f.Name, p));
			}
			else if (t.IsArray && IsPart(t.GetElementType()) && ((f.GetValue(c) as Array) == null || ((Array)f.GetValue(c)).Length == 0)) {
				int n;
				if (!arrayLengths.TryGetValue(f.Name, out n)) {
					n = 1;
				}
				Array a = Array.CreateInstance(t.GetElementType(), n);
				for (int i = 0; i < n; i++) {
					a.SetValue(Part(t.GetElementType(), f.Name + i, p), i);
				}
				f.SetValue(c, a);
			}
		}
	}

	static object Part(Type t, string name, Transform parent)
	{
		GameObject go = Make(name, parent);
		if (t == typeof(GameObject)) {
			return go;
		}
		if (t == typeof(Transform) || t == typeof(RectTransform)) {
			return go.transform;
		}
		if (t == typeof(Renderer)) {
			t = typeof(MeshRenderer);
		}
		Component c = Add(go, t);
		if (t.Assembly == typeof(GameManager).Assembly && string.IsNullOrEmpty(t.Namespace)) {
			Parts(c, go.transform);
		}
		return c;
	}

	static void FillAll()
	{
		foreach (GameObject r in roots) {
			foreach (MonoBehaviour mb in r.GetComponentsInChildren<MonoBehaviour>(true)) {
				FillArt(mb);
			}
		}
	}
}
