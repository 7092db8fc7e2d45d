using UnityEngine;

/// <summary>
/// Tells the player that something went wrong (a purchase or a request failed).
/// </summary>
public class ErrorPopupContent : PopupContent
{
	[Header("Linked Objects")]
	public TMPro.TextMeshPro descLabel;
	public StandardButton button;

	public void Init()
	{
		popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("ERROR/TITLE"));
		descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ERROR/TEXT");
		button.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/OK");
	}

	private void On_ButtonUp(Button button)
	{
		if (button == this.button)
		{
			popup.Close();
		}
	}

	public override void OnButtonStatusChanged(bool enabled)
	{
		button.isActive = enabled;
	}
}
