/*
 * Builds a coin store page from dataManager.coinPacks and handles buying those packs in two ways.
 * Hard-coin packs are real-money in-app purchases: PurchaseHardCoin starts the transaction and
 * remembers the pack, and the receipt event stores the receipt. The validation success or failure
 * events, matched against that receipt, then show the result popup and clear the remembered state.
 * Soft-coin packs are paid for with hard coins through gsManager, whose callbacks show the result.
 * packToPurchase and currentPurchaseReceipt tie each request to its later callback, so one
 * purchase is tracked at a time.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreCoinContent : StoreSubContent
{
    [Header("Prefabs")]

    public GameObject itemPrefab;

    [Header("Sprites")]

    public Sprite purchasedHardCoinSprite;

    public Sprite purchasedSoftCoinSprite;

    // Private default variables

    private DataManager dataManager;
    private GSManager gsManager;

    /// <summary>
    /// Result popup of the latest purchase. PurchaseCompleted replaces it rather than stacking a
    /// second one.
    /// </summary>
    private Popup infoPopup;
    /// <summary>
    /// Items created by InitPacks. They are destroyed and rebuilt on each call that finds packs,
    /// and used to toggle input.
    /// </summary>
    private List<StoreCoinItem> coinItems = new List<StoreCoinItem>();

    // Temp references

    private StoreCoinPack packToPurchase;
    /// <summary>
    /// Receipt of the pending hard-coin purchase; validation events carrying a different receipt
    /// are ignored.
    /// </summary>
    private string currentPurchaseReceipt;

    // Enums

    private enum PurchaseStatus
    {
        Purchased,
        WaitingForServer,
        NotEnoughCoin,
        Error
    }

    // Functions

    private void Awake()
    {
        dataManager = DataManager.Instance;
        gsManager = GSManager.Instance;
    }

    /// <summary>
    /// Returns false when there are no packs to show.
    /// </summary>
    public override bool Init(StoreContent aStoreContent, string aRefererInfo)
    {
        base.Init(aStoreContent, aRefererInfo);
        LogEvent("Open");
        return InitPacks();
    }

    /// <summary>
    /// Lays packs out in a grid of at most three columns and three rows, hard-coin packs first and
    /// soft-coin packs starting on a fresh row. Columns sit at x -2.13, 0 and 2.13 (width 1.93 plus
    /// padding 0.2). The first row is at y 3.1, each new row is 2.9 lower, and an extra 0.35 gap
    /// follows each coin type's block. Example: four hard and two soft packs put hard rows at 3.1
    /// and 0.2 and soft at -3.05. Packs that do not fit are not shown.
    /// </summary>
    private bool InitPacks()
    {
        float separatorWidth = 1.93f;
        float separatorHeight = 2.7f;
        float packPaddingX = 0.2f;
        float packPaddingY = 0.2f;
        float paddingX = 0.0f;
        float paddingY = 3.1f;
        int stackIndexX = 0;
        int stackIndexY = 0;

        StoreCoinPack[] packs = dataManager.coinPacks;
        // With no packs, any existing items are left in place.
        if (packs == null || packs.Length == 0) {
            return false;
        }

        // On a rebuild, the old items are destroyed so a second Init does not duplicate the grid.
        if (coinItems.Count > 0) {
            foreach (StoreCoinItem coinItem in coinItems) {
                Destroy(coinItem.gameObject);
            }

            coinItems.Clear();
        }

        CoinType[] coinTypePriority = new CoinType[2] { CoinType.Hard, CoinType.Soft };
        for (int p = 0; p < 2; p++) {
            CoinType priority = coinTypePriority[p];

            for (int i = 0; i < packs.Length; i++) {
                StoreCoinPack pack = packs[i];

                if (pack.coinType == priority) {
                    // Each row starts at the left column, and every row after the very first moves
                    // down by 2.9.
                    if (stackIndexX == 0) {
                        paddingX = -separatorWidth - packPaddingX;
                        if (coinItems.Count > 0) {
                            paddingY -= separatorHeight + packPaddingY;
                        }
                    } else {
                        paddingX += separatorWidth + packPaddingX;
                    }

                    StoreCoinItem itemGO = Instantiate(itemPrefab).GetComponent<StoreCoinItem>();
                    Transform itemTransform = itemGO.transform;
                    itemTransform.parent = transform;
                    itemTransform.localPosition = new Vector3(paddingX, paddingY, -0.1f);
                    // The item reports taps to OnCoinPackItemPressed with its pack id.
                    itemGO.Init(pack, OnCoinPackItemPressed);
                    coinItems.Add(itemGO);

                    // After the third column the row closes; closing the third row ends the inner
                    // loop.
                    if (++stackIndexX > 2) {
                        stackIndexX = 0;

                        if (++stackIndexY > 2) {
                            break;
                        }
                    }
                }
            }

            if (coinItems.Count > 0) {
                paddingY -= 0.35f;
            }

            // A partly filled row is closed so the next coin type starts on a new row. Once three
            // rows are used, the outer loop stops as well.
            if (stackIndexX > 0) {
                stackIndexX = 0;
                stackIndexY++;
            }

            if (stackIndexY > 2) {
                break;
            }
        }

        return true;
    }

    /// <summary>
    /// Linear search by id. It returns null for an unknown id or a missing pack array, and
    /// OnCoinPackItemPressed then does nothing.
    /// </summary>
    private StoreCoinPack GetCoinPack(string id)
    {
        StoreCoinPack[] packs = dataManager.coinPacks;

        if (packs != null) {
            for (int i = 0; i < packs.Length; i++) {
                StoreCoinPack pack = packs[i];

                if (pack.id == id) {
                    return pack;
                }
            }
        }

        return null;
    }

    private void OnCoinPackItemPressed(string packId)
    {
        StoreCoinPack packToAddCart = GetCoinPack(packId);

        if (packToAddCart != null) {
            if (packToAddCart.coinType == CoinType.Hard) {
                PurchaseHardCoin(packToAddCart);
            } else {
                PurchaseSoftCoin(packToAddCart);
            }
        }
    }

    // StoreContent Methods

    public override void OnButtonStatusChanged(bool enabled)
    {
        // Forwards the lock state to every created item.
        base.OnButtonStatusChanged(enabled);

        foreach(StoreCoinItem item in coinItems) {
            item.SetInputEnabled(enabled);
        }
    }

    public override void OnContentClosed()
    {
        base.OnContentClosed();
        LogEvent("Close");
    }

    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
        LogEvent("Close");
    }

    /// <summary>
    /// Replaces any earlier result popup and adds one line for the coins with an Ok or Failed
    /// badge. It then raises OnPurchaseComplete or OnPurchaseFailed with the popup before showing
    /// it, so listeners receive the popup before it is displayed.
    /// </summary>
    protected void PurchaseCompleted(bool succesfully, string coinPopupTitle, Sprite coinPurchaseSprite)
    {
        if (infoPopup != null) {
            infoPopup.Destroy();
        }

        infoPopup = PopupManager.CreateItemBuyInfoPopup();
        ItemBuyInfoPopupContent content = (ItemBuyInfoPopupContent)infoPopup.content;
        content.AddItem(coinPopupTitle, coinPurchaseSprite, new IconBadgeSettings(succesfully ? IconBadgeType.Ok : IconBadgeType.Failed), succesfully);

        // Check if the purchase is succesfull or not
        if (succesfully) {
            if (OnPurchaseComplete != null) {
                OnPurchaseComplete(infoPopup);
            }
        } else {
            if (OnPurchaseFailed != null) {
                OnPurchaseFailed(infoPopup);
            }
        }

        infoPopup.Show(true);
    }

    private void PurchaseHardCoin(StoreCoinPack pack)
    {
        // The purchase starts only when the biller is initialised, gsManager allows in-app
        // purchases and the pack is a hard-coin pack; otherwise the press does nothing.
        // packToPurchase is set before MakeIAP so the receipt and validation events can find the
        // pack.
        if (Unibiller.Initialised && gsManager.CanMakeIAP() && pack.coinType == CoinType.Hard) {
            // Define the refernce pack to purchase
            packToPurchase = pack;

            // Purchase the coin
            gsManager.MakeIAP(pack.id);

            // Log Event
            LogEvent("TryingToPurchase", pack.id);

            // Invoke transaction pressed event
            _storeContent.OnTransactionButtonPressed(pack.id);
        }
    }

    /// <summary>
    /// Keeps the receipt only while a hard-coin purchase started here is pending. The validation
    /// handlers accept only events carrying this same receipt.
    /// </summary>
    private void OnIAPReceiptReceived(DLPurchase purchase)
    {
        if (packToPurchase == null) {
            return; // Do not continue if the packToPurchase variable is null for some reason
        }

        currentPurchaseReceipt = purchase.receipt;
    }

    private void OnIAPPurchaseSucceed(DLPurchase purchase)
    {
        // Ignores events for purchases this content did not start or has already finished. State
        // is cleared at the end, so a repeated event is ignored.
        if (packToPurchase == null || purchase.receipt != currentPurchaseReceipt) {
            return; // Do not continue if the packToPurchase variable is null for some reason
        }

        PurchaseCompleted(true, string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STORE/X_GOLD_COIN"), packToPurchase.amount), purchasedHardCoinSprite);

        SoundManager.Instance.Play("Coin Purchase");

        LogEvent("PurchaseCompleted", packToPurchase.id);

        // Invoke transaction completed event
        _storeContent.OnTransactionButtonCompleted(packToPurchase.id);

        packToPurchase = null;
        currentPurchaseReceipt = null;
    }

    private void OnIAPPurchaseFailed(DLPurchase purchase)
    {
        if (packToPurchase == null || purchase.receipt != currentPurchaseReceipt) {
            return; // Do not continue if the packToPurchase variable is null for some reason
        }

        // Uses the same text and sprite as the success case, but with a Failed badge.
        PurchaseCompleted(false, string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STORE/X_GOLD_COIN"), packToPurchase.amount), purchasedHardCoinSprite);

        LogEvent("PurchaseFailed", packToPurchase.id);

        packToPurchase = null;
        currentPurchaseReceipt = null;
    }

    /// <summary>
    /// WaitingForServer shows nothing yet, because the server callbacks show the result. A null
    /// pack, a non-soft pack or a request that could not be sent shows the error popup, and too few
    /// hard coins shows the not-enough-coins popup.
    /// </summary>
    private void PurchaseSoftCoin(StoreCoinPack coinPack)
    {
        if (coinPack != null) {
            PurchaseStatus status = PurchaseSoftCoinItem(coinPack);

            if (status == PurchaseStatus.Error) {
                ShowErrorPopup();
            } else if (status == PurchaseStatus.NotEnoughCoin) {
                ShowNotEnoughCoinPopup();
            }

        } else {
            ShowErrorPopup();
        }
    }

    private PurchaseStatus PurchaseSoftCoinItem(StoreCoinPack coinPack)
    {
        if (coinPack.coinType != CoinType.Soft) {
            return PurchaseStatus.Error;
        }

        // Affordability is checked in hard coins, so a cost of 50 with exactly 50 hard coins is
        // allowed. packToPurchase is set first because the callbacks and OnSoftCoinPurchaseError
        // read it.
        if (coinPack.cost <= dataManager.hardCoin) {
            // Define the refernce pack to purchase
            packToPurchase = coinPack;

            // Purchase the item
            bool statusSucces = gsManager.BuySoftCoinsWithHardCoins(coinPack.cost, coinPack.amount, coinPack.id, OnSoftCoinPurchaseSucceed, OnSoftCoinPurchaseFailed);

            // When the request could not be sent, the pending pack is logged and cleared here.
            // PurchaseSoftCoin then shows the error popup for the Error status.
            if (!statusSucces) {
                OnSoftCoinPurchaseError();
            }

            // Return the result
            return statusSucces ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
        }

        return PurchaseStatus.NotEnoughCoin;
    }

    /// <summary>
    /// Reads packToPurchase, so it depends on PurchaseSoftCoinItem having set it. It records the
    /// hard coins spent against the soft-coin pack id for analytics before clearing the pending
    /// pack.
    /// </summary>
    private void OnSoftCoinPurchaseSucceed(GSManager.HTResult result)
    {
        PurchaseCompleted(true, string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STORE/X_YING_YANGS"), packToPurchase.amount), purchasedSoftCoinSprite);

        SoundManager.Instance.Play("Coin Purchase");

        string packId = packToPurchase.id;
        LogEvent("PurchaseCompleted", packId);

        AnalyticsManager.LoseResource(
            AnalyticsManager.ResourceCurrency.HardCoin,
            packToPurchase.cost,
            AnalyticsManager.ResourceItemType.SoftCoin,
            packId);

        packToPurchase = null;
    }

    private void OnSoftCoinPurchaseFailed(GSManager.HTResult result)
    {
        ShowErrorPopup();
        LogEvent("PurchaseFailed", packToPurchase.id);

        packToPurchase = null;
    }

    private void OnSoftCoinPurchaseError()
    {
        LogEvent("Error", packToPurchase.id);
        packToPurchase = null;
    }

    private void ShowErrorPopup()
    {
        Popup popup = PopupManager.CreateError();
        popup.Show(true);
    }

    private void ShowNotEnoughCoinPopup()
    {
        Popup popup = PopupManager.CreateTextInfo(null, I2.Loc.LocalizationManager.GetTermTranslation("STORE/NOT_ENOUGH_COINS_TITLE"), I2.Loc.LocalizationManager.GetTermTranslation("STORE/NOT_ENOUGH_COINS_DESC"), I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/OK"));
        popup.Show(true);
    }

    /// <summary>
    /// Builds "Purchase:CoinStore:[item:]event:referer". For example, LogEvent("PurchaseCompleted",
    /// "pack1") with refererInfo "Shop" gives "Purchase:CoinStore:pack1:PurchaseCompleted:Shop",
    /// and LogEvent("Open") gives "Purchase:CoinStore:Open:Shop".
    /// </summary>
    protected void LogEvent(string eventName, string itemName = null)
    {
        string eventNameFormat = "Purchase:CoinStore:";
        if (!string.IsNullOrEmpty(itemName)) {
            eventNameFormat += itemName + ":";
        }
        eventNameFormat += eventName + ":" + refererInfo;

        AnalyticsManager.LogEvent(eventNameFormat);
    }

    // Event Handlers

    private void OnEnable()
    {
        // The IAP handlers react only while this component is enabled.
        GSEventManager.OnIAPReceiptReceived += OnIAPReceiptReceived;
        GSEventManager.OnIAPValidationSuccess += OnIAPPurchaseSucceed;
        GSEventManager.OnIAPValidationFail += OnIAPPurchaseFailed;
    }

    private void OnDisable()
    {
        UnsubscribeEvent();
    }

    private void OnDestroy()
    {
        UnsubscribeEvent();
    }

    private void UnsubscribeEvent()
    {
        GSEventManager.OnIAPReceiptReceived -= OnIAPReceiptReceived;
        GSEventManager.OnIAPValidationSuccess -= OnIAPPurchaseSucceed;
        GSEventManager.OnIAPValidationFail -= OnIAPPurchaseFailed;
    }
}
