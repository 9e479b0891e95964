// Stand-in for the Unity engine: UnityEngine.EventSystems (EventSystem, ExecuteEvents, BaseEventData,
// ISubmitHandler, IEventSystemHandler). EventSystem.current is the enabled EventSystem on an active object.
// currentSelectedGameObject is the object of the last Button clicked (the scene may also set `selected`).
// IsPointerOverGameObject(fingerId) hit-tests that touch (-1: the mouse) against the enabled Buttons on active
// objects: a Button's screen rectangle is its RectTransform's position (screen pixels) with sizeDelta times its
// lossy scale around its pivot. Other graphics (images, texts) are not hit-tested.
using System.Linq;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler {}

	public interface ISubmitHandler : IEventSystemHandler
	{
		void OnSubmit(BaseEventData eventData);
	}

	public class BaseEventData
	{
		internal EventSystem eventSystem;
		public BaseEventData(EventSystem eventSystem){ this.eventSystem = eventSystem; }
	}

	public class EventSystem : Behaviour
	{
		internal GameObject selected;

		public static EventSystem current { get { return Object.FindAll<EventSystem>().FirstOrDefault(e => e.enabled); } }
		public GameObject currentSelectedGameObject { get { return selected; } }

		public bool IsPointerOverGameObject(int pointerId){
			Vector2 p;
			if (pointerId == -1) p = Input.mousePosition;
			else {
				Touch[] ts = Input.touches.Where(t => t.fingerId == pointerId).ToArray();
				if (ts.Length == 0) return false;
				p = ts[0].position;
			}
			foreach (UI.Button b in Object.FindAll<UI.Button>()) {
				RectTransform rt = b.transform as RectTransform;
				if (!b.enabled || rt == null) continue;
				Vector3 s = rt.lossyScale, c = rt.position;
				float w = rt.sizeDelta.x * s.x, h = rt.sizeDelta.y * s.y, x = c.x - rt.pivot.x * w, y = c.y - rt.pivot.y * h;
				if (p.x >= x && p.x <= x + w && p.y >= y && p.y <= y + h) return true;
			}
			return false;
		}
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<ISubmitHandler> submitHandler { get { return (h, e) => h.OnSubmit(e); } }

		// Calls the function on each component of the target that handles the event and is enabled (or not a Behaviour).
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler {
			if (target == null || !target.activeInHierarchy) return false;
			bool handled = false;
			foreach (Component c in target.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == target).ToArray()) {
				if (!(c is T) || (c is Behaviour && !((Behaviour)c).enabled)) continue;
				functor((T)(object)c, eventData);
				handled = true;
			}
			return handled;
		}
	}
}
