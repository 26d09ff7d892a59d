// Stand-in for the Unity engine's UI and event types: they hold the values set on them; the host
// calls an EventTrigger's listeners for a click.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI {
	public class Text : Component {
		public string text = string.Empty;
		public Font font;
		public TextAnchor alignment;
		public int fontSize;
		public Color color = Color.white;
	}

	public class InputField : Component {
		/// <summary>
		/// Setting it raises no value-changed event, unlike Unity's InputField, whose text setter
		/// does.
		/// </summary>
		public string text = string.Empty;
	}

	public class Image : Component {
		public Sprite sprite;
		public Color color = Color.white;
		public Material material;
	}

	public class CanvasScaler : Component {
		public enum ScaleMode { ScaleWithScreenSize }
		public ScaleMode uiScaleMode;
		public float matchWidthOrHeight;
		public Vector2 referenceResolution;
	}

	public class HorizontalLayoutGroup : Component { }

	public class ContentSizeFitter : Component {
		public enum FitMode { PreferredSize }
		public FitMode horizontalFit;
	}
}

namespace UnityEngine.EventSystems {
	public class BaseEventData { }

	public enum EventTriggerType { PointerExit, PointerDown, PointerUp }

	public class EventTrigger : MonoBehaviour {
		public List<Entry> triggers = new List<Entry>();

		public class Entry {
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}

		public class TriggerEvent {
			List<Action<BaseEventData>> listeners = new List<Action<BaseEventData>>();
			public void AddListener(Action<BaseEventData> call) { listeners.Add(call); }
			public void Invoke(BaseEventData eventData) {
				foreach (Action<BaseEventData> call in listeners.ToArray()) call(eventData);
			}
		}
	}
}
