using UnityEngine;

/// <summary>
/// The materials of one skin: brighter and darker from the block material, line from the line
/// material in the brighter colour. Each is made on first use, once Materials has woken.
/// </summary>
public class ColorGroup {
	Color brighterColor;
	Color darkerColor;
	Material _brighter, _darker, _line;
	
	public ColorGroup(Color brighterColor, Color darkerColor){
		this.brighterColor = brighterColor;
		this.darkerColor = darkerColor;
	}
	
	public Material brighter {
		get{
			if(_brighter == null) _brighter = Make(Materials.self.blockMat, brighterColor);
			return _brighter;
		}
	}
	public Material darker {
		get{
			if(_darker == null) _darker = Make(Materials.self.blockMat, darkerColor);
			return _darker;
		}
	}
	public Material line {
		get{
			if(_line == null) _line = Make(Materials.self.lineMat, brighterColor);
			return _line;
		}
	}
	
	static Material Make(Material from, Color color){
		Material mat = new Material(from);
		mat.color = color;
		return mat;
	}
}
