/*
 * Configures an app update prompt. A major update sets the major texts and labels the update
 * button. A minor update also activates a cancel button labelled "later" and shifts the update
 * button left to make room. Pressing update opens the store page for the configured googlePlayId
 * and leaves the popup open; pressing cancel closes it. Both buttons follow the popup's button
 * enable state.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class AppUpdatePopupContent : PopupContent
{
    [Header("Linked Objects")]
    public SpriteRenderer imageRenderer;
    public TextMeshPro titleLabel;
    public TextMeshPro descLabel;
    public StandardButton updateButton;
    public StandardButton cancelButton;

    [Header("Sprites Objects")]
    public Sprite spriteMaster;
    public Sprite spriteNinja;

    public void Init(bool isMajorUpdate)
    {
        // The close button is hidden in both cases, so only the minor case offers a way to dismiss
        // the prompt, through the cancel button it activates below.
        popup.closeButtonVisible = false;

        // Casual mode picks spriteMaster; any other level mode picks spriteNinja.
        imageRenderer.sprite = DataManager.Instance.currentLevelMode == LevelMode.Casual ? spriteMaster : spriteNinja;

        if (isMajorUpdate)
        {
            titleLabel.text = LocalizationManager.GetTermTranslation("UPDATE_APP/MAJOR_UPDATE");
            descLabel.text = LocalizationManager.GetTermTranslation("UPDATE_APP/MAJOR_UPDATE_TEXT");
        }
        else
        {
            titleLabel.text = LocalizationManager.GetTermTranslation("UPDATE_APP/NEW_UPDATE");
            descLabel.text = LocalizationManager.GetTermTranslation("UPDATE_APP/NEW_UPDATE_TEXT");
            cancelButton.text = LocalizationManager.GetTermTranslation("UPDATE_APP/LATER");
            cancelButton.gameObject.SetActive(true);

            Vector3 pos = updateButton.transform.localPosition;
            pos.x = -1.18f;
            updateButton.transform.localPosition = pos;
        }

        updateButton.text = LocalizationManager.GetTermTranslation("UPDATE_APP/UPDATE"); ;
    }

    private void On_ButtonUp(Button button)
    {
        string buttonName = button.buttonName;
        if (buttonName == "Update")
        {
            Application.OpenURL("market://details?id=" + miraTo.Config.googlePlayId);
        }
        else if (buttonName == "Cancel")
        {
            popup.Close();
        }
    }
    
    public override void OnButtonStatusChanged(bool enabled)
    {
        updateButton.isActive = enabled;
        cancelButton.isActive = enabled;
    }
}
