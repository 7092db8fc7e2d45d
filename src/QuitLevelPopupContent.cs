using UnityEngine;

/// <summary>
/// Asks the player to confirm quitting the level; confirmed, the game goes back to the map.
/// </summary>
public class QuitLevelPopupContent : PopupContent
{
	[Header("Linked Objects")]
	public TMPro.TextMeshPro descLabel;
	public StandardButton quitButton;
	public StandardButton cancelButton;

	private GameController gameController;

	public void Init(GameController aGameController)
	{
		gameController = aGameController;

		popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("QUIT_LEVEL/TITLE"));
		descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("QUIT_LEVEL/TEXT");
		quitButton.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/QUIT");
		cancelButton.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/CANCEL");
	}

	private void On_ButtonUp(Button button)
	{
		if (button == quitButton)
		{
			AnalyticsManager.LogEvent("UI:QuitLevel:Level" + gameController.level.ToString("d4") + ":Quit");
			gameController.GoBackToMap();
		}
		else if (button == cancelButton)
		{
			popup.Close();
		}
	}

	public override void OnButtonStatusChanged(bool enabled)
	{
		quitButton.isActive = enabled;
		cancelButton.isActive = enabled;
	}
}
