/*
 * Value-type 2D point carrying a ShapePointType, an index and a cut count, with rotation, distance
 * and arithmetic helpers. Every operation returns a new point that copies type, index and cut
 * unchanged and alters only x and y.
 */
using UnityEngine;

namespace miraTo
{
	public struct ShapePoint
	{
		public float x;
		public float y;
		public ShapePointType type;
		public int index;
		public int cut;
		
		public ShapePoint(float x, float y, ShapePointType type, int index, int cut = 0)
		{
			this.x = x;
			this.y = y;
			this.type = type;
			this.index = index;
			this.cut = cut;
		}



		public static ShapePoint zero
        {
			get
			{
				return new ShapePoint(0f, 0f, ShapePointType.Normal, -1, 0);
			}
		}
			
		/// <summary>
		/// Negating the angle and applying the clockwise formula gives a counterclockwise rotation
		/// about the origin by angle degrees: (1, 0) rotated by 90 becomes (0, 1), up to float
		/// rounding.
		/// </summary>
		public static ShapePoint Rotate(ShapePoint point, float angle)
		{
			float radianAngle = -angle * Mathf.Deg2Rad;
			float cos = Mathf.Cos(radianAngle);
			float sin = Mathf.Sin(radianAngle);
				
			return new ShapePoint(point.x * cos + point.y * sin, -point.x * sin + point.y * cos, point.type, point.index, point.cut);
		}
		
		public static float Distance(ShapePoint point1, ShapePoint point2)
		{
			return Mathf.Sqrt( DistanceSquared(point1, point2) );
		}
		
		public static float DistanceSquared(ShapePoint point1, ShapePoint point2) 
		{
			float dx = point2.x - point1.x;
			float dy = point2.y - point1.y;
			
			return (dx * dx) + (dy * dy);
		}
		
		/// <summary>
		/// Same squared distance, taking the second point as a Vector2 so callers need not wrap it.
		/// </summary>
		public static float DistanceSquared(ShapePoint point1, Vector2 point2) 
		{
			float dx = point2.x - point1.x;
			float dy = point2.y - point1.y;
			
			return (dx * dx) + (dy * dy);
		}

		public override string ToString()
		{
			return "x: " + x + " y: " + y + " - index: " + index + " - cut: " + cut + " - type: " + type;
		}
		

		public Vector2 ToVector2()
		{
			return new Vector2(x, y);
		}
		
		public static ShapePoint operator+(ShapePoint a, Vector2 b)
		{
			return new ShapePoint(a.x + b.x, a.y + b.y, a.type, a.index, a.cut);
		}
		
		/// <summary>
		/// Dividing by zero gives infinite or NaN coordinates rather than an exception.
		/// </summary>
		public static ShapePoint operator/(ShapePoint a, float d)
		{
			return new ShapePoint(a.x / d, a.y / d, a.type, a.index, a.cut);
		}
		
		/// <summary>
		/// Defined in both operand orders so that 2f * p and p * 2f both compile.
		/// </summary>
		public static ShapePoint operator*(float d, ShapePoint a)
		{
			return new ShapePoint(a.x * d, a.y * d, a.type, a.index, a.cut);
		}
		
		public static ShapePoint operator*(ShapePoint a, float d)
		{
			return new ShapePoint(a.x * d, a.y * d, a.type, a.index, a.cut);
		}
		
		public static ShapePoint operator-(ShapePoint a, Vector2 b)
		{
			return new ShapePoint(a.x - b.x, a.y - b.y, a.type, a.index, a.cut);
		}
		
		public static ShapePoint operator-(ShapePoint a)
		{
			return new ShapePoint(-a.x, -a.y, a.type, a.index, a.cut);
		}
	}
}
