/*
 * Fits a three-piece background (left cap, stretchable middle, right cap) to a TextMeshPro label.
 * Setting text stretches the middle by X scale and moves the caps to its new ends.
 */
using TMPro;
using UnityEngine;

public class FlexableLabel : MonoBehaviour {
    /*
     * The actual on-stage width
     */
    private float leftW;
    private float rightW;
    private float midW;

    [Header("Linked Objects")]
    public TextMeshPro label;
    public SpriteRenderer bgLeft;
    public SpriteRenderer bgRight;
    public SpriteRenderer bgMid;

    protected virtual void Awake () {
        leftW = bgLeft.sprite.bounds.size.x;
        rightW = bgRight.sprite.bounds.size.x;
        midW = bgMid.sprite.bounds.size.x;
    }

    private string _text;
    public string text {
        get {
            return _text;
        }
        set {
            // Setting the same text skips the relayout.
            if (_text != value) {
                _text = value;
                SetText(value);
            }
        }
    }

    public void SetColors (Color bgColor, Color labelColor) {
        bgMid.color = bgRight.color = bgLeft.color = bgColor;
        label.color = labelColor;
    }

    protected void SetText (string text) {
        label.text = text;

        float width = Ixtefen.Utils.GetTextWidth(label, true);
        float fixedW = leftW * 0.25f + rightW * 0.25f + midW;
        // The middle scale never drops below 1. Example: text 1.0, caps 0.2 each and middle 0.3
        // give (1.0 - 0.16) / 0.3 = 2.8, so the middle becomes 0.84 wide and the left cap sits at
        // -0.519.
        float scaleX = fixedW > 0 ? Mathf.Max((width - (leftW + rightW) * 0.4f) / midW, 1f) : 0f;
        bgMid.transform.localScale = new Vector3(scaleX, 1f, 1f);

        float newMidW = midW * scaleX;
        Vector3 position = bgLeft.transform.localPosition;
        // Each cap is nudged 0.001 toward the centre.
        position.x = -newMidW * 0.5f - leftW * 0.5f + 0.001f;
        bgLeft.transform.localPosition = position;
        position = bgRight.transform.localPosition;
        position.x = newMidW * 0.5f + rightW * 0.5f - 0.001f;
        bgRight.transform.localPosition = position;
    }
}
