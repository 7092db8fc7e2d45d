// Stand-in for UnityEngine.Bounds: an axis-aligned box by centre and extents.
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

		public Vector3 size
		{
			get { return extents * 2f; }
			set { extents = value * 0.5f; }
		}

		public Vector3 min => center - extents;
		public Vector3 max => center + extents;

		void SetMinMax(Vector3 min, Vector3 max)
		{
			extents = (max - min) * 0.5f;
			center = min + extents;
		}

		public void Encapsulate(Vector3 point)
		{
			Vector3 mn = min, mx = max;
			SetMinMax(new Vector3(Mathf.Min(mn.x, point.x), Mathf.Min(mn.y, point.y), Mathf.Min(mn.z, point.z)),
				new Vector3(Mathf.Max(mx.x, point.x), Mathf.Max(mx.y, point.y), Mathf.Max(mx.z, point.z)));
		}

		public override string ToString() => "Center: " + center + ", Extents: " + extents;
	}
}
