using UnityEngine;
using System.Collections.Generic;

namespace miraTo
{
	public static class Math
	{
		public const float PI_X2 = Mathf.PI * 2;
		
		#region Polygon Functions
		
		public static bool PointInPolygon(Vector2 point, ShapePoint[] points)
		{
			float angle = 0;
			Vector2 v1 = Vector2.zero;
			Vector2 v2 = Vector2.zero;
			
			ShapePoint p1, p2;
			int pc = points.Length;
			for (int i=0; i<pc; i++)
			{
				p1 = points[i];
				p2 = points[(i + 1)%pc];
				v1.x = p1.x - point.x;
				v1.y = p1.y - point.y;
				v2.x = p2.x - point.x;
				v2.y = p2.y - point.y;
				angle += Angle2D(v1.x,v1.y,v2.x,v2.y);
			}
			
			if (Mathf.Abs(angle) < Mathf.PI)
				return false;
			return true;
		}
		
		public static Vector2 GetShapeCenter(ShapePoint[] points)
		{
			Vector2 center = Vector2.zero;
			foreach (ShapePoint p in points)
			{
				center.x += p.x;
				center.y += p.y;
			}
			center.x /= points.Length;
			center.y /= points.Length;
			return center;
		}
		
		public static float Angle2D(float x1, float y1, float x2, float y2)
		{
			float angle1 = Mathf.Atan2(y1, x1);
			float angle2 = Mathf.Atan2(y2, x2);
			float result = angle2 - angle1 ;
			while (result > Mathf.PI)
				result -= PI_X2;
			while (result < -Mathf.PI)
				result += PI_X2;
			return result * 57.29578f;
		}
		
		public static float AngleBetweenTwoLines(Vector3 point1, Vector3 point2, Vector3 point3)
		{
			Vector3 v1 = point1 - point2;
			Vector3 v2 = point3 - point2;
			float angle1 = Vector3.Dot(v1, v2) / (v1.magnitude * v2.magnitude);
			float angle2 = Mathf.Acos(angle1) * 57.29578f;
			if (Vector3.Cross(v1, v2).z <= 0)
				angle2 = 360 - angle2;
			
			return angle2;
		}
		
		public static void UpdateShapePointsByPositionAngle(ref ShapePoint[] points,ref ShapePoint[] refPoints, Vector3 position, float angle)
		{
			for (int i=0; i<refPoints.Length; i++)
			{
				points[i] = ShapePoint.Rotate(refPoints[i], angle) + (Vector2)position;
			}
		}
		
    	public static bool SegmentsIntersection(Vector2 point1, Vector2 point2, ShapePoint shapePoint1, ShapePoint shapePoint2, out IntersectionPoint intersection, float minDistance = 0.1f)
    	{
        	float ax, ay, by, d, f;
        	intersection = IntersectionPoint.zero;
        	
        	Vector2 v1 = point1;
        	Vector2 v2 = point2;
        	Vector2 v3 = new Vector2(shapePoint1.x, shapePoint1.y);
        	Vector2 v4 = new Vector2(shapePoint2.x, shapePoint2.y);
        
        	// Test for exceptions
        	if((v1.x == v2.x && v1.y == v2.y) || (v3.x == v4.x && v3.y == v4.y)) return false;
        	if((v1.x == v3.x && v1.y == v3.y) || (v2.x == v3.x && v2.y == v3.y) ||
           		(v1.x == v4.x && v1.y == v4.y) || (v2.x == v4.x && v2.y == v4.y)) return false;
        
        	// Translate the system so that point A is on the origin.
        	v2.x -= v1.x; v2.y -= v1.y;
        	v3.x -= v1.x; v3.y -= v1.y;
        	v4.x -= v1.x; v4.y -= v1.y;
        	
        	// Rotate the system so that point B is on the positive X axis.
        	ax = Mathf.Sqrt(v2.x*v2.x + v2.y*v2.y); // distance between AB
        	ay = v2.x/ax;	// cos
        	by = v2.y/ax;	// sin
        	
        	d = v3.x*ay + v3.y*by;
        	v3.y = v3.y*ay - v3.x*by;
        	v3.x = d;
        	
        	d = v4.x*ay + v4.y*by;
        	v4.y = v4.y*ay - v4.x*by;
        	v4.x = d;
        
        	// Fail if segment C-D doesn't cross line A-B.
        	if((v3.y<0 && v4.y<0) || (v3.y>=0 && v4.y>=0)) return false;
        	
        	// Solve for x intersection of line A-B and C-D
        	f = v4.x+(v3.x-v4.x)*v4.y/(v4.y-v3.y);
        	
        	// Fail if the segments don't cross.
        	if(f<0 || f>ax) return false;
        	
        	// Finally, rotate and translate back.
        	intersection.x = v1.x + f*ay;
        	intersection.y = v1.y + f*by;
        	intersection.ox = shapePoint1.x;
        	intersection.oy = shapePoint1.y;
        	intersection.index = shapePoint1.index;
        	intersection.type = shapePoint1.type;
        	
        	float minDistSqr = minDistance * minDistance;
        	// check if intersection too close to shape point
        	if (shapePoint1.cut == 0 && DistanceSquared(intersection, shapePoint1) < minDistSqr)
        	{
           		Vector2 n = Vector2.MoveTowards(shapePoint1.ToVector2(), shapePoint2.ToVector2(), minDistance);
        		intersection.x = n.x;
        		intersection.y = n.y;
        		
        	}
        	else if (shapePoint2.cut == 0 && DistanceSquared(intersection, shapePoint2) < minDistSqr)
        	{
           		Vector2 n = Vector2.MoveTowards(shapePoint2.ToVector2(), shapePoint1.ToVector2(), minDistance);
        		intersection.x = n.x;
        		intersection.y = n.y;
        	}
        	return true;
    	}
    	
    	public static bool SegmentsIntersection(Vector2 point1, Vector2 point2, Vector2 point3, Vector2 point4, out Vector2 intersectionPoint)
    	{
        	float ax, ay, by, d, f;
        	intersectionPoint = Vector2.zero;
        	
        	// Test for exceptions
        	if((point1.x == point2.x && point1.y == point2.y) || (point3.x == point4.x && point3.y == point4.y)) return false;
        	if((point1.x == point3.x && point1.y == point3.y) || (point2.x == point3.x && point2.y == point3.y) ||
           		(point1.x == point4.x && point1.y == point4.y) || (point2.x == point4.x && point2.y == point4.y)) return false;
        
        	// Translate the system so that point A is on the origin.
        	point2.x -= point1.x; point2.y -= point1.y;
        	point3.x -= point1.x; point3.y -= point1.y;
        	point4.x -= point1.x; point4.y -= point1.y;
        	
        	// Rotate the system so that point B is on the positive X axis.
        	ax = Mathf.Sqrt(point2.x*point2.x + point2.y*point2.y); // distance between AB
        	ay = point2.x/ax;	// cos
        	by = point2.y/ax;	// sin
        	
        	d = point3.x*ay + point3.y*by;
        	point3.y = point3.y*ay - point3.x*by;
        	point3.x = d;
        	
        	d = point4.x*ay + point4.y*by;
        	point4.y = point4.y*ay - point4.x*by;
        	point4.x = d;
        
        	// Fail if segment C-D doesn't cross line A-B.
        	if((point3.y<0 && point4.y<0) || (point3.y>=0 && point4.y>=0)) return false;
        	
        	// Solve for x intersection of line A-B and C-D
        	f = point4.x+(point3.x-point4.x)*point4.y/(point4.y-point3.y);
        	
        	// Fail if the segments don't cross.
        	if(f<0 || f>ax) return false;
        	
        	// Finally, rotate and translate back.
        	intersectionPoint.x = point1.x + f*ay;
        	intersectionPoint.y = point1.y + f*by;
        	
        	return true;
    	}
    	
    	public static float DistanceSquared(IntersectionPoint point1, ShapePoint point2)
		{
			float sx = point2.x - point1.x;
			float sy = point2.y - point1.y;
			return sx * sx + sy * sy;
		}
    	
    	public static float ShapeArea(ShapePoint[] points)
    	{
			ShapePoint P1, P2;
        	float area = 0f;
        	int pc = points.Length;

        	for (int i=0; i<pc; i++)
        	{
	            P1 = points[i];
	            P2 = points[(i + 1) % pc];
	            area += P1.x * P2.y - P2.x * P1.y;
        	}
        	return Mathf.Abs(area) / 2;
    	}
    	
    	public static Rect GetBound(ShapePoint[] points)
        {
			Rect r = new Rect(0,0,0,0);
			if (points.Length > 0)
			{
				ShapePoint p = points[0];
		        float minX = p.x;
		        float maxX = p.x;
		   	 	float minY = p.y;
		        float maxY = p.y;
		        for (int i = 1; i < points.Length; i++)
		        {
		            p = points[i];
		            minX = Mathf.Min(minX, p.x);
		            maxX = Mathf.Max(maxX, p.x);
		            minY = Mathf.Min(minY, p.y);
		            maxY = Mathf.Max(maxY, p.y);
		        }
		        r.x = minX;
		        r.y = minY;
		        r.width = maxX - minX;
		        r.height = maxY - minY;
			}
			return r;
    	}
		#endregion
		
		#region Circle Functions

        public static bool CircleCollidesSegment(Vector2 circlePoint, float circleRadius, Vector2 segmentPoint1, Vector2 segmentPoint2)
        {
			Vector2 intersection = NearestPoint(segmentPoint1, segmentPoint2, circlePoint);
		 	float radiusSqr = circleRadius * circleRadius;	
		 	
			// first check if closest point is on the segment
			if(Between3f(intersection.x, segmentPoint1.x, segmentPoint2.x) 
		   		&& Between3f(intersection.y, segmentPoint1.y, segmentPoint2.y) 
		   		&& DistanceSquared(intersection, circlePoint) <= radiusSqr)
       			return true;
    		
    		// second check if circle is near any of the edges   		
			return DistanceSquared(circlePoint, segmentPoint1) <= radiusSqr || DistanceSquared(circlePoint, segmentPoint2) <= radiusSqr;
		}
		
		public static bool CircleCollidesSegment(Vector2 circlePoint, float circleRadius, Vector2 segmentPoint1, Vector2 segmentPoint2, out Vector2 intersection)
        {
			intersection = NearestPoint(segmentPoint1, segmentPoint2, circlePoint);
		 	float radiusSqr = circleRadius * circleRadius;	
		 	
			// first check if closest point is on the segment
			if(Between3f(intersection.x, segmentPoint1.x, segmentPoint2.x) 
		   		&& Between3f(intersection.y, segmentPoint1.y, segmentPoint2.y) 
		   		&& DistanceSquared(intersection, circlePoint) <= radiusSqr)
       			return true;

    		// second check if circle is near p1
    		if (DistanceSquared(circlePoint, segmentPoint1) <= radiusSqr)
    		{
    			intersection = segmentPoint1;
    			return true;
    		}
    		
    		// third check if circle is near p2
    		if (DistanceSquared(circlePoint, segmentPoint2) <= radiusSqr)
    		{
    			intersection = segmentPoint2;
    			return true;
    		}
 
    		return false;
		}
		
		public static bool CircleCollidesSegments(ShapePoint[] points, Vector2 circlePoint, float circleRadius)
		{
			ShapePoint p1, p2;
			int pc = points.Length;
			for (int i = 0; i < pc; i ++)
			{	
				p1 = points[i];
				p2 = points[(i+1)%pc];
				Vector2 intersection = NearestPoint(p1, p2, circlePoint);
		 		float radiusSqr = circleRadius * circleRadius;	
		 	
				// first check if closest point is on the segment
				if(Between3f(intersection.x, p1.x, p2.x) 
		   			&& Between3f(intersection.y, p1.y, p2.y) 
		   			&& DistanceSquared(intersection, circlePoint) <= radiusSqr)
       				return true;
    		
    			// second check if circle is near any of the edges   		
				if (ShapePoint.DistanceSquared(p1, circlePoint) <= radiusSqr
						|| ShapePoint.DistanceSquared(p2, circlePoint) <= radiusSqr)
       				return true;
			}
			return false;
		}
			
		public static bool CircleSegmentIntersectionVector(ShapePoint[] points, bool concav, Vector2 center, float radius, ref float distanceSqr, ref Vector2 intersectionVector)
		{
	    	ShapePoint point1, point2;
	    	Vector2 nearestPoint;
	    	float dist, dx, dy;
	    	float radSqr = radius*radius;
			int pc = points.Length;
			bool intersection = false;
	    	for (int i=0; i< pc; i++)
	    	{
	        	point1 = points[i];
	        	point2 = points[(i+1)%pc];
	        	nearestPoint = Math.NearestPoint(point1, point2, center);
				
				if(Between3f(nearestPoint.x, point1.x, point2.x) 
		   			&& Between3f(nearestPoint.y, point1.y, point2.y))
				{
					// get distance from center circle to nearest point
					dist = Math.DistanceSquared(center, nearestPoint);
				   	if (dist < radSqr)
				   	{
				   		if (dist < distanceSqr || (intersectionVector.x == 0 && intersectionVector.y == 0))
				     	{
							dx = point2.x - point1.x;
				            dy = point2.y - point1.y;
				            if (concav)
				            {
				            	dx = -dx;
				            	dy = -dy;
				            }
				            
				            distanceSqr = dist;
    						float distSqrt = ShapePoint.Distance (point1, point2);
				            intersectionVector.x = (center.x + radius*dy/distSqrt) - nearestPoint.x;
				            intersectionVector.y = (center.y - radius*dx/distSqrt) - nearestPoint.y;
				            intersection = true;
				         }
				     }
				}
				else
				{
				 	dist = ShapePoint.DistanceSquared(point1, center);
				  	if (dist < radSqr)
				   	{
				        if (dist < distanceSqr || (intersectionVector.x == 0 && intersectionVector.y == 0))
				     	{
				            dx = point1.x - center.x;
				            dy = point1.y - center.y;
				            distanceSqr = dist;
				            float distSqrt = Mathf.Sqrt(distanceSqr);
				            intersectionVector.x = (center.x + radius*dx/distSqrt) - point1.x;
				            intersectionVector.y = (center.y + radius*dy/distSqrt) - point1.y;
				            intersection = true;
				        }
				   }
				}
			}
			return intersection;
	    }
		#endregion
		
		#region Misc Functions
		
		// perpendicular vector
		public static Vector2 GetVectorPerpendicular(Vector2 vector)
		{
	    	return new Vector2(-vector.y, vector.x);
		}
		
		public static Vector2 ReflectVector(Vector2 main, Vector2 other)
		{
	    	Vector2 nearest = NearestPoint(Vector2.zero, other, main);
	    	return new Vector2(2.0f*nearest.x-main.x, 2.0f*nearest.y-main.y);
		}

		public static Vector3 RotateVector(Vector3 vector, float angle)
		{
			float a = -angle * 0.0174532924F;
			float c = Mathf.Cos(a);
			float s = Mathf.Sin(a);
			return new Vector3(vector.x*c + vector.y*s, -vector.x*s + vector.y*c, vector.z);
		}
		
		public static Vector2 RotateVector(Vector2 vector, float angle)
		{
			float a = -angle * 0.0174532924F;
			float c = Mathf.Cos(a);
			float s = Mathf.Sin(a);
			return new Vector2(vector.x*c + vector.y*s, -vector.x*s + vector.y*c);
		}
		
		// extremly fast algorithm to get distance between two points (it doesn't use square root)
		public static float DistanceSquared(Vector2 point1, Vector2 point2)
		{
			float sx = point2.x - point1.x;
			float sy = point2.y - point1.y;
			return sx * sx + sy * sy;
		}
		
		public static Vector2 NearestPoint(ShapePoint point1, ShapePoint point2, Vector2 otherPoint)
		{
			float sx = point2.x - point1.x;
			float sy = point2.y - point1.y;
			if (Mathf.Abs(sx) < 1e-05f)
				return new Vector2(point1.x, otherPoint.y);
			if (Mathf.Abs(sy) < 1e-05f)
				return new Vector2(otherPoint.x, point1.y);
				
			float m = sy / sx;
			float t = -point1.y + m * point1.x + otherPoint.y + otherPoint.x / m;
			t /= m + 1 / m;
			return new Vector2(t, m * t + point1.y - m * point1.x);
		}
		
		public static Vector2 NearestPoint(Vector2 point1, Vector2 point2, Vector2 otherPoint)
		{
			float sx = point2.x - point1.x;
			float sy = point2.y - point1.y;
			if (Mathf.Abs(sx) < 1e-05f)
				return new Vector2(point1.x, otherPoint.y);
			if (Mathf.Abs(sy) < 1e-05f)
				return new Vector2(otherPoint.x, point1.y);
				
			float m = sy / sx;
			float t = -point1.y + m * point1.x + otherPoint.y + otherPoint.x / m;
			t /= m + 1 / m;
			return new Vector2(t, m * t + point1.y - m * point1.x);
		}
		
		public static Vector2 ClosestPointToPointOnLine(Vector2 toPoint, Vector2 linePoint1, Vector2 linePoint2)
		{
			// find the ratio along the line that the intersection happens
			float r = ((toPoint.x-linePoint1.x) * (linePoint2.x-linePoint1.x) + (toPoint.y-linePoint1.y) * (linePoint2.y-linePoint1.y)) / ((linePoint2.x-linePoint1.x)*(linePoint2.x-linePoint1.x) + (linePoint2.y-linePoint1.y)*(linePoint2.y-linePoint1.y));
			// constrain to (0,1)
			if(r < 0) 
				r = 0;
			else if(r > 1)
				r = 1;
			
			// get intersection
			return new Vector2(linePoint1.x + r * (linePoint2.x-linePoint1.x), linePoint1.y + r * (linePoint2.y-linePoint1.y) );
		}

		public static bool Between3f(float f1, float f2, float f3)
		{
			return ((f2 <= f1) && (f1 <= f3)) || ((f3 <= f1) && (f1 <= f2));
		}
		
		public static float SignOf(float x)
		{
			if (x > 0f) return 1.0f;
			if (x < 0f) return -1.0f;
			return 0f;
		}
		
		// rounds up to the next power of two
		public static int NextPOT(int x)
		{
			x--;
			x |= x >> 1;
			x |= x >> 2;
			x |= x >> 4;
			x |= x >> 8;
			x |= x >> 16;
			return x+1;
		}
		
		// transfrom deltat to percentage value
		// deltaLength what delta lenght is required
		public static float SplinePercentWithConstantSpeed(Vector3[] path, float percent, float deltaLength, int numberOfSegments, out float outDeltaLength)
		{
			outDeltaLength = 0;
			if (deltaLength == 0)
				return percent;
				
			int segmentCount = 0;
			float t = 1.0f / numberOfSegments;
			float delta = 0f;
			float result = percent;
			Vector3 prevP = iTween.PointOnPath(path, result);
			
			if (deltaLength > 0)
			{
				segmentCount = numberOfSegments - (int)(numberOfSegments * percent);
				for (int i = 0; i < segmentCount; i++)
				{	
					result += t;
					if (result > 1f) result = 1f;
					
					Vector3 p = iTween.PointOnPath(path, result);
					delta += Vector3.Distance(prevP, p);
					if (delta >= deltaLength)
					{	
						outDeltaLength = delta;
						return result;
					}
					prevP = p;
				}
			}
			else
			{
				segmentCount = (int)(numberOfSegments * percent) + 1;
				for (int i = 0; i < segmentCount; i++)
				{
					result -= t;
					if (result < 0f) result = 0f;
					
					Vector3 p = iTween.PointOnPath(path, result);
					delta += Vector3.Distance(prevP, p);
					if (delta >= - deltaLength)
					{	
						outDeltaLength = - delta;
						return result;
					}
					prevP = p;
				}
			}
			return percent;
		}
		
		// transfrom deltat to percentage value
		// deltaLength what delta lenght is required
		public static float SplinePercentWithConstantSpeed(float[] lenghts, float percent, float deltaLength, out float outDeltaLength)
		{
			outDeltaLength = 0;
			if (deltaLength == 0)
				return percent;
				
			int numberOfSegments = lenghts.Length;
			int segmentCount = (int)(numberOfSegments * percent);
			float delta = 0f;
			float result = percent;
			float t = 1.0f / numberOfSegments;
			if (deltaLength > 0)
			{
				for (int i = segmentCount; i < numberOfSegments; i++)
				{
					result += t;
					if (result > 1f) result = 1f;
					
					delta += lenghts[i];
					if (delta >= deltaLength)
					{	
						outDeltaLength = delta;
						return result;
					}
				}
			}
			else
			{
				segmentCount = numberOfSegments - segmentCount;
				for (int i = segmentCount; i < numberOfSegments; i++)
				{
					result -= t;
					if (result < 0f) result = 0f;
					
					delta += lenghts[i];
					if (delta >= - deltaLength)
					{	
						outDeltaLength = - delta;
						return result;
					}
				}
			}
			return percent;
		}
		
		public static Vector3 PointOnLine(Vector3[] path, float totalLength, float percent)
		{
	        Vector3 result = Vector3.zero;
	        Vector3 p1 = path[0];
	        Vector3 p2;

	        float distance = 0f;
	        float length = 0f;
	        float deltaLength = totalLength * percent;
	        
	        for (int i = 1; i < path.Length; i++)
	        {
	            p2 = path[i];
	            distance = Vector3.Distance(p1, p2);
	            length += distance;
	            
	            if (length >= deltaLength)
	            {
	                float t = (distance - (length - deltaLength)) / distance;
	                result.x = p1.x + (p2.x - p1.x) * t;
	                result.y = p1.y + (p2.y - p1.y) * t;
	                result.z = p1.z + (p2.z - p1.z) * t;
	                break;
	            }
	            p1 = p2;
	        }
	        return result;
		}
		
		public static Vector3 PointOnLine(Vector3[] path, float[] lenghts, float totalLength, float percent)
		{
			Vector3 result = Vector3.zero;
			
			float length = 0f;
			float distance = 0f;
			float deltaLength = totalLength * percent;
	        for (int i = 0; i < lenghts.Length; i++)
	        {
	            distance = lenghts[i];
	            length += distance;
	            
	            if (length >= deltaLength)
	            {
	                float t = (distance - (length - deltaLength)) / distance;
		            Vector3 p1 = path[i];
		            Vector3 p2 = path[i + 1];
	                result.x = p1.x + (p2.x - p1.x) * t;
	                result.y = p1.y + (p2.y - p1.y) * t;
	                result.z = p1.z + (p2.z - p1.z) * t;
	                break;
	            }
	        }
			return result;
		}
		
		public static float LineLength(Vector2[] points)
        {
			if (points.Length < 2)
				return 0f;
				
	        float result = 0;
	        for (int i = 1; i < points.Length; i ++)
	        {
	            result += Vector2.Distance(points[i - 1], points[i]);
	        }
	        return result;
    	}
    	
    	public static float LineLength(Vector3[] points)
        {
			if (points.Length < 2)
				return 0f;
				
	        float result = 0;
	        for (int i = 1; i < points.Length; i ++)
	        {
	            result += Vector3.Distance(points[i - 1], points[i]);
	        }
	        return result;
    	}
    	
    	public static Plane MakeSlicePlane(Vector2 point1, Vector2 point2, float distance)
    	{
    		Vector3 P1 = new Vector3(point1.x, point1.y, distance);
    		Vector3 P2 = new Vector3(point2.x, point2.y, distance);
    		Vector3 middlePoint = (P1 + P2) / 2;
    		middlePoint.z = (P1.z + P2.z) * 0.75f;
    		
    		return new Plane(P1, middlePoint, P2);
    	}

		public static void CalculateScore(int slashes, float time, float percent, int maxCombo, string levelSetName, LevelMode levelMode, int level, out int slashScore, out int timeScore, out int percentScore, out int comboScore)
		{
			LevelSettings settings = DataManager.Instance.GetLevelData(levelSetName, level).settings;
			int targetSlashCount = levelMode == LevelMode.Casual ? 0 : settings.targetSlashCount;
			slashScore = CalculateSlashScore(slashes, targetSlashCount);
			comboScore = CalculateComboScore(maxCombo, targetSlashCount);
			timeScore = CalculateTimeScore(time);
			percentScore = CalculatePercentageScore(settings.GetTargetPercent(levelMode), percent);
		}
		
		private static int CalculateSlashScore(int slashCount, int targetSlashCount)
		{
			const float maxScore = 12500f;
			
			// edge cases	
			if (slashCount <= 0)
    			return 0;
    		
    		// get field range of X axis
    		int idleSlashRange = 2;
    		int xMax = targetSlashCount;
    		if ( targetSlashCount == 0)
    		{
    			idleSlashRange = 3;
    			xMax = 25;
    		}
    		
    		if (slashCount > xMax)
     			return 0;

    		int x = Mathf.Max(0, slashCount - idleSlashRange);
    		int score = (int)(maxScore * Mathf.Sqrt( (x - xMax) / (1.0f - xMax) ) );
			return score > 0 ? score : 0;
		}
		
		// less than 2 combo is 0 score
		// without a target: < 5 combo scores 0 to 2500, < 12 scores 2500 to 9000, otherwise 9000 to 12500
		// with a target: linear from 0 at 2 combo to 10000 at the target slash count
		private static int CalculateComboScore(int comboCount, int targetSlashCount)
		{
			// edge cases
			if (comboCount < 2)
				return 0;
		    
		   	float yMax;
		   	float yMin;
		   	int xMax;
		   	int xMin;
		   
		    if (targetSlashCount == 0)
			{
		    	int[] breaks = new int[]{2, 5, 12, 20}; // score breaks
		    	
				if (comboCount >= breaks[2]) // excellent
		  		{
		        	yMax = 12500f;
		        	yMin = 9000f;
		        	xMax = breaks[3];
		        	xMin = breaks[2];
				}
				else if (comboCount >= breaks[1]) // good
				{
		        	yMax = 9000f;
		       		yMin = 2500f;
			       	xMax = breaks[2];
		        	xMin = breaks[1];
				}
		    	else // small
		    	{
		       		yMax = 2500f;
		        	yMin = 0f;
		        	xMax = breaks[1];
		        	xMin = breaks[0];	
				}
			}
			else // for level sets xMax = targetSlashCount, xMin = 2
			{
				yMax = 10000f;
				yMin = 0f;
				xMax = targetSlashCount;
				xMin = 2;
			}
		    		
			float m = (yMax - yMin) / (xMax - xMin);
			int yPrime = Mathf.Max(0, comboCount - xMin);
			int comboScore = (int)((yPrime) * m + yMin);
			return comboScore > 0 ? comboScore : 0;
		}

		// up to 40 seconds scores 10000 down to 2500, up to 90 seconds scores 2500 down to 500
		// negative time scores 0
		private static int CalculateTimeScore(float time)
		{
			float yMax;
		   	float yMin;
		   	float xMax;
		   	float xMin;

		   	if (time <= 40)
		    {
		       	yMax = 10000f;
		       	yMin = 2500f;
		       	xMax = 40;
		       	xMin = 3;	
		    }
		    else
			{
		       	yMax = 2500f;
		       	yMin = 500f;
		       	xMax = 90;
		       	xMin = 40;	
			}
			
			if (time < 0)
				return 0;
				
			float range = xMax - xMin;
			float prime = Mathf.Max(1, time - xMin);
			int timeScore = (int)((yMax - yMin) / (range - 1) * (range - prime) + yMin);
			return timeScore > 0 ? timeScore : 0;
		}
		
		// remaining percentage at or below half the target gives the full score,
		// between half and the target it drops linearly, above the target yields 0
		private static int CalculatePercentageScore(float targetPercentage, float remainingPercentage)
		{
			// constants
			float cScore = 6500f;
			
			// edge cases
			if (remainingPercentage < 0 || targetPercentage < 0 
				|| targetPercentage > 1f || remainingPercentage > targetPercentage)
				return 0;
			
			float mx = targetPercentage * 0.5f;
			float ab = targetPercentage - remainingPercentage;
			int score = remainingPercentage <= mx ? (int)cScore : (int) (cScore * (ab / mx));
			return score > 0 ? score : 0;
		}

		public static int CalculateLevelStar(int score)
		{
			int maxScore = Config.maxScore;
			if(score > maxScore * 0.75f)
			{
				return 3;
			}
			else if(score > maxScore * 0.5f)
			{
				return 2;
			}
			return 1;
		}
		
	    public static Vector3 GetRandomPointInPolygon(int[] triangles, Vector3[] vertices)
		{
	    	int t = Random.Range(0, triangles.Length / 3);
	    	int index1 = triangles[t * 3];
	    	int index2 = triangles[t * 3 + 1];
	    	int index3 = triangles[t * 3 + 2];
	    	Vector3 vertex1 = vertices[index1];	
	    	Vector3 vertex2 = vertices[index2];	
	    	Vector3 vertex3 = vertices[index3];	
	    	float a = Random.Range(0f, 1f);
	    	float b = Random.Range(0f, 1f);
	    	float c = Random.Range(0f, 1f);
	    	float abc = a + b + c;
	    	a /= abc;
	    	b /= abc;
	    	c /= abc;
	    	return new Vector3(vertex1.x * a + vertex2.x * b + vertex3.x * c, 
	    		vertex1.y * a + vertex2.y * b + vertex3.y * c, 
	    		vertex1.z * a + vertex2.z * b + vertex3.z * c);
	    }
	    
	    public static void Triangulate(ShapePoint[] shapePoints, out Vector3[] vertices, out int[] triangles, float z = 0f)
	    {	 
	    	int numberOfPoints = shapePoints.Length;
	    	List<Vector3> points = new List<Vector3>(numberOfPoints);
    		for (int i=0; i<numberOfPoints; i++)
    			points.Add(new Vector3(shapePoints[i].x, shapePoints[i].y, z));
    		
	    	List<int> indexes = new List<int>(numberOfPoints);
	    	for (int i=0; i<numberOfPoints; i++)
	    	{
	    		indexes.Add(i);
	    		if (i+1 == numberOfPoints)
	    			indexes.Add(0);
	    		else
	    			indexes.Add(i+1);
	    	}

	    	Triangulator triangulator = new Triangulator(points, indexes, new Vector3(0, 0, -1));			
			int[] borders, polys;
			triangulator.Fill(out borders, out triangles, out polys); 
			vertices = points.ToArray();
	    }
	    
		#endregion
	}
}
