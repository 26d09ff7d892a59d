/*
 * Draws the minimap on a 160x160 texture, with each map cell as a 2x2 texel block. PlayerPos
 * places the player marker using anchors. ParseData writes one band of filled-cell bits from a
 * packet and uploads the texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class Minimap : MonoBehaviour {
	public static Minimap self { get; private set; }
	
	Texture2D tex;
	public Image img;
	public RectTransform player;
	
	static Color nonFilled = new Color(0, 0, 0, 0);
	static Color filledColor = new Color(0, 0, 0, 0.4f);
	
	
	void Awake(){
		self = this;
		
		
		tex = new Texture2D(160, 160, TextureFormat.ARGB32, false);
		for(int x = 0; x < 160; x++){
			for(int y = 0; y < 160; y++){
				tex.SetPixel(x, y, nonFilled);
			}
		}
		tex.Apply();
		
		img.sprite = Sprite.Create(tex, new Rect(0, 0, 160, 160), new Vector2(0.5f, 0.5f));
	}
	public void PlayerPos(Vector2 pos){
		float mapSize = BlockManager.mapSize;
		// The anchor y is flipped because game y grows downward while UI anchors grow upward.
		player.anchorMax = player.anchorMin = new Vector2(pos.x / mapSize, 1f - pos.y / mapSize);
		player.anchoredPosition = Vector2.zero;
	}
	
	public void ParseData(byte[] data){
		int band = data[1];
		
		// Each band covers 20 cell columns. For example, band 2, bit 85 gives column 41, row 79 −
		// 5 = 74, which is texels 82–83 × 148–149.
		int mapOffsetX = band*20;
		
		for(int i = 2; i < data.Length; i++){
			for(int j = 0; j < 8; j++){
				bool bit = (data[i] & (1 << j)) != 0;
				
				int bitIndex = (i-2) * 8 + j;
				
				// Bits run in columns of 80 cells, y counted downward from 79. Each cell is a 2x2
				// texel block in the 160x160 texture.
				int x = (bitIndex / 80 % 80) + mapOffsetX;
				int y = 79 - (bitIndex % 80);
				
				x *= 2;
				y *= 2;
				
				tex.SetPixel(x, y, bit ? filledColor : nonFilled);
				tex.SetPixel(x+1, y, bit ? filledColor : nonFilled);
				tex.SetPixel(x, y+1, bit ? filledColor : nonFilled);
				tex.SetPixel(x+1, y+1, bit ? filledColor : nonFilled);
			}
		}
		// Apply uploads all SetPixel changes at once.
		tex.Apply();
	}
}
