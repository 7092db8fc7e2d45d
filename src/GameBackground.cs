/*
 * Moves, tilts, shakes and tints a background whose visual is its first child. Init records the
 * base position that Pan offsets on x. Shake adds a Shake component on first use and reuses it
 * afterwards. The fade methods tween the child's material color, and the fading flag lets Reset
 * snap the color back to white.
 */
using UnityEngine;
using Holoville.HOTween;
using miraTo;

public class GameBackground : MonoBehaviour {

	private const float MAX_PAN_POSITION = 0.2f;

	private Vector3 pos;
	private Transform content;
	private Renderer contentRenderer;
	private bool fading;
	private Shake _shake;

	private void Awake() {
		content = transform.GetChild(0);
		contentRenderer = content.GetComponent<Renderer>();
	}

	public void Init(Vector3 position) {
		pos = transform.position = position;
	}

	public void Pan(float ratio) {
		// Ratio 1 puts x at -0.2 and ratio -1 at 0.2; y and z stay as set by Init.
		pos.x = -MAX_PAN_POSITION * ratio;
		transform.position = pos;
	}

	public void Rotate(float ratio) {
		// Yaw is 15 degrees per unit of ratio, replacing any earlier rotation.
		transform.rotation = Quaternion.Euler(new Vector3(0f, 15f*ratio, 0f));
	}

	public void Shake(float magnitude, float time, float maxMagnituteTime = 0f, bool useUnscaledTime = false) {

		if (_shake == null) {
			_shake = gameObject.AddComponent<Shake>();
		}

		_shake.StartShake(magnitude, time, maxMagnituteTime, useUnscaledTime);
	}
	
	void OnShakeAnimComplete() {
		content.localPosition = Vector3.zero;
	}

	private void FadeToBlack(float amount, float time, float delay) {
		fading = true;

		// amount is how dark to go: 0.3 tweens toward an RGB of 0.7 with full alpha.
		float c = 1f - amount;
		HOTween.To(contentRenderer.material, time, new TweenParms().IntId(Config.tweenIdGame)
		           .Prop("color", new Color(c, c, c, 1f))
		           .Delay(delay).OnComplete(OnFadeDidFinish));
	}

	private void FadeToWhite(float time, float delay) {
		fading = true;
		HOTween.To(contentRenderer.material, time, new TweenParms().IntId(Config.tweenIdGame)
		           .Prop("color", Color.white)
		           .Delay(delay).OnComplete(OnFadeDidFinish));
	}

	private void OnFadeDidFinish() {
		fading = false;
	}

	private void Reset() {

		if (fading) {
			contentRenderer.material.color = Color.white;
			fading = false;
		}

		if (_shake != null) {
			_shake.Reset();
		}
	}

	private void OnEnable() {
		
	}

	private void OnDisable() {
		UnregisterEvents();
	}

	private void OnDestroy() {
		UnregisterEvents();
	}

	private void UnregisterEvents() {

	}
}
