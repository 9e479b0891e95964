// Stand-in for the Unity engine: GameObject, Component and Behaviour (activation, components, tags and layers,
// lookups in children and parents, SendMessage/SendMessageUpwards/BroadcastMessage, the Unity-4 accessors).
// A UI object gets a RectTransform in place of its Transform with new GameObject(name, typeof(RectTransform))
// or AddComponent<RectTransform>(), as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool self = true, asset;
		/// <summary>
		/// Any int is stored as the layer here, unlike Unity, which rejects layers outside 0 to 31
		/// with an error.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
		/// not defined in the Tag Manager.
		/// </summary>
		public string tag { get; set; }

		public GameObject() : this("New Game Object") {}
		public GameObject(string name) : this(name, Type.EmptyTypes) {}
		public GameObject(string name, params Type[] components){
			objName = name; tag = "Untagged";
			tr = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			Attach(tr);
			EngineHost.objects.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return self; } }
		// Assets (prefabs, Resources) are never active in the hierarchy.
		internal bool activeInHierarchy { get { return self && !asset && !destroyed && (tr.par is null || tr.par.go.activeInHierarchy); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public void SetActive(bool value){
			if (self == value) return;
			self = value;
			EngineHost.RefreshTree(this);
		}
		public bool CompareTag(string t){ return tag == t; }

		internal void Attach(Component c){
			c.go = this; components.Add(c);
			if (c is MonoBehaviour) EngineHost.behaviours.Add((MonoBehaviour)c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		// RequireComponent types come first; Awake/OnEnable run at once when the object is active (not while a scene is built).
		internal Component AddComponent(Type t){
			if (t == typeof(Transform)) return tr;
			if (t == typeof(RectTransform)) return ToRect();
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type q in r.types) if (q != null && GetComponent(q) == null) AddComponent(q);
			Component c = (Component)Activator.CreateInstance(t, true);
			Attach(c);
			if (c is MonoBehaviour) EngineHost.Refresh((MonoBehaviour)c);
			return c;
		}

		// Unity swaps the Transform for a RectTransform, keeping place, parent and children.
		RectTransform ToRect(){
			if (tr is RectTransform) return (RectTransform)tr;
			Transform o = tr; RectTransform r = new RectTransform();
			r.lp = o.lp; r.lr = o.lr; r.ls = o.ls; r.par = o.par; r.kids.AddRange(o.kids);
			if (!(o.par is null)) o.par.kids[o.par.kids.IndexOf(o)] = r;
			foreach (Transform k in r.kids) k.par = r;
			r.go = this; components[components.IndexOf(o)] = r; tr = r; o.destroyed = true;
			return r;
		}

		internal Component GetComponent(Type t){
			foreach (Component c in components) if (t.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>(){
			foreach (Component c in components) if (c is T) return (T)(object)c;
			return default(T);
		}
		public T GetComponentInChildren<T>(){
			if (!activeInHierarchy) return default(T);
			T r = GetComponent<T>();
			if (r != null) return r;
			foreach (Transform k in tr.kids){ r = k.go.GetComponentInChildren<T>(); if (r != null) return r; }
			return default(T);
		}
		public T GetComponentInParent<T>(){
			for (Transform t = tr; !(t is null); t = t.par){
				if (!t.go.activeInHierarchy) continue;
				T r = t.go.GetComponent<T>();
				if (r != null) return r;
			}
			return default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive){
			List<T> list = new List<T>(); Collect(list, includeInactive);
			return list.ToArray();
		}
		void Collect<T>(List<T> list, bool inactive){
			if (!inactive && !activeInHierarchy) return;
			foreach (Component c in components) if (c is T) list.Add((T)(object)c);
			foreach (Transform k in tr.kids) k.go.Collect(list, inactive);
		}

		public void SendMessage(string methodName){ SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value){ SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options){ SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options){
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, SendMessageOptions options){ SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options){
			bool any = false;
			for (Transform t = tr; !(t is null); t = t.par) any |= Messages.Send(t.go, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options){
			bool any = false;
			foreach (GameObject g in EngineHost.Subtree(this)) any |= Messages.Send(g, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.tr; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t){ return go.tag == t; }
		public Renderer renderer { get { return go.GetComponent<Renderer>(); } }
		public Camera camera { get { return go.GetComponent<Camera>(); } }
		public T GetComponent<T>(){ return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>(){ return go.GetComponentInChildren<T>(); }
		public T GetComponentInParent<T>(){ return go.GetComponentInParent<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive){ return go.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName){ go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value){ go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options){ go.SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options){ go.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options){ go.SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options){ go.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options){ go.BroadcastMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		bool en = true;
		public bool enabled { get { return en; } set { if (en == value) return; en = value; EnabledChanged(); } }
		internal virtual void EnabledChanged(){}
	}
}
