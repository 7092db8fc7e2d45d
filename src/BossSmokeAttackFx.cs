/*
 * Shows the smoke-attack effect: particles plus a background sprite that fades to 60% alpha in 0.3
 * s, holds for 2 s and fades out in 0.5 s, after which the object deactivates itself. When the
 * fade-in completes, the named method is sent by SendMessage to the receiver object, if both are
 * set. Reset and OnDisable kill the running sequence.
 */
using UnityEngine;
using Holoville.HOTween;

public class BossSmokeAttackFx : MonoBehaviour {
	#region public properties
	[Header("Linked Objects")]
	public ParticleSystem particle;
	public SpriteRenderer bg;

	[System.NonSerialized]
	public GameObject onAnimAppearRecevier;
	[System.NonSerialized]
	public string onAnimAppearMethod;
	#endregion	// Linked Objects



	#region private properites
	private bool isPlaying;

	private Sequence bgSeq;

	private Color bgColor = new Color(0.294f, 0.294f, 0.294f, 0);
	#endregion	// private properites



	#region public methods
	public void Play () {
		if(isPlaying)
			return;

		isPlaying = true;
		gameObject.SetActive(true);

		particle.Play();

		bgColor.a = 0;
		bg.color = bgColor;
		// Color is a struct, so each tween gets its own copy of the target colour, and bgColor can
		// be reused for the fade-out target.
		bgColor.a = 0.6f;
		Tweener bgShow = HOTween.To(bg, 0.3f, new TweenParms().Prop("color", bgColor).OnComplete(OnAnimAppear));
		bgColor.a = 0;
		Tweener bgHide = HOTween.To(bg, 0.5f, new TweenParms().Prop("color", bgColor));

		bgSeq = new Sequence(new SequenceParms().OnComplete(OnAnimDidFinish));
		bgSeq.Append(bgShow);
		bgSeq.AppendInterval(2f);
		bgSeq.Append(bgHide);

		bgSeq.Play();
	}
	#endregion	// public methods



	#region private methods
	private void OnAnimAppear () {
		if(onAnimAppearRecevier != null && onAnimAppearMethod != null)
			onAnimAppearRecevier.SendMessage(onAnimAppearMethod);
	}
	private void OnAnimDidFinish () {
		isPlaying = false;
		gameObject.SetActive(false);
	}


	private void KillTweens () {
		if(bgSeq != null) {
			HOTween.Kill(bgSeq);
			bgSeq = null;
		}
	}
	#endregion	// private methods



	#region event handler methods
	public void Reset () {
		if(!isPlaying)
			return;

		isPlaying = false;

		particle.Stop();
		KillTweens();

		gameObject.SetActive(false);
	}
	#endregion	// event handler methods



	#region loop extension methods
	private void OnDisable () {
		KillTweens();
	}
	#endregion	// loop extension methods
}
