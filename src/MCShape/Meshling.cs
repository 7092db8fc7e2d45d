using UnityEngine;

namespace MCShape
{
	// A piece of mesh: vertices with their normals, the triangles of the outer submesh and those of
	// the inside (cut) submesh; either triangle array may be null.
	public class Meshling
	{
		public Vector3[] vertices;
		public int[] triangles;
		public Vector3[] normals;
		public int[] subMeshTriangles;

		public Meshling(Vector3[] vertices, int[] triangles, Vector3[] normals, int[] subMeshTriangles)
		{
			this.vertices = vertices;
			this.triangles = triangles;
			this.normals = normals;
			this.subMeshTriangles = subMeshTriangles;
		}
	}
}
