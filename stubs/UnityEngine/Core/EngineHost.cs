// Stand-in for the Unity engine: the player loop and the host API (what the start and the tests use to build a
// scene and run frames; internal, the assembly lets Start and Tests see it).
//
//   EngineHost.Reset()             the old scene unloads (OnDisable, OnDestroy); then forget every object
//                                  (each one then compares equal to null), coroutine, Invoke,
//                                  input, log line, error, report and Resources entry; Time back to 0, timeScale 1;
//                                  Physics.Reset() (layer matrix, contacts). Call before each scene.
//   EngineHost.BeginScene()        start building: AddComponent/Instantiate/SetActive send no Awake/OnEnable meanwhile.
//   EngineHost.EndScene()          Awake to the behaviours of every active object (creation order), then OnEnable.
//   EngineHost.MakeAsset(GameObject root)
//                                  make a root a prefab-like asset: out of the scene (never active in the hierarchy,
//                                  no messages, unseen by physics) while its activeSelf stays, so Instantiate gives a
//                                  live copy. Resources.Add(path, asset) registers what Resources.Load(path) returns.
//   EngineHost.Frame(float dt = 1/30f)
//                                  one frame: input latched; Start for new behaviours; fixed steps (FixedUpdate, then
//                                  Physics.Step) for each Time.fixedDeltaTime of scaled time; Start; Update; coroutines
//                                  waiting on null / WaitForSeconds / WWW and due Invokes; Animator.Tick; LateUpdate;
//                                  WaitForEndOfFrame coroutines; deferred Destroys; one-frame input cleared.
//   EngineHost.Run(float seconds)  frames of 1/30 s until that much unscaled time has passed.
//   EngineHost.Focus(bool)         OnApplicationFocus(bool) to every MonoBehaviour on an active object.
//   EngineHost.Quit()              OnApplicationQuit to every MonoBehaviour on an active object.
//   EngineHost.Report(string)      the one sink for what a stand-in did for the player; kept in Reports and passed to
//                                  Reporter (default Console.WriteLine).
//   EngineHost.Errors              exceptions thrown by game code (type, message, stack); each also goes to
//                                  Debug.LogError, and the loop goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class EngineHost
	{
		internal sealed class Invocation
		{
			internal MonoBehaviour owner; internal System.Reflection.MethodInfo method; internal string name;
			internal double due; internal float rate; internal bool cancelled;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
		static readonly List<Object> doomed = new List<Object>();
		internal static readonly List<string> Errors = new List<string>(), Reports = new List<string>();
		internal static Action<string> Reporter = Console.WriteLine;
		internal static bool building;
		static int phase;   // 0 between frames, 1 in a frame, 2 in its end-of-frame part
		static double fixedAcc;

		internal static void Report(string line){ Reports.Add(line); if (Reporter != null) Reporter(line); }

		internal static void Fail(Exception e){
			string s = e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace;
			Errors.Add(s);
			Debug.LogError(s);
		}

		internal static void Reset(){
			// The old scene unloads as in Unity: OnDisable and OnDestroy, so no static event keeps its handlers.
			List<Component> all = new List<Component>();
			foreach (GameObject g in objects) if (!g.destroyed && !g.asset) all.AddRange(g.components);
			KillBehaviours(all);
			foreach (GameObject g in objects){ g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); starts.Clear(); doomed.Clear();
			Errors.Clear(); Reports.Clear(); Debug.lines.Clear(); Resources.assets.Clear();
			building = false; phase = 0; fixedAcc = 0; Application.quitRequested = false;
			Time.Reset(); Input.Reset(); Physics.Reset();
		}

		internal static void BeginScene(){ building = true; }
		internal static void EndScene(){
			building = false;
			GameObject[] all = objects.ToArray();
			foreach (GameObject g in all)
				foreach (MonoBehaviour b in Behaviours(g))
					if (!b.awoken && !b.destroyed && g.activeInHierarchy){ b.awoken = true; Messages.Call(b, Messages.KindOf(b).awake); }
			foreach (GameObject g in all) foreach (MonoBehaviour b in Behaviours(g)) Refresh(b);
		}

		internal static void MakeAsset(GameObject root){ root.asset = true; RefreshTree(root); }

		static MonoBehaviour[] Behaviours(GameObject g){
			List<MonoBehaviour> r = new List<MonoBehaviour>();
			foreach (Component c in g.components) if (c is MonoBehaviour) r.Add((MonoBehaviour)c);
			return r.ToArray();
		}
		// The object and its descendants, depth first in sibling order.
		internal static List<GameObject> Subtree(GameObject root){ List<GameObject> r = new List<GameObject>(); AddTree(r, root); return r; }
		static void AddTree(List<GameObject> r, GameObject g){ r.Add(g); foreach (Transform k in g.tr.kids) AddTree(r, k.go); }

		// Brings one behaviour's state in line with its object: Awake on first activation, OnEnable/OnDisable on change.
		internal static void Refresh(MonoBehaviour b){
			if (building || b.destroyed) return;
			Messages.Kind k = Messages.KindOf(b);
			if (!b.go.activeInHierarchy){
				if (b.onEnabled){ b.onEnabled = false; Messages.Call(b, k.onDisable); }
				return;
			}
			if (!b.awoken){ b.awoken = true; Messages.Call(b, k.awake); }
			bool want = b.enabled && b.go.activeInHierarchy && !b.destroyed;
			if (want && !b.onEnabled){
				b.onEnabled = true;
				if (!b.started && !b.startQueued){ b.startQueued = true; starts.Add(b); }
				Messages.Call(b, k.onEnable);
			}
			else if (!want && b.onEnabled){ b.onEnabled = false; Messages.Call(b, k.onDisable); }
		}

		// After an activation change of a subtree: coroutines of deactivated behaviours stop, then each is refreshed.
		internal static void RefreshTree(GameObject root){
			foreach (GameObject g in Subtree(root)){
				// A deactivated Animator starts again from its default state, as Unity's does.
				if (!g.activeInHierarchy) foreach (Component c in g.components) if (c is Animator) ((Animator)c).Rewind();
				foreach (MonoBehaviour b in Behaviours(g)){
					if (!g.activeInHierarchy) b.StopAllCoroutines();
					Refresh(b);
				}
			}
		}

		internal static void Destroy(Object o){
			if (o is null || o.destroyed || o.pendingDestroy) return;
			o.pendingDestroy = true;
			doomed.Add(o);
		}

		static void Kill(Object o){
			if (o.destroyed) return;
			GameObject g = o as GameObject;
			if (g == null){
				Component c = o as Component;
				if (c == null || c is Transform){ if (c == null) o.destroyed = true; return; }
				KillBehaviours(new[] { c });
				c.go.components.Remove(c); c.destroyed = true;
				return;
			}
			List<GameObject> sub = Subtree(g);
			List<Component> cs = new List<Component>();
			foreach (GameObject s in sub) cs.AddRange(s.components);
			KillBehaviours(cs);
			if (!(g.tr.par is null)) g.tr.par.kids.Remove(g.tr);
			foreach (GameObject s in sub){ s.destroyed = true; foreach (Component c in s.components) c.destroyed = true; }
		}
		static void KillBehaviours(IEnumerable<Component> cs){
			List<MonoBehaviour> bs = new List<MonoBehaviour>();
			foreach (Component c in cs) if (c is MonoBehaviour) bs.Add((MonoBehaviour)c);
			foreach (MonoBehaviour b in bs){
				b.StopAllCoroutines(); b.CancelInvoke();
				if (b.onEnabled){ b.onEnabled = false; Messages.Call(b, Messages.KindOf(b).onDisable); }
			}
			foreach (MonoBehaviour b in bs) if (b.awoken) Messages.Call(b, Messages.KindOf(b).onDestroy);
		}

		// Runs one step of a coroutine and records what it waits for.
		internal static void Step(Coroutine c){
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e){ Fail(e); more = false; }
			if (!more || c.done){ c.done = true; return; }
			object y = c.routine.Current;
			c.frame = Time.frameCount + 1; c.kind = 0;
			if (y is WaitForSeconds){ c.kind = 1; c.until = Time.t + ((WaitForSeconds)y).seconds; }
			else if (y is WaitForEndOfFrame){ c.kind = 2; if (phase == 1) c.frame = Time.frameCount; }
			else if (y is WWW){ c.kind = 3; c.www = (WWW)y; }
		}

		static void RunStarts(){
			while (starts.Count > 0){
				MonoBehaviour[] list = starts.ToArray(); starts.Clear();
				foreach (MonoBehaviour b in list){
					b.startQueued = false;
					if (b.destroyed || b.started || !b.onEnabled) continue;
					b.started = true;
					IEnumerator e = Messages.Call(b, Messages.KindOf(b).start) as IEnumerator;
					if (e != null) b.StartCoroutine(e);
				}
			}
		}

		static void Each(Func<Messages.Kind, System.Reflection.MethodInfo> pick){
			foreach (MonoBehaviour b in behaviours.ToArray()){
				System.Reflection.MethodInfo m = pick(Messages.KindOf(b));
				if (m != null && b.started && b.onEnabled && !b.destroyed) Messages.Call(b, m);
			}
		}

		static void Guard(Action a){ try { a(); } catch (Exception e){ Fail(e); } }

		internal static void Frame(float dt = 1 / 30f){
			phase = 1;
			Time.frameCount++;
			Time.udt = dt; Time.rt += dt; Time.dt = dt * Time.timeScale; Time.t += Time.dt;
			Input.BeginFrame();
			RunStarts();
			fixedAcc += Time.dt;
			while (Time.fixedDeltaTime > 0 && fixedAcc >= Time.fixedDeltaTime - 1e-6){
				fixedAcc -= Time.fixedDeltaTime; Time.ft += Time.fixedDeltaTime;
				Time.inFixed = true;
				Each(k => k.fixedUpdate);
				Guard(() => Physics.Step(Time.fixedDeltaTime));
				Time.inFixed = false;
			}
			RunStarts();
			Each(k => k.update);
			int n = coroutines.Count;
			for (int i = 0; i < n; i++){
				Coroutine c = coroutines[i];
				if (c.done || c.kind == 2 || Time.frameCount < c.frame) continue;
				if (c.kind == 1 && Time.t < c.until - 1e-6 || c.kind == 3 && !c.www.isDone) continue;
				Step(c);
			}
			foreach (Invocation i in invokes.ToArray()){
				if (i.cancelled || i.due > Time.t + 1e-6 || i.owner.destroyed) continue;
				if (i.rate >= 0) i.due += Math.Max(i.rate, 1e-4); else i.cancelled = true;
				Messages.Call(i.owner, i.method);
			}
			Guard(() => Animator.Tick(Time.dt));
			Each(k => k.lateUpdate);
			phase = 2;
			n = coroutines.Count;
			for (int i = 0; i < n; i++){
				Coroutine c = coroutines[i];
				if (!c.done && c.kind == 2 && Time.frameCount >= c.frame) Step(c);
			}
			while (doomed.Count > 0){
				Object[] list = doomed.ToArray(); doomed.Clear();
				foreach (Object o in list) Kill(o);
			}
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			coroutines.RemoveAll(c => c.done || c.owner.destroyed);
			invokes.RemoveAll(i => i.cancelled || i.owner.destroyed);
			Input.EndFrame();
			phase = 0;
		}

		internal static void Run(float seconds){
			for (int i = (int)Math.Ceiling(seconds * 30 - 1e-3); i > 0; i--) Frame(1 / 30f);
		}

		internal static void Focus(bool focus){ Broadcast(k => k.focus, new object[] { focus }); }
		internal static void Quit(){ Broadcast(k => k.quit, null); }
		static void Broadcast(Func<Messages.Kind, System.Reflection.MethodInfo> pick, object[] args){
			foreach (MonoBehaviour b in behaviours.ToArray()){
				System.Reflection.MethodInfo m = pick(Messages.KindOf(b));
				if (m != null && !b.destroyed && b.go.activeInHierarchy) Messages.Call(b, m, args);
			}
		}
	}
}
