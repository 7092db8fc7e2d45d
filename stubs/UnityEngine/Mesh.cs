// Stand-in for UnityEngine.Mesh: real storage of vertices, normals, uvs and submesh triangles, with bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		Vector3[] norms = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		List<int[]> subMeshes = new List<int[]> { new int[0] };
		Bounds meshBounds;
		// The filter whose own copy this is (MeshFilter.mesh).
		internal MeshFilter owner;

		public Mesh() { }

		// Copy for MeshFilter.mesh (Unity hands out an instance of the shared mesh).
		internal Mesh Copy()
		{
			Mesh m = new Mesh { name = name + " Instance" };
			m.verts = (Vector3[])verts.Clone();
			m.norms = (Vector3[])norms.Clone();
			m.uvs = (Vector2[])uvs.Clone();
			m.subMeshes = subMeshes.ConvertAll(t => (int[])t.Clone());
			m.meshBounds = meshBounds;
			return m;
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])verts.Clone(); }
			set { verts = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])norms.Clone(); }
			set { norms = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])uvs.Clone(); }
			set { uvs = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		// All submeshes' triangles together; setting them makes a single submesh.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] t in subMeshes) all.AddRange(t);
				return all.ToArray();
			}
			set
			{
				subMeshes = new List<int[]> { value != null ? (int[])value.Clone() : new int[0] };
			}
		}

		public int subMeshCount
		{
			get { return subMeshes.Count; }
			set
			{
				while (subMeshes.Count < value) subMeshes.Add(new int[0]);
				if (value >= 0 && subMeshes.Count > value) subMeshes.RemoveRange(value, subMeshes.Count - value);
			}
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh < 0 || submesh >= subMeshes.Count)
				throw new IndexOutOfRangeException("Mesh.SetTriangles: submesh " + submesh + " out of range (" + subMeshes.Count + ")");
			subMeshes = new List<int[]>(subMeshes);
			subMeshes[submesh] = triangles != null ? (int[])triangles.Clone() : new int[0];
		}

		// Empties the mesh for new data, keeping the object.
		public void Clear()
		{
			verts = new Vector3[0];
			norms = new Vector3[0];
			uvs = new Vector2[0];
			subMeshes = new List<int[]> { new int[0] };
			meshBounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		public Bounds bounds
		{
			get { return meshBounds; }
			set { meshBounds = value; }
		}

		public void RecalculateBounds()
		{
			if (verts.Length == 0) { meshBounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Bounds b = new Bounds(verts[0], Vector3.zero);
			for (int i = 1; i < verts.Length; i++) b.Encapsulate(verts[i]);
			meshBounds = b;
		}

		// Each vertex normal is the normalized sum of the face normals of the triangles that use it.
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[verts.Length];
			foreach (int[] t in subMeshes)
				for (int i = 0; i + 2 < t.Length; i += 3)
				{
					Vector3 face = Vector3.Cross(verts[t[i + 1]] - verts[t[i]], verts[t[i + 2]] - verts[t[i]]);
					n[t[i]] += face; n[t[i + 1]] += face; n[t[i + 2]] += face;
				}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			norms = n;
		}
	}
}
