// Stand-in for the Unity engine: the UI module (Canvas, RectTransformUtility). A screen-space canvas: its
// scaleFactor (1 unless the scene sets it) is the screen pixels per canvas unit, and a UI object's position is
// in screen pixels.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public float scaleFactor = 1f;
	}

	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint){
			return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
		}
	}
}
