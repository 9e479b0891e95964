// Stand-in for the Unity engine: UnityEngine.Object (names, the "destroyed equals null" rule, Instantiate with
// Unity's clone-and-remap of serialized fields, deferred Destroy, DontDestroyOnLoad).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal string objName = "";
		internal bool destroyed, pendingDestroy;

		public string name {
			get { Component c = this as Component; return c != null && !(c.go is null) ? c.go.objName : objName; }
			set { Component c = this as Component; if (c != null && !(c.go is null)) c.go.objName = value; else objName = value; }
		}

		static bool Alive(Object o){ return !(o is null) && !o.destroyed; }
		public static implicit operator bool(Object o){ return Alive(o); }
		public static bool operator ==(Object a, Object b){
			bool la = Alive(a), lb = Alive(b);
			return la && lb ? ReferenceEquals(a, b) : la == lb;
		}
		public static bool operator !=(Object a, Object b){ return !(a == b); }
		public override bool Equals(object o){ return o is Object && this == (Object)o; }
		public override int GetHashCode(){ return RuntimeHelpers.GetHashCode(this); }
		public override string ToString(){ return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj){ EngineHost.Destroy(obj); }
		/// <summary>
		/// This stub has an empty body and does nothing with its target, unlike Unity, where the
		/// target object survives the next scene load.
		/// </summary>
		public static void DontDestroyOnLoad(Object target){}

		// Live components of type T (subclasses too) on objects active in the hierarchy, in creation order.
		internal static IEnumerable<T> FindAll<T>() where T : class {
			List<GameObject> all = EngineHost.objects;
			for (int i = 0; i < all.Count; i++){
				GameObject g = all[i];
				if (g.destroyed || !g.activeInHierarchy) continue;
				List<Component> cs = g.components;
				for (int j = 0; j < cs.Count; j++){ T t = cs[j] as T; if (t != null && !cs[j].destroyed) yield return t; }
			}
		}

		// Clones the whole hierarchy: children, components, the fields Unity serializes (references into the source
		// hierarchy pointed at the clone's counterparts). The clone is a root; Awake/OnEnable run now if it is active.
		public static Object Instantiate(Object original){
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).go : null);
			// An object that is neither a GameObject nor a Component is cloned shallowly here, so
			// lists, arrays and class-typed fields stay shared with the original; Unity instead
			// copies such an object's serialized fields into a new instance.
			if (src is null){ Object o = (Object)original.MemberwiseClone(); o.objName = original.objName + "(Clone)"; o.pendingDestroy = false; return o; }
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> pairs = new List<Component>();
			GameObject root = CloneObject(src, null, map, pairs);
			root.objName = src.objName + "(Clone)";
			root.tr.lp = src.tr.position; root.tr.lr = src.tr.rotation;
			for (int i = 0; i < pairs.Count; i += 2) CopyFields(pairs[i], pairs[i + 1], pairs[i].GetType(), map);
			EngineHost.RefreshTree(root);
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CloneObject(GameObject s, Transform parent, Dictionary<object, object> map, List<Component> pairs){
			GameObject g = s.tr is RectTransform ? new GameObject(s.objName, typeof(RectTransform)) : new GameObject(s.objName);
			g.self = s.self; g.tag = s.tag; g.layer = s.layer;
			map[s] = g; map[s.tr] = g.tr;
			Transform t = g.tr;
			t.lp = s.tr.lp; t.lr = s.tr.lr; t.ls = s.tr.ls;
			if (s.tr is RectTransform){ RectTransform a = (RectTransform)s.tr, b = (RectTransform)t; b.sizeDelta = a.sizeDelta; b.anchorMin = a.anchorMin; b.anchorMax = a.anchorMax; b.pivot = a.pivot; }
			if (parent != null){ t.par = parent; parent.kids.Add(t); }
			foreach (Component c in s.components.ToArray()){
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(n); map[c] = n; pairs.Add(c); pairs.Add(n);
			}
			foreach (Transform k in s.tr.kids.ToArray()) if (!k.go.destroyed) CloneObject(k.go, t, map, pairs);
			return g;
		}

		// Engine classes (UnityEngine*, TMPro) keep all their state; game classes only what Unity serializes.
		static bool IsEngine(Type t){ string n = t.Namespace; return n != null && (n.StartsWith("UnityEngine") || n.StartsWith("TMPro")); }

		static void CopyFields(object s, object d, Type type, Dictionary<object, object> map){
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType){
				if (t == typeof(MonoBehaviour)) continue;
				bool engine = IsEngine(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)){
					if (!engine && !Serialized(f)) continue;
					f.SetValue(d, CopyValue(f.GetValue(s), engine, map, 0));
				}
			}
		}

		static bool Serialized(FieldInfo f){
			return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializableType(f.FieldType, true);
		}

		static bool SerializableType(Type t, bool container){
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return container && t.GetArrayRank() == 1 && SerializableType(t.GetElementType(), false);
			if (t.IsGenericType) return container && t.GetGenericTypeDefinition() == typeof(List<>) && SerializableType(t.GetGenericArguments()[0], false);
			if (IsEngine(t)) return t.IsValueType;
			return !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static object CopyValue(object v, bool engine, Dictionary<object, object> map, int depth){
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object m;
			if (v is Object) return map.TryGetValue(v, out m) ? m : v;
			if (v is Delegate) return engine ? Remap((Delegate)v, map) : null;
			if (depth > 8) return engine ? v : null;
			Type t = v.GetType();
			if (v is Array){
				Array a = (Array)v, n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), engine, map, depth + 1), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)){
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(CopyValue(e, engine, map, depth + 1));
				return n;
			}
			if (engine && t.Namespace != null && t.Namespace.StartsWith("System.Collections")){
				try { return Activator.CreateInstance(t, v); } catch (Exception) { return v; }
			}
			if (IsEngine(t) || SerializableType(t, false)){
				if (map.TryGetValue(v, out m)) return m;
				object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
				if (IsEngine(t)) map[v] = n;
				CopyFields(v, n, t, map);
				return n;
			}
			return engine ? v : null;
		}

		static Delegate Remap(Delegate d, Dictionary<object, object> map){
			Delegate r = null;
			foreach (Delegate p in d.GetInvocationList()){
				object target;
				r = Delegate.Combine(r, p.Target != null && map.TryGetValue(p.Target, out target) ? Delegate.CreateDelegate(p.GetType(), target, p.Method) : p);
			}
			return r;
		}
	}
}
