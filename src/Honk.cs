/*
 * Handles the honk action. HonkStart and HonkEnd time how long the honk key is held and convert
 * the duration to a 0–255 value. HonkEnd sends that value to the server and starts the local
 * player's honk. A cooldown stored in static state blocks new honks until the previous one's
 * duration has passed. Create builds the visual: a quad under the player that grows and fades out
 * over maxTime.
 */
using UnityEngine;

public class Honk : MonoBehaviour {
	static float honkStartTime;
	static float lastHonkTime;
	
	float timer;
	float maxTime;
	
	Material mat;
	
	public static GameObject Create(GameObject player, float time, Color color){
		GameObject go = new GameObject("Honk");
		go.transform.parent = player.transform;
		go.transform.localPosition = Vector3.back * 2.5f;
		go.transform.localScale = Vector3.zero;
		
		
		Honk honk = go.AddComponent<Honk>();
		honk.maxTime = time;
		
		
		MeshFilter meshFilter = go.AddComponent<MeshFilter>();
		meshFilter.mesh = Meshes.squareMesh;
		
		MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
		meshRenderer.material = new Material(Materials.self.honkMat);
		meshRenderer.material.color = color;
		honk.mat = meshRenderer.material;
		
		return go;
	}
	public static void HonkStart(){
		honkStartTime = Time.time;
	}
	public static void HonkEnd(float forceTime = -1){
		float t = Time.time;
		// Honks are ignored until the cooldown ends. For example, a 0.5 s hold sets lastHonkTime
		// to now + 0.5, and 127 is sent.
		if(t > lastHonkTime){
			float time;
			if(forceTime > 0) time = forceTime;
			else time = t - honkStartTime;
			
			time = Mathf.Clamp01(time);
			lastHonkTime = t + time;
			time *= 255;
			time = Mathf.Floor(time);
			
			Socket.Send(Socket.SendAction.HONK, new SendDataItem((int)time, 1));
			// The local honk lasts at least 70, even for a very short tap.
			LocalPlayerMovement.myPlayer.DoHonk(Mathf.Max(70, time));
		}
	}
	
	void Update(){
		// The timer counts 255 per second, the same units as the 0–255 value from HonkEnd, so
		// maxTime = 255 lasts one second.
		timer += Time.deltaTime * 255;
		if(timer > maxTime) Destroy(this.gameObject);
		
		Color c = mat.color;
		c.a = Mathf.Clamp01(Mathf.InverseLerp(maxTime, 0, timer));
		mat.color = c;
		
		this.transform.localScale = Vector3.one * (1.2f + timer*0.02f);
	}
}
