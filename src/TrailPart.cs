/*
 * Draws one segment of a player's trail with four child objects: a half-circle corner and a square
 * line, each with a shadow copy. The line is stretched between startPos and endPos and turned to
 * face the end. Positions negate y and sit at z -1.5, and the coloured pieces are offset by (-0.1,
 * 0.1, -0.05) from their shadows. Trail creates parts, moves their end with SetEndPos and swaps
 * their materials.
 */
using UnityEngine;

public class TrailPart {
	
	public GameObject cornerObj;
	public GameObject lineObj;
	public GameObject cornerShadowObj;
	public GameObject lineShadowObj;
	private Trail parent;
	private float fallbackAngle;
	public Vector2 startPos {
		get;
		private set;
	}
	public Vector2 endPos {
		get;
		private set;
	}
	public int lastFallbackDir {
		get;
		private set;
	}
	
	public TrailPart(Vector2 startPos, Vector2 endPos, Trail parent, float fallbackAngle = 0, Material lineMat = null, Material shadowMat = null) {
		this.startPos = startPos;
		this.endPos = endPos;
		this.parent = parent;
		this.fallbackAngle = fallbackAngle;
		cornerObj = CreateObj("trailCorner", Meshes.halfCircleMesh, lineMat);
		Vector3 pos = startPos;
		pos.z = -1.5f;
		pos.y *= -1;
		// 0.6 matches the line thickness set in SetLineTransform.
		Vector3 scale = Vector3.one * 0.6f;
		cornerObj.transform.position = pos + new Vector3(-0.1f, 0.1f, -0.05f);
		cornerObj.transform.localScale = scale;
		cornerShadowObj = CreateObj("trailCornerShadow", Meshes.halfCircleMesh, shadowMat);
		cornerShadowObj.transform.position = pos;
		cornerShadowObj.transform.localScale = scale;
		lineObj = CreateObj("trailLine", Meshes.squareMesh, lineMat);
		lineShadowObj = CreateObj("trailLineShadow", Meshes.squareMesh, shadowMat);
		SetLineTransform();
	}

	public void Remove() { // removes this trailpart's objects
		GameObject.Destroy(cornerObj);
		GameObject.Destroy(cornerShadowObj);
		GameObject.Destroy(lineObj);
		GameObject.Destroy(lineShadowObj);
	}

	public void SetEndPos(Vector2 endPos) {
		this.endPos = endPos;
		SetLineTransform();
	}

	public void SetLineTransform() {
		Vector2 sclVector;
		float angle;
		// Vector2.Angle is unsigned (0 to 180), so the x test picks the side. For example, start
		// (0,0) and end (2,0) give 90, then 180; end (-2,0) gives 90, then 270, then 360.
		float dist = Vector2.Distance(startPos, endPos);
		if (dist > 0) {
			sclVector = new Vector2(dist, 0.6f);
			angle = Vector2.Angle(endPos - startPos, Vector2.up);
			if (startPos.x > endPos.x) angle = 360 - angle;
			angle += 90;
		} else {
			// A zero-length part has zero scale, so its line is hidden and only the corner
			// rotation matters. With at most one corner, the player's current direction sets the
			// angle; otherwise the constructor's fallbackAngle is used.
			sclVector = Vector2.zero;
			if (parent.Length <= 1) {
				Player player = parent.player;
				angle = 0;
				if (player.dir == Player.RIGHT) angle = 180;
				else if (player.dir == Player.DOWN) angle = 90;
				else if (player.dir == Player.UP) angle = -90;
			} else {
				angle = fallbackAngle;
			}
		}
		Quaternion rot = Quaternion.Euler(0, 0, angle);
		Vector2 mid = Vector2.Lerp(startPos, endPos, 0.5f);
		Vector3 pos = mid;
		pos.z = -1.5f;
		pos.y *= -1;
		lineObj.transform.position = pos + new Vector3(-0.1f, 0.1f, -0.05f);
		lineShadowObj.transform.position = pos;
		// x is the segment length and y the 0.6 thickness.
		lineObj.transform.localScale = lineShadowObj.transform.localScale = sclVector;
		lineObj.transform.rotation = lineShadowObj.transform.rotation = rot;
		cornerObj.transform.rotation = cornerShadowObj.transform.rotation = rot;
	}

	public void SetMaterials(Material lineMat, Material shadowMat) {
		cornerObj.GetComponent<MeshRenderer>().material = lineMat;
		lineObj.GetComponent<MeshRenderer>().material = lineMat;
		cornerShadowObj.GetComponent<MeshRenderer>().material = shadowMat;
		lineShadowObj.GetComponent<MeshRenderer>().material = shadowMat;
	}

	// private functions

	GameObject CreateObj(string name, Mesh mesh = null, Material material = null) { // Creates and returns a GameObject
		GameObject obj = new GameObject(name);
		// Parenting to the Trail's transform keeps every piece under that object.
		obj.transform.parent = parent.transform;
		MeshRenderer meshRenderer = obj.AddComponent<MeshRenderer>();
		meshRenderer.material = material;
		MeshFilter meshFilter = obj.AddComponent<MeshFilter>();
		meshFilter.mesh = mesh;
		return obj;
	}
	
}
