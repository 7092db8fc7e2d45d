// Stand-in for UnityEngine.Sprite: a rectangle of a texture with a pivot; a blank placeholder is 100x100 pixels at 100 pixels per unit.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		public Sprite() : this(null, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f), 100f) { }

		Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			this.texture = texture;
			this.rect = rect;
			this.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			this.pixelsPerUnit = pixelsPerUnit;
		}

		public Texture2D texture { get; }
		public Rect rect { get; }
		// In pixels from the rect's bottom left, as Unity gives it.
		public Vector2 pivot { get; }
		public float pixelsPerUnit { get; }

		// Local bounds in world units around the pivot.
		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
				Vector3 center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}

		// pivot is relative to the rect (0..1).
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite(texture, rect, pivot, pixelsPerUnit) { name = texture != null ? texture.name : "" };
		}
	}
}
