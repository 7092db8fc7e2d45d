/*
 * Announces that Ninja mode is unlocked; with the close button hidden, Ok is the way out. Closing
 * the popup sends StartNinjaModeTutorial to the map menu by name.
 */
using UnityEngine;
using TMPro;
using I2.Loc;
	
public class LevelModeUnlockedContent : PopupContent
{
	public TextMeshPro textLabel;
	public StandardButton buttonOk;

	private MapMenu mapMenu;
	private LevelMode levelMode;

	public void Init(MapMenu aMapMenu, LevelMode aLevelMode)
	{
		levelMode = aLevelMode;

		textLabel.text = LocalizationManager.GetTermTranslation("LEVEL_MODE/NINJA_MODE_UNLOCK_TEXT");
		buttonOk.text = LocalizationManager.GetTermTranslation("LEVEL_MODE/TRY_IT_NOW");
		popup.closeButtonVisible = false;
		popup.SetTitleText(LocalizationManager.GetTermTranslation("LEVEL_MODE/UNLOCKED_TITLE"));
		popup.SetCloseCallBack(aMapMenu.gameObject, "StartNinjaModeTutorial");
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

	public override void OnEnterScreen()
	{
		base.OnEnterScreen();

		// The Ninja achievement is reported only when the unlocked mode is Ninja.
		if (levelMode == LevelMode.Ninja)
			AchievementManager.ReportAchievement(Achievement.NINJA);
	}
	//--------------------------------------------------------
}
