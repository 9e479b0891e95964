// Stand-in for the Unity engine: Time, Input (touches, mouse, keys, acceleration; fed by the host), Touch,
// TouchPhase, KeyCode and Screen.
//
// Feeding input (internal, for the start and the tests); what is fed shows from the next EngineHost.Frame on:
//   Input.FeedTouch(Vector2 position, TouchPhase phase, int fingerId = 0)
//       a finger event. A finger that is down stays down (Stationary) in later frames until it gets Ended or
//       Canceled. As on a phone, the mouse follows finger 0: mousePosition, GetMouseButton(0) while it is down,
//       GetMouseButtonDown(0) on Began, GetMouseButtonUp(0) on Ended; "Mouse X"/"Mouse Y" are its motion x 0.1.
//   Input.FeedMouse(Vector2 position, bool held)   a mouse without touches; the state stays until fed again.
//   Input.FeedKey(KeyCode key, bool held)          key held down or released (GetKeyDown on the first frame).
//   Input.PressKey(KeyCode key)                    down for one frame, then released.
//   Input.acceleration = v                         the tilt, kept until changed.
// Down/Up flags last one frame. Screen.width/height are settable internally (default 1080 x 1920, portrait).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		internal static double t, ft, rt;
		internal static float dt, udt;
		internal static bool inFixed;
		static float scale = 1, fixedDt = .02f;
		// Inside FixedUpdate, time and deltaTime are the fixed step's, as in Unity.
		public static float time { get { return (float)(inFixed ? ft : t); } }
		public static float deltaTime { get { return inFixed ? fixedDt : dt; } }
		public static float timeScale { get { return scale; } set { scale = value < 0 ? 0 : value; } }
		public static float fixedDeltaTime { get { return fixedDt; } set { fixedDt = value; } }
		public static int frameCount { get; internal set; }
		// Unscaled time of the frames run so far (the host's clock, not the wall clock).
		public static float realtimeSinceStartup { get { return (float)rt; } }
		public static float unscaledDeltaTime { get { return udt; } }
		internal static void Reset(){ t = ft = rt = 0; dt = udt = 0; inFixed = false; scale = 1; fixedDt = .02f; frameCount = 0; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		static readonly List<Touch> cur = new List<Touch>(), fed = new List<Touch>();
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), want = new HashSet<KeyCode>(), tap = new HashSet<KeyCode>();
		static Vector3 mouse, mouseDelta, fedMouse;
		static bool mouseHeld, mouseDown, mouseUp, fedHeld, mouseFed, fromTouch;

		public static int touchCount { get { return cur.Count; } }
		public static Touch[] touches { get { return cur.ToArray(); } }
		public static Touch GetTouch(int index){
			if (index < 0 || index >= cur.Count) throw new System.ArgumentException("Index out of bounds.");
			return cur[index];
		}
		public static Vector3 mousePosition { get { return mouse; } }
		public static Vector3 acceleration { get; internal set; }
		public static bool GetMouseButton(int button){ return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button){ return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button){ return button == 0 && mouseUp; }
		public static bool GetKey(KeyCode key){ return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key){ return down.Contains(key); }
		public static float GetAxis(string axisName){
			return axisName == "Mouse X" ? mouseDelta.x * .1f : axisName == "Mouse Y" ? mouseDelta.y * .1f : 0;
		}

		internal static void FeedTouch(Vector2 position, TouchPhase phase, int fingerId = 0){
			fed.RemoveAll(f => f.fingerId == fingerId);
			fed.Add(new Touch { fingerId = fingerId, position = position, phase = phase });
		}
		internal static void FeedMouse(Vector2 position, bool isHeld){ fedMouse = position; fedHeld = isHeld; mouseFed = true; }
		internal static void FeedKey(KeyCode key, bool isHeld){ if (isHeld) want.Add(key); else want.Remove(key); }
		internal static void PressKey(KeyCode key){ tap.Add(key); }

		// Called by EngineHost at the start of each frame: what was fed becomes this frame's input.
		internal static void BeginFrame(){
			List<Touch> next = new List<Touch>();
			foreach (Touch f in fed){
				Touch p = cur.Find(c => c.fingerId == f.fingerId);
				Touch n = f; n.deltaPosition = cur.Exists(c => c.fingerId == f.fingerId) ? f.position - p.position : Vector2.zero;
				next.Add(n);
			}
			foreach (Touch c in cur)
				if (c.phase != TouchPhase.Ended && c.phase != TouchPhase.Canceled && !fed.Exists(f => f.fingerId == c.fingerId)){
					Touch n = c; n.phase = TouchPhase.Stationary; n.deltaPosition = Vector2.zero; next.Add(n);
				}
			next.Sort((a, b) => a.fingerId.CompareTo(b.fingerId));
			fed.Clear(); cur.Clear(); cur.AddRange(next);
			Vector3 pos = mouse; bool h = mouseHeld;
			if (cur.Count > 0){
				pos = cur[0].position; h = cur[0].phase != TouchPhase.Ended && cur[0].phase != TouchPhase.Canceled;
				fromTouch = true; mouseFed = false;
			}
			else if (mouseFed){ pos = fedMouse; h = fedHeld; fromTouch = false; }
			else if (fromTouch) h = false;
			mouseDelta = cur.Count > 0 && cur[0].phase == TouchPhase.Began ? Vector3.zero : pos - mouse; mouseDown = h && !mouseHeld; mouseUp = !h && mouseHeld; mouseHeld = h; mouse = pos;
			down.Clear();
			foreach (KeyCode k in want) if (!held.Contains(k)) down.Add(k);
			foreach (KeyCode k in tap) if (!held.Contains(k)) down.Add(k);
			held.Clear(); held.UnionWith(want); held.UnionWith(tap); tap.Clear();
		}
		// Called at the end of each frame: the one-frame flags go.
		internal static void EndFrame(){ mouseDown = mouseUp = false; mouseDelta = Vector3.zero; down.Clear(); }
		internal static void Reset(){
			cur.Clear(); fed.Clear(); held.Clear(); down.Clear(); want.Clear(); tap.Clear();
			mouse = mouseDelta = fedMouse = Vector3.zero; mouseHeld = mouseDown = mouseUp = fedHeld = mouseFed = fromTouch = false;
			acceleration = Vector3.zero;
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1080;
		public static int height { get; internal set; } = 1920;
	}
}
