// Stand-in for UnityEngine.Material: holds a colour and a main texture; a copy keeps both.
namespace UnityEngine
{
	public class Material : Object
	{
		// The renderer whose own copy this is (Renderer.material).
		internal Renderer owner;

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
		}

		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
	}
}
