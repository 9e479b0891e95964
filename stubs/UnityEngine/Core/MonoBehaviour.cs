// Stand-in for the Unity engine: MonoBehaviour (coroutines, Invoke, lifecycle state), the yield instructions and the
// lookup of message methods by name (private, protected, public or virtual, searched up the base types).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction {}
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds){ this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction {}
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner; internal IEnumerator routine; internal string name; internal bool done;
		internal int kind, frame; internal double until; internal WWW www;   // kind: 0 next frame, 1 seconds, 2 end of frame, 3 WWW
	}

	public class MonoBehaviour : Behaviour
	{
		internal Messages.Kind kind;
		internal bool awoken, onEnabled, started, startQueued;

		internal override void EnabledChanged(){ EngineHost.Refresh(this); }

		public Coroutine StartCoroutine(IEnumerator routine){ return Begin(routine, null); }
		public Coroutine StartCoroutine(string methodName){ return StartCoroutine(methodName, null); }
		// Finds the IEnumerator method by name (private too) and converts the argument (int 2 to a float parameter).
		public Coroutine StartCoroutine(string methodName, object value){
			object[] args = null;
			MethodInfo m = Messages.Find(GetType(), methodName, value, true, out args);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)){
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator e;
			try { e = (IEnumerator)m.Invoke(this, args); }
			catch (TargetInvocationException x){ EngineHost.Fail(x.InnerException); return null; }
			return Begin(e, methodName);
		}
		Coroutine Begin(IEnumerator routine, string name){
			if (!go.activeInHierarchy){
				Debug.LogError("Coroutine couldn't be started because the the game object '" + go.objName + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = this, routine = routine, name = name };
			EngineHost.coroutines.Add(c);
			EngineHost.Step(c);
			return c;
		}
		// Only coroutines started by that name stop.
		public void StopCoroutine(string methodName){
			// Only the string form of StopCoroutine exists in this stub. Unity can also stop a
			// coroutine given its IEnumerator or the Coroutine that StartCoroutine returned.
			foreach (Coroutine c in EngineHost.coroutines) if (ReferenceEquals(c.owner, this) && c.name == methodName) c.done = true;
		}
		public void StopAllCoroutines(){
			foreach (Coroutine c in EngineHost.coroutines) if (ReferenceEquals(c.owner, this)) c.done = true;
		}

		public void Invoke(string methodName, float time){ AddInvoke(methodName, time, -1); }
		public void InvokeRepeating(string methodName, float time, float repeatRate){ AddInvoke(methodName, time, repeatRate); }
		void AddInvoke(string methodName, float time, float rate){
			object[] a;
			MethodInfo m = Messages.Find(GetType(), methodName, null, false, out a);
			if (m == null || m.GetParameters().Length != 0){ Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called."); return; }
			EngineHost.invokes.Add(new EngineHost.Invocation { owner = this, method = m, name = methodName, due = Time.t + time, rate = rate });
		}
		public void CancelInvoke(string methodName){
			foreach (EngineHost.Invocation i in EngineHost.invokes) if (ReferenceEquals(i.owner, this) && i.name == methodName) i.cancelled = true;
		}
		public void CancelInvoke(){
			foreach (EngineHost.Invocation i in EngineHost.invokes) if (ReferenceEquals(i.owner, this)) i.cancelled = true;
		}
		/// <summary>
		/// Only the named IsInvoking exists here. Unity also has a no-argument IsInvoking that
		/// reports whether this behaviour has any pending invoke.
		/// </summary>
		public bool IsInvoking(string methodName){
			foreach (EngineHost.Invocation i in EngineHost.invokes) if (ReferenceEquals(i.owner, this) && i.name == methodName && !i.cancelled) return true;
			return false;
		}
	}

	internal static class Messages
	{
		// The message methods of one behaviour type, looked up once.
		internal sealed class Kind
		{
			internal MethodInfo awake, onEnable, start, update, fixedUpdate, lateUpdate, onDisable, onDestroy, focus, quit;
		}
		static readonly Dictionary<Type, Kind> kinds = new Dictionary<Type, Kind>();
		static readonly Dictionary<(Type, string), MethodInfo[]> named = new Dictionary<(Type, string), MethodInfo[]>();

		internal static Kind KindOf(MonoBehaviour b){
			if (b.kind != null) return b.kind;
			Type t = b.GetType(); Kind k;
			if (!kinds.TryGetValue(t, out k)){
				k = new Kind { awake = Plain(t, "Awake"), onEnable = Plain(t, "OnEnable"), start = Plain(t, "Start"), update = Plain(t, "Update"),
					fixedUpdate = Plain(t, "FixedUpdate"), lateUpdate = Plain(t, "LateUpdate"), onDisable = Plain(t, "OnDisable"),
					onDestroy = Plain(t, "OnDestroy"), focus = One(t, "OnApplicationFocus"), quit = Plain(t, "OnApplicationQuit") };
				kinds[t] = k;
			}
			return b.kind = k;
		}
		static MethodInfo Plain(Type t, string n){ foreach (MethodInfo m in Named(t, n)) if (m.GetParameters().Length == 0) return m; return null; }
		static MethodInfo One(Type t, string n){ foreach (MethodInfo m in Named(t, n)) if (m.GetParameters().Length == 1) return m; return null; }

		// Instance methods of that name on the type and its bases (up to MonoBehaviour), most derived first.
		static MethodInfo[] Named(Type type, string name){
			MethodInfo[] r;
			if (named.TryGetValue((type, name), out r)) return r;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition) list.Add(m);
			return named[(type, name)] = list.ToArray();
		}

		// A method taking the value (converted if numeric) or, unless the value is required, no parameter.
		internal static MethodInfo Find(Type t, string name, object value, bool preferValue, out object[] args){
			MethodInfo none = null;
			foreach (MethodInfo m in Named(t, name)){
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0){ if (none == null) none = m; continue; }
				if (ps.Length == 1 && Convert(value, ps[0].ParameterType, out args)) return m;
			}
			args = null;
			return none;
		}
		static bool Convert(object v, Type pt, out object[] args){
			args = null;
			if (v == null){ if (pt.IsValueType) return false; args = new object[] { null }; return true; }
			if (pt.IsInstanceOfType(v)){ args = new[] { v }; return true; }
			if (v is IConvertible && (pt.IsPrimitive || pt.IsEnum)){
				try { args = new[] { pt.IsEnum ? Enum.ToObject(pt, v) : System.Convert.ChangeType(v, pt) }; return true; }
				catch (Exception) { return false; }
			}
			return false;
		}

		// SendMessage: every MonoBehaviour on the object with a matching method, disabled ones too.
		internal static bool Send(GameObject g, string name, object value){
			bool any = false;
			if (!g.activeInHierarchy) return false; // messages are not sent to inactive objects
			foreach (Component c in g.components.ToArray()){
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null) continue;
				object[] args;
				MethodInfo m = Find(b.GetType(), name, value, true, out args);
				if (m == null) continue;
				any = true;
				Call(b, m, args);
			}
			return any;
		}

		internal static object Call(object target, MethodInfo m, object[] args = null){
			if (m == null) return null;
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e){ EngineHost.Fail(e.InnerException ?? e); }
			catch (Exception e){ EngineHost.Fail(e); }
			return null;
		}
	}
}
