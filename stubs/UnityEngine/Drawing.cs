// Stand-in for the Unity engine's drawing types: they hold the values set on them and draw nothing.
using System.Collections.Generic;

namespace UnityEngine {
	public class Shader : Object {
		static Dictionary<string, int> ids = new Dictionary<string, int>();
		public static int PropertyToID(string name) {
			int id;
			if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1;
			return id;
		}
	}

	public class Material : Object {
		public Color color = Color.white;
		Dictionary<int, float> floats = new Dictionary<int, float>();

		public Material() { }
		public Material(Material source) {
			name = source.name;
			color = source.color;
			floats = new Dictionary<int, float>(source.floats);
		}
		public void SetFloat(int nameID, float value) { floats[nameID] = value; }
	}

	public class Mesh : Object {
		public Vector3[] vertices;
		public Vector2[] uv;
		public int[] triangles;
	}

	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public class MeshRenderer : Component {
		/// <summary>
		/// A plain field that gives back the very material assigned, unlike Unity, where reading
		/// material makes a copy for this renderer.
		/// </summary>
		public Material material;
	}

	public class Font : Object { }

	public enum TextAnchor { LowerCenter, MiddleCenter }

	public class TextMesh : Component {
		public string text;
		public Color color = Color.white;
		public float characterSize = 1;
		public TextAnchor anchor;
		public int fontSize;
		public bool richText = true;
	}

	public enum TextureFormat { ARGB32 }

	/// <summary>
	/// A pixel outside the texture wraps around, as in the engine's default repeat mode.
	/// </summary>
	public class Texture2D : Object {
		int width;
		int height;
		Color[] pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipChain) {
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}
		int Index(int x, int y) { return ((y % height + height) % height) * width + (x % width + width) % width; }
		public void SetPixel(int x, int y, Color color) { pixels[Index(x, y)] = color; }
		public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
		public void Apply() { }
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		/// <summary>
		/// Rect and pivot are ignored here, while Unity takes the sprite's area and pivot from
		/// them.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
	}

	public class Camera : Component {
		public float orthographicSize = 5;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
	}

	public enum RenderMode { ScreenSpaceOverlay }

	public class Canvas : Component {
		public RenderMode renderMode;
		public int sortingOrder;
	}
}
