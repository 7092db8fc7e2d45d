/*
 * Lays out one dashboard cell around its own centre: an icon, a short or long background, a text
 * or sprite content and a plus button. Plus presses are forwarded to the Dashboard under cellName.
 * Dashboard calls GetWidth for either background to choose a background and place the cells, and
 * SetLongBg then swaps the sprite and reruns UpdateScene. Dark mode tweens _darkness and tints the
 * button's material on each tween update.
 */
using Holoville.HOTween;
using TMPro;
using UnityEngine;

public class DashboardCell : MonoBehaviour {
    // horizontal distance from center to content sprite's edge
    private const float iconPadding = -0.125f;
    // horizontal distance from center to button's edge
    private const float buttonPadding = -0.026f;
    // horizontal distance from center to label's fixed edge
    private const float labelPadding = -0.25f;
    // button material
    private Material buttonMaterial;
    private bool isActive = true;
    public string cellName;
    /*
     * flag to see if dark effect enabled
     */
    private bool isDarkModeEnabled;
    /*
     * Darkness, the higher this value, the darker the content will be
     * from 0 -> 1
     */
    [System.NonSerialized]
    public float _darkness;
    private Color color = Color.white;
    public Dashboard dashboard;
    private bool usesLongBg;

    public float currentWidth {
        get {
            return GetWidth(usesLongBg);
        }
    }

    [Header("Sprites")]
    public Sprite iconSprite;
    public Sprite bgSprite;
    public Sprite longBgSprite;

    [Header("Linked Object")]
    public SpriteRenderer icon;
    public SpriteRenderer contentImage;
    public TextMeshPro contenLabel;
    public Button button;
    public SpriteRenderer bg;

    void Awake () {
        icon.sprite = iconSprite;
        // UpdateDarkness writes only to this material, so only the button is tinted.
        buttonMaterial = button.GetComponent<Renderer>().material;

        UpdateScene();
    }

    /*
     * Set string content
     */
    public void SetContent (string text) {
        // Exactly one of the label and the sprite is shown at a time.
        contenLabel.gameObject.SetActive(true);

        contenLabel.text = text;
        contentImage.gameObject.SetActive(false);
    }

    /*
     * Set sprite content
     */
    public void SetContent (Sprite sprite) {
        contentImage.gameObject.SetActive(true);

        contentImage.sprite = sprite;
        contenLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// The flag gates both the button's isActive and On_ButtonUp.
    /// </summary>
    public void SetActive (bool active) {
        if (isActive == active) {
            return;
        }
        isActive = active;

        button.isActive = active;
    }

    /*
     * Set dark mode
     */
    public void SetDarkModeEnabled (bool enabled) {
        if (enabled == isDarkModeEnabled) {
            return;
        }
        isDarkModeEnabled = enabled;

        // The tween addresses _darkness by name, so the field must stay public and keep this name.
        // At 0.35 darkness, UpdateDarkness gives a grey of 0.65.
        HOTween.To(this, 0.3f, new TweenParms()
                   .Prop("_darkness", enabled ? 0.35f : 0f)
                   .OnUpdate(UpdateDarkness));
    }

    /*
     * Set bg image based on current content
     */
    public void SetLongBg (bool longBg) {
        usesLongBg = longBg;

        bg.sprite = longBg ? longBgSprite : bgSprite;

        UpdateScene();
    }

    public float GetWidth (bool longBg) {
        float bgW = (longBg ? longBgSprite.bounds.size.x : bgSprite.bounds.size.x) * 0.5f;
        // Each side takes whichever reaches farther from the background centre: the background's
        // half-width or the piece sticking out (the icon on the left, the button on the right).
        // Example: bgW 0.5, icon 0.5 and button 0.4 give max(0.625, 0.5) + max(0.674, 0.5) =
        // 1.299.
        return Mathf.Max(iconSprite.bounds.size.x * 0.5f + bgW + iconPadding, bgW) + Mathf.Max(button.size.x * 0.5f + bgW + buttonPadding, bgW);
    }

    void UpdateScene () {
        float bgW = (usesLongBg ? longBgSprite.bounds.size.x : bgSprite.bounds.size.x) * 0.5f;
        float currentW = GetWidth(usesLongBg);
        Vector3 tVector = bg.transform.localPosition;
        // Shifts the background so the icon side's outer edge lands at -currentW/2, which centres
        // the group. The icon, button and label are then placed inward from the background's edges
        // by the negative paddings.
        tVector.x = -currentW * 0.5f + iconSprite.bounds.size.x * 0.5f + iconPadding + bgW;
        bg.transform.localPosition = tVector;
        float bgX = tVector.x;

        tVector = icon.transform.localPosition;
        tVector.x = bgX - bgW - iconPadding;
        icon.transform.localPosition = tVector;

        tVector = button.transform.localPosition;
        tVector.x = bgX + bgW + buttonPadding;
        button.transform.localPosition = tVector;

        tVector = contenLabel.transform.localPosition;
        tVector.x = bgX + bgW + labelPadding;
        contenLabel.transform.localPosition = tVector;

        // Label width, maximum font size and the button's hit box switch with the background, so
        // the long background gets a wider hit area.
        if (!usesLongBg) {
            contenLabel.textContainer.width = 0.6f;
            contenLabel.fontSizeMax = 2.25f;
            BoxCollider2D collider = button.GetComponent<BoxCollider2D>();
            collider.offset = new Vector2(-0.63f, 0f);
            collider.size = new Vector2(1.66f, 0.53f);
        } else {
            contenLabel.textContainer.width = 0.88f;
            contenLabel.fontSizeMax = 2.9f;
            BoxCollider2D collider = button.GetComponent<BoxCollider2D>();
            collider.offset = new Vector2(-0.85f, 0f);
            collider.size = new Vector2(2.06f, 0.53f);
        }
    }

    // UI methods

    void UpdateDarkness () {
        color.r = color.g = color.b = 1f - _darkness;
        buttonMaterial.color = color;
    }

    void On_ButtonUp (Button button) {
        // Forwards only the button named Plus, and only while active; Dashboard then applies its
        // own active and Visible check.
        if (!isActive) {
            return;
        }

        if (button.buttonName == "Plus") {
            dashboard.OnCellButtonPressed(cellName);
        }
    }
}
