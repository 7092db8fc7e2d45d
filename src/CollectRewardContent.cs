/*
 * Shows one reward and collects it. Init caches the managers, sets the fixed texts and renders the
 * reward. ShowReward displays only one kind of reward, in priority order: hard coin, then soft
 * coin, then virtual goods. For virtual goods, the icon and badge come from the first entry and
 * the description joins the localized names. Collect asks RewardManager to collect with the source
 * "MapChest", calls onCollect with the reward id only if that succeeded, logs the result and
 * closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectRewardContent : PopupContent {
    /// <summary>
    /// Receives the id of the reward that was collected.
    /// </summary>
    public delegate void OnCollect(string rewardId);

    private DataManager dataManager;
    private RewardManager rewardManager;

    private RewardData rewardData;
    private OnCollect onCollect;

    [Header("Linked Objects")]
    public TMPro.TextMeshPro descLabel;
    public ItemBuyPopupIcon rewardIcon;
    public StandardButton buttonCollect;

    ////////////////////////////////////////////////////////////////////////////

    public void Init(RewardData aRewardData, OnCollect onCollectFunc) {
        rewardData = aRewardData;
        onCollect = onCollectFunc;

        // The managers are fetched in Init rather than Awake, so nothing here can use them before
        // Init runs.
        dataManager = DataManager.Instance;
        rewardManager = dataManager.rewardManager;

        popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_REWARD/TITLE"));
        buttonCollect.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/COLLECT");
        
        ShowReward(aRewardData);

        LogEvent("Open");
    }

    private void ShowReward(RewardData aRewardData) {
        // With a null reward nothing is rendered, and the icon and label keep whatever they showed
        // before.
        if (aRewardData == null) {
            return;
        }

        var assetManager = (AssetManager)GameObject.FindObjectOfType(typeof(AssetManager));

        int hardCoin = aRewardData.hardCoin;
        int softCoin = aRewardData.softCoin;
        Dictionary<string, int> vGoods = aRewardData.vGoods;
        rewardIcon.gameObject.SetActive(true);
        descLabel.gameObject.SetActive(true);

        // Only one amount is shown: hard coin 5 with soft coin 100 displays just the 5 gold coins.
        if (hardCoin > 0) {
            descLabel.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STORE/X_GOLD_COIN"), hardCoin);
            rewardIcon.SetIcon(assetManager.GetSprite("Hard Coin Item Icon"));
            rewardIcon.SetBadge(new IconBadgeSettings(IconBadgeType.CoinCount, hardCoin));
        }
        else if (softCoin > 0) {
            descLabel.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STORE/X_YING_YANGS"), softCoin);
            rewardIcon.SetIcon(assetManager.GetSprite("Soft Coin Item Icon"));
            rewardIcon.SetBadge(new IconBadgeSettings(IconBadgeType.CoinCount, softCoin));
        }
        else if (vGoods != null && vGoods.Count > 0) {
            string iconKey = string.Empty;
            int badgeCount = 0;
      
            string totalText = string.Empty;
            int count = 0;
            // The "first" entry is the first in the dictionary's enumeration order. It supplies
            // the icon and badge even if it has no localized name.
            foreach (var vGood in vGoods) {
                string vGoodKey = vGood.Key;
                int vGoodCount = vGood.Value;
                if (count == 0) {
                    iconKey = vGoodKey;
                    badgeCount = vGoodCount;
                }

                // Items that VGoodLocalizedName returns null for are left out of the text. The
                // comma goes in only once the text is non-empty, so there are no leading
                // separators.
                string text = this.VGoodLocalizedName(vGoodKey);
                if (text != null) {
                    if (!string.IsNullOrEmpty(totalText)) {
                        totalText += ", ";
                    }
                    totalText += text;
                }

                count++;
            }

            descLabel.text = totalText;

            // The sprite name is the item key followed by " Item Icon".
            rewardIcon.SetIcon(assetManager.GetSprite(iconKey + " Item Icon"));
            rewardIcon.SetBadge(new IconBadgeSettings(IconBadgeType.ItemCount, badgeCount));
        }
    }

    private string VGoodLocalizedName(string inGameItemKey) {
        // The energy key and booster keys have names; every other key returns null and is left out
        // of the description.
        if (inGameItemKey == InGameItemKeys.GetEnergyKey()) {
            return I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/NAME");
        }

        BoosterType boosterType = Booster.GetType(inGameItemKey);
        if (boosterType != BoosterType.None) {
            return Booster.GetLocalizedName(boosterType, true);
        }

        return null;
    }

    private void CollectRewards() {
        // "MapChest" is passed as the collection source. The callback runs only when the manager
        // reports success and a callback was given.
        var isRewardCollected = rewardManager.CollectReward(rewardData, "MapChest");
        if (isRewardCollected && onCollect != null) {
            onCollect(rewardData.id);
        }

        LogEvent("RewardCollected");
    }

    ////////////////////////////////////////////////////////////////////////////
    // ANALYTICS

    private void LogEvent(string eventName) {
        // Example: "Reward:Chest:Open:" followed by the reward id, or nothing after the last colon
        // when there is no reward.
        AnalyticsManager.LogEvent("Reward:Chest:" + eventName + ":" + (rewardData != null ? rewardData.id : string.Empty));
    }

    ////////////////////////////////////////////////////////////////////////////

    private void On_ButtonUp(Button button) {
        // Only "Collect" is handled. The popup closes even when the collection was not reported as
        // successful.
        switch (button.buttonName) {
            case "Collect":
                CollectRewards();
                popup.Close();
                break;
        }
    }
}
