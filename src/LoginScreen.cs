/*
 * Login scene controller. On start it restores the saved name, resumes the screen transition and
 * picks a status message. On the first launch or after a death it clears the message and shows an
 * ad. If the server had sent ready, it reports a lost connection. Otherwise it reports a failed
 * connection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoginScreen : MonoBehaviour {
	public static LoginScreen self { get; private set; }
	
	public Text notifiactionText;
	public InputField nameField;
	
	static bool firstStart = true;
	
	public static bool serverDidSendReady;
	
	
	void Awake(){
		self = this;
	}
	void Start(){
		string name = PlayerPrefs.GetString("name");
		if(!string.IsNullOrEmpty(name) && name.Trim().Length != 0)
			nameField.text = name;
		
		Transition.Resume();
		
		
		// These flags are static, so they survive scene reloads. Each one is cleared here so it
		// counts only once.
		if(MyDeath.closedBecauseOfDeath || firstStart){
			firstStart = false;
			MyDeath.closedBecauseOfDeath = false;
			serverDidSendReady = false;
			notifiactionText.text = string.Empty;
			
			Ads.ShowAd();
			
			return;
		}
		
		
		if(serverDidSendReady){
			serverDidSendReady = false;
			notifiactionText.text = "The connection was lost :/";
			Ads.Nvm();
			return;
		}
		
		notifiactionText.text = "Couldn't connect to the server :/";
		Ads.Nvm();
	}
	
	void Update(){
		if(Input.GetKeyDown(KeyCode.Escape)){
			Application.Quit();
		}
	}
}
