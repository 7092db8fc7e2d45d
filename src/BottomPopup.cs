/*
 * Slides a panel with HOTween between a hidden spot below the screen and a resting spot at its
 * bottom edge, and gates its buttons through ChangeButtonStatus. Buttons are off while hidden or
 * sliding out and turn on once the slide-in finishes. Global screen lock and unlock events also
 * toggle them; these events are registered while the object is enabled. Subclasses react through
 * OnButtonStatusChanged and the enter and exit hooks, and closing destroys the object unless told
 * otherwise.
 */
using Holoville.HOTween;
using UnityEngine;

public class BottomPopup : MonoBehaviour
{
    private const float bgHeight = 1.69f;
    private Vector3 defaultAppearPos;
    private Vector3 defaultDisappearPos;
    private bool buttonsEnabled = true;
    private bool destroyWhenClosed = true;

    protected virtual void Awake()
    {
        defaultAppearPos = transform.localPosition;
        // With Device.orthoScreenHeight 10, the resting y is -5 + 0.845 - 0.22 = -4.375, which
        // puts the bottom edge of the 1.69-high background 0.22 below the screen edge. The hidden
        // y of -6.595 leaves its top edge 0.75 below the screen edge.
        defaultAppearPos.y = -Device.orthoScreenHeight * 0.5f + bgHeight * 0.5f - 0.22f;
        defaultDisappearPos = transform.localPosition;
        defaultDisappearPos.y = -Device.orthoScreenHeight * 0.5f - bgHeight * 0.5f - 0.75f;

        transform.localPosition = defaultDisappearPos;

        // buttonsEnabled starts true, so this call really fires OnButtonStatusChanged(false) and
        // subclasses start with their buttons off.
        ChangeButtonStatus(false);
    }


    public void ChangeButtonStatus(bool enable)
    {
        // Repeated requests for the same state are dropped, so subclasses only hear actual
        // changes.
        if (buttonsEnabled == enable)
        {
            return;
        }
        buttonsEnabled = enable;

        OnButtonStatusChanged(enable);
    }

    protected virtual void OnButtonStatusChanged(bool status)
    {
        
    }

    public void Show(bool withAnimation = true)
    {
        Vector3 endValue = defaultAppearPos;
        endValue.z = transform.localPosition.z;
        if (!withAnimation)
        {
            transform.localPosition = endValue;
            OnEnterScreen();
            return;
        }
        HOTween.To(transform, 0.4f,
            new TweenParms().Prop("localPosition", endValue).Ease(EaseType.EaseOutExpo).OnComplete(OnEnterScreen));
    }


    public void Close(bool destroy = true, bool withAnimation = true, float delay = 0)
    {
        // Stored before the slide starts so that OnExitScreen, which runs when the slide ends,
        // knows whether to destroy the object.
        destroyWhenClosed = destroy;
        if (withAnimation)
        {
            ChangeButtonStatus(false);
            Vector3 endValue = defaultDisappearPos;
            endValue.z = transform.localPosition.z;
            HOTween.To(transform, 0.25f,
                new TweenParms().Delay(delay).Prop("localPosition", endValue)
                    .Ease(EaseType.EaseInSine)
                    .OnComplete(OnExitScreen));
        }
        else
        {
            OnExitScreen();
        }
    }

    protected virtual void OnEnterScreen()
    {
        ChangeButtonStatus(true);
    }

    protected virtual void OnExitScreen()
    {
        if (destroyWhenClosed)
        {
            Destroy(gameObject);
        }
    }

    private void OnScreenLock()
    {
        ChangeButtonStatus(false);
    }

    private void OnScreenUnlock()
    {
        ChangeButtonStatus(true);
    }

    protected virtual void OnEnable()
    {
        RegisterEvents();
    }

    protected virtual void OnDisable()
    {
        UnregisterEvents();
    }

    protected virtual void OnDestroy()
    {
        UnregisterEvents();
    }

    protected virtual void RegisterEvents()
    {
        GSEventManager.OnScreenLock += OnScreenLock;
        GSEventManager.OnScreenUnlock += OnScreenUnlock;
    }

    protected virtual void UnregisterEvents()
    {
        GSEventManager.OnScreenLock -= OnScreenLock;
        GSEventManager.OnScreenUnlock -= OnScreenUnlock;
    }
}
