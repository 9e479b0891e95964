// Stand-in for the Unity engine: colliders, CharacterController and Rigidbody as boxes in world space.
// BoxCollider: center/size. CapsuleCollider: center/height/radius/direction as the box around the capsule.
// Both are scaled by the transform's lossy scale, rotated by its rotation, then made axis-aligned.
// CharacterController: center/height/radius as an upright box (its capsule never rotates). Move(motion) moves
// the transform; when moving down (or resting) onto the top of a solid collider, at most stepOffset (0.3) below its
// old bottom, it stands on it and returns CollisionFlags.Below. It is not stopped sideways: running into a solid
// box gives OnCollisionEnter (Physics.cs) instead.
// Rigidbody: a non-kinematic body falls with gravity (useGravity), slows with drag and stops on the highest solid
// top it comes down onto; FreezeAll holds it; it does not rotate. Defaults are Unity's (useGravity on, not
// kinematic), so a scene sets isKinematic on bodies that only carry colliders (the player, obstacles).
// The scene sets the internal fields (enabled, isKinematic, CharacterController center/height/radius, ...).
namespace UnityEngine
{
	public class Collider : Component
	{
		internal bool enabled = true;
		public bool isTrigger;

		internal Rigidbody attachedRigidbody { get {
			for (Transform t = transform; t != null; t = t.parent) { Rigidbody rb = t.GetComponent<Rigidbody>(); if (rb != null) return rb; }
			return null;
		} }
		// What a hit or a collision reports as its transform: the Rigidbody if there is one, else the collider.
		internal Component Body(){ Rigidbody rb = attachedRigidbody; return rb != null ? (Component)rb : this; }

		internal virtual Box WorldBox(){ return Of(transform, Vector3.zero, Vector3.zero); }

		internal static Box Of(Transform t, Vector3 center, Vector3 size){
			Vector3 ls = t.lossyScale;
			Quaternion q = t.rotation;
			Vector3 ax = q * new Vector3(size.x * ls.x * .5f, 0, 0), ay = q * new Vector3(0, size.y * ls.y * .5f, 0), az = q * new Vector3(0, 0, size.z * ls.z * .5f);
			Vector3 e = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
			return new Box(t.TransformPoint(center), e);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override Box WorldBox(){ return Of(transform, center, size); }
	}

	public class CapsuleCollider : Collider
	{
		internal Vector3 center = Vector3.zero;
		internal float radius = .5f;
		internal int direction = 1;
		public float height = 2f;
		internal override Box WorldBox(){
			float d = 2 * radius, l = Mathf.Max(height, d);
			return Of(transform, center, new Vector3(direction == 0 ? l : d, direction == 1 ? l : d, direction == 2 ? l : d));
		}
	}

	public class CharacterController : Collider
	{
		internal Vector3 center = Vector3.zero;
		internal float height = 2f, radius = .5f, stepOffset = .3f;

		internal override Box WorldBox(){
			Vector3 ls = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(ls.x), Mathf.Abs(ls.z)), h = Mathf.Max(height * Mathf.Abs(ls.y), 2 * r);
			return new Box(transform.TransformPoint(center), new Vector3(r, h * .5f, r));
		}

		public CollisionFlags Move(Vector3 motion){
			Box before = WorldBox();
			transform.position += motion;
			if (motion.y > 0) return CollisionFlags.None;
			float rise = Physics.Landing(before, WorldBox(), gameObject.layer, Physics.MoverOf(transform), stepOffset);
			if (rise < 0) return CollisionFlags.None;
			transform.position += new Vector3(0, rise, 0);
			return CollisionFlags.Below;
		}
	}

	public class Rigidbody : Component
	{
		public bool useGravity = true;
		internal bool isKinematic;
		public Vector3 velocity;
		public float drag, angularDrag = .05f;
		public RigidbodyConstraints constraints;

		internal void Simulate(float dt){
			if (isKinematic || constraints == RigidbodyConstraints.FreezeAll) return;
			if (useGravity) velocity += Physics.gravity * dt;
			velocity *= Mathf.Clamp01(1 - drag * dt);
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
			if (velocity == Vector3.zero) return;
			var own = new System.Collections.Generic.List<Collider>();
			foreach (Collider c in GetComponentsInChildren<Collider>(false)) if (c.enabled && Physics.MoverOf(c.transform) == this) own.Add(c);
			var before = own.ConvertAll(c => c.WorldBox());
			transform.position += velocity * dt;
			if (velocity.y > 0) return;
			float rise = -1;
			for (int i = 0; i < own.Count; i++) rise = Mathf.Max(rise, Physics.Landing(before[i], own[i].WorldBox(), own[i].gameObject.layer, this, .05f));
			if (rise < 0) return;
			transform.position += new Vector3(0, rise, 0);
			velocity.y = 0;
		}
	}
}
