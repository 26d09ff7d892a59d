/*
 * Gives a UI Image a pressed look and a click callback: pointer down swaps in pressedSprite and
 * moves the first child's label, pointer up restores both and calls OnClick, and pointer exit
 * restores them without calling OnClick.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MyUIButton : MonoBehaviour {
	
	private RectTransform text;
	private Image image;
	
	public Sprite normalSprite;
	public Sprite pressedSprite;
	
	private bool pressed;
	
	private Vector2 textStartPos;
	
	void Awake () {
		// Expects child 0 to carry a RectTransform holding the label.
		text = transform.GetChild (0).GetComponent <RectTransform> ();
		image = GetComponent <Image> ();

		textStartPos = text.anchoredPosition;

		EventTrigger trigger = gameObject.AddComponent <EventTrigger> ();
		
		EventTrigger.Entry downEntry = new EventTrigger.Entry ();
		downEntry.eventID = EventTriggerType.PointerDown;
		downEntry.callback.AddListener ((eventData) => {
			Down();
		});
		trigger.triggers.Add (downEntry);
		
		EventTrigger.Entry upEntry = new EventTrigger.Entry ();
		upEntry.eventID = EventTriggerType.PointerUp;
		upEntry.callback.AddListener ((eventData) => {
			Up();
		});
		trigger.triggers.Add (upEntry);
		
		EventTrigger.Entry exitEntry = new EventTrigger.Entry ();
		exitEntry.eventID = EventTriggerType.PointerExit;
		exitEntry.callback.AddListener ((eventData) => {
			Out();
		});
		trigger.triggers.Add (exitEntry);
	}

	public void Down () {
		// Mirrors the label's start offset, e.g. (0, 4) becomes (0, -4).
		text.anchoredPosition = textStartPos * -1f;
		image.sprite = pressedSprite;
		pressed = true;
	}
	public void Up () {
		Reset(true);
	}
	public void Out () {
		Reset(false);
	}
	
	private void Reset (bool doAction) {
		text.anchoredPosition = textStartPos;
		image.sprite = normalSprite;
		// pressed is cleared after this check, so OnClick fires only for an up that follows a down
		// with no exit in between.
		if (doAction && pressed) {
			OnClick();
		}
		pressed = false;
	}

	public virtual void OnClick () {
		
	}
}
