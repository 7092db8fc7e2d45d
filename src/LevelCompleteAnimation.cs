using System.Collections;
using UnityEngine;
using Ixtefen;

/// <summary>
/// The "level complete" animation: after a delay it plays for duration seconds (real time, the game
/// is in slow motion meanwhile), then tells the GameController (OnLevelCompleteAnimationDidFinish)
/// and goes.
/// </summary>
public class LevelCompleteAnimation : MonoBehaviour
{
	public float duration = 2f;

	public void Play(float delay, GameController controller)
	{
		StartCoroutine(_Play(delay, controller));
	}

	private IEnumerator _Play(float delay, GameController controller)
	{
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
		Animation animation = GetComponent<Animation>();
		if (animation != null)
		{
			animation.Play();
		}
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(duration));
		controller.gameObject.SendMessage("OnLevelCompleteAnimationDidFinish");
		Destroy(gameObject);
	}
}
