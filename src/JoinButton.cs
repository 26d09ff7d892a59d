/*
 * Join button handler. It saves the typed name to PlayerPrefs. If the mobile build is outdated, it
 * asks whether to open the store page. Otherwise it runs a transition that pauses, requests an ad
 * and loads the Game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class JoinButton : MyUIButton {
	
	public override void OnClick(){
		PlayerPrefs.SetString("name", LoginScreen.self.nameField.text);
		
		if(!Servers.isLatestMobileVersion){
			//Is latest version? no
			Dialog.ShowDialog("The galvaro.io app is out of date.\nYou have to download the latest\nversion in order to play the game.\nWould you like to download it now?", (bool resultYes) => {
				// The store page opens only when the player answers yes.
				if(resultYes){
					string url = "https://play.google.com/store/apps/details?id=com.Welmenia.galvaro";
					
					Application.OpenURL(url);
				}
			});
		}else{
			//Is latest version? yes
			Transition.DoTransition(() => {
				Transition.Pause();
				
				Ads.Request();
				SceneManager.LoadScene("Game");
			}, null);
		}
	}
}
