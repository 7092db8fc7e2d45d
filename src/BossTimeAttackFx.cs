/*
 * Shows the time-attack effect. Play starts every ring animation, fades the background to 60%
 * alpha over 0.5 s, and then sends the configured method to the receiver through SendMessage. Stop
 * fades the background out over 0.75 s after the given delay and deactivates the object when done.
 * Reset stops the rings, kills the background tweens and deactivates the object at once. isPlaying
 * turns a repeated Play, Stop or Reset into a no-op.
 */
using UnityEngine;
using Holoville.HOTween;

public class BossTimeAttackFx : MonoBehaviour {
	#region Linked Objects
	[Header("Linked Objects")]
	public InnerRingAnimation[] rings;
	public SpriteRenderer bg;

	[System.NonSerialized]
	public GameObject onAnimAppearRecevier;
	[System.NonSerialized]
	public string onAnimAppearMethod;
	#endregion	// Linked Objects



	#region private properites
	private bool isPlaying;

	private Color bgColor = new Color(0.427f, 0.964f, 0.243f, 0);
	#endregion	// private properites



	#region public methods
	public void Play () {
		if(isPlaying)
			return;

		isPlaying = true;
		gameObject.SetActive(true);

		foreach(InnerRingAnimation a in rings)
			a.Play();

		bgColor.a = 0;
		bg.color = bgColor;
		bgColor.a = 0.6f;
		HOTween.To(bg, 0.5f, new TweenParms().Prop("color", bgColor).OnComplete(OnAnimAppear));
	}
	#endregion	// public methods



	#region private methods
	private void OnAnimAppear () {
		if(onAnimAppearRecevier != null && onAnimAppearMethod != null)
			onAnimAppearRecevier.SendMessage(onAnimAppearMethod);
	}
	public void Stop (float delay) {
		if(!isPlaying)
			return;

		isPlaying = false;

		foreach(InnerRingAnimation a in rings)
			a.Stop(false);

		bgColor.a = 0;	// transparent
		HOTween.To(bg, 0.75f, new TweenParms().Delay(delay).Prop("color", bgColor).OnComplete(OnHideAnimDidFinish));
	}
	private void OnHideAnimDidFinish () {
		gameObject.SetActive(false);
	}
	#endregion	// private methods



	#region event handler methods
	public void Reset () {
		if(!isPlaying)
			return;

		isPlaying = false;

		foreach(InnerRingAnimation a in rings)
			a.Stop(true);

		// Killing the tweens on bg means a pending fade-out's completion callback does not run
		// later.
		HOTween.Kill(bg);

		gameObject.SetActive(false);
	}
	#endregion	// event handler methods
}
