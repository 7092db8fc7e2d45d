using UnityEngine;

/// <summary>
/// Offered in Ninja mode when the slashes run out: buy extra slashes for hard coins and go on, or
/// skip and fail the level.
/// </summary>
public class ExtraSlashBuyContent : GameHelperContent
{
	public void Init(GameController gameCtrl)
	{
		string key = InGameItemKeys.GetBoosterKey(BoosterType.ExtraSlash);
		int slashCount = dataManager.GetInGameItem(key).settings.cost.itemCount;

		string title = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/EXTRA_SLASH/TITLE");
		string purchaseText = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/PLUS_X_EXTRA_SLASH"), slashCount);
		string skipText = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/SKIP");

		Init(gameCtrl, title, purchaseText, skipText, key, false);
	}

	protected override void OnItemSuccesfulyPurchased()
	{
		base.OnItemSuccesfulyPurchased();
		gameController.OnExtraSlashPurchasedOnHelperPopup(popup);
	}

	protected override void OnItemPurchaseDismissed()
	{
		base.OnItemPurchaseDismissed();
		gameController.OnExtraSlashDismissedOnHelperPopup(popup);
	}
}
