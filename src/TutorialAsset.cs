/*
 * Fades a tutorial asset's direct children in and out with HOTween and tracks a four-state
 * visibility status, so Show and Hide act only from the opposite state. Show fades the children to
 * full alpha. When _assetDuration is positive, it also runs a timer tween on _animTime, whose
 * completion hides the asset by itself. Hide cancels that timer and fades to zero; when the last
 * child's fade ends, the status becomes Invisible and the registered receiver is sent a message
 * carrying this asset.
 */
using UnityEngine;
using Holoville.HOTween;
using TMPro;

public class TutorialAsset : MonoBehaviour
{
    private enum Status
    {
        Invisible = 0,
        Visible = 1,
        WillInvisible = 2,
        WillVisible = 3
    }

    private Status status = Status.Invisible;
    private Tweener tween;
    private GameObject receiverObject;
    private string receiverAnimDidFinishMethodName;

    /// <summary>
    /// Serves only as a tween target: the duration timer animates it toward 1 over _assetDuration
    /// seconds, and its value is not read here.
    /// </summary>
    [System.NonSerialized]
    public float _animTime;
    protected float _assetAnimShowTime = 1f;
    /// <summary>
    /// Any value that is not positive turns off the automatic hide after Show.
    /// </summary>
    protected float _assetDuration = -1f;

    protected virtual void Awake()
    {
        // Sets the children transparent at once, with no tween, and sets the status to Invisible.
        UpdateAlpha(0f, 0f, false, true);
    }

    // The asset will show with animation if has
    public void Show()
    {
        // if it not in the invisible status, this function will be do nothing
        if (status != Status.Invisible && status != Status.WillInvisible)
            return;

        status = Status.WillVisible;
        UpdateAlpha(1f, _assetAnimShowTime);

        // The timer tween starts together with the fade-in, so the fade time counts toward the
        // displayed duration.
        if (_assetDuration > 0)
        {
            tween = HOTween.To(this, _assetDuration, new TweenParms()
                               .Prop("_animTime", 1f)
                               .OnComplete(OnDurationCompleted)
                               );
        }
    }

    private void OnDurationCompleted()
    {
        tween = null;
        Hide(_assetAnimShowTime);
    }

    /// <summary>
    /// Killing the duration tween stops OnDurationCompleted from calling Hide again after a manual
    /// hide.
    /// </summary>
    public void Hide(float time = 1f)
    {
        if (status != Status.Visible && status != Status.WillVisible)
            return;
        
        status = Status.WillInvisible;
        if (tween != null)
        {
            HOTween.Kill(tween);
            tween = null;
        }
        UpdateAlpha(0f, time);
    }

    /// <summary>
    /// Only direct children with a SpriteRenderer or a TextMeshPro are faded, and a SpriteRenderer
    /// wins when both are present. The status callback hangs on the last child only; if that child
    /// has neither component, the callback runs at once instead of waiting for the other fades.
    /// With no children the loop never runs and the status stays in its Will state.
    /// </summary>
    protected virtual void UpdateAlpha(float alpha, float time, bool withAnimation = true, bool silence = false)
    {
        int childCount = transform.childCount;
        Color alphaColor = Color.white;
        for (int i = 0; i < childCount; i++)
        {
            Object tweenTarget = null;
            Transform subTransform = transform.GetChild(i);
            SpriteRenderer subItemRenderer = subTransform.GetComponent<SpriteRenderer>();
            if (subItemRenderer != null)
            {
                // Renderer.material gives each renderer its own material instance in Unity, so
                // every child fades on its own.
                alphaColor = subItemRenderer.material.color;
                alphaColor.a = alpha;
                if (withAnimation)
                    tweenTarget = subItemRenderer.material;
                else
                    subItemRenderer.material.color = alphaColor;
            }
            else
            {
                TextMeshPro subItemTextMesh = subTransform.GetComponent<TextMeshPro>();
                if (subItemTextMesh != null)
                {
                    alphaColor = subItemTextMesh .color;
                    alphaColor.a = alpha;
                    if (withAnimation)
                        tweenTarget = subItemTextMesh;
                    else
                        subItemTextMesh.color = alphaColor;
                }
            }

            if (tweenTarget != null && withAnimation)
            {
                TweenParms tweenParm = new TweenParms ();
                tweenParm.Prop ("color", alphaColor);
                if (i == childCount - 1)
                {
                    if (alpha == 0f)
                        tweenParm.OnComplete (OnAssetInvisible, silence);
                    else
                        tweenParm.OnComplete (OnAssetVisible);
                }
                // Killing any earlier tween on the same target first stops a half-finished fade
                // from fighting the new one.
                HOTween.Kill (tweenTarget);
                HOTween.To (tweenTarget, time, tweenParm);
            }
            else if (i == childCount - 1)
            {
                if (alpha == 0f)
                    OnAssetInvisible(silence);
                else
                    OnAssetVisible();
            }
        }
    }

    public void SetCallback(GameObject receiver, string onAnimDidFinishMethodName)
    {
        receiverObject = receiver;
        receiverAnimDidFinishMethodName = onAnimDidFinishMethodName;
    }
    
    private void OnAssetVisible()
    {
        status = Status.Visible;
    }

    /// <summary>
    /// Reads back the silence flag that UpdateAlpha passed as the OnComplete parameter.
    /// </summary>
    private void OnAssetInvisible(TweenEvent e)
    {
        OnAssetInvisible((bool)e.parms[0]);
    }

    private void OnAssetInvisible(bool silence)
    {
        status = Status.Invisible;
        if (receiverObject != null && !string.IsNullOrEmpty(receiverAnimDidFinishMethodName))
        {
            // The receiver's method gets this asset as its argument.
            receiverObject.SendMessage(receiverAnimDidFinishMethodName, this);
        }
    }
}
