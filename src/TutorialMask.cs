/*
 * The dark veil of a tutorial with a round opening over the point the player must touch. Init
 * lays it out for a camera: a hole sprite (dark with a clear circle, one unit across) scaled to
 * the circle and four dark blocks around it up to the camera's view edges. Show fades it in to
 * its alpha; Hide fades it out and destroys it.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class TutorialMask : MonoBehaviour
{
	private float alpha;
	private SpriteRenderer[] parts;

	[Header("Linked Objects")]
	public SpriteRenderer hole;
	public SpriteRenderer top;
	public SpriteRenderer bottom;
	public SpriteRenderer left;
	public SpriteRenderer right;

	public void Init(Camera renderCamera, float maskAlpha, Vector2 center, float circleSize, string sortingLayerName)
	{
		alpha = maskAlpha;

		if (parts == null)
		{
			parts = new SpriteRenderer[] { hole, top, bottom, left, right };
			SetAlpha(0f);
		}

		Vector3 min = renderCamera.ScreenToWorldPoint(Vector3.zero);
		Vector3 max = renderCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f));
		float half = circleSize * 0.5f;

		Place(hole, center.x - half, center.y - half, center.x + half, center.y + half);
		Place(left, min.x, min.y, center.x - half, max.y);
		Place(right, center.x + half, min.y, max.x, max.y);
		Place(bottom, center.x - half, min.y, center.x + half, center.y - half);
		Place(top, center.x - half, center.y + half, center.x + half, max.y);

		if (!string.IsNullOrEmpty(sortingLayerName))
		{
			foreach (SpriteRenderer part in parts)
				part.sortingLayerName = sortingLayerName;
		}
	}

	// Stretches a part over the rectangle (x0, y0)-(x1, y1) in world units; an empty one is hidden.
	private void Place(SpriteRenderer part, float x0, float y0, float x1, float y1)
	{
		Vector3 spriteSize = part.sprite.bounds.size;
		Transform tf = part.transform;

		tf.position = new Vector3((x0 + x1) * 0.5f, (y0 + y1) * 0.5f, transform.position.z);
		tf.localScale = new Vector3(Mathf.Max(x1 - x0, 0f) / spriteSize.x, Mathf.Max(y1 - y0, 0f) / spriteSize.y, 1f);
		part.gameObject.SetActive(x1 > x0 && y1 > y0);
	}

	public void Show(float time)
	{
		Fade(alpha, time, null);
	}

	public void Hide(float time)
	{
		Fade(0f, time, OnHideAnimDidFinish);
	}

	private void Fade(float toAlpha, float time, TweenDelegate.TweenCallback onComplete)
	{
		for (int i = 0; i < parts.Length; i++)
		{
			SpriteRenderer part = parts[i];
			HOTween.Kill(part);

			Color color = part.color;
			color.a = toAlpha;

			TweenParms parms = new TweenParms().Prop("color", color);
			if (i == 0 && onComplete != null)
				parms.OnComplete(onComplete);

			HOTween.To(part, time, parms);
		}
	}

	private void SetAlpha(float a)
	{
		foreach (SpriteRenderer part in parts)
		{
			Color color = part.color;
			color.a = a;
			part.color = color;
		}
	}

	private void OnHideAnimDidFinish()
	{
		Destroy(gameObject);
	}
}
