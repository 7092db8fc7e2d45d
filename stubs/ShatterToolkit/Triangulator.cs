// Stands in for the Shatter Toolkit's Triangulator: fills the polygons given by edge pairs with triangles.
// Ear clipping rather than the served Poly2Tri package: Poly2Tri throws on a point that lies on another
// edge (a closing point repeated, a polygon touching itself), which the cut shapes can hold.
using System.Collections.Generic;
using UnityEngine;

public class Triangulator
{
	const float epsilon = 1e-9f;

	readonly IList<Vector3> points;
	readonly IList<int> edges;
	readonly Vector3 normal;

	// edges holds pairs of point indices, each loop of them one polygon; normal is the side the
	// filled faces look to.
	public Triangulator(IList<Vector3> points, IList<int> edges, Vector3 normal)
	{
		this.points = points;
		this.edges = edges;
		this.normal = normal;
	}

	// newEdges: pairs of point indices of the edges the triangles add; newTriangles: triples of
	// point indices whose front faces (clockwise on screen) look to the normal's side;
	// newTriangleEdges: for each triangle its three sides as indices into the given edges
	// followed by the new ones.
	public void Fill(out int[] newEdges, out int[] newTriangles, out int[] newTriangleEdges)
	{
		Dictionary<long, int> edgeIds = new Dictionary<long, int>();
		for (int i = 0; i + 1 < edges.Count; i += 2)
			edgeIds[Key(edges[i], edges[i + 1])] = i / 2;
		List<int> addedEdges = new List<int>();
		List<int> triangles = new List<int>();
		foreach (List<int> loop in Loops())
			Clip(loop, edgeIds, addedEdges, triangles);

		List<int> triangleEdges = new List<int>(triangles.Count);
		for (int i = 0; i < triangles.Count; i += 3)
		{
			for (int side = 0; side < 3; side++)
				triangleEdges.Add(edgeIds[Key(triangles[i + side], triangles[i + (side + 1) % 3])]);
		}
		newEdges = addedEdges.ToArray();
		newTriangles = triangles.ToArray();
		newTriangleEdges = triangleEdges.ToArray();
	}

	static long Key(int a, int b)
	{
		return a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
	}

	// Follows the edge pairs from point to point into closed loops.
	List<List<int>> Loops()
	{
		Dictionary<int, List<int>> edgesFrom = new Dictionary<int, List<int>>();
		for (int i = 0; i + 1 < edges.Count; i += 2)
		{
			if (!edgesFrom.ContainsKey(edges[i]))
				edgesFrom[edges[i]] = new List<int>();
			edgesFrom[edges[i]].Add(i);
		}
		bool[] used = new bool[edges.Count / 2];
		List<List<int>> loops = new List<List<int>>();
		for (int i = 0; i + 1 < edges.Count; i += 2)
		{
			if (used[i / 2])
				continue;
			List<int> loop = new List<int>();
			int edge = i;
			while (edge >= 0)
			{
				used[edge / 2] = true;
				loop.Add(edges[edge]);
				int to = edges[edge + 1];
				edge = -1;
				if (to == edges[i])
					break;
				if (edgesFrom.ContainsKey(to))
				{
					foreach (int next in edgesFrom[to])
					{
						if (!used[next / 2])
						{
							edge = next;
							break;
						}
					}
				}
			}
			if (loop.Count >= 3)
				loops.Add(loop);
		}
		return loops;
	}

	// Ear clipping in the plane across the normal: cuts off a convex corner holding no other
	// point until three are left. Repeated, collinear and spike points go first, without a triangle.
	void Clip(List<int> ring, Dictionary<long, int> edgeIds, List<int> addedEdges, List<int> triangles)
	{
		Vector3 u = Vector3.Cross(normal, Mathf.Abs(normal.x) < 0.9f ? Vector3.right : Vector3.up).normalized;
		Vector3 v = Vector3.Cross(normal.normalized, u);
		Dictionary<int, Vector2> flat = new Dictionary<int, Vector2>();
		foreach (int index in ring)
			flat[index] = new Vector2(Vector3.Dot(points[index], u), Vector3.Dot(points[index], v));

		float area = 0f;
		for (int i = 0; i < ring.Count; i++)
			area += Cross(flat[ring[i]], flat[ring[(i + 1) % ring.Count]]);
		if (area < 0f)
			ring.Reverse();

		int at = 0;
		while (ring.Count > 3)
		{
			int clip = -1;
			for (int i = 0; i < ring.Count && clip < 0; i++)
			{
				if (Mathf.Abs(Corner(ring, i, flat)) <= epsilon)
					clip = i;
			}
			bool ear = clip < 0;
			for (int tries = 0; tries < ring.Count && clip < 0; tries++)
			{
				int i = (at + tries) % ring.Count;
				if (IsEar(ring, i, flat))
					clip = i;
			}
			// A ring that crosses itself may have no ear; its first corner goes then.
			if (clip < 0)
				clip = 0;
			int prev = ring[(clip + ring.Count - 1) % ring.Count], cur = ring[clip], next = ring[(clip + 1) % ring.Count];
			if (ear)
				triangles.AddRange(new[] { prev, cur, next });
			AddEdge(prev, next, edgeIds, addedEdges);
			ring.RemoveAt(clip);
			at = clip % ring.Count;
		}
		if (Corner(ring, 1, flat) > epsilon)
			triangles.AddRange(ring);
	}

	void AddEdge(int a, int b, Dictionary<long, int> edgeIds, List<int> addedEdges)
	{
		long key = Key(a, b);
		if (edgeIds.ContainsKey(key))
			return;
		edgeIds[key] = edges.Count / 2 + addedEdges.Count / 2;
		addedEdges.Add(a);
		addedEdges.Add(b);
	}

	static float Cross(Vector2 a, Vector2 b)
	{
		return a.x * b.y - a.y * b.x;
	}

	static float Corner(List<int> ring, int i, Dictionary<int, Vector2> flat)
	{
		Vector2 prev = flat[ring[(i + ring.Count - 1) % ring.Count]], cur = flat[ring[i]], next = flat[ring[(i + 1) % ring.Count]];
		return Cross(cur - prev, next - cur);
	}

	// A convex corner is an ear when no other point of the ring lies in its triangle; a point
	// repeating one of the triangle's corners blocks it only when an edge of its leads inside.
	static bool IsEar(List<int> ring, int i, Dictionary<int, Vector2> flat)
	{
		if (Corner(ring, i, flat) <= epsilon)
			return false;
		int n = ring.Count;
		Vector2[] corner = { flat[ring[(i + n - 1) % n]], flat[ring[i]], flat[ring[(i + 1) % n]] };
		for (int k = 0; k < n; k++)
		{
			if (k == i || k == (i + n - 1) % n || k == (i + 1) % n)
				continue;
			Vector2 p = flat[ring[k]];
			int same = System.Array.IndexOf(corner, p);
			if (same < 0)
			{
				if (Cross(corner[1] - corner[0], p - corner[0]) >= 0f && Cross(corner[2] - corner[1], p - corner[1]) >= 0f && Cross(corner[0] - corner[2], p - corner[2]) >= 0f)
					return false;
				continue;
			}
			Vector2 toNext = corner[(same + 1) % 3] - p, toPrev = corner[(same + 2) % 3] - p;
			foreach (Vector2 d in new[] { flat[ring[(k + n - 1) % n]] - p, flat[ring[(k + 1) % n]] - p })
			{
				if (Cross(toNext, d) > epsilon && Cross(d, toPrev) > epsilon)
					return false;
			}
		}
		return true;
	}
}
