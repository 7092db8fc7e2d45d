// Stand-in for UnityEngine.Renderer, MeshRenderer, SpriteRenderer and MeshFilter: they hold what they would draw
// (materials, sprite, colour, sorting) and give world bounds from the mesh or sprite and the transform; nothing is drawn.
namespace UnityEngine
{
	public abstract class Renderer : Component
	{
		Material[] shared = new Material[0];

		public bool enabled { get; set; } = true;
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		// The renderer's own copy of its first material, made on first use as Unity does.
		public Material material
		{
			get
			{
				if (shared.Length == 0) sharedMaterial = new Material { name = "Default-Material" };
				return Instance(0);
			}
			set
			{
				sharedMaterial = value;
				if (value != null) value.owner = this;
			}
		}

		Material Instance(int i)
		{
			if (shared[i] != null && shared[i].owner != this)
				shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)", owner = this };
			return shared[i];
		}

		// The local bounds of what is drawn; none for a renderer with nothing to draw.
		internal abstract Bounds? LocalBounds { get; }

		// World-space box around the local bounds' corners as the transform places them.
		public Bounds bounds
		{
			get
			{
				Bounds? local = LocalBounds;
				if (local == null || transform == null) return new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
				return ToWorld(transform, local.Value);
			}
		}

		internal static Bounds ToWorld(Transform t, Bounds local)
		{
			Vector3 mn = local.min, mx = local.max;
			Bounds world = new Bounds(t.TransformPoint(mn), Vector3.zero);
			for (int i = 1; i < 8; i++)
				world.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
			return world;
		}

		// Seen by a camera: enabled, active, and its bounds overlap some enabled camera's view.
		public bool isVisible
		{
			get
			{
				if (!enabled || gameObject == null || !gameObject.activeInHierarchy || LocalBounds == null) return false;
				Bounds b = bounds;
				foreach (Camera cam in Camera.allCameras)
					if (cam.isActiveAndEnabled && Sees(cam, b)) return true;
				return false;
			}
		}

		static bool Sees(Camera cam, Bounds b)
		{
			Vector3 mn = b.min, mx = b.max;
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			bool inFront = false;
			for (int i = 0; i < 8; i++)
			{
				Vector3 s = cam.WorldToScreenPoint(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z));
				if (s.z <= 0f) continue;
				inFront = true;
				x0 = Mathf.Min(x0, s.x); x1 = Mathf.Max(x1, s.x);
				y0 = Mathf.Min(y0, s.y); y1 = Mathf.Max(y1, s.y);
			}
			return inFront && x1 >= 0f && x0 <= cam.pixelWidth && y1 >= 0f && y0 <= cam.pixelHeight;
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override Bounds? LocalBounds
		{
			get
			{
				MeshFilter filter = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				return mesh != null ? mesh.bounds : (Bounds?)null;
			}
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		internal override Bounds? LocalBounds
		{
			get
			{
				if (sprite == null) return null;
				Bounds b = sprite.bounds;
				return b;
			}
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh shared;

		public Mesh sharedMesh
		{
			get { return shared; }
			set { shared = value; }
		}

		// The filter's own copy of its mesh, made on first use (a new empty mesh when there is none).
		public Mesh mesh
		{
			get
			{
				if (shared == null) shared = new Mesh { owner = this };
				else if (shared.owner != this) { shared = shared.Copy(); shared.owner = this; }
				return shared;
			}
			set { shared = value; if (value != null) value.owner = this; }
		}
	}
}
