using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store popup with its tabs (coins, offers). A popup that opens the store to get coins for
/// its own purchase listens to the static events: OnPurchaseCompleted (coins bought; it retries
/// its purchase, adds it to the info popup and calls ItemPurchaseSuccessfuly or
/// ItemPurchaseFailed, which close the store), OnPurchaseFailed and OnPurchaseCanceled (the player
/// closed the store).
/// </summary>
public class StoreContent : PopupContent
{
	public const string TAB_COINS = "Coins";
	public const string TAB_OFFERS = "Offers";

	public delegate void PurchaseResultAction(Popup storePopup, Popup infoPopup);
	public delegate void PurchaseCancelAction(Popup storePopup);

	public static event PurchaseResultAction OnPurchaseCompleted;
	public static event PurchaseResultAction OnPurchaseFailed;
	public static event PurchaseCancelAction OnPurchaseCanceled;

	[Header("Tabs")]
	public StoreCoinContent coinContent;
	public StoreOfferContent offerContent;
	public StandardButton coinsTabButton;
	public StandardButton offersTabButton;

	private string refererInfo;
	private string currentTab;
	private long openTime;
	private Dictionary<string, int> transactionButtons = new Dictionary<string, int>();
	private Dictionary<string, int> transactionsCompleted = new Dictionary<string, int>();

	public void Init(string aRefererInfo, string selectedTab = null)
	{
		refererInfo = aRefererInfo;
		openTime = Ixtefen.Utils.GetGMTInSeconds();

		// the store is where offers that were never started start their timers
		DataManager.Instance.storeOfferManager.GetSpecialOffers(true);
		GSManager.Instance.StoreOpened(refererInfo);

		coinContent.OnPurchaseComplete = OnSubContentPurchaseComplete;
		coinContent.OnPurchaseFailed = OnSubContentPurchaseFailed;
		bool hasCoins = coinContent.Init(this, refererInfo);

		offerContent.OnPurchaseComplete = OnSubContentPurchaseComplete;
		offerContent.OnPurchaseFailed = OnSubContentPurchaseFailed;
		bool hasOffers = offerContent.Init(this, refererInfo);

		coinsTabButton.gameObject.SetActive(hasCoins && hasOffers);
		offersTabButton.gameObject.SetActive(hasCoins && hasOffers);

		ShowTab((selectedTab == TAB_OFFERS && hasOffers) || !hasCoins ? TAB_OFFERS : TAB_COINS);
	}

	private void ShowTab(string tab)
	{
		currentTab = tab;
		coinContent.gameObject.SetActive(tab == TAB_COINS);
		offerContent.gameObject.SetActive(tab == TAB_OFFERS);
	}

	private StoreSubContent currentContent
	{
		get { return currentTab == TAB_OFFERS ? (StoreSubContent)offerContent : coinContent; }
	}

	// Purchases of the tabs

	private void OnSubContentPurchaseComplete(Popup infoPopup)
	{
		if (OnPurchaseCompleted != null)
		{
			OnPurchaseCompleted(popup, infoPopup);
		}
	}

	private void OnSubContentPurchaseFailed(Popup infoPopup)
	{
		if (OnPurchaseFailed != null)
		{
			OnPurchaseFailed(popup, infoPopup);
		}
	}

	/// <summary>
	/// The item the store was opened for has been bought: the store closes.
	/// </summary>
	public void ItemPurchaseSuccessfuly()
	{
		CloseByGame();
	}

	/// <summary>
	/// The item the store was opened for could not be bought: the store closes.
	/// </summary>
	public void ItemPurchaseFailed()
	{
		CloseByGame();
	}

	private void CloseByGame()
	{
		currentContent.OnContentClosed();
		popup.Close();
	}

	public void OnTransactionButtonPressed(string id)
	{
		int count;
		transactionButtons.TryGetValue(id, out count);
		transactionButtons[id] = count + 1;
	}

	public void OnTransactionButtonCompleted(string id)
	{
		int count;
		transactionsCompleted.TryGetValue(id, out count);
		transactionsCompleted[id] = count + 1;
	}

	// PopupContent

	private void On_ButtonUp(Button button)
	{
		if (button == coinsTabButton)
		{
			ShowTab(TAB_COINS);
		}
		else if (button == offersTabButton)
		{
			ShowTab(TAB_OFFERS);
		}
	}

	public override void OnCloseButtonPressed()
	{
		currentContent.OnCloseButtonPressed();

		if (OnPurchaseCanceled != null)
		{
			OnPurchaseCanceled(popup);
		}

		base.OnCloseButtonPressed();
	}

	public override void OnPhysicalBackButtonPressed()
	{
		OnCloseButtonPressed();
	}

	public override void OnButtonStatusChanged(bool enabled)
	{
		coinsTabButton.isActive = enabled;
		offersTabButton.isActive = enabled;
		coinContent.OnButtonStatusChanged(enabled);
		offerContent.OnButtonStatusChanged(enabled);
	}

	public override void OnExitScreen()
	{
		base.OnExitScreen();

		GSManager.Instance.StoreClosed(transactionButtons, transactionsCompleted, Ixtefen.Utils.GetGMTInSeconds() - openTime, refererInfo);
	}
}
