/// <summary>
/// Triangulation contract that returns new edge, triangle and triangle-edge index arrays through
/// out parameters.
/// </summary>
public interface ITriangulator {
	void Fill(out int[] newEdges, out int[] newTriangles, out int[] newTriangleEdges);
}
