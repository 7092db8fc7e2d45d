namespace MCShape
{
	// An edge joining a vertex of a lower layer (v1) to one of the next higher layer (v2).
	// Consecutive edges span the side quads of the mesh; a quad between a clockwise and a
	// counter-clockwise cut edge is the inside face a cut opened.
	public class MCEdge
	{
		public MCVertex v1;
		public MCVertex v2;

		public CutType cutType { get; set; }

		public MCEdge(MCVertex v1, MCVertex v2, CutType cutType)
		{
			this.v1 = v1;
			this.v2 = v2;
			this.cutType = cutType;
		}

		public bool IsCutClockWise()
		{
			return (cutType & CutType.Clockwise) != 0;
		}

		public bool IsCutCounterClockWise()
		{
			return (cutType & CutType.CounterClockwise) != 0;
		}

		public static CutType CombineCutTypes(CutType a, CutType b)
		{
			return a | b;
		}

		public MCVertex GetVertex(bool isLower)
		{
			return isLower ? v1 : v2;
		}

		public MCEdge CopyWithChangedVertex(bool isLower, MCVertex vertex)
		{
			return isLower ? new MCEdge(vertex, v2, cutType) : new MCEdge(v1, vertex, cutType);
		}
	}
}
