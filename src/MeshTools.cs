using UnityEngine;

/// <summary>
/// Mesh building helpers.
/// </summary>
public static class MeshTools
{
	/// <summary>
	/// Adds the quad p0-p1-p2-p3 (clockwise as seen from the front) with its uvs, as two triangles.
	/// </summary>
	public static void BuildQuad(MeshBuilder builder, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, Vector2 uv0, Vector2 uv1, Vector2 uv2, Vector2 uv3)
	{
		int index = builder.vertices.Count;
		builder.vertices.Add(p0);
		builder.vertices.Add(p1);
		builder.vertices.Add(p2);
		builder.vertices.Add(p3);
		builder.uvs.Add(uv0);
		builder.uvs.Add(uv1);
		builder.uvs.Add(uv2);
		builder.uvs.Add(uv3);
		builder.triangles.Add(index);
		builder.triangles.Add(index + 1);
		builder.triangles.Add(index + 2);
		builder.triangles.Add(index);
		builder.triangles.Add(index + 2);
		builder.triangles.Add(index + 3);
	}
}
