using UnityEngine;

namespace MCShape
{
	// A vertex of one layer of a shape mesh; edges between layers share it, index is its place in its layer.
	public class MCVertex
	{
		public Vector3 pos;
		public int index;

		public MCVertex(Vector3 pos)
		{
			this.pos = pos;
		}
	}
}
