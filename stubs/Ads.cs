// Stand-in for the game's ad service, which is not rebuilt here: it only prints what it would do.
using UnityEngine;

public class Ads {
	public static void Request(){
		Debug.Log("ads: request an ad");
	}
	public static void ShowAd(){
		Debug.Log("ads: show the requested ad");
	}
	public static void Nvm(){
		Debug.Log("ads: drop the requested ad");
	}
}
