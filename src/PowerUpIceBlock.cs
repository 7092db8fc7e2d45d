using System.Collections;
using UnityEngine;

/// <summary>
/// The ice around a frozen star: it stops the star for the duration, then melts and gives the star
/// back its motion (Star.OnFreezeDidFinish).
/// </summary>
public class PowerUpIceBlock : StarAddOn
{
	public float meltTime = 0.5f;

	private float duration;
	private bool isMelting;

	public void Init(Star aStar, float aDuration, Vector3 offset, Vector3 size)
	{
		Init(aStar);
		duration = aDuration;
		transform.parent = aStar.transform;
		transform.localPosition = offset;
		transform.localRotation = Quaternion.identity;
		transform.localScale = size;
		aStar.SetInnerSpeedFactor(0f, 0.25f);
	}

	private void Update()
	{
		if (isMelting)
		{
			return;
		}
		duration -= Time.deltaTime;
		if (duration <= 0f)
		{
			isMelting = true;
			StartCoroutine(Melt());
		}
	}

	private IEnumerator Melt()
	{
		yield return new WaitForSeconds(meltTime);
		star.OnFreezeDidFinish();
		star.SetInnerSpeedFactor(1f, 0.5f);
		star.RemoveAddOn(this);
		Destroy(gameObject);
	}
}
