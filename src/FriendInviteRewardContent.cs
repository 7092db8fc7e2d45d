using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the reward for friends who play the game, and collects it.
/// </summary>
public class FriendInviteRewardContent : PopupContent
{
	[Header("Linked Objects")]
	public TMPro.TextMeshPro descLabel;
	public ItemBuyPopupIcon rewardIcon;
	public StandardButton buttonCollect;

	private RewardData rewardData;

	public void Init(RewardData aRewardData)
	{
		rewardData = aRewardData;

		popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("FRIEND_INVITE/REWARD_TITLE"));
		buttonCollect.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/COLLECT");

		if (rewardData != null)
		{
			ShowReward();
		}
	}

	private void ShowReward()
	{
		AssetManager assetManager = (AssetManager)FindObjectOfType(typeof(AssetManager));

		if (rewardData.hardCoin > 0)
		{
			descLabel.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STORE/X_GOLD_COIN"), rewardData.hardCoin);
			rewardIcon.SetIcon(assetManager.GetSprite("Hard Coin Item Icon"));
			rewardIcon.SetBadge(new IconBadgeSettings(IconBadgeType.CoinCount, rewardData.hardCoin));
		}
		else if (rewardData.softCoin > 0)
		{
			descLabel.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STORE/X_YING_YANGS"), rewardData.softCoin);
			rewardIcon.SetIcon(assetManager.GetSprite("Soft Coin Item Icon"));
			rewardIcon.SetBadge(new IconBadgeSettings(IconBadgeType.CoinCount, rewardData.softCoin));
		}
		else if (rewardData.vGoods != null)
		{
			foreach (KeyValuePair<string, int> vGood in rewardData.vGoods)
			{
				descLabel.text = string.Empty;
				rewardIcon.SetIcon(assetManager.GetSprite(vGood.Key + " Item Icon"));
				rewardIcon.SetBadge(new IconBadgeSettings(IconBadgeType.ItemCount, vGood.Value));
				break;
			}
		}
	}

	private void On_ButtonUp(Button button)
	{
		if (button == buttonCollect)
		{
			if (rewardData != null)
			{
				DataManager.Instance.rewardManager.CollectReward(rewardData, "FriendInvite");
			}

			AnalyticsManager.LogEvent("Reward:FriendInvite:RewardCollected");
			popup.Close();
		}
	}

	public override void OnButtonStatusChanged(bool enabled)
	{
		buttonCollect.isActive = enabled;
	}
}
