using UnityEngine;

/// <summary>
/// Draws a ring from startAngle to endAngle (degrees, clockwise from the top) on the object's
/// MeshFilter, rebuilt whenever the angles change.
/// </summary>
public class BuildCircleMesh : MonoBehaviour
{
	public float startAngle;
	public float endAngle = 360f;
	public float radius = 0.5f;
	public float innerRadius = 0.4f;
	public float degreesPerSegment = 6f;

	private MeshFilter meshFilter;
	private MeshBuilder builder = new MeshBuilder();
	private Mesh mesh;
	private float builtStartAngle = float.NaN;
	private float builtEndAngle = float.NaN;

	private void Awake()
	{
		meshFilter = GetComponent<MeshFilter>();
	}

	private void LateUpdate()
	{
		if (startAngle != builtStartAngle || endAngle != builtEndAngle)
		{
			Build();
		}
	}

	private void Build()
	{
		builtStartAngle = startAngle;
		builtEndAngle = endAngle;
		builder.Clear();
		float sweep = endAngle - startAngle;
		int segments = Mathf.Max(1, Mathf.FloorToInt(Mathf.Abs(sweep) / degreesPerSegment) + 1);
		for (int i = 0; i < segments && sweep > 0f; i++)
		{
			float a1 = startAngle + sweep * i / segments;
			float a2 = startAngle + sweep * (i + 1) / segments;
			float t1 = (float)i / segments;
			float t2 = (float)(i + 1) / segments;
			MeshTools.BuildQuad(builder, Point(a1, innerRadius), Point(a1, radius), Point(a2, radius), Point(a2, innerRadius),
				new Vector2(t1, 0f), new Vector2(t1, 1f), new Vector2(t2, 1f), new Vector2(t2, 0f));
		}
		if (mesh != null)
			Destroy(mesh);
		mesh = builder.CreateMesh();
		meshFilter.mesh = mesh;
	}

	private static Vector3 Point(float angle, float distance)
	{
		float rad = angle * Mathf.Deg2Rad;
		return new Vector3(Mathf.Sin(rad) * distance, Mathf.Cos(rad) * distance, 0f);
	}
}
