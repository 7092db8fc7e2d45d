using System.Collections.Generic;
using UnityEngine;
using miraTo;
using Math = miraTo.Math;

/// <summary>
/// The polygon of an obstacle or iron edge: its points around the obstacle (local), the same points
/// placed on the boundary shape (shapePoints, clockwise like the shape's), and the flat mesh drawn
/// from them on the child object shape.
/// </summary>
public class ObstacleShape
{
	public ShapePoint[] localPoints;
	public ShapePoint[] shapePoints;
	public GameObject shape;

	private float originalArea;

	public float area { get { return Math.ShapeArea(localPoints); } }
	public float areaPercentage { get { return originalArea > 0f ? area / originalArea : 0f; } }

	public ObstacleShape(Transform owner, Vector3[] points, Material material)
	{
		localPoints = new ShapePoint[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			localPoints[i] = new ShapePoint(points[i].x, points[i].y, ShapePointType.Iron, i);
		}
		shapePoints = (ShapePoint[])localPoints.Clone();
		originalArea = area;
		shape = new GameObject("Shape");
		shape.layer = owner.gameObject.layer;
		shape.transform.parent = owner;
		shape.transform.localPosition = Vector3.zero;
		shape.transform.localRotation = Quaternion.identity;
		shape.AddComponent<MeshFilter>();
		shape.AddComponent<MeshRenderer>().sharedMaterial = material;
		BuildMesh();
	}

	/// <summary>
	/// Places the local points on the shape at position, turned by angle degrees.
	/// </summary>
	public void UpdatePoints(Vector3 position, float angle)
	{
		Math.UpdateShapePointsByPositionAngle(ref shapePoints, ref localPoints, position, angle);
	}

	/// <summary>
	/// The crossing of segment a-b with the polygon nearest to a.
	/// </summary>
	public bool GetSegmentIntersectionPoint(Vector2 a, Vector2 b, out IntersectionPoint intersection)
	{
		intersection = IntersectionPoint.zero;
		bool found = false;
		float nearest = float.MaxValue;
		int count = shapePoints.Length;
		IntersectionPoint point;
		for (int i = 0; i < count; i++)
		{
			if (Math.SegmentsIntersection(a, b, shapePoints[i], shapePoints[(i + 1) % count], out point))
			{
				float distance = Math.DistanceSquared(a, point.ToVector2());
				if (distance < nearest)
				{
					nearest = distance;
					intersection = point;
					found = true;
				}
			}
		}
		return found;
	}

	/// <summary>
	/// Cuts the placed polygon along a-b into two polygons (in the shape's x/y); false unless the
	/// segment crosses it from side to side.
	/// </summary>
	public bool Split(Vector2 a, Vector2 b, out ShapePoint[] first, out ShapePoint[] second)
	{
		first = second = null;
		int count = shapePoints.Length;
		List<IntersectionPoint> crossings = new List<IntersectionPoint>(4);
		IntersectionPoint point;
		for (int i = 0; i < count; i++)
		{
			if (Math.SegmentsIntersection(a, b, shapePoints[i], shapePoints[(i + 1) % count], out point, 0f))
			{
				point.index = i;
				crossings.Add(point);
			}
		}
		if (crossings.Count != 2)
		{
			return false;
		}
		IntersectionPoint c1 = crossings[0].index < crossings[1].index ? crossings[0] : crossings[1];
		IntersectionPoint c2 = crossings[0].index < crossings[1].index ? crossings[1] : crossings[0];
		List<ShapePoint> points = new List<ShapePoint>(count + 2);
		for (int i = 0; i <= c1.index; i++)
		{
			points.Add(shapePoints[i]);
		}
		points.Add(new ShapePoint(c1.x, c1.y, ShapePointType.Iron, 0));
		points.Add(new ShapePoint(c2.x, c2.y, ShapePointType.Iron, 0));
		for (int i = c2.index + 1; i < count; i++)
		{
			points.Add(shapePoints[i]);
		}
		first = Indexed(points);
		points.Clear();
		points.Add(new ShapePoint(c1.x, c1.y, ShapePointType.Iron, 0));
		for (int i = c1.index + 1; i <= c2.index; i++)
		{
			points.Add(shapePoints[i]);
		}
		points.Add(new ShapePoint(c2.x, c2.y, ShapePointType.Iron, 0));
		second = Indexed(points);
		return true;
	}

	/// <summary>
	/// Keeps only the given placed polygon (what is left after a cut).
	/// </summary>
	public void SetPoints(ShapePoint[] points, Vector3 position, float angle)
	{
		shapePoints = points;
		localPoints = new ShapePoint[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			localPoints[i] = ShapePoint.Rotate(points[i] - (Vector2)position, -angle);
		}
		BuildMesh();
	}

	private void BuildMesh()
	{
		shape.GetComponent<MeshFilter>().mesh = CreateMesh(localPoints);
	}

	public static Mesh CreateMesh(ShapePoint[] points)
	{
		Vector3[] vertices;
		int[] triangles;
		Math.Triangulate(points, out vertices, out triangles, 0f);
		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		return mesh;
	}

	private static ShapePoint[] Indexed(List<ShapePoint> points)
	{
		ShapePoint[] result = points.ToArray();
		for (int i = 0; i < result.Length; i++)
		{
			result[i].index = i;
		}
		return result;
	}
}
