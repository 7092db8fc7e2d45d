// Stand-in for UnityEngine's colliders (3D and 2D): shapes kept as state, with world bounds; no contacts are computed.
namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;

		internal abstract Bounds LocalBounds { get; }

		public Bounds bounds => Renderer.ToWorld(transform, LocalBounds);
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds LocalBounds => new Bounds(center, size);
	}

	public sealed class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		internal override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
	}

	public abstract class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }

		internal abstract Bounds LocalBounds { get; }

		public Bounds bounds => Renderer.ToWorld(transform, LocalBounds);
	}

	// Without a size set, the box fits the sprite of the object's SpriteRenderer (else 1 x 1), as Unity sizes it when added.
	public sealed class BoxCollider2D : Collider2D
	{
		Vector2? boxSize;

		public Vector2 size
		{
			get
			{
				if (boxSize != null) return boxSize.Value;
				SpriteRenderer sr = gameObject != null ? gameObject.GetComponent<SpriteRenderer>() : null;
				return sr != null && sr.sprite != null ? (Vector2)sr.sprite.bounds.size : Vector2.one;
			}
			set { boxSize = value; }
		}

		internal override Bounds LocalBounds => new Bounds(offset, size);
	}
}
