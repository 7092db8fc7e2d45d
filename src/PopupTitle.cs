/*
 * Sizes a three-piece title background to its label: Awake caches the widths of the left, middle
 * and right sprites, and SetText uses them to stretch the middle piece to the clamped text width
 * and move the end pieces beside it. SetText relies on those cached widths, so Awake must run
 * first.
 */
using UnityEngine;
using TMPro;
using Ixtefen;

public class PopupTitle : MonoBehaviour
{

    // components
    private SpriteRenderer midRenderer;
    private float leftW;
    private float rightW;
    private float midW;

    // linked objects
    [Header("Linked Objects")]
    public TextMeshPro label;
    public Transform bgLeft;
    public Transform bgMid;
    public Transform bgRight;

    //

    // settings
    [Header("Settings")]
    public float minWidth = 2;
    public float maxWidth = 3.5f;

    void Awake()
    {
        midRenderer = bgMid.GetComponent<SpriteRenderer>();

        leftW = bgLeft.GetComponent<SpriteRenderer>().bounds.size.x;
        rightW = bgRight.GetComponent<SpriteRenderer>().bounds.size.x;
        midW = midRenderer.bounds.size.x;
    }

    public void SetText(string text)
    {
        label.text = text;
        float textWidth = Utils.GetTextWidth(label, true);
        float totalWidth = 0f;

        // Text wider than maxWidth is shrunk to fit it, while narrower text still gets at least
        // minWidth of background.
        if (textWidth > maxWidth)
        {
            Utils.FitTextToWidth(label, maxWidth);
            totalWidth = maxWidth;
        }
        else
        {
            totalWidth = Mathf.Max(textWidth, minWidth);
        }

        // For example, midW 1 and totalWidth 2.5 give an x scale of 2.5, so adjustedMidWidth
        // equals totalWidth.
        float scaleFactor = totalWidth / midW;
        bgMid.localScale = new Vector3(scaleFactor, 1, 1);

        float adjustedMidWidth = midW * scaleFactor;

        Vector3 pos1 = bgLeft.transform.localPosition;
        // Each end piece is centred half its own width past the middle's edge and moved 0.01
        // inward, so the pieces overlap slightly.
        pos1.x = -adjustedMidWidth * 0.5f - leftW * 0.5f + 0.01f;
        bgLeft.transform.localPosition = pos1;

        Vector3 pos2 = bgRight.transform.localPosition;
        pos2.x = adjustedMidWidth * 0.5f + rightW * 0.5f - 0.01f;
        bgRight.transform.localPosition = pos2;
    }
}
