// Stand-in for the Unity engine: the Animator (Animator, AnimatorStateInfo, RuntimeAnimatorController).
// Nothing is animated. An Animator keeps its parameters and, per layer, the current state's name and normalized
// time; Animator.Tick (called by the player loop once per frame after Update, with the scaled delta time) advances
// every enabled Animator on an active object and fires the events of the current state.
//
// Scene data (clips are art; their lengths and the methods their events call are scene data), set either on a
// RuntimeAnimatorController (an asset; Instantiate keeps the reference) or on the Animator itself, which keeps
// its own data when runtimeAnimatorController is swapped (a clone shares it). Lookups try the assigned controller
// first, then the Animator's own data. Both have:
//   rc.AddState(string name, float length = 1f, bool loop = false, string next = null)
//       a state whose clip lasts `length` seconds at speed 1; a non-looping state with `next` moves there when
//       its normalized time reaches 1, one without stays (normalizedTime keeps growing past 1, as Unity reports).
//   rc.AddEvent(string state, float normalizedTime, string method, object arg = null)
//       an animation event: once per pass of the clip over that time, gameObject.SendMessage(method, arg,
//       DontRequireReceiver) on the Animator's object.
//   rc.AddTransition(string parameter, string state, string from = null)
//       SetTrigger(parameter), or SetBool(parameter, true) when it was false, enters `state` (from any state, or
//       only from `from`). "!NAME" as parameter: SetBool(NAME, false) when it was true.
//       A trigger with no transition enters the state of the same name if one is defined, else is only stored.
//   rc.defaultState                                        the state an Animator starts in (layer 0).
// Play(name[, layer[, time]]) enters any state, defined or not (undefined: length 1, no events); without a time
// it keeps a state that is already playing, as Unity does. Calls take effect at once, so within one frame the
// last Play on a layer wins. Time advances by dt * speed / length (scaled time: pause stops it).
// An Animator deactivated or disabled for a frame or more starts again in its default state unless a state was
// entered since.
// Swapping runtimeAnimatorController keeps the current states. A new Animator (or an Instantiate clone) starts
// fresh in the default state with no parameters, as in Unity. nameHash is a stable hash of the state name;
// Play(hash, ...) resumes the named state.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		internal class State { public float length = 1f; public bool loop; public string next; public List<(float t, string method, object arg)> events = new List<(float, string, object)>(); }
		internal Dictionary<string, State> states = new Dictionary<string, State>();
		internal List<(string param, string state, string from)> transitions = new List<(string, string, string)>();
		internal string defaultState;

		internal RuntimeAnimatorController(){}
		internal void AddState(string name, float length = 1f, bool loop = false, string next = null){
			State s = Get(name) ?? (states[name] = new State());
			s.length = length; s.loop = loop; s.next = next;
			Animator.Hash(name);
		}
		internal void AddEvent(string state, float normalizedTime, string method, object arg = null){
			if (Get(state) == null) AddState(state);
			states[state].events.Add((normalizedTime, method, arg));
		}
		internal void AddTransition(string parameter, string state, string from = null){ transitions.Add((parameter, state, from)); }
		internal State Get(string name){ State s; return name != null && states.TryGetValue(name, out s) ? s : null; }
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		internal float time;
		public bool IsName(string name){ return this.name != null && (name == this.name || name == "Base Layer." + this.name); }
		public float normalizedTime { get { return time; } }
		public int nameHash { get { return name == null ? 0 : Animator.Hash(name); } }
	}

	public class Animator : Behaviour
	{
		class Layer { public string name; public float t; }
		class Run { public Dictionary<int, Layer> layers = new Dictionary<int, Layer>(); public Dictionary<string, object> p = new Dictionary<string, object>(); }
		// Runtime state is kept beside the component, so a clone does not share it.
		static readonly ConditionalWeakTable<Animator, Run> runs = new ConditionalWeakTable<Animator, Run>();
		static readonly Dictionary<int, string> names = new Dictionary<int, string>();

		RuntimeAnimatorController controller, own;
		int ticked = -1, entered = -1;
		public float speed = 1f;

		public RuntimeAnimatorController runtimeAnimatorController { get { return controller; } set { controller = value; } }
		RuntimeAnimatorController Own { get { return own ?? (own = new RuntimeAnimatorController()); } }
		internal void AddState(string name, float length = 1f, bool loop = false, string next = null){ Own.AddState(name, length, loop, next); }
		internal void AddEvent(string state, float normalizedTime, string method, object arg = null){ Own.AddEvent(state, normalizedTime, method, arg); }
		internal void AddTransition(string parameter, string state, string from = null){ Own.AddTransition(parameter, state, from); }
		internal string defaultState { get { return Own.defaultState; } set { Own.defaultState = value; } }

		// The controller's data first, then the animator's own.
		RuntimeAnimatorController.State Get(string name){ return (controller != null ? controller.Get(name) : null) ?? (own != null ? own.Get(name) : null); }
		string Default { get { return (controller != null ? controller.defaultState : null) ?? (own != null ? own.defaultState : null); } }
		IEnumerable<(string param, string state, string from)> Transitions { get {
			return (controller != null ? controller.transitions : Enumerable.Empty<(string, string, string)>()).Concat(own != null ? own.transitions : Enumerable.Empty<(string, string, string)>());
		} }

		internal static int Hash(string name){
			uint h = 2166136261;
			foreach (char c in name) h = (h ^ c) * 16777619;
			names[(int)h] = name;
			return (int)h;
		}

		Run R { get { return runs.GetValue(this, a => new Run()); } }
		Layer L(int layer){
			if (layer < 0) layer = 0;
			Layer l;
			if (!R.layers.TryGetValue(layer, out l)) R.layers[layer] = l = new Layer();
			if (l.name == null && layer == 0) l.name = Default;
			return l;
		}
		void Enter(int layer, string name, float time){
			entered = Time.frameCount;
			Layer l = L(layer);
			if (float.IsNegativeInfinity(time)) { if (l.name == name) return; time = 0; }
			l.name = name; l.t = time;
		}

		public void Play(string stateName){ Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer){ Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime){ Hash(stateName); Enter(layer, stateName, normalizedTime); }
		public void Play(int stateNameHash, int layer, float normalizedTime){ string n; if (names.TryGetValue(stateNameHash, out n)) Enter(layer, n, normalizedTime); }

		public void SetTrigger(string name){
			if (Transit(name, true)) return;
			if (Get(name) != null) Enter(0, name, 0);
			else R.p[name] = true;
		}
		public void SetBool(string name, bool value){
			bool was = GetBool(name);
			R.p[name] = value;
			if (was != value) Transit(value ? name : "!" + name, false);
		}
		public void SetFloat(string name, float value){ R.p[name] = value; }
		internal bool GetBool(string name){ object v; return R.p.TryGetValue(name, out v) && v is bool && (bool)v; }
		internal float GetFloat(string name){ object v; return R.p.TryGetValue(name, out v) && v is float ? (float)v : 0f; }

		bool Transit(string param, bool restart){
			string cur = L(0).name;
			foreach (var tr in Transitions)
				if (tr.param == param && (tr.from == null || tr.from == cur)) { Enter(0, tr.state, restart ? 0 : float.NegativeInfinity); return true; }
			return false;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex){
			Layer l = L(layerIndex);
			return new AnimatorStateInfo { name = l.name, time = l.t };
		}

		internal static void Tick(float dt){
			foreach (Animator a in Object.FindAll<Animator>().ToList()) if (a.enabled) a.Advance(dt);
		}

		void Advance(float dt){
			// Deactivated or disabled since the last frame and not played since: back to the default state, as in Unity.
			if (ticked >= 0 && ticked < Time.frameCount - 1 && entered <= ticked) R.layers.Clear();
			ticked = Time.frameCount;
			L(0);
			foreach (var e in R.layers.ToList()) {
				Layer l = e.Value;
				if (l.name == null) continue;
				string name = l.name;
				var st = Get(name);
				float t0 = l.t, t1 = t0 + dt * speed / (st != null && st.length > 0 ? st.length : 1f);
				l.t = t1;
				if (st == null || t1 <= t0) continue;
				foreach (var ev in st.events.ToList()) {
					// Looping: the event time recurs every pass; otherwise it is crossed once.
					bool hit = st.loop ? System.Math.Ceiling(t1 - ev.t) > System.Math.Ceiling(t0 - ev.t) && t1 > ev.t : t0 <= ev.t && ev.t < t1;
					if (hit && this && gameObject.activeInHierarchy) gameObject.SendMessage(ev.method, ev.arg, SendMessageOptions.DontRequireReceiver);
				}
				if (!st.loop && st.next != null && t1 >= 1 && l.name == name && l.t == t1) Enter(e.Key, st.next, 0);
			}
		}
	}
}
