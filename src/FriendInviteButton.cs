/*
 * Shows a red badge on the friend invite button while a friend reward is unlocked but not yet
 * collected, and re-checks on friend-list and reward events.
 */
using UnityEngine;

public class FriendInviteButton : Button {
	public NumberBadge badge;
	
	public FriendInviteButton()
	{
		
	}
	
	protected override void Awake() {
		base.Awake();
		
		badge.SetColors(Color.red, Color.white);
		
		// Starts hidden, so the badge appears only once UpdateBadge finds a pending reward.
		badge.gameObject.SetActive(false);
		
		UpdateBadge();
	}
	
	private void UpdateBadge()
	{
		if (DataManager.Instance.rewardManager.FacebookFriendRewardUnlockedButNotCollected())
		{
			SetBadge(1);
		}
		else
		{
			SetBadge(0);
		}
	}
	
	private void SetBadge(int number)
	{
		badge.gameObject.SetActive(number > 0);
		// Zero hides the badge and larger counts are capped at 99, though UpdateBadge passes only
		// 0 or 1.
		badge.number = (number < 100) ? number : 99;
	}
	
	private void OnRewardStatusChanged()
	{
		UpdateBadge();
	}
	
	protected override void SubscribeEvent() {
		base.SubscribeEvent();
		
		EventManager.OnFriendListForFriendRewardUpdated += OnRewardStatusChanged;
		EventManager.OnUserRewardsChanged += OnRewardStatusChanged;
	}

	protected override void UnsubscribeEvent() {
		base.UnsubscribeEvent();
		
		EventManager.OnFriendListForFriendRewardUpdated -= OnRewardStatusChanged;
		EventManager.OnUserRewardsChanged -= OnRewardStatusChanged;
	}
}
