using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The trail the finger leaves: the points it was drawn through in the last lifeTime seconds (real
/// time), the object itself at the newest one, coloured for the slash type.
/// </summary>
public class SlashTrail : MonoBehaviour
{
	public float lifeTime = 0.15f;
	public Renderer trailRenderer;
	public Color[] slashColors;		// by SlashType

	private struct TrailPoint
	{
		public Vector3 position;
		public float time;
	}

	private List<TrailPoint> points = new List<TrailPoint>(32);
	private bool isDrawing;

	public void Draw(Vector3 position)
	{
		if (!isDrawing)
		{
			isDrawing = true;
			points.Clear();
		}
		transform.position = position;
		points.Add(new TrailPoint { position = position, time = Time.unscaledTime });
	}

	public void Stop()
	{
		isDrawing = false;
	}

	public void SetSlashType(SlashType type)
	{
		int index = (int)type;
		if (slashColors != null && index < slashColors.Length)
		{
			trailRenderer.material.color = slashColors[index];
		}
	}

	private void Update()
	{
		float oldest = Time.unscaledTime - lifeTime;
		int old = 0;
		while (old < points.Count && points[old].time < oldest)
		{
			old++;
		}
		points.RemoveRange(0, old);
	}
}
