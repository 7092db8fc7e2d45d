using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// A ring that keeps growing from the centre and fading out while it plays.
/// </summary>
public class InnerRingAnimation : MonoBehaviour
{
	public float duration = 1f;
	public float startScale = 0.2f;
	public float endScale = 1f;

	private SpriteRenderer ringRenderer;
	private Tweener scaleTween;
	private Tweener colorTween;

	private void Awake()
	{
		ringRenderer = GetComponent<SpriteRenderer>();
	}

	public void Play()
	{
		Kill();
		gameObject.SetActive(true);
		transform.localScale = Vector3.one * startScale;
		Color color = ringRenderer.color;
		color.a = 1f;
		ringRenderer.color = color;
		color.a = 0f;
		scaleTween = HOTween.To(transform, duration, new TweenParms().Prop("localScale", Vector3.one * endScale).Loops(-1, LoopType.Restart));
		colorTween = HOTween.To(ringRenderer, duration, new TweenParms().Prop("color", color).Loops(-1, LoopType.Restart));
	}

	/// <summary>
	/// Stops at once, or lets the current ring finish first.
	/// </summary>
	public void Stop(bool immediately)
	{
		Kill();
		if (immediately)
		{
			gameObject.SetActive(false);
			return;
		}
		Color color = ringRenderer.color;
		color.a = 0f;
		colorTween = HOTween.To(ringRenderer, duration * 0.5f, new TweenParms().Prop("color", color).OnComplete(OnStopDidFinish));
	}

	private void OnStopDidFinish()
	{
		colorTween = null;
		gameObject.SetActive(false);
	}

	private void Kill()
	{
		if (scaleTween != null)
		{
			HOTween.Kill(scaleTween);
			scaleTween = null;
		}
		if (colorTween != null)
		{
			HOTween.Kill(colorTween);
			colorTween = null;
		}
	}
}
