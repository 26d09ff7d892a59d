/*
 * Turns touch input into turns and honks. Each finger is tracked by id. Its per-frame movement is
 * scaled to a 326-dpi reference, and a movement longer than 30 becomes a direction sent through
 * LocalPlayerMovement.SendDir. A touch that ends without ever swiping counts as a honk lasting as
 * long as the touch.
 */
using UnityEngine;
using System.Collections.Generic;


public class TouchControls : MonoBehaviour {
	Dictionary<int, MyTouch> myTouches = new Dictionary<int, MyTouch>();
	
	float maxMag;
	
	void Update(){
		List<int> touchesToRemove = new List<int>();
		foreach(Touch touch in Input.touches){
			MyTouch myTouch;
			if(myTouches.ContainsKey(touch.fingerId))
				myTouch = myTouches[touch.fingerId];
			else{
				myTouch = new MyTouch();
				myTouches[touch.fingerId] = myTouch;
				
				myTouch.startTime = Time.time;
				myTouch.startPos = myTouch.prevPos = touch.position;
				maxMag = 0;
			}
			myTouch.frames++;
			
			// Scaling keeps the swipe threshold the same physical distance on every screen. For
			// example, 40 px at 163 dpi becomes 80 reference units.
			Vector2 diff = ScaleToReferenceDpi(touch.position - myTouch.prevPos);
			
			myTouch.prevPos = touch.position;
			
			float diffAngle = Vector2.Angle(diff, Vector2.up);
			// Vector2.Angle returns only 0–180, so angles left of up are mirrored. This gives a
			// 0–360 angle clockwise from up.
			if(diff.x < 0f) diffAngle = 360-diffAngle;
			maxMag = Mathf.Max(maxMag, diff.magnitude);
			
			// The frames check skips a touch's first frame, and the angle check picks one of four
			// 90° sectors. Screen y points up, so a downward swipe, for example (0, −40), gives
			// 180 and maps to DOWN.
			if(myTouch.frames > 1 && diff.magnitude > 30){
				int dir;
				if(diffAngle < 45 || diffAngle > 315){
					dir = Player.UP;
				}else if(diffAngle < 135) {
					dir = Player.RIGHT;
				}else if(diffAngle < 225) {
					dir = Player.DOWN;
				}else{
					dir = Player.LEFT;
				}
				
				LocalPlayerMovement.SendDir(dir);
				myTouch.hasDoneSwipe = true;
			}
			
			if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled){
				if(!myTouch.hasDoneSwipe){
					float touchDuration = Time.time - myTouch.startTime;
					Honk.HonkEnd(touchDuration);
				}
				// Ended touches are collected and removed after the loop.
				touchesToRemove.Add(touch.fingerId);
			}
		}
		
		foreach(int i in touchesToRemove){
			myTouches.Remove(i);
		}
	}
	
	public static Vector2 ScaleToReferenceDpi(Vector2 x){
		return x / dpi * 326;
	}
	
	public static float dpi{
		get{
			// If the platform reports a dpi of 0, 96 is used instead.
			return Screen.dpi == 0 ? 96f : Screen.dpi;
		}
	}
	
}

public class MyTouch {
	public float startTime;
	public int frames;
	public Vector2 startPos;
	public Vector2 prevPos;
	
	public bool hasDoneSwipe;
}
