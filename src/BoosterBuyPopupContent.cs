/*
 * Shows an offer for one booster at a coin price and carries out the purchase. Init loads the item
 * and either its regular or special cost, then fills in the title, description, icon and price
 * button. The Purchase button runs PurchaseItem. A soft-coin purchase deducts coins and grants the
 * boosters locally at once. A hard-coin purchase sends a server request whose callbacks finish the
 * flow. When coins are short, this popup closes in favour of a coins-tab store popup and sets
 * isWaitingCoinPurchase, and the static StoreContent events then call back here. A completed coin
 * purchase retries PurchaseItem. The waiting flag and both store popup references are shared by
 * these handlers and reset together by ClearPurchaseStatus.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoosterBuyPopupContent : PopupContent {
    ////////////////////////////////////////////////////////////////////////////
    // VARIABLES

    enum PurchaseStatus { Purchased, WaitingForServer, NotEnoughCoin, Error }

    /// <summary>
    /// Both are set in Awake, and Init reads dataManager straight away, so Init relies on Awake
    /// having run.
    /// </summary>
    private DataManager dataManager = null;
    private GSManager gsManager = null;

    // Booster Info
    private BoosterType boosterType = BoosterType.None;
    /// <summary>
    /// Set by Init and read by every purchase and result handler, so Init must run before any
    /// button press.
    /// </summary>
    private InGameItem inGameItem = null;
    private InGameItemCost inGameItemCost = null;
    /// <summary>
    /// Changes only the analytics names: the LogEvent prefix and the item type passed to
    /// LoseResource.
    /// </summary>
    private bool isPreBooster = false;

    // Purchase via coin
    private bool isWaitingCoinPurchase = false;

    /// <summary>
    /// coinBuyPopup is the StoreContent created in PurchaseViaCoinPopup. coinBuyInfoPopup arrives
    /// later through OnCoinPurchaseCompleted.
    /// </summary>
    private StoreContent coinBuyPopup = null;
    private Popup coinBuyInfoPopup = null;

    [Header("Sprites")]
    public List<BoosterSpriteItem> boosterSprites;

    [Header("Linked Objects")]
    public TMPro.TextMeshPro descLabel;
    public ItemBuyPopupIcon icon;
    public PurchaseButton purchaseButton;
    public StandardButton standardButton;

    ////////////////////////////////////////////////////////////////////////////
    // UNITY MONOBEHAVIOUR METHODS

    protected virtual void Awake() {
        dataManager = DataManager.Instance;
        gsManager = GSManager.Instance;
    }

    ////////////////////////////////////////////////////////////////////////////

    public void Init(BoosterType type, bool anIsPreBooster, bool useSpecialOffer = false) {
        boosterType = type;
        isPreBooster = anIsPreBooster;

        // The item is looked up by the booster's key, and its settings are dereferenced on the
        // next line, so the item must exist.
        inGameItem = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));
        var settings = inGameItem.settings;
        // The chosen cost drives the badge, the price shown and every later purchase attempt.
        inGameItemCost = useSpecialOffer ? settings.specialCost : settings.cost;

        popup.SetTitleText(Booster.GetLocalizedName(type));
        SetDescription(Booster.GetLocalizedInfo(type));
        icon.SetIcon(BoosterSpriteItem.GetSprite(boosterSprites, type));
		// The badge shows how many boosters one purchase grants (itemCount), not the price.
		icon.SetBadge(new IconBadgeSettings(IconBadgeType.ItemCount, inGameItemCost.itemCount));

        // Initial layout: the purchase button is centred and the standard button is hidden.
        SetButtonVisibility(true, false);
        SetPurchaseButton(inGameItemCost);

        LogEvent("Open");
    }

	/// <summary>
	/// Reuses the same popup for the success screen. It hides the purchase button and shows a
	/// centred green Continue button named "Purchase_Complete", which On_ButtonUp maps to Close.
	/// </summary>
	private void ShowPurchaseCompleteContent() {
		popup.SetTitleText (Booster.GetLocalizedName(boosterType));
		SetDescription (I2.Loc.LocalizationManager.GetTermTranslation("STORE/PURCHASE_COMPLETE"));

        SetButtonVisibility(false, true);
        SetStandardButton(StandardButton.ButtonType.Green, I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/CONTINUE"), "Purchase_Complete");
	}

    private void SetDescription(string text) {
        descLabel.text = text;
    }

    private void SetPurchaseButton(InGameItemCost cost, string text = null) {
        purchaseButton.SetPrice(cost);
        purchaseButton.SetText(text);
    }

    private void SetStandardButton(StandardButton.ButtonType buttonType, string text, string buttonName) {
        standardButton.SetButtonType(buttonType);
        standardButton.SetText(text);
        standardButton.buttonName = buttonName;
    }

    /// <summary>
    /// Positions are world-space x values. With one button visible, that button moves to x = 0.
    /// With both visible, purchase goes to 1.25 and standard to -1.23. With neither visible,
    /// positions are left alone and both are hidden.
    /// </summary>
    private void SetButtonVisibility(bool purchaseBtnVisible, bool standardBtnVisible) {
        if(purchaseBtnVisible && !standardBtnVisible) {
            // Move purchase button to center
            var pos = purchaseButton.transform.position;
            pos.x = 0f;
            purchaseButton.transform.position = pos;
        }
        else if(!purchaseBtnVisible && standardBtnVisible) {
            // Move standard button to center
            var pos = standardButton.transform.position;
            pos.x = 0f;
            standardButton.transform.position = pos;
        }
        else if(purchaseBtnVisible && standardBtnVisible) {
            // Move both buttons to original positions
            var pos = purchaseButton.transform.position;
            pos.x = 1.25f;
            purchaseButton.transform.position = pos;

            pos = standardButton.transform.position;
            pos.x = -1.23f;
            standardButton.transform.position = pos;
        }

        purchaseButton.gameObject.SetActive(purchaseBtnVisible);
        standardButton.gameObject.SetActive(standardBtnVisible);
    }

    /// <summary>
    /// "Select" is logged whatever the outcome, after any store popup has been opened.
    /// </summary>
    private void PurchaseButtonPressed() {
        var status = PurchaseItem();
        if (status == PurchaseStatus.NotEnoughCoin) {
            PurchaseViaCoinPopup();
        }

        LogEvent("Select");
    }

    /// <summary>
    /// The coin check uses &lt;=, so an exact balance is enough. Soft coin example: cost 300,
    /// softCoin 1000, count 2, itemCount 3 leaves softCoin at 700 and count at 5. Hard coin is
    /// never deducted here; only the server request is made, and its result arrives through
    /// OnPurchaseSucceed or OnPurchaseFailed.
    /// </summary>
    private PurchaseStatus PurchaseItem() {
        if (inGameItemCost.coinType == CoinType.Hard) {
            if (inGameItemCost.cost <= dataManager.hardCoin) {
                bool serverCallSucceed = gsManager.BuyBoosterWithHardCoins(
                    boosterType.ToString(), inGameItemCost.itemCount, inGameItemCost.cost,
                    new GSManager.HardTransactionCB(OnPurchaseSucceed),
                    new GSManager.HardTransactionCB(OnPurchaseFailed)
                );

                // Error sending request
                if (!serverCallSucceed) {
                    // If the request could not be sent, the error is handled here before the
                    // method returns, so the caller sees Error.
                    OnPurchaseError();
                }

                return serverCallSucceed ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
            }

            // Not enough HardCoin
            return PurchaseStatus.NotEnoughCoin;
        }
        else {
            if (inGameItemCost.cost <= dataManager.softCoin) {
                // The server is only told about the soft-coin purchase. The balance and the
                // inventory are changed locally on the following lines.
                gsManager.BoughtBoosterWithSoftCoins(boosterType.ToString(), inGameItemCost.itemCount, inGameItemCost.cost);

                // Update SoftCoin
                dataManager.softCoin -= inGameItemCost.cost;

                // Give Booster
                dataManager.ChangeInGameItemCount(inGameItem, inGameItem.count + inGameItemCost.itemCount, true);

                // Success is handled synchronously, so the completion content or the hand-off to
                // the store is done before this returns.
                OnPurchaseSucceed();
                return PurchaseStatus.Purchased;
            }

            // Not enough SoftCoin
            return PurchaseStatus.NotEnoughCoin;
        }
    }

    /// <summary>
    /// The local popup hides the inherited field, hence this.popup below. The new store popup is
    /// made the next popup before this one closes. The waiting flag is set last, so later
    /// StoreContent events take the coin branch.
    /// </summary>
    private void PurchaseViaCoinPopup() {
        Popup popup = PopupManager.CreateStorePopup("BoosterPopup", StoreContent.TAB_COINS);
        coinBuyPopup = (StoreContent)popup.content;

        this.popup.SetNextPopup(popup);
        this.popup.Close(false, false);

        isWaitingCoinPurchase = true;
    }

    ////////////////////////////////////////////////////////////////////////////
    // ON PURCHASE RESULT METHODS

    private void OnPurchaseSucceed(GSManager.HTResult result) {
        // Adapter for the hard-coin callback; the server result itself is ignored.
        OnPurchaseSucceed();
    }

    /// <summary>
    /// When not waiting, this popup shows the completion screen. When waiting, it adds the booster
    /// to the store's info popup, tells the store the item purchase succeeded and destroys itself.
    /// The info popup must already be set, which OnCoinPurchaseCompleted does before calling
    /// PurchaseItem.
    /// </summary>
    private void OnPurchaseSucceed() {
        if (!isWaitingCoinPurchase) {
            // Show purchase complete content
			ShowPurchaseCompleteContent();
        }
        else {
            // Purchase via coin, update coin purchase item info popup
            if (coinBuyPopup != null) {
                var badge = new IconBadgeSettings(IconBadgeType.ItemCount, inGameItemCost.itemCount);
                var infoPopupContent = (ItemBuyInfoPopupContent)coinBuyInfoPopup.content;
                infoPopupContent.AddItem(Booster.GetLocalizedName(boosterType), BoosterSpriteItem.GetSprite(boosterSprites, boosterType), badge, true);
                coinBuyPopup.ItemPurchaseSuccessfuly();
            }
            // Close the popup
            popup.Destroy();
        }

        // Cleared after either branch so a later purchase starts from the direct-purchase state.
        ClearPurchaseStatus();

        LogEvent("PurchaseComplete");
        // The analytics currency follows the cost's coin type, and the item type follows
        // isPreBooster.
        AnalyticsManager.ResourceCurrency resourceCurrency = inGameItemCost.coinType == CoinType.Hard ? AnalyticsManager.ResourceCurrency.HardCoin : AnalyticsManager.ResourceCurrency.SoftCoin;
        AnalyticsManager.ResourceItemType itemType = isPreBooster ? AnalyticsManager.ResourceItemType.PreBooster : AnalyticsManager.ResourceItemType.Booster;
        AnalyticsManager.LoseResource(resourceCurrency, inGameItemCost.cost, itemType, boosterType.ToString());
    }

    /// <summary>
    /// A server rejection. Outside the coin flow an error popup is shown. Inside it, the info popup
    /// is chained back to this popup and the store is told the item purchase failed.
    /// </summary>
    private void OnPurchaseFailed(GSManager.HTResult result) {
        if (!isWaitingCoinPurchase) {
            // Show error popup
            ShowErrorPopup();
        }
        else if (coinBuyPopup != null) {
            if (coinBuyInfoPopup != null) {
                coinBuyInfoPopup.SetNextPopup(popup);
            }
            coinBuyPopup.ItemPurchaseFailed();
        }

        ClearPurchaseStatus();

        LogEvent("PurchaseFail");
    }

    /// <summary>
    /// Reached only when the hard-coin request could not be sent. It mirrors OnPurchaseFailed in
    /// either flow.
    /// </summary>
    private void OnPurchaseError() {
        if (!isWaitingCoinPurchase) {
            // Show error popup
            ShowErrorPopup();
        }
        else {
            if (coinBuyPopup) {
                coinBuyPopup.ItemPurchaseFailed();
            }
            if (coinBuyInfoPopup) {
                coinBuyInfoPopup.SetNextPopup(popup);
            }
        }

        ClearPurchaseStatus();

        LogEvent("PurchaseError");
    }

    /// <summary>
    /// Resets the coin-flow state so later results are treated as direct purchases.
    /// </summary>
    private void ClearPurchaseStatus() {
        isWaitingCoinPurchase = false;
        coinBuyPopup = null;
        coinBuyInfoPopup = null;
    }

    ////////////////////////////////////////////////////////////////////////////
    // COIN POPUP EVENT METHODS

    public void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup) {
        // Kept so OnPurchaseSucceed can list the booster in the info popup. The purchase is then
        // retried with the new balance. This handler is subscribed to the static store event while
        // the component is enabled.
        coinBuyInfoPopup = infoPopup;
        PurchaseItem();
    }

    public void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup) {
        // Makes this popup the one shown after the coin popup.
        coinPopup.SetNextPopup(popup, false);
    }

    public void OnCoinPurchaseCanceled(Popup coinPopup) {
        // Cancelling ends the coin flow. Chaining is skipped when the popup passed in is this one,
        // so it is never set as its own next popup.
        ClearPurchaseStatus();

        if (coinPopup != popup) {
            coinPopup.SetNextPopup(popup, false);
        }
    }

    ////////////////////////////////////////////////////////////////////////////

    private void ShowErrorPopup() {
        // The local name hides the inherited popup field; only the new error popup is shown.
        Popup popup = PopupManager.CreateError();
        popup.Show();
    }

    ////////////////////////////////////////////////////////////////////////////
    // INHERITED METHODS

    public void On_ButtonUp(Button button) {
        // Names must match the editor-set "Purchase" button and the "Purchase_Complete" name given
        // in ShowPurchaseCompleteContent.
        if(button.buttonName == "Purchase") {
            PurchaseButtonPressed();
        }
        else if(button.buttonName == "Purchase_Complete") {
            popup.Close();
        }
    }

    /// <summary>
    /// Both buttons are enabled or disabled together, whichever of them is visible.
    /// </summary>
    public override void OnButtonStatusChanged(bool enabled) {
        standardButton.isActive = enabled;
        purchaseButton.isActive = enabled;
    }

    public override void OnCloseButtonPressed() {
        base.OnCloseButtonPressed();
        LogEvent("Close");
    }

    private void LogEvent(string eventName) {
        // Example: a pre-booster opening gives "Purchase:PreBooster:<booster type>:Open".
        AnalyticsManager.LogEvent("Purchase:" + (isPreBooster ? "PreBooster" : "Booster") + ":" + boosterType + ":" + eventName);
    }

    ////////////////////////////////////////////////////////////////////////////

    private void OnEnable() {
        // The events are static, so the handlers must be removed when the component is disabled or
        // destroyed.
        StoreContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
        StoreContent.OnPurchaseFailed += OnCoinPurchaseFailed;
        StoreContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;
    }

    private void OnDisable() {
        // Removing a handler that is not subscribed is a no-op in C#, so running this on both
        // disable and destroy is harmless.
        UnregisterEvents();
    }

    private void OnDestroy() {
        UnregisterEvents();
    }

    private void UnregisterEvents() {
        StoreContent.OnPurchaseCompleted -= OnCoinPurchaseCompleted;
        StoreContent.OnPurchaseFailed -= OnCoinPurchaseFailed;
        StoreContent.OnPurchaseCanceled -= OnCoinPurchaseCanceled;
    }
}
