/*
 * Edit-mode component that turns a closed outline of points into a flat filled mesh. DrawShape
 * copies the points into a list, and MakeShape builds a closed edge loop, triangulates it and
 * assigns the mesh to the MeshFilter. Init and ChangeMaterial load materials from a Resources
 * folder. Awake must have run, with a MeshFilter and a MeshRenderer on the object, before any draw
 * or material call.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class LevelEditorShape : MonoBehaviour {
	protected MeshFilter meshFilter;
	protected MeshRenderer meshRenderer;
	/// <summary>
	/// Kept across redraws and cleared instead of recreated, so a single Mesh instance serves this
	/// component.
	/// </summary>
	private Mesh shapeMesh;

	void Awake() {
		meshFilter = GetComponent<MeshFilter>();
		meshRenderer = GetComponent<MeshRenderer>();
	}

	public void Init(int sortingOrder, string materialName) {
		Material material = LoadMaterial(materialName);
		
		meshRenderer.sortingOrder = sortingOrder;
		meshRenderer.sharedMaterial = material;
	}

	public void DrawShape(Vector3[] shapePoints) {
		int length = shapePoints.Length;
		List<Vector3> points = new List<Vector3>(length);
		for(int i = 0; i < length; ++i) {
			points.Add(shapePoints[i]);
		}
		MakeShape(points);
	}

	public void DrawShape(List<LevelShapePointData> shapePoints) {
		int length = shapePoints.Count;
		List<Vector3> points = new List<Vector3>(length); 
		for(int i = 0; i < length; ++i) {
			points.Add(shapePoints[i].point);
		}
		MakeShape(points);
	}

	void MakeShape(List<Vector3> points) {
		int pointCount = points.Count;
		// Each point adds an index pair forming an edge to the next point, and the last pairs back
		// to 0; for example, 3 points give 0,1,1,2,2,0.
		List<int> indices = new List<int>(pointCount);
		for(int i = 0; i < pointCount; ++i) {
			indices.Add(i);
			if(i+1 == pointCount) {
				indices.Add(0);
			}
			else {
				indices.Add(i+1);
			}
		}

		Triangulator triangulator = new Triangulator(points, indices, new Vector3(0, 0, -1));
		
		int[] newEdges, newTriangles, newTriangleEdges;
		triangulator.Fill(out newEdges, out newTriangles, out newTriangleEdges);
		
		int vertexCount = points.Count;
		Vector3[] normals = new Vector3[vertexCount];
		for (int i = 0; i < vertexCount; ++i) {
			// Every vertex normal points along +Z.
			normals[i] = new Vector3(0, 0, 1);
		}
		
		if (shapeMesh == null) {
			shapeMesh = new Mesh();
		}
		else {
			// Clearing first drops the old triangles, so assigning a new vertex count does not
			// conflict with indices left from the previous shape.
			shapeMesh.Clear();
		}
		Mesh mesh = shapeMesh;
		mesh.vertices = points.ToArray();
		mesh.triangles = newTriangles;
		mesh.normals = normals;
		
		// The mesh is assigned as sharedMesh, so the component keeps using the single instance
		// stored in shapeMesh.
		meshFilter.sharedMesh = mesh;
	}

	protected Material LoadMaterial(string name) {
		// Loads from Resources/LevelEditor/Materials; Resources.Load returns null when no material
		// has that name.
		return Resources.Load<Material>("LevelEditor/Materials/" + name);
	}

	public void ChangeMaterial(string materialName) {
		meshRenderer.sharedMaterial = LoadMaterial(materialName);
	}
}
