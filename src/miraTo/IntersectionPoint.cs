/*
 * Value-type 2D point that also carries ox, oy, a ShapePointType and an index, with distance,
 * equality and conversion helpers; every helper reads only x and y.
 */
using UnityEngine;

namespace miraTo
{
	public struct IntersectionPoint
	{
		public float x;
		public float y;
		public float ox;
		public float oy;
		public ShapePointType type;
		public int index;

		public IntersectionPoint(float x, float y, float ox, float oy, ShapePointType type, int index)
		{
			this.x = x;
			this.y = y;
			this.ox = ox;
			this.oy = oy;
			this.type = type;
			this.index = index;
		}

		 
		public static IntersectionPoint zero
		{
			get
			{
				return new IntersectionPoint(0f, 0f, 0f, 0f, ShapePointType.Normal, -1);
			}
		}

		
		/// <summary>
		/// Compares only x and y with exact float equality and ignores ox, oy, type and index, so
		/// points with different indices can be equal.
		/// </summary>
		public static bool EqualToPoint(IntersectionPoint point1, IntersectionPoint point2)
		{
			return point1.x == point2.x && point1.y == point2.y;
		}
		
		public static float Distance(IntersectionPoint point1, IntersectionPoint point2) 
		{
			return Mathf.Sqrt(DistanceSquared(point1, point2));
		}
		
		/// <summary>
		/// Squared distance skips the square root, which is enough when distances are only
		/// compared.
		/// </summary>
		public static float DistanceSquared(IntersectionPoint point1, IntersectionPoint point2) 
		{
			float dx = point2.x - point1.x;
			float dy = point2.y - point1.y;
			
			return (dx * dx) + (dy * dy);
		}

		public override string ToString()
		{
			return "x: " + x + " y: " + y + " - ox: " + ox + " oy: " + oy + " - index: " + index + " - type: " + type;
		}
		

		public Vector2 ToVector2()
		{
			return new Vector2(x, y);
		}
	}
}
