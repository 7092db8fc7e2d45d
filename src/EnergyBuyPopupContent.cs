using UnityEngine;

/// <summary>
/// The out-of-energy popup: energy refill for hard coins. Once the player has the energy needed,
/// it closes and goes back to the popup that opened it, or lets the level go on (in game).
/// Closed without energy, the game goes back to the map.
/// </summary>
public class EnergyBuyPopupContent : EnergyBuyBasePopupContent
{
	private int neededEnergy;
	private Popup refererPopup;
	private GameController gameController;

	public void InitOutOfEnergy(int aNeededEnergy, string aRefererInfo)
	{
		InitOutOfEnergy(aNeededEnergy, null, null, aRefererInfo, false);
	}

	public void InitOutOfEnergy(int aNeededEnergy, GameController aGameController, string aRefererInfo, bool useSpecialOffer)
	{
		InitOutOfEnergy(aNeededEnergy, null, aGameController, aRefererInfo, useSpecialOffer);
	}

	public void InitOutOfEnergy(int aNeededEnergy, Popup aRefererPopup, string aRefererInfo, GameController aGameController)
	{
		InitOutOfEnergy(aNeededEnergy, aRefererPopup, aGameController, aRefererInfo, false);
	}

	private void InitOutOfEnergy(int aNeededEnergy, Popup aRefererPopup, GameController aGameController, string aRefererInfo, bool useSpecialOffer)
	{
		neededEnergy = aNeededEnergy;
		refererPopup = aRefererPopup;
		gameController = aGameController;

		Init(I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/TITLE"), useSpecialOffer, true, aRefererInfo, "OutOfEnergy");
		LogEnergyEvent("Open");
	}

	protected override void UpdateContent(bool withAnimation)
	{
		base.UpdateContent(withAnimation);

		descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(hasInfiniteEnergy ? "ENERGY/INFINITE_ENERGY" : "ENERGY/REFILL_ENERGY_NOW");
	}

	// Where to go once the player has the energy: back to the referer popup, or the level starts again.
	private void SetContinuation(Popup closingPopup)
	{
		if (refererPopup != null)
		{
			closingPopup.SetNextPopup(refererPopup, true);
		}

		if (gameController != null)
		{
			closingPopup.SetCloseCallBack(gameController.gameObject, "RefreshLevel");
		}
	}

	private void Continue()
	{
		SetContinuation(popup);
		popup.Close();
	}

	protected override void EnergyPurchasedOnThisPopup()
	{
		Continue();
	}

	protected override void EnergyPurchasedViaCoinPopup(StoreContent coinPopup, Popup infoPopup)
	{
		if (infoPopup == null)
		{
			popup.Show(false, true);
			return;
		}

		SetEnergyPurchaseInfoPopup(infoPopup);
		SetContinuation(infoPopup);
		popup.Destroy();
	}

	protected override void OnInGameItemChanged(InGameItem item)
	{
		base.OnInGameItemChanged(item);

		// energy that came in while waiting (timer, gift) lets the player go on too
		if (_status == PopupContentStatus.Visible && !isWaitingCoinPurchase && !energyPurchased &&
			item.settings.key == InGameItemKeys.GetEnergyKey() && item.count >= neededEnergy)
		{
			Continue();
		}
	}

	protected override void OnCoinPurchaseCanceled(Popup coinPopup)
	{
		bool openedTheStore = isWaitingCoinPurchase;
		base.OnCoinPurchaseCanceled(coinPopup);

		if (openedTheStore)
		{
			coinPopup.SetNextPopup(popup, false);
		}
	}

	private void Dismiss()
	{
		LogEnergyEvent("Close");

		if (refererPopup != null)
		{
			popup.SetNextPopup(refererPopup, true);
		}

		if (gameController != null)
		{
			gameController.GoBackToMap();
		}

		popup.Close();
	}

	public override void OnCloseButtonPressed()
	{
		Dismiss();
	}

	public override void OnPhysicalBackButtonPressed()
	{
		Dismiss();
	}
}
