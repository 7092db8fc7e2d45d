/*
 * Adds to the base Button a shadow that shrinks on press and bounces back on release. Layout
 * should go through SetPostionAndScale, because it records the shadow's resting scale, which the
 * release tween returns to.
 */
using UnityEngine;
using Holoville.HOTween;

public class GameBoardButton : Button {

	public GameObject shadow;
	public float shadowScale = 1f;
	public float shadowScaleDown = 0.835f;
	public Vector2 shadowOffset = Vector2.zero;

	private Vector3 defaultShadowScale;

	protected override void Awake() {
		base.Awake();

		if (shadow) {
			defaultShadowScale = shadow.transform.localScale;
		}
	}

	public void SetPostionAndScale(Vector3 position, float scale) {
		transform.localPosition = position;
		oScale = transform.localScale = new Vector3(scale, scale, 1);

		if (shadow) {
			// The shadow takes the button's local position plus shadowOffset, with z set to 0.
			shadow.transform.localPosition = new Vector3(position.x + shadowOffset.x, position.y + shadowOffset.y, 0);
			// Shadow scale is shadowScale times the button scale: at 1.075 with the default 1, a
			// press tweens it to 1.075 * 0.835, about 0.898, in 0.1 s.
			defaultShadowScale = shadow.transform.localScale = new Vector3(shadowScale*scale, shadowScale*scale, 1);
		}
	}

	protected override void OnButtonDown () {
		base.OnButtonDown();

		if (shadow) {
			TweenParms parms = new TweenParms();
			parms.Prop("localScale", new Vector3(defaultShadowScale.x * shadowScaleDown, defaultShadowScale.y * shadowScaleDown, defaultShadowScale.z));
			parms.Ease(EaseType.EaseInSine);
			HOTween.To(shadow.transform, 0.1F, parms);            
		}
	}

	protected override void OnButtonUp (bool byTouch) {
		base.OnButtonUp(byTouch);

		if (shadow) {
			TweenParms parms = new TweenParms();
			parms.Prop("localScale", defaultShadowScale);
			parms.Ease(EaseType.EaseOutBounce);
			HOTween.To(shadow.transform, 0.35F, parms);
		}
	}
}
