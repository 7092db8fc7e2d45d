/*
 * Base for a HUD text label that fades in and out with HOTween and destroys its own game object
 * once faded out or when the game resets. Awake makes the label transparent at once. Show and Hide
 * each start a one-second tween on the label's color, and the isVisible flag makes repeated calls
 * do nothing. Subclasses call Init to set the text, controller and position, and may override the
 * visibility hooks and event registration.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using TMPro;

public class GameHudInfo : MonoBehaviour {

    protected GameController gameController;
    private bool isVisible;
    [Header("Linked Objects")]
    public TextMeshPro label;

    private Color color = Color.white;

    protected virtual void Awake() {
        UpdateAlpha(0, 0);
    }

    protected void Init(string text, GameController controller, Vector3 position) {
        label.text = text;
        gameController = controller;
        gameObject.transform.position = position;
    }

    public void Show(float delay) {
        if (isVisible) {
            return;
        }

        isVisible = true;
        UpdateAlpha(1f, 1f, delay);
    }

    public void Hide() {
        if (!isVisible) {
            return;
        }

        isVisible = false;
        UpdateAlpha(0f, 1f);
    }

    /// <summary>
    /// Only the alpha of the shared color changes. With time 0 the color is set at once and no
    /// callback runs. Otherwise the tween ends in OnVisible or OnInvisible, depending on the target
    /// alpha.
    /// </summary>
    private void UpdateAlpha(float alpha, float time, float delay = 0) {
        color.a = alpha;
        if (time > 0) {
            var tweenParams = new TweenParms();
            tweenParams.Prop("color", color);
            if (alpha == 0) {
                tweenParams.OnComplete(OnInvisible);
            }
            else {
                tweenParams.OnComplete(OnVisible);
            }
            if (delay > 0) {
                tweenParams.Delay(delay);
            }

            HOTween.To(label, time, tweenParams);
        }
        else {
            label.color = color;
        }
    }

    protected virtual void OnVisible() { }

    /// <summary>
    /// A finished fade-out destroys the label, so a hidden instance cannot be shown again.
    /// </summary>
    protected virtual void OnInvisible() {
        Destroy(gameObject);
    }

    private void OnGameReset() {
        Destroy(gameObject);
    }

    private void OnEnable() {
        RegisterEvents();
    }

    private void OnDisable() {
        UnregisterEvents();
    }
	
    private void OnDestroy() {
        UnregisterEvents();
    }

    protected virtual void RegisterEvents() {
        EventManager.OnGameReset += OnGameReset;
    }

    protected virtual void UnregisterEvents() {
        EventManager.OnGameReset -= OnGameReset;
    }
}
