using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TriangulatorTests
{
	[Fact]
	public void ConcavePolygonFillsWithNMinusTwoTrianglesCoveringItsArea()
	{
		// A "C" shape of 8 points: a 4x4 square less a 3x2 notch, area 10.
		List<Vector3> points = new List<Vector3> {
			new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(4, 1, 0), new Vector3(1, 1, 0),
			new Vector3(1, 3, 0), new Vector3(4, 3, 0), new Vector3(4, 4, 0), new Vector3(0, 4, 0) };
		List<int> edges = new List<int>();
		for (int i = 0; i < points.Count; i++) {
			edges.Add(i);
			edges.Add((i + 1) % points.Count);
		}

		int[] newEdges, triangles, triangleEdges;
		new Triangulator(points, edges, new Vector3(0, 0, -1)).Fill(out newEdges, out triangles, out triangleEdges);

		float area = 0f;
		for (int i = 0; i < triangles.Length; i += 3) {
			area += Vector3.Cross(points[triangles[i + 1]] - points[triangles[i]], points[triangles[i + 2]] - points[triangles[i]]).magnitude / 2f;
		}
		Assert.Equal(points.Count - 2, triangles.Length / 3);
		Assert.Equal(10f, area, 3);
	}
}
