using UnityEngine;
using miraTo;

namespace MCShape
{
	// What cutting one layer found. The cut indices are the layer's vertices on each side of the
	// removed run (the first kept one after it, the last kept one before it); -1 when not cut.
	public class LayerCutInfo
	{
		public int cutStartIndex = -1;
		public int cutEndIndex = -1;
		public int repeatStartIndex = -1;
		public int repeatEndIndex = -1;

		public bool cutSuccess;
		public bool mainShapeTangled;
		public bool valid;
		public bool addChildIntersection1;
		public bool addChildIntersection2;

		public IntersectionPoint intersection1;
		public IntersectionPoint intersection2;

		public Vector3 actualCutPointUsed1;
		public Vector3 actualCutPointUsed2;
	}
}
