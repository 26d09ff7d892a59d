/*
 * Holds shared materials and a font assigned in the inspector, and caches shader property IDs in
 * Awake. Other scripts read these through self, so this Awake must run before their use.
 */
using UnityEngine;

public class Materials : MonoBehaviour {
	public static Materials self { get; private set; }
	public Material blockMat;
	public Material lineMat;
	
	[HideInInspector]
	public int lineDarkenId;
	[HideInInspector]
	public int lineHideId;
	[HideInInspector]
	public int progressId;
	
	
	public Material transparentUnlit;
	
	
	
	public Font arial;
	
	
	public Material wallMat;
	
	public Material hitLineMat;
	public Material honkMat;
	public Material transitionTextClip;
	
	void Awake(){
		self = this;
		
		lineDarkenId = Shader.PropertyToID("_Darken");
		lineHideId = Shader.PropertyToID("_Hide");
		progressId = Shader.PropertyToID("_Progress");
	}
}
