using UnityEngine;

/// <summary>
/// The in-level pause popup: resume (closing it lets the game go on) or quit the level.
/// </summary>
public class PausePopupContent : PopupContent
{
	[Header("Linked Objects")]
	public StandardButton resumeButton;
	public StandardButton quitButton;

	private GameController gameController;
	private int level;

	public void Init(int aLevel, GameController aGameController)
	{
		level = aLevel;
		gameController = aGameController;

		popup.SetTitleText(string.Format(I2.Loc.LocalizationManager.GetTermTranslation("GAMEPLAY/LEVEL_X"), level));
		resumeButton.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/RESUME");
		quitButton.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/QUIT");

		LogEvent("Open");
	}

	private void On_ButtonUp(Button button)
	{
		if (button == resumeButton)
		{
			LogEvent("Resume");
			popup.Close();
		}
		else if (button == quitButton)
		{
			LogEvent("Quit");
			Popup quitPopup = PopupManager.CreateQuitLevelPopup(gameController);
			quitPopup.Show(true, true);
		}
	}

	public override void OnButtonStatusChanged(bool enabled)
	{
		resumeButton.isActive = enabled;
		quitButton.isActive = enabled;
	}

	private void LogEvent(string eventName)
	{
		AnalyticsManager.LogEvent("UI:Pause:Level" + level.ToString("d4") + ":" + eventName);
	}
}
