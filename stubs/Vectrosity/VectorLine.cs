// Stands in for Vectrosity's VectorLine and LineType: a line's points and state kept on its own object, drawn nowhere.
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous }

	public class VectorLine
	{
		readonly Vector3[] points;   // the caller's array: changes to it show at the next draw
		Color color;
		float lineWidth;
		LineType lineType;
		public Material material;
		public float textureScale;
		public readonly GameObject vectorObject;
		bool autoDraw;

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
			: this(name, points, Color.white, material, width, lineType) { }

		public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType)
		{
			this.points = points;
			this.color = color;
			this.material = material;
			lineWidth = width;
			this.lineType = lineType;
			vectorObject = new GameObject(name);
		}

		public int layer
		{
			get { return vectorObject.layer; }
			set { vectorObject.layer = value; }
		}

		// The points go round a circle in the XY plane; a continuous line ends where it starts.
		public void MakeCircle(Vector3 origin, float radius)
		{
			int segments = lineType == LineType.Continuous ? points.Length - 1 : points.Length;
			for (int i = 0; i < points.Length; i++)
			{
				float a = 2f * Mathf.PI * i / segments;
				points[i] = origin + new Vector3(Mathf.Cos(a) * radius, Mathf.Sin(a) * radius, 0f);
			}
		}

		public void Draw3D() { }

		public void Draw3DAuto()
		{
			autoDraw = true;
		}
	}
}
