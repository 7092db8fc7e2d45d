// Stand-in for UnityEngine.Gizmos: the lines drawn are recorded (with their colour) so they can be observed; nothing is shown.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		// Every line drawn so far: from, to, colour.
		public static readonly List<(Vector3 from, Vector3 to, Color color)> lines = new List<(Vector3, Vector3, Color)>();

		public static void DrawLine(Vector3 from, Vector3 to) { lines.Add((from, to, color)); }
	}
}
