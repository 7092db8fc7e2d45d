/*
 * A spinning loader (Loader scene, wait indicator, leaderboard). Show grows it in after a delay;
 * Hide shrinks it away, or drops it at once, and then deactivates it. It spins on unscaled time,
 * so it keeps turning while the game is paused.
 */
using UnityEngine;
using Holoville.HOTween;

public class LoaderAnimation : MonoBehaviour
{
	private const float animTime = 0.2f;

	[Header("Linked Objects")]
	public Transform spinner;

	[Header("Settings")]
	public float degreesPerSecond = -360f;

	public void Show(float delay)
	{
		HOTween.Kill(transform);

		gameObject.SetActive(true);
		transform.localScale = Vector3.zero;
		HOTween.To(transform, animTime, new TweenParms().Delay(delay).Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
	}

	public void Hide(bool withAnimation)
	{
		HOTween.Kill(transform);

		if (withAnimation && gameObject.activeInHierarchy)
		{
			HOTween.To(transform, animTime, new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseInBack).OnComplete(OnHideAnimDidFinish));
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

	private void Update()
	{
		spinner.Rotate(new Vector3(0f, 0f, degreesPerSecond * Time.unscaledDeltaTime));
	}
}
