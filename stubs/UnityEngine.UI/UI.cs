// Stand-in for the Unity engine: UnityEngine.UI (Image, Button, Toggle, Scrollbar). Nothing is drawn; they hold
// what the game sets. A Button clicks on a submit event (ExecuteEvents.Execute(go, data, submitHandler)) when it
// is enabled on an active object: the click selects its object in the EventSystem and calls its onClick actions,
// which the scene wires (button.onClick += ...), as the Inspector would. A Toggle clicks on the same event and
// terms: it flips isOn and calls its onValueChanged actions with the new value.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public Material material;
	}

	public class Button : Behaviour, ISubmitHandler
	{
		internal System.Action onClick;

		void ISubmitHandler.OnSubmit(BaseEventData eventData){
			if (!enabled || !gameObject.activeInHierarchy) return;
			EventSystem es = EventSystem.current;
			if (es != null) es.selected = gameObject;
			if (onClick != null) onClick();
		}
	}

	public class Toggle : Behaviour, ISubmitHandler
	{
		public bool isOn;
		internal System.Action<bool> onValueChanged;

		void ISubmitHandler.OnSubmit(BaseEventData eventData){
			if (!enabled || !gameObject.activeInHierarchy) return;
			isOn = !isOn;
			if (onValueChanged != null) onValueChanged(isOn);
		}
	}

	public class Scrollbar : Behaviour
	{
		float v;
		public float value { get { return v; } set { v = Mathf.Clamp01(value); } }
		public float size { get; internal set; } = .2f;
	}
}
