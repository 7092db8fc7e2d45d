// Stands in for iTween's path helpers: a point on a Catmull-Rom path, and paths and lines drawn as gizmos.
using UnityEngine;

public static class iTween
{
	const int DrawStepsPerPoint = 20;

	// percent runs 0..1 along the whole path; the curve passes through every point.
	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		if (path.Length == 1)
			return path[0];
		Vector3[] c = ControlPoints(path);
		int sections = c.Length - 3;
		percent = Mathf.Clamp01(percent);
		int i = Mathf.Min(Mathf.FloorToInt(percent * sections), sections - 1);
		float u = percent * sections - i;
		Vector3 a = c[i], b = c[i + 1], d = c[i + 2], e = c[i + 3];
		return .5f * ((-a + 3f * b - 3f * d + e) * (u * u * u)
			+ (2f * a - 5f * b + 4f * d - e) * (u * u)
			+ (-a + d) * u
			+ 2f * b);
	}

	public static void DrawPath(Vector3[] path, Color color)
	{
		if (path.Length < 2)
			return;
		Gizmos.color = color;
		int steps = path.Length * DrawStepsPerPoint;
		Vector3 prev = PointOnPath(path, 0f);
		for (int i = 1; i <= steps; i++)
		{
			Vector3 p = PointOnPath(path, (float)i / steps);
			Gizmos.DrawLine(prev, p);
			prev = p;
		}
	}

	public static void DrawLine(Vector3[] line, Color color)
	{
		Gizmos.color = color;
		for (int i = 1; i < line.Length; i++)
			Gizmos.DrawLine(line[i - 1], line[i]);
	}

	// The path with one more point at each end: a closed path wraps round, an open one runs on straight.
	static Vector3[] ControlPoints(Vector3[] path)
	{
		int n = path.Length;
		Vector3[] c = new Vector3[n + 2];
		System.Array.Copy(path, 0, c, 1, n);
		if (path[0] == path[n - 1] && n > 2)
		{
			c[0] = path[n - 2];
			c[n + 1] = path[1];
		}
		else
		{
			c[0] = path[0] + (path[0] - path[1]);
			c[n + 1] = path[n - 1] + (path[n - 1] - path[n - 2]);
		}
		return c;
	}
}
