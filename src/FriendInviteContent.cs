using UnityEngine;

/// <summary>
/// Invites Facebook friends to the game; once enough friends play, the friends reward can be
/// collected here.
/// </summary>
public class FriendInviteContent : PopupContent
{
	[Header("Linked Objects")]
	public TMPro.TextMeshPro descLabel;
	public TMPro.TextMeshPro progressLabel;
	public StandardButton inviteButton;
	public StandardButton collectButton;

	private RewardManager rewardManager;

	public void Init()
	{
		rewardManager = DataManager.Instance.rewardManager;

		popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("MESSAGES/APP_INVITE_TITLE"));
		descLabel.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("FRIEND_INVITE/TEXT"), rewardManager.friendCountToUnlockFriendReward);
		inviteButton.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/INVITE");
		collectButton.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/COLLECT");

		UpdateContent();
		AnalyticsManager.LogEvent("UI:FriendInvite:Open");
	}

	private void UpdateContent()
	{
		int needed = rewardManager.friendCountToUnlockFriendReward;
		int count = Mathf.Min(DataManager.Instance.userData.friendIdsForFriendReward.Count, needed);

		progressLabel.text = count + "<#ff9572>/</color>" + needed;
		collectButton.gameObject.SetActive(rewardManager.FacebookFriendRewardUnlockedButNotCollected());
	}

	private void On_ButtonUp(Button button)
	{
		if (button == inviteButton)
		{
			FBMessenger.AppInviteButtonPressed();
			AnalyticsManager.LogEvent("Social:Facebook:AppInvite:FriendInvite");
		}
		else if (button == collectButton)
		{
			Popup rewardPopup = PopupManager.CreateFriendInviteReward(rewardManager.GetReward(RewardManager.facebookFriendsRewardsKey));
			popup.SetNextPopup(rewardPopup, true);
			popup.Close();
		}
	}

	public override void OnButtonStatusChanged(bool enabled)
	{
		inviteButton.isActive = enabled;
		collectButton.isActive = enabled;
	}

	private void OnRewardStatusChanged()
	{
		UpdateContent();
	}

	private void OnEnable()
	{
		EventManager.OnFriendListForFriendRewardUpdated += OnRewardStatusChanged;
		EventManager.OnUserRewardsChanged += OnRewardStatusChanged;
	}

	private void OnDisable()
	{
		EventManager.OnFriendListForFriendRewardUpdated -= OnRewardStatusChanged;
		EventManager.OnUserRewardsChanged -= OnRewardStatusChanged;
	}
}
