// Stand-in for the Unity engine: the math value types (Vector2/3/4, Quaternion, Mathf, Color, Rect, Bounds,
// Ray, LayerMask) and UnityEngine.Random, with Unity's conventions (left-handed, Euler order Z, X, Y, clamped Lerps,
// banker's RoundToInt, int Range with exclusive max).
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y){ this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 one { get { return new Vector2(1, 1); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public float sqrMagnitude { get { return x * x + y * y; } }
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public void Set(float x, float y){ this.x = x; this.y = y; }
		public float this[int i]{ get { return i == 0 ? x : i == 1 ? y : Bad(); } set { if (i == 0) x = value; else if (i == 1) y = value; else Bad(); } }
		static float Bad(){ throw new IndexOutOfRangeException("Invalid Vector2 index!"); }
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t){ t = Mathf.Clamp01(t); return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t); }
		public static float Distance(Vector2 a, Vector2 b){ return (a - b).magnitude; }
		public static Vector2 operator +(Vector2 a, Vector2 b){ return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b){ return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a){ return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float d){ return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator *(float d, Vector2 a){ return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d){ return new Vector2(a.x / d, a.y / d); }
		public static bool operator ==(Vector2 a, Vector2 b){ return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector2 a, Vector2 b){ return !(a == b); }
		public static implicit operator Vector3(Vector2 v){ return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v){ return new Vector2(v.x, v.y); }
		/// <summary>
		/// Equals here goes through the tolerant ==, so two vectors less than 1e-5 apart count as
		/// equal. Unity's Equals compares x and y exactly, and only its == uses the tolerance.
		/// </summary>
		public override bool Equals(object o){ return o is Vector2 && this == (Vector2)o; }
		public override int GetHashCode(){ return x.GetHashCode() ^ (y.GetHashCode() << 2); }
		public override string ToString(){ return string.Format("({0:F1}, {1:F1})", x, y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z){ this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y){ this.x = x; this.y = y; z = 0; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public static Vector3 back { get { return new Vector3(0, 0, -1); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public void Normalize(){ this = normalized; }
		public void Set(float x, float y, float z){ this.x = x; this.y = y; this.z = z; }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t){ t = Mathf.Clamp01(t); return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t); }
		// Directions are turned along the arc and their lengths interpolated, as Unity does.
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t){
			t = Mathf.Clamp01(t);
			float ma = a.magnitude, mb = b.magnitude;
			if (ma < 1e-6f || mb < 1e-6f) return Lerp(a, b, t);
			Vector3 na = a / ma, nb = b / mb;
			float dot = Mathf.Clamp(Dot(na, nb), -1f, 1f), ang = (float)Math.Acos(dot);
			if (ang < 1e-5f) return Lerp(a, b, t);
			Vector3 axis = Cross(na, nb);
			if (axis.sqrMagnitude < 1e-10f) axis = Cross(na, Math.Abs(na.x) < .9f ? right : up);
			return Quaternion.AngleAxis(ang * t * Mathf.Rad2Deg, axis) * na * (ma + (mb - ma) * t);
		}
		public static float Distance(Vector3 a, Vector3 b){ return (a - b).magnitude; }
		public static float Dot(Vector3 a, Vector3 b){ return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross(Vector3 a, Vector3 b){ return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static Vector3 Scale(Vector3 a, Vector3 b){ return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static Vector3 operator +(Vector3 a, Vector3 b){ return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b){ return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a){ return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d){ return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a){ return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d){ return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b){ return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector3 a, Vector3 b){ return !(a == b); }
		/// <summary>
		/// Equals reuses the tolerant == in this stub. Unity's Equals compares x, y and z exactly,
		/// and only == allows the 1e-5 distance.
		/// </summary>
		public override bool Equals(object o){ return o is Vector3 && this == (Vector3)o; }
		public override int GetHashCode(){ return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
		public override string ToString(){ return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Vector4
	{
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w){ this.x = x; this.y = y; this.z = z; this.w = w; }
		public float this[int i]{
			get { switch (i){ case 0: return x; case 1: return y; case 2: return z; case 3: return w; } throw new IndexOutOfRangeException("Invalid Vector4 index!"); }
			set { switch (i){ case 0: x = value; break; case 1: y = value; break; case 2: z = value; break; case 3: w = value; break; default: throw new IndexOutOfRangeException("Invalid Vector4 index!"); } }
		}
		public static Vector4 zero { get { return new Vector4(); } }
		public override string ToString(){ return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w){ this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion AngleAxis(float angle, Vector3 axis){
			if (axis.sqrMagnitude < 1e-12f) return identity;
			axis = axis.normalized;
			double h = angle * Math.PI / 360.0; float s = (float)Math.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
		}
		// Unity applies Z, then X, then Y.
		public static Quaternion Euler(float x, float y, float z){ return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward); }
		public static Quaternion Euler(Vector3 e){ return Euler(e.x, e.y, e.z); }
		public Vector3 eulerAngles {
			get {
				float m12 = 2 * (y * z - w * x), m02 = 2 * (x * z + w * y), m22 = 1 - 2 * (x * x + y * y);
				float m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z), m00 = 1 - 2 * (y * y + z * z), m20 = 2 * (x * z - w * y);
				double ex, ey, ez;
				if (Math.Abs(m12) < 0.99999f){ ex = Math.Asin(-m12); ey = Math.Atan2(m02, m22); ez = Math.Atan2(m10, m11); }
				else { ex = m12 < 0 ? Math.PI / 2 : -Math.PI / 2; ey = Math.Atan2(-m20, m00); ez = 0; }
				return new Vector3(Deg(ex), Deg(ey), Deg(ez));
			}
			set { this = Euler(value); }
		}
		static float Deg(double r){ float d = (float)(r * 180.0 / Math.PI) % 360f; if (d < 0) d += 360f; return d >= 360f ? 0 : d + 0f; }
		public static Quaternion Inverse(Quaternion q){ float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w; return n > 0 ? new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n) : q; }
		public static float Dot(Quaternion a, Quaternion b){ return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }
		static Quaternion Norm(Quaternion q){ float n = (float)Math.Sqrt(Dot(q, q)); return n < 1e-9f ? identity : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n); }
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t){
			t = Mathf.Clamp01(t);
			if (Dot(a, b) < 0) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			return Norm(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
		}
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t){
			t = Mathf.Clamp01(t);
			float d = Dot(a, b);
			if (d < 0){ d = -d; b = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
			if (d > 0.9995f) return Lerp(a, b, t);
			double th = Math.Acos(d), s = Math.Sin(th);
			float wa = (float)(Math.Sin((1 - t) * th) / s), wb = (float)(Math.Sin(t * th) / s);
			return Norm(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
		}
		public static Quaternion LookRotation(Vector3 forward){ return LookRotation(forward, Vector3.up); }
		public static Quaternion LookRotation(Vector3 forward, Vector3 up){
			// A zero forward quietly gives identity here. Unity also returns identity, but it
			// first logs that the look rotation viewing vector is zero.
			if (forward.sqrMagnitude < 1e-12f) return identity;
			Vector3 f = forward.normalized, r = Vector3.Cross(up, f);
			if (r.sqrMagnitude < 1e-12f) r = Vector3.Cross(Math.Abs(f.x) < .9f ? Vector3.right : Vector3.forward, f);
			r = r.normalized; Vector3 u = Vector3.Cross(f, r);
			// Rotation matrix columns r, u, f to quaternion.
			float tr = r.x + u.y + f.z; Quaternion q;
			if (tr > 0){ float s = (float)Math.Sqrt(tr + 1) * 2; q = new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4); }
			else if (r.x > u.y && r.x > f.z){ float s = (float)Math.Sqrt(1 + r.x - u.y - f.z) * 2; q = new Quaternion(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s); }
			else if (u.y > f.z){ float s = (float)Math.Sqrt(1 + u.y - r.x - f.z) * 2; q = new Quaternion((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s); }
			else { float s = (float)Math.Sqrt(1 + f.z - r.x - u.y) * 2; q = new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, s / 4, (r.y - u.x) / s); }
			return Norm(q);
		}
		public static Quaternion operator *(Quaternion a, Quaternion b){
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		public static Vector3 operator *(Quaternion q, Vector3 v){
			Vector3 u = new Vector3(q.x, q.y, q.z), t = 2 * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}
		public static bool operator ==(Quaternion a, Quaternion b){ return Dot(a, b) > 0.999999f; }
		public static bool operator !=(Quaternion a, Quaternion b){ return !(a == b); }
		/// <summary>
		/// This stub's Equals uses the dot-product test of ==. Unity's Equals compares x, y, z and
		/// w exactly.
		/// </summary>
		public override bool Equals(object o){ return o is Quaternion && this == (Quaternion)o; }
		public override int GetHashCode(){ return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ w.GetHashCode(); }
		public override string ToString(){ return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI, Infinity = float.PositiveInfinity, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI;
		public static float Abs(float f){ return Math.Abs(f); }
		public static int Abs(int i){ return Math.Abs(i); }
		public static float Clamp(float v, float min, float max){ return v < min ? min : v > max ? max : v; }
		public static int Clamp(int v, int min, int max){ return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v){ return v < 0 ? 0 : v > 1 ? 1 : v; }
		public static float Sin(float f){ return (float)Math.Sin(f); }
		public static float Cos(float f){ return (float)Math.Cos(f); }
		public static float Tan(float f){ return (float)Math.Tan(f); }
		public static float Sqrt(float f){ return (float)Math.Sqrt(f); }
		public static int FloorToInt(float f){ return (int)Math.Floor(f); }
		public static int CeilToInt(float f){ return (int)Math.Ceiling(f); }
		// Halves go to the even neighbour (2.5 -> 2), as in Unity.
		public static int RoundToInt(float f){ return (int)Math.Round(f, MidpointRounding.ToEven); }
		public static float Lerp(float a, float b, float t){ return a + (b - a) * Clamp01(t); }
		public static float LerpAngle(float a, float b, float t){
			float d = (b - a) % 360f; if (d > 180f) d -= 360f; else if (d < -180f) d += 360f;
			return a + d * Clamp01(t);
		}
		/// <summary>
		/// Only the two-argument Max and Min exist in this stub. Unity also has overloads that take
		/// a params array of values.
		/// </summary>
		public static float Max(float a, float b){ return a > b ? a : b; }
		public static int Max(int a, int b){ return a > b ? a : b; }
		public static float Min(float a, float b){ return a < b ? a : b; }
		public static int Min(int a, int b){ return a < b ? a : b; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a){ this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1) {}
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0, 1); } }
		public override string ToString(){ return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height){ this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size){ this.center = center; this.size = size; }
		public Vector3 extents { get { return size * .5f; } }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction){ this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float d){ return origin + direction * d; }
	}

	public struct LayerMask
	{
		public int value;
		// Layer names; Unity's built-in ones preset, the start fills the game's (for example 11 "Obstacle").
		internal static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
		public static implicit operator int(LayerMask m){ return m.value; }
		public static implicit operator LayerMask(int v){ return new LayerMask { value = v }; }
		public static int NameToLayer(string name){ return string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(names, name); }
		public static int GetMask(params string[] layers){
			int m = 0;
			foreach (string n in layers){ int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
			return m;
		}
	}

	public static class Random
	{
		internal static System.Random rng = new System.Random();
		// Tests and the start may seed it for repeatable runs.
		internal static void Seed(int seed){ rng = new System.Random(seed); }
		public static float value { get { return (float)(rng.Next(0, 0x1000001) / (double)0x1000000); } }
		public static float Range(float min, float max){ return min + (max - min) * value; }
		public static int Range(int min, int max){ return max > min ? rng.Next(min, max) : min; }
	}
}
