// Stand-in for the Unity engine: the physics module (Physics, RaycastHit, Collision, ContactPoint, the enums).
// No solver: every collider is a box in world space (Collider.cs). Each fixed step (Physics.Step, called by the
// player loop after FixedUpdate):
//  1. every non-kinematic Rigidbody on an active object falls with gravity, slows with drag and stops on top of
//     a solid (non-trigger) collider it comes down onto; FreezeAll holds it still;
//  2. every pair of enabled colliders on active objects where at least one side moves with a Rigidbody or a
//     CharacterController (on itself or a parent; colliders of the same mover are never paired) and whose
//     layers are not ignored is tested for overlap. With a trigger on either side: OnTriggerEnter the first step,
//     OnTriggerStay while, OnTriggerExit when they part (also when one is disabled or deactivated; when one is
//     destroyed, nothing is sent about it).
//     Both solid: OnCollisionEnter(Collision) when they start to overlap. Messages go to the collider's object
//     and to its Rigidbody's object when that differs (SendMessage, DontRequireReceiver), with the other
//     collider (or a Collision describing it).
// Raycasts test the same boxes (slab test, nearest hit), skip boxes that contain the origin (as Unity does),
// honour the layer mask (default: every layer but 2, "Ignore Raycast") and include triggers, as Unity's default.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[System.Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeAll = 126 }

	public struct ContactPoint
	{
		internal Vector3 p;
		public Vector3 point { get { return p; } }
	}

	public struct RaycastHit
	{
		internal Collider c;
		internal Vector3 point;
		internal float distance;
		public Collider collider { get { return c; } }
		public Transform transform { get { return c == null ? null : c.Body().transform; } }
	}

	public class Collision
	{
		internal Collider collider;
		internal ContactPoint[] contactList;
		internal GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.Body().transform; } }
		public ContactPoint[] contacts { get { return contactList; } }
	}

	// An axis-aligned box in world space.
	internal struct Box
	{
		public Vector3 min, max;
		public Box(Vector3 c, Vector3 half){ min = c - half; max = c + half; }
		public bool Overlaps(Box o){
			const float e = 1e-4f;
			return min.x < o.max.x - e && o.min.x < max.x - e && min.y < o.max.y - e && o.min.y < max.y - e && min.z < o.max.z - e && o.min.z < max.z - e;
		}
		public bool OverlapsXZ(Box o){ return min.x < o.max.x && o.min.x < max.x && min.z < o.max.z && o.min.z < max.z; }
		public Vector3 Center { get { return (min + max) * .5f; } }
	}

	public static class Physics
	{
		internal static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly bool[,] ignored = new bool[32, 32];
		// Overlapping pairs found at the last step.
		static HashSet<(Collider, Collider)> pairs = new HashSet<(Collider, Collider)>();

		// A new scene: no layer pair ignored, no pair overlapping.
		internal static void Reset(){ System.Array.Clear(ignored, 0, ignored.Length); pairs.Clear(); }

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore){ ignored[layer1, layer2] = ignored[layer2, layer1] = ignore; }
		internal static bool Ignored(int a, int b){ return ignored[a & 31, b & 31]; }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo){ return Raycast(origin, direction, out hitInfo, float.PositiveInfinity, ~4); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance){ return Raycast(origin, direction, out hitInfo, maxDistance, ~4); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask){
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			if (d == Vector3.zero) return false;
			float best = maxDistance;
			foreach (Collider c in Object.FindAll<Collider>()) {
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float t = Slab(c.WorldBox(), origin, d);
				if (t >= 0 && t <= best) { best = t; hitInfo.c = c; hitInfo.distance = t; hitInfo.point = origin + d * t; }
			}
			return hitInfo.c != null;
		}

		// Distance along the ray to the box, or -1 when it misses or starts inside.
		static float Slab(Box b, Vector3 o, Vector3 d){
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float lo = i == 0 ? b.min.x : i == 1 ? b.min.y : b.min.z, hi = i == 0 ? b.max.x : i == 1 ? b.max.y : b.max.z;
				if (System.Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return -1; continue; }
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				tmin = System.Math.Max(tmin, System.Math.Min(t1, t2));
				tmax = System.Math.Min(tmax, System.Math.Max(t1, t2));
			}
			return tmax >= tmin && tmin > 0 ? tmin : -1;
		}

		// The Rigidbody or CharacterController that moves this object (on it or a parent), or null.
		internal static Component MoverOf(Transform t){
			for (; t != null; t = t.parent) {
				Component m = t.GetComponent<Rigidbody>();
				if (m == null) m = t.GetComponent<CharacterController>();
				if (m != null) return m;
			}
			return null;
		}

		// How far a box that moved from `before` to `after` (coming down) must rise to rest on the highest solid
		// collider top it crossed, within `step` below its old bottom; -1 if none. Colliders of `mover` are skipped.
		internal static float Landing(Box before, Box after, int layer, Component mover, float step){
			float top = float.NegativeInfinity;
			foreach (Collider c in Object.FindAll<Collider>()) {
				if (!c.enabled || c.isTrigger || Ignored(layer, c.gameObject.layer)) continue;
				Box b = c.WorldBox();
				if (!b.OverlapsXZ(after) || before.min.y < b.max.y - step || after.min.y >= b.max.y + 1e-3f || b.max.y <= top) continue;
				Component m = MoverOf(c.transform);
				if (m == null || m.gameObject != mover.gameObject) top = b.max.y;
			}
			return top == float.NegativeInfinity ? -1 : top - after.min.y;
		}

		internal static void Step(float dt){
			foreach (Rigidbody rb in Object.FindAll<Rigidbody>().ToList()) rb.Simulate(dt);

			var list = new List<(Collider c, Box b, Component m)>();
			foreach (Collider c in Object.FindAll<Collider>()) if (c.enabled) list.Add((c, c.WorldBox(), MoverOf(c.transform)));
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < list.Count; i++) {
				var a = list[i];
				if (a.m == null) continue;
				for (int j = 0; j < list.Count; j++) {
					var b = list[j];
					if (j == i || (b.m != null && (j < i || b.m.gameObject == a.m.gameObject))) continue;
					if (Ignored(a.c.gameObject.layer, b.c.gameObject.layer) || !a.b.Overlaps(b.b)) continue;
					now.Add((a.c, b.c));
				}
			}
			var boxes = list.ToDictionary(e => e.c, e => e.b);
			foreach (var p in now) {
				bool was = Has(pairs, p);
				if (p.Item1.isTrigger || p.Item2.isTrigger) Send(p, was ? "OnTriggerStay" : "OnTriggerEnter", null);
				else if (!was) {
					Box a = boxes[p.Item1], b = boxes[p.Item2];
					Vector3 lo = new Vector3(System.Math.Max(a.min.x, b.min.x), System.Math.Max(a.min.y, b.min.y), System.Math.Max(a.min.z, b.min.z));
					Vector3 hi = new Vector3(System.Math.Min(a.max.x, b.max.x), System.Math.Min(a.max.y, b.max.y), System.Math.Min(a.max.z, b.max.z));
					Send(p, "OnCollisionEnter", new[] { new ContactPoint { p = (lo + hi) * .5f } });
				}
			}
			foreach (var p in pairs) if (!Has(now, p) && (p.Item1.isTrigger || p.Item2.isTrigger)) Send(p, "OnTriggerExit", null);
			pairs = now;
		}

		static bool Has(HashSet<(Collider, Collider)> s, (Collider a, Collider b) p){ return s.Contains(p) || s.Contains((p.b, p.a)); }

		static void Send((Collider a, Collider b) p, string msg, ContactPoint[] contacts){
			Deliver(p.a, p.b, msg, contacts);
			Deliver(p.b, p.a, msg, contacts);
		}

		// Sends msg to `to`'s object and to its Rigidbody's object, about `other`.
		static void Deliver(Collider to, Collider other, string msg, ContactPoint[] contacts){
			if (to == null || other == null || !to.gameObject.activeInHierarchy) return;
			object arg = contacts == null ? (object)other : new Collision { collider = other, contactList = contacts };
			to.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = to.attachedRigidbody;
			if (rb != null && rb.gameObject != to.gameObject && rb.gameObject.activeInHierarchy) rb.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
