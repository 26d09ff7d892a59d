/*
 * Writes "build " plus Version.version into the attached Text at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionText : MonoBehaviour {
	void Start(){
		Text text = this.GetComponent<Text>();
		text.text = "build " + Version.version;
	}
}
