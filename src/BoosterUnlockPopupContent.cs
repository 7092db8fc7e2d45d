/*
 * Announces a newly unlocked booster. Init shows its name, its icon and a badge with the item's
 * firstStartAmount. The Collect button records the unlock through DataManager and then closes the
 * popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoosterUnlockPopupContent : PopupContent {
    private BoosterType newUnlockedBooster;

    private DataManager dataManager;

    [Header("Linked Objects")]
    public TMPro.TextMeshPro descLabel;
    public ItemBuyPopupIcon icon;
    public StandardButton buttonCollect;

    public List<BoosterSpriteItem> boosterSprites;

    ////////////////////////////////////////////////////////////////////////////
    // UNITY MONOBEHAVIOUR METHODS

    private void Awake() {
        dataManager = DataManager.Instance;
    }

    /// <summary>
    /// Uses dataManager from Awake. The booster's item must exist, because its settings are read
    /// for the badge.
    /// </summary>
    public void Init(BoosterType type) {
        newUnlockedBooster = type;

        var inGameItem = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));

        popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("POWERUP/NEW_POWER_UP"));
        // The translated term is a format string whose {0} receives the booster's localized name.
        descLabel.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("POWERUP/UNLOCKED_TEXT"), Booster.GetLocalizedName(type));
        icon.SetIcon(BoosterSpriteItem.GetSprite(boosterSprites, type));
        icon.SetBadge(new IconBadgeSettings(IconBadgeType.ItemCount, inGameItem.settings.firstStartAmount));

        buttonCollect.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/COLLECT");
    }

    /////////////////////////////////////////////////////////////////////
    // LINKED BUTTON EVENT

    public virtual void On_ButtonUp(Button button) {
        if(button.buttonName == "Collect") {
            // With BoosterType.None no unlock is recorded, but the popup still closes.
            if(newUnlockedBooster != BoosterType.None) {
                dataManager.BoosterUnlocked(newUnlockedBooster, true);
            }
            popup.Close();
        }
    }

    public override void OnButtonStatusChanged(bool enabled) {
        buttonCollect.isActive = enabled;
    }
}
