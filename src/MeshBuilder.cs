using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gathers vertices, uvs and triangles and makes a Mesh of them.
/// </summary>
public class MeshBuilder
{
	public List<Vector3> vertices = new List<Vector3>();
	public List<Vector2> uvs = new List<Vector2>();
	public List<int> triangles = new List<int>();

	public void Clear()
	{
		vertices.Clear();
		uvs.Clear();
		triangles.Clear();
	}

	public Mesh CreateMesh()
	{
		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		return mesh;
	}
}
