using System.Collections;
using UnityEngine;
using Holoville.HOTween;
using miraTo;

/// <summary>
/// The wind of the Dragon Breath booster: after a delay it sweeps across the screen in the wind's
/// direction (right: from left to right) and goes.
/// </summary>
public class DragonBreathWind : MonoBehaviour
{
	public float duration = 2f;

	public void Init(Direction direction, float delay)
	{
		float sign = direction == Direction.Right ? 1f : -1f;
		float halfWidth = Device.orthoScreenWidth * 0.5f;
		Vector3 scale = transform.localScale;
		scale.x = Mathf.Abs(scale.x) * sign;
		transform.localScale = scale;
		Vector3 start = transform.position;
		start.x = -sign * halfWidth * 1.5f;
		transform.position = start;
		Vector3 end = start;
		end.x = sign * halfWidth * 1.5f;
		HOTween.To(transform, duration, new TweenParms().Delay(delay).Prop("position", end).Ease(EaseType.Linear)
			.OnStart(OnWindStart).OnComplete(OnWindDidFinish));
	}

	private void OnWindStart()
	{
		foreach (ParticleSystem particle in gameObject.GetComponentsInChildren<ParticleSystem>(true))
		{
			particle.Play();
		}
	}

	private void OnWindDidFinish()
	{
		Destroy(gameObject);
	}
}
