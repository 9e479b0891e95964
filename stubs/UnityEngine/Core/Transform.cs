// Stand-in for the Unity engine: Transform and RectTransform (local and world position, rotation and scale through
// the parents, the hierarchy with sibling order, Rotate/Translate/LookAt). A RectTransform is a plain Transform with
// the UI rectangle values; its anchoredPosition is the x and y of its localPosition.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component
	{
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		internal Transform par;
		internal readonly List<Transform> kids = new List<Transform>();

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 position {
			get { return par is null ? lp : par.TransformPoint(lp); }
			set { lp = par is null ? value : par.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return par is null ? lr : par.rotation * lr; }
			set { lr = par is null ? value : Quaternion.Inverse(par.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		/// <summary>
		/// This is the product of the local scales up the parent chain, per component. Unity's
		/// lossyScale also accounts for parent rotations, so the two differ under a rotated parent
		/// with non-uniform scale.
		/// </summary>
		internal Vector3 lossyScale { get { return par is null ? ls : Vector3.Scale(par.lossyScale, ls); } }

		internal Vector3 TransformPoint(Vector3 p){
			Vector3 v = lp + lr * Vector3.Scale(ls, p);
			return par is null ? v : par.TransformPoint(v);
		}
		internal Vector3 InverseTransformPoint(Vector3 w){
			Vector3 v = Quaternion.Inverse(lr) * ((par is null ? w : par.InverseTransformPoint(w)) - lp);
			return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
		}
		static float Div(float a, float b){ return b == 0 ? a : a / b; }

		public Transform parent { get { return par; } set { SetParent(value); } }
		public void SetParent(Transform p){ SetParent(p, true); }
		// Keeps the world position, rotation and (lossy) scale, as Unity does; activation follows the new parent.
		public void SetParent(Transform p, bool worldPositionStays){
			if (ReferenceEquals(p, par)) return;
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			bool was = go.activeInHierarchy;
			if (!(par is null)) par.kids.Remove(this);
			par = p;
			if (!(p is null)) p.kids.Add(this);
			if (worldPositionStays){
				position = wp; rotation = wr;
				if (p is null) ls = ws; else { Vector3 s = p.lossyScale; ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z)); }
			}
			if (was != go.activeInHierarchy) EngineHost.RefreshTree(go);
		}

		public int childCount { get { return kids.Count; } }
		public Transform GetChild(int index){
			if (index < 0 || index >= kids.Count) throw new UnityException("Transform child out of bounds");
			return kids[index];
		}
		// Direct children by name, inactive ones too; "a/b" paths go down.
		public Transform Find(string n){
			Transform t = this;
			foreach (string part in n.Split('/')){
				Transform f = null;
				foreach (Transform k in t.kids) if (k.go.objName == part){ f = k; break; }
				if (f is null) return null;
				t = f;
			}
			return t;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle){ lr = lr * Quaternion.Euler(xAngle, yAngle, zAngle); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo){
			if (relativeTo == Space.Self) lr = lr * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void Translate(Vector3 translation){ Translate(translation, Space.Self); }
		public void Translate(float x, float y, float z){ Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo){
			position += relativeTo == Space.World ? translation : rotation * translation;
		}
		public void LookAt(Transform target){
			Vector3 d = target.position - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, Vector3.up);
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get { return new Vector2(lp.x, lp.y); } set { lp.x = value.x; lp.y = value.y; } }
		public Vector2 sizeDelta { get; set; }
		public Vector2 anchorMin { get; set; }
		public Vector2 anchorMax { get; set; }
		public Vector2 pivot { get; set; }
		public RectTransform(){ sizeDelta = new Vector2(100, 100); anchorMin = anchorMax = pivot = new Vector2(.5f, .5f); }
	}

	public class UnityException : System.Exception
	{
		public UnityException(string message) : base(message) {}
	}
}
