/*
 * Full-screen dimmed overlay with a loader animation, shown while the game waits. Show fades the
 * background in after a short delay and notifies an optional receiver by SendMessage. Hide fades
 * it out, then marks it invisible, notifies the receiver and destroys the game object, so each
 * instance is used once. The status field keeps repeated Show or Hide calls from restarting
 * tweens.
 */
using UnityEngine;

using Holoville.HOTween;

#pragma warning disable

public class WaitIndicator : MonoBehaviour {
	enum WaitIndicatorStatus {
		WillVisible,
		Visible,
		WillInvisible,
		Invisible,
	}

	private WaitIndicatorStatus status = WaitIndicatorStatus.Invisible;

	public LoaderAnimation loaderAnimation;
	public Transform		background;

	private SpriteRenderer	backgroundRenderer;
	
	private GameObject		receiverObject;

	private float	backgroundAlpha = 0.8f;

	public void Init (GameObject eventReceiverObject) 
	{
		receiverObject = eventReceiverObject;
	}
		
	void Awake ()
	{
		backgroundRenderer = background.GetComponent< SpriteRenderer > ();
		
		Vector3 bgSize = backgroundRenderer.bounds.size;
		// Scales the sprite so its bounds match the screen size in world units taken from Device.
		background.localScale = new Vector3 (Device.orthoScreenWidth / bgSize.x, Device.orthoScreenHeight / bgSize.y, 1f);
        backgroundRenderer.color = new Color (0, 0, 0, 0);
    }
	
	public void Show ()
	{
    	if (status == WaitIndicatorStatus.WillVisible || status == WaitIndicatorStatus.Visible)
    		return;

        // The fade waits half a second, the same delay passed to the loader; a Hide during
        // WillVisible kills this tween before it finishes.
        float delay = 0.5f;
		HOTween.To (backgroundRenderer, 0.15f, 
					new TweenParms ()
					.Delay (delay)
					.Prop ("color", new Color (0, 0, 0, backgroundAlpha)));

		loaderAnimation.Show (delay);

		status = WaitIndicatorStatus.WillVisible;

		if (receiverObject != null)
			receiverObject.SendMessage ("OnWaitIndicatorWillVisible", SendMessageOptions.DontRequireReceiver);
	}
	
	public void Hide ()
	{
    	if (status == WaitIndicatorStatus.WillInvisible || status == WaitIndicatorStatus.Invisible)
    		return;

		if (status == WaitIndicatorStatus.WillVisible) 
			HOTween.Kill (backgroundRenderer);
		
        HOTween.To (backgroundRenderer, 0.15f, new TweenParms ()
                            .Prop ("color", new Color (0, 0, 0, 0f))
                            .OnComplete (OnHideAnimDidFinish));

        loaderAnimation.Hide (true);
        status = WaitIndicatorStatus.WillInvisible;
    }

	void OnShowAnimDidFinish ()
	{
    	status = WaitIndicatorStatus.Visible;
	}
	
	void OnHideAnimDidFinish ()
	{
    	status = WaitIndicatorStatus.Invisible;
    	
        if (receiverObject != null)
        	receiverObject.SendMessage ("OnWaitIndicatorInvisible", SendMessageOptions.DontRequireReceiver);

        Destroy (gameObject);
	}
}
