using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// A flash over the camera's view: FadeFrom shows the overlay at once with the given alpha and
/// fades it out over time (real time).
/// </summary>
public class CameraFade : MonoBehaviour
{
	public SpriteRenderer overlay;
	public Color color = Color.white;

	private Tweener fadeTween;

	public void FadeFrom(float alpha, float time)
	{
		if (fadeTween != null)
		{
			HOTween.Kill(fadeTween);
		}
		Color from = color;
		from.a = alpha;
		overlay.color = from;
		overlay.gameObject.SetActive(true);
		Color to = color;
		to.a = 0f;
		fadeTween = HOTween.To(overlay, time, new TweenParms().Prop("color", to).UpdateType(UpdateType.TimeScaleIndependentUpdate).OnComplete(OnFadeDidFinish));
	}

	private void OnFadeDidFinish()
	{
		fadeTween = null;
		overlay.gameObject.SetActive(false);
	}
}
