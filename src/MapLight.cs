/*
 * A light of a map piece's darkness (Ninja mode). Show fades its sprite in to the colour it was
 * made with, Hide fades it out and then deactivates it; both can wait a delay or act at once.
 */
using UnityEngine;
using Holoville.HOTween;

public class MapLight : MonoBehaviour
{
	private const float fadeTime = 1f;

	private SpriteRenderer spriteRenderer;
	private Color oColor;

	private SpriteRenderer lightRenderer
	{
		get
		{
			if (spriteRenderer == null)
			{
				spriteRenderer = GetComponent<SpriteRenderer>();
				oColor = spriteRenderer.color;
			}
			return spriteRenderer;
		}
	}

	public void Show(bool withAnimation, float delay)
	{
		SpriteRenderer sr = lightRenderer;
		HOTween.Kill(sr);

		if (withAnimation)
		{
			if (!gameObject.activeSelf)
			{
				sr.color = new Color(oColor.r, oColor.g, oColor.b, 0f);
				gameObject.SetActive(true);
			}
			HOTween.To(sr, fadeTime, new TweenParms().Delay(delay).Prop("color", oColor));
		}
		else
		{
			sr.color = oColor;
			gameObject.SetActive(true);
		}
	}

	public void Hide(bool withAnimation, float delay)
	{
		SpriteRenderer sr = lightRenderer;
		HOTween.Kill(sr);

		if (withAnimation && gameObject.activeInHierarchy)
		{
			HOTween.To(sr, fadeTime, new TweenParms().Delay(delay).Prop("color", new Color(oColor.r, oColor.g, oColor.b, 0f)).OnComplete(OnHideAnimDidFinish));
		}
		else
		{
			OnHideAnimDidFinish();
		}
	}

	private void OnHideAnimDidFinish()
	{
		gameObject.SetActive(false);
	}
}
