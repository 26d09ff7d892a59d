using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map's blocks: each known block is a square at (x, -y) in its skin's brighter material, or
/// the plain block material when it is empty.
/// </summary>
public class BlockManager : MonoBehaviour {
	public static BlockManager self { get; private set; }
	
	public static int mapSize;
	
	Dictionary<Vector2, GameObject> blocks = new Dictionary<Vector2, GameObject>();
	
	void Awake(){
		self = this;
	}
	
	/// <summary>
	/// From the first corner, included, to the second, left out.
	/// </summary>
	public static void FillArea(int x1, int y1, int x2, int y2, int skin, int playerId){
		for(int x = x1; x < x2; x++){
			for(int y = y1; y < y2; y++){
				self.SetBlock(x, y, skin);
			}
		}
	}
	
	/// <summary>
	/// [action, x(2), y(2), w(2), h(2), then w*h block bytes, column by column].
	/// </summary>
	public void ParseReceivedChunk(byte[] data){
		int x = Util.BytesToInt(data[1], data[2]);
		int y = Util.BytesToInt(data[3], data[4]);
		int w = Util.BytesToInt(data[5], data[6]);
		int h = Util.BytesToInt(data[7], data[8]);
		for(int i = 0; i < w; i++){
			for(int j = 0; j < h; j++){
				SetBlock(x + i, y + j, data[9 + i * h + j]);
			}
		}
	}
	
	void SetBlock(int x, int y, int skin){
		Vector2 pos = new Vector2(x, y);
		GameObject block;
		if(!blocks.TryGetValue(pos, out block)){
			block = new GameObject("block");
			block.transform.parent = transform;
			block.transform.position = new Vector3(x, -y, 0);
			block.AddComponent<MeshFilter>().mesh = Meshes.squareMesh;
			block.AddComponent<MeshRenderer>();
			blocks[pos] = block;
		}
		ColorGroup colors = Util.GetColorForBlockSkinId(skin);
		block.GetComponent<MeshRenderer>().material = colors != null ? colors.brighter : Materials.self.blockMat;
	}
	
	/// <summary>
	/// Destroys the blocks farther from pos than the camera can show.
	/// </summary>
	public static void RemoveBlocksOutsideViewport(Vector2 pos){
		Camera cam = CamControls.self.GetComponent<Camera>();
		float halfHeight = cam.orthographicSize + 1;
		float halfWidth = cam.orthographicSize * cam.pixelWidth / cam.pixelHeight + 1;
		List<Vector2> far = new List<Vector2>();
		foreach(Vector2 blockPos in self.blocks.Keys){
			if(Mathf.Abs(blockPos.x - pos.x) > halfWidth || Mathf.Abs(blockPos.y - pos.y) > halfHeight){
				far.Add(blockPos);
			}
		}
		foreach(Vector2 blockPos in far){
			Destroy(self.blocks[blockPos]);
			self.blocks.Remove(blockPos);
		}
	}
}
