using UnityEngine;

/// <summary>
/// Easing curves on 0..1: each gives 0 at 0 and 1 at 1.
/// </summary>
public class Ease {
	public static float In(float t){
		return t * t;
	}
	public static float Out(float t){
		return 1f - (1f - t) * (1f - t);
	}
	public static float InOut(float t){
		return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
	}
}
