using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The pulsing ring around a bonus that asks to be touched; Disable stops and hides it.
/// </summary>
public class RingAnimation : MonoBehaviour
{
	public float pulseTime = 0.6f;
	public float pulseScale = 1.2f;

	private Tweener pulseTween;

	private void OnEnable()
	{
		transform.localScale = Vector3.one;
		pulseTween = HOTween.To(transform, pulseTime, new TweenParms().Prop("localScale", Vector3.one * pulseScale).Loops(-1, LoopType.Yoyo));
	}

	private void OnDisable()
	{
		if (pulseTween != null)
		{
			HOTween.Kill(pulseTween);
			pulseTween = null;
		}
	}

	public void Disable()
	{
		gameObject.SetActive(false);
	}
}
