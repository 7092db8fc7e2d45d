using UnityEngine;

/// <summary>
/// Asks the player to connect with Facebook for a social feature (the reason: "Messages",
/// "FriendInvite", "RequestEnergy", "RequestPass"); closes once connected.
/// </summary>
public class FacebookConnectContent : PopupContent
{
	[Header("Linked Objects")]
	public TMPro.TextMeshPro descLabel;
	public FacebookButton facebookButton;

	private string reasonInfo;

	public void Init(string aReasonInfo)
	{
		reasonInfo = aReasonInfo;

		popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("FACEBOOK/CONNECT_TITLE"));
		descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("FACEBOOK/CONNECT_TEXT");
		facebookButton.SetAsConnectButton();
	}

	private void On_ButtonUp(Button button)
	{
		if (button == facebookButton)
		{
			GSManager.Instance.UserPressedFacebookLogInButton();
			AnalyticsManager.LogEvent("Social:Facebook:Connect:" + reasonInfo);
		}
	}

	public override void OnButtonStatusChanged(bool enabled)
	{
		facebookButton.isActive = enabled;
	}

	private void OnFacebookAuthChange(bool status)
	{
		if (status)
		{
			popup.Close();
		}
	}

	private void OnEnable()
	{
		GSEventManager.OnFacebookAuthChange += OnFacebookAuthChange;
	}

	private void OnDisable()
	{
		GSEventManager.OnFacebookAuthChange -= OnFacebookAuthChange;
	}
}
