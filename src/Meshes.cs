/*
 * Builds shared 2D meshes once in Awake and stores them in static fields, so code that reads them
 * (Player.Create uses circleMesh) needs this component to have awoken first. Circles have radius
 * 0.5 around a centre vertex, with rim points placed clockwise from +y (x from sine, y from
 * cosine), and each triangle fans the centre with two neighbouring rim points.
 */
using UnityEngine;

public class Meshes : MonoBehaviour {
	public static Mesh squareMesh, hideMesh, circleMesh, halfCircleMesh;
	void Awake () {
		squareMesh = GenerateSquareMesh ();
		hideMesh = GenerateHideMesh ();
		circleMesh = GenerateCircleMesh ();
		halfCircleMesh = GenerateHalfCircleMesh ();
	}

	private static Mesh GenerateSquareMesh () {
		Mesh m = new Mesh ();
		m.vertices = new Vector3[] { new Vector3 (-0.5f, -0.5f, 0), new Vector3 (0.5f, -0.5f, 0), new Vector3 (0.5f, 0.5f, 0), new Vector3 (-0.5f, 0.5f, 0)};
		m.uv = new Vector2[] { new Vector2 (0, 0), new Vector2 (0, 1), new Vector2 (1, 1), new Vector2 (1, 0), };
		m.triangles = new int[] { 2, 1, 0,	0, 3, 2 };
		m.name = "square";
		return m;
	}
	private static Mesh GenerateHideMesh () {
		Mesh m = new Mesh ();
		m.vertices = new Vector3[] { new Vector3 (-0.5f, -0.5f, 0.5f), new Vector3 (0.5f, -0.5f, 0), new Vector3 (0.5f, 0.5f, -0.5f), new Vector3 (-0.5f, 0.5f, 0)};
		m.triangles = new int[] { 2, 1, 0,	0, 3, 2 };
		m.name = "hideMesh";
		return m;
	}
	private static Mesh GenerateCircleMesh () {
		int detail = 32;
		
		Vector3[] verticies = new Vector3[1 + detail];
	    int[] triangles = new int[detail * 3];
		
		// Setup vertices points
		verticies[0] = Vector3.zero;
		for (int i=0; i<detail; i++) {
			float phi = (Mathf.PI * 2) * ((float) i / detail);
			verticies[i+1] = new Vector3 (Mathf.Sin (phi) * 0.5f, Mathf.Cos (phi) * 0.5f, 0f);
			triangles[i*3] = 0;
			triangles[i*3+1] = i+1;
			// The last triangle closes the fan back to rim vertex 1 instead of indexing past the
			// array.
			triangles[i*3+2] = (i == detail-1 ? 1 : i+2);
		}
		
		// Setup mesh
		Mesh m = new Mesh ();
		m.vertices = verticies;
		m.triangles = triangles;
		m.name = "circle";
		return m;
    }
	private static Mesh GenerateHalfCircleMesh () {
		return GenerateCircleWithAngle (180, 12);
    }
	/// <summary>
	/// Builds an open fan of detail rim points spread from 0 to angle degrees inclusive, so it has
	/// detail-1 triangles; e.g. angle 180 and detail 12 give 13 vertices and 33 indices. detail
	/// needs to be at least 2 for the spacing division in phi to be meaningful.
	/// </summary>
	public static Mesh GenerateCircleWithAngle (float angle, int detail = 5) {
		Vector3[] verticies = new Vector3[detail+1];
	    int[] triangles = new int[3 * (detail-1)];
		
		// Setup vertices points
		verticies[0] = Vector3.zero;
		for (int i=0; i<detail; i++) {
			float phi = Mathf.PI * (angle / 180f) * ((float) i / (detail - 1));
			verticies[i+1] = new Vector3 (Mathf.Sin (phi) * 0.5f, Mathf.Cos (phi) * 0.5f, 0f);
			if (i<detail-1) {
				triangles[i*3] = 0;
				triangles[i*3+1] = i+1;
				triangles[i*3+2] = (i == detail-1 ? 1 : i+2);
			}
		}
		
		// Setup mesh
		Mesh m = new Mesh ();
		m.vertices = verticies;
		m.triangles = triangles;
		m.name = "half circle";
		return m;
    }
}
