/*
 * Drives the orthographic game camera. When the pixel size changes, Update recomputes the zoom.
 * Every frame it eases the camera toward the target given to SetTarget and adds shake offset and
 * roll from the forces queued through the static shake calls. Each shake force keeps its own timer
 * in a shared list and is dropped once that timer passes 8. Game y is negated when placed in the
 * scene, and the static calls reach the instance through self, so Awake must run before any shake
 * is queued.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Camera))]
public class CamControls : MonoBehaviour {
	public static CamControls self { get; private set; }
	
	Camera cam;
	/// <summary>
	/// Divisors for the two zoom estimates in Update: pixels of area per block and pixels along the
	/// longer side.
	/// </summary>
	private const float BLOCKS_ON_SCREEN = 1100;
	private const float MAX_ZOOM = 430;
	
	bool camPosSet;
	Vector2 camTarget;
	Vector2 camPos;
	
	List<CamShakeForce> camShakeForces = new List<CamShakeForce>();
	
	int prevWidth;
	int prevHeight;
	
	void Awake(){
		self = this;
		cam = GetComponent<Camera>();
	}
	void Update(){
		// This runs only on the first frame and on resolution changes. For 1920x1080 the
		// max-dimension zoom is 1920/430 ≈ 4.47 and the area zoom is sqrt(2073600/1100)/10 ≈ 4.34.
		// The larger one wins, giving an orthographicSize of 0.05*1080/4.47 ≈ 12.1.
		if(prevWidth != cam.pixelWidth || prevHeight != cam.pixelHeight){
			prevWidth = cam.pixelWidth;
			prevHeight = cam.pixelHeight;
			int maxScreenSize = Mathf.Max(prevWidth, prevHeight);
			
			float zoomBasedOnMaxDimention = maxScreenSize / MAX_ZOOM;
			
			int screenAreaSize = prevWidth * prevHeight;
			float blocksInArea = screenAreaSize / BLOCKS_ON_SCREEN;
			float zoomBasedOnScreenArea = Mathf.Sqrt(blocksInArea) / 10;
			
			float desiredZoom = Mathf.Max(zoomBasedOnScreenArea, zoomBasedOnMaxDimention);
			
			cam.orthographicSize = 0.05f * prevHeight / desiredZoom;
		}
		
		
		
		
		Vector2 shakeForceSum = Vector2.zero;
		float shakeRotationSum = 0;
		// The loop runs backward so that RemoveAt on the current force does not skip the next one.
		for(int i = camShakeForces.Count - 1; i >= 0; i--){
			CamShakeForce force = camShakeForces[i];
			// At three timer units per second, the push builds for about a third of a second. It
			// then decays until the timer reaches 8, about 2.7 seconds after the shake starts.
			force.timer += Time.deltaTime * 3;
			float timer = force.timer;
			
			float easeIn = 0;
			float easeOut = 0;
			if(timer < 1){
				easeIn = Ease.Out(timer);
				easeOut = Ease.InOut(timer);
			}else if(timer < 8){
				easeIn = Ease.InOut(Mathf.InverseLerp(8, 1, timer));
				easeOut = Ease.In(Mathf.InverseLerp(8, 1, timer));
			}else{
				// A removed force still passes through the lines below this frame, but both eases
				// are 0, so it adds nothing.
				camShakeForces.RemoveAt(i);
			}
			
			shakeForceSum.x += force.amount.x * easeIn;
			shakeForceSum.y += force.amount.y * easeIn;
			shakeForceSum.x += force.amount.x * Mathf.Cos(timer*8) * 0.04f * easeOut;
			shakeForceSum.y += force.amount.y * Mathf.Cos(timer*7) * 0.04f * easeOut;
						 
			if(force.doRotate) shakeRotationSum += Mathf.Cos(timer*9) * 0.3f * easeOut;
		}
		// The sum is scaled into units of 80 for Util.SmoothLimit and scaled back afterwards, so
		// the limit works relative to a magnitude of 80.
		shakeForceSum /= 80;
		shakeForceSum = Util.SmoothLimit(shakeForceSum);
		shakeForceSum *= 80;
		
		camPos = Util.LerpT(camPos, camTarget, 0.03f);
		
		Vector3 nextCamPos = camPos + shakeForceSum*0.4f;
		// Game coordinates have y growing downward, so y is negated. z = -10 keeps the camera in
		// front of the scene objects.
		nextCamPos.y *= -1;
		nextCamPos.z = -10;
		this.transform.position = nextCamPos;
		
		this.transform.rotation = Quaternion.Euler(0, 0, shakeRotationSum);
	}
	public void SetTarget(Vector2 target){
		// The first target snaps the camera into place so it does not glide in from the origin.
		if(!camPosSet){
			camPos = target;
			camPosSet = true;
		}
		camTarget = target;
	}
	public static void DoCamShake(Vector2 amount, bool doRotate = true){
		self.camShakeForces.Add(new CamShakeForce(amount, doRotate));
	}
	/// <summary>
	/// Game y points down, so DOWN gives +y and UP gives -y. Any other dir leaves a zero vector,
	/// but a force is still queued and can still roll the camera.
	/// </summary>
	public static void DoCamShakeDir(int dir, float amount = 6, bool doRotate = true){
		Vector2 shakeVector = Vector2.zero;
		switch(dir){
			case Player.RIGHT:
				shakeVector.x = amount;
				break;
				
			case Player.DOWN:
				shakeVector.y = amount;
				break;
				
			case Player.LEFT:
				shakeVector.x = -amount;
				break;
				
			case Player.UP:
				shakeVector.y = -amount;
				break;
		}
		
		CamControls.DoCamShake(shakeVector, doRotate);
	}
}

/// <summary>
/// One queued shake: a fixed push vector, whether it also rolls the camera, and the timer that
/// CamControls advances.
/// </summary>
public class CamShakeForce {
	public Vector2 amount { get; private set; }
	public bool doRotate { get; private set; }
	public float timer;
	
	public CamShakeForce(Vector2 amount, bool doRotate){
		this.amount = amount;
		this.doRotate = doRotate;
	}
}
