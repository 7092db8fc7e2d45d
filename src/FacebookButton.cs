using UnityEngine;

/// <summary>
/// The Facebook button: reads "connect", or "disconnect" once the player is logged in.
/// </summary>
public class FacebookButton : StandardButton
{
	public void SetAsConnectButton()
	{
		text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/CONNECT");
	}

	public void SetAsDisconnectButton()
	{
		text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/DISCONNECT");
	}
}
