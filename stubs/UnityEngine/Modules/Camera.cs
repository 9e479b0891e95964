// Stand-in for the Unity engine: Camera. Nothing is drawn; it is a perspective projection from its transform,
// fieldOfView (vertical, degrees) and the screen size. Camera.main is the enabled camera on an active object
// tagged "MainCamera", else the first enabled one.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, farClipPlane = 1000f;
		internal float nearClipPlane = .3f;

		public static Camera main { get {
			Camera first = null;
			foreach (Camera c in Object.FindAll<Camera>()) {
				if (!c.enabled) continue;
				if (c.CompareTag("MainCamera")) return c;
				if (first == null) first = c;
			}
			return first;
		} }

		float TanHalf { get { return Mathf.Tan(fieldOfView * .5f * Mathf.Deg2Rad); } }
		float Aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

		public Ray ScreenPointToRay(Vector3 position){
			Vector3 d = new Vector3((2 * position.x / Screen.width - 1) * TanHalf * Aspect, (2 * position.y / Screen.height - 1) * TanHalf, 1);
			Vector3 w = transform.rotation * d;
			return new Ray(transform.position + w * nearClipPlane, w);
		}

		// Screen pixels of a world point; z is its depth in front of the camera.
		internal Vector3 WorldToScreenPoint(Vector3 position){
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float k = l.z != 0 ? 1 / (l.z * TanHalf) : 0;
			return new Vector3((l.x * k / Aspect + 1) * .5f * Screen.width, (l.y * k + 1) * .5f * Screen.height, l.z);
		}
	}
}
