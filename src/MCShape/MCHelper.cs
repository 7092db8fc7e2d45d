using System.Collections.Generic;
using UnityEngine;
using miraTo;

namespace MCShape
{
	// Helpers for the layer lists of MeshCreator. A cut range (start, end) is given by the kept
	// vertices on each side of the removed run, as LayerCutInfo holds them: the range is the run
	// strictly after end and strictly before start, going forward and wrapping.
	public static class MCHelper
	{
		public static void Reverse(Vector3[] vertices)
		{
			System.Array.Reverse(vertices);
		}

		public static void Indexify(List<MCVertex> vertices)
		{
			if(vertices == null) {
				return;
			}
			for(int i = 0; i < vertices.Count; i++) {
				vertices[i].index = i;
			}
		}

		public static ShapePoint[] ShapePointsFromMCVertexList(List<MCVertex> vertices, bool reverse)
		{
			int count = vertices.Count;
			ShapePoint[] points = new ShapePoint[count];
			for(int i = 0; i < count; i++) {
				Vector3 pos = vertices[reverse ? count - 1 - i : i].pos;
				points[i] = new ShapePoint(pos.x, pos.y, ShapePointType.Normal, i);
			}
			return points;
		}

		public static bool CircularContainedInRange(int index, int start, int end)
		{
			if(start < 0 || end < 0) {
				return false;
			}
			if(end < start) {
				return index > end && index < start;
			}
			return index > end || index < start;
		}

		public static int CircularIndexMove<T>(List<T> list, int start, int move)
		{
			int count = list.Count;
			return ((start + move) % count + count) % count;
		}

		public static List<MCVertex> CircularCopyRange(List<MCVertex> vertices, int start, int end)
		{
			List<MCVertex> copy = new List<MCVertex>();
			if(start < 0 || end < 0) {
				return copy;
			}
			int count = vertices.Count;
			for(int i = (end + 1) % count; i != start; i = (i + 1) % count) {
				copy.Add(vertices[i]);
			}
			return copy;
		}

		// Replaces the range by the two vertices a, b (a follows end, b comes before start).
		public static void CircularRemoveRangeAndAdd(List<MCVertex> vertices, int start, int end, MCVertex a, MCVertex b)
		{
			if(start < 0 || end < 0) {
				return;
			}
			int count = vertices.Count;
			if(end < start) {
				vertices.RemoveRange(end + 1, start - end - 1);
				vertices.Insert(end + 1, a);
				vertices.Insert(end + 2, b);
			}
			else {
				vertices.RemoveRange(end + 1, count - end - 1);
				vertices.RemoveRange(0, start);
				vertices.Add(a);
				vertices.Add(b);
			}
		}

		// Two triangles over the quad v0 v1 v2 v3 (a lower edge v0 v1, the upper one v3 v2), with
		// normals pointing into the shape as MeshCreator builds them before turning them out.
		public static void MakeQuad(out int[] triangles, out Vector3[] normals, Vector3[] vertices)
		{
			triangles = new int[] { 0, 1, 2, 0, 2, 3 };
			Vector3 normal = Vector3.Cross(vertices[3] - vertices[1], vertices[2] - vertices[0]).normalized;
			normals = new Vector3[] { normal, normal, normal, normal };
		}

		// Joins two meshlings; b's triangle indices move past a's vertices. Null meshlings and null
		// triangle arrays count as empty.
		public static Meshling AppendMeshling(Meshling a, Meshling b)
		{
			if(a == null) {
				return b;
			}
			if(b == null) {
				return a;
			}
			int offset = a.vertices.Length;
			return new Meshling(Concat(a.vertices, b.vertices), AppendTriangles(a.triangles, b.triangles, offset),
				Concat(a.normals, b.normals), AppendTriangles(a.subMeshTriangles, b.subMeshTriangles, offset));
		}

		private static Vector3[] Concat(Vector3[] a, Vector3[] b)
		{
			Vector3[] result = new Vector3[a.Length + b.Length];
			a.CopyTo(result, 0);
			b.CopyTo(result, a.Length);
			return result;
		}

		private static int[] AppendTriangles(int[] a, int[] b, int offset)
		{
			if(a == null && b == null) {
				return null;
			}
			int aLength = a == null ? 0 : a.Length;
			int bLength = b == null ? 0 : b.Length;
			int[] result = new int[aLength + bLength];
			for(int i = 0; i < aLength; i++) {
				result[i] = a[i];
			}
			for(int i = 0; i < bLength; i++) {
				result[aLength + i] = b[i] + offset;
			}
			return result;
		}

		public static T Prev<T>(this T[] array, int index)
		{
			return array[(index - 1 + array.Length) % array.Length];
		}

		public static T Next<T>(this T[] array, int index)
		{
			return array[(index + 1) % array.Length];
		}

		public static Vector3[] ConvertToVectorArray(this List<MCVertex> vertices)
		{
			Vector3[] result = new Vector3[vertices.Count];
			for(int i = 0; i < result.Length; i++) {
				result[i] = vertices[i].pos;
			}
			return result;
		}
	}
}
