using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A yes/no question: a copy of Objects.self.dialogPrefab, closed by either of its buttons.
/// </summary>
public class Dialog : MonoBehaviour {
	public Text text;
	
	Action<bool> callback;
	
	public static void ShowDialog(string message, Action<bool> callback){
		GameObject go = Instantiate(Objects.self.dialogPrefab);
		Dialog dialog = go.GetComponent<Dialog>();
		dialog.text.text = message;
		dialog.callback = callback;
		go.SetActive(true);
	}
	
	public void Answer(bool yes){
		Destroy(gameObject);
		callback(yes);
	}
}

/// <summary>
/// A button of a Dialog; answers yes when yes is set, else no.
/// </summary>
public class DialogButton : MyUIButton {
	public Dialog dialog;
	public bool yes;
	
	public override void OnClick(){
		dialog.Answer(yes);
	}
}
