/*
 * Handles leaving the game after a death. A coroutine waits one second, then returns to the Login
 * scene. If SkipDeathTransition was called during that second, it uses a plain transition.
 * Otherwise it shows "GAME OVER" and closes the socket.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class MyDeath : MonoBehaviour {
	public static bool closedBecauseOfDeath;
	
	public static MyDeath self { get; private set; }
	
	public static bool allowSkipDeathTransition;
	bool doSkipTransition;
	
	void Awake(){
		self = this;
	}
	
	public static void StartDeathTransitionTimeout(){
		self.StartCoroutine(self.DeathTransitionTimeout());
	}
	IEnumerator DeathTransitionTimeout(){
		yield return new WaitForSeconds(1f);
		
		
		
		if(doSkipTransition){
			Transition.DoTransition(() => {
				Transition.Pause();
				SceneManager.LoadScene("Login");
			}, null);
		}else{
			// The scene load and the socket close run in the second callback here, while the skip
			// path uses the first callback.
			Transition.DoTransition("GAME OVER", null, () => {
				Transition.Pause();
				Socket.Close();
				SceneManager.LoadScene("Login");
			});
		}
	}
	
	public static void SkipDeathTransition(){
		self.doSkipTransition = true;
	}
	
}
