/*
 * Fills a popup that tells the player a mode or level set is locked and which level unlocks it.
 * The main level set gets the Ninja mode text, with the minimum level taken from basic settings.
 * Any other set is treated as a special event and uses its own minimum level and sprite. Ok closes
 * the popup.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class LevelModeReqContent : PopupContent
{
	[Header("Sprites")]
	public Sprite spriteSpecialEvent;

	[Header("Linked Objects")]
	public SpriteRenderer imageRenderer;
	public TextMeshPro textLabel;
	public StandardButton buttonOk;

	public void Init(string levelSetName, LevelMode levelMode)
	{
		if(levelSetName == Level.mainLevelSetName)
		{
			// The highlighted heading is joined on before formatting, so {0} in either part
			// becomes the minimum level.
			textLabel.text = string.Format("<#ffd800><size=+1>" + LocalizationManager.GetTermTranslation("LEVEL_MODE/NINJA_MODE") + "</size></color>\\n\\n" +
							 LocalizationManager.GetTermTranslation("LEVEL_MODE/NINJA_MODE_TO_UNLOCK_TEXT"), DataManager.Instance.basicSettings.ninjaModeMinLevel);
			buttonOk.text = LocalizationManager.GetTermTranslation("BUTTON/OK");
			popup.SetTitleText(LocalizationManager.GetTermTranslation("LEVEL_MODE/LOCKED_TITLE"));
		}
		else
		{
			SpecialEventData specialEventData = DataManager.Instance.GetSpecialEvent(levelSetName);
			// An event set with no data shows level 0.
			long minLevel = specialEventData != null ? specialEventData.minLevel : 0;
			textLabel.text = string.Format("<#ffd800><size=+1>" + LocalizationManager.GetTermTranslation("SPECIAL_EVENT/REQ_POPUP_SPECIAL_EVENT") + "</size></color>\\n\\n" +
							 LocalizationManager.GetTermTranslation("SPECIAL_EVENT/REQ_POPUP_DESC"), minLevel);
			buttonOk.text = LocalizationManager.GetTermTranslation("BUTTON/OK");
			popup.SetTitleText(LocalizationManager.GetTermTranslation("SPECIAL_EVENT/REQ_POPUP_TITLE"));
			imageRenderer.sprite = spriteSpecialEvent;
		}
	}
	
	private void On_ButtonUp(StandardButton button)
	{
		string name = button.buttonName;

		if (name == "Ok")
		{
			popup.Close(true, true);
		}
	}

	// PopupContent ------------------------------------------
	public override void OnButtonStatusChanged(bool enabled)
	{
		buttonOk.isActive = enabled;
	}
	//--------------------------------------------------------
}
