/*
 * Spawns a one-second "+500" score popup. Create builds a square quad tinted with its own copy of
 * the hit-line material, plus a text child with a darker shadow text behind it. Update then
 * advances a timer at four units per second. It fades the text in and out, raises it, and feeds
 * the material's progress property, then destroys the object after timer 4.
 */
using UnityEngine;

public class HitLine : MonoBehaviour {
	public Material mat;
	
	float timer = 0;
	
	Transform text;
	TextMesh pointsMesh;
	TextMesh pointsShadowMesh;
	
	public static void Create(Vector2 pos, Color circleColor, ColorGroup pointsColor){
		GameObject go = new GameObject("HitLine");
		
		go.transform.localScale = Vector3.one * 3.6f;
		// Game y points down, so y is negated. z = -4 places the popup in front of objects at z =
		// 0.
		Vector3 newPos = pos;
		newPos.z = -4;
		newPos.y *= -1;
		go.transform.position = newPos;
		
		HitLine hitLine = go.AddComponent<HitLine>();
		
		GameObject pointsTextGo = new GameObject("+500");
		hitLine.text = pointsTextGo.transform;
		
		pointsTextGo.transform.parent = go.transform;
		
		TextMesh textMesh = pointsTextGo.AddComponent<TextMesh>();
		hitLine.pointsMesh = textMesh;
		textMesh.characterSize = 0.3f;
		textMesh.anchor = TextAnchor.LowerCenter;
		textMesh.fontSize = 30;
		textMesh.richText = false;
		textMesh.color = pointsColor.brighter.color;
		textMesh.text = "+500";
		
		// The copy inherits every TextMesh setting made so far, so only its colour, offset and
		// scale are changed. As a child of the text, it moves with the text as the text rises.
		GameObject shadow = Object.Instantiate(pointsTextGo);
		shadow.transform.parent = pointsTextGo.transform;
		shadow.name = "shadow";
		shadow.transform.localScale = Vector3.one;
		shadow.transform.localPosition = new Vector3(0.042f, -0.036f, 0.1f);
		TextMesh shadowMesh = shadow.GetComponent<TextMesh>();
		hitLine.pointsShadowMesh = shadowMesh;
		shadowMesh.color = pointsColor.darker.color;
		
		
		pointsTextGo.transform.localPosition = new Vector3(0, 0, 0.5f);
		
		MeshFilter meshFilter = go.AddComponent<MeshFilter>();
		meshFilter.mesh = Meshes.squareMesh;
		
		MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
		// A new Material per popup lets each one carry its own colour and progress value without
		// changing the shared hitLineMat.
		meshRenderer.material = hitLine.mat = new Material(Materials.self.hitLineMat);
		
		hitLine.mat.color = circleColor;
	}
	void Update(){
		timer += Time.deltaTime * 4;
		float t = timer;
		
		// Destroy takes effect at the end of the frame, so the rest of Update still runs once
		// more.
		if(t > 4) Destroy(this.gameObject);
		
		
		float alpha;
		// Alpha ramps 0→1 over t 0–0.5 (the first 0.125 s), holds, then falls 1→0 over t 3.5–4.
		if(t < 0.5f){
			alpha = Mathf.InverseLerp(0, 0.5f, t);
		}else if(t < 3.5f){
			alpha = 1;
		}else{
			alpha = Mathf.InverseLerp(4, 3.5f, t);
		}
		alpha = Mathf.Clamp01(alpha);
		
		float heightLerp;
		if(t < 2){
			heightLerp = Ease.Out(t / 2);
		}else{
			heightLerp = 1;
		}
		text.localPosition = new Vector3(0, heightLerp*0.5f, 0.5f);
		
		mat.SetFloat(Materials.self.progressId, t / 2);
		
		
		Color c1 = pointsMesh.color;
		Color c2 = pointsShadowMesh.color;
		
		c1.a = alpha;
		c2.a = alpha;
		
		pointsMesh.color = c1;
		pointsShadowMesh.color = c2;
	}
}
