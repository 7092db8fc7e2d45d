/*
 * Offers boss boosters during play at levels 1 and 2 of dataManager.bossBoosters. A purchase
 * button's final digit selects the level. PurchaseBooster charges soft coin, or takes the booster
 * free at a cost of zero or less, and passes the level to the GameController. When it fails, the
 * level is remembered and this popup closes into a coins-tab store popup. The StoreContent events
 * then retry the purchase or return to this popup, clearing the pending level each time. Closing
 * this popup runs "RefreshLevel" on the controller's GameObject.
 */
using UnityEngine;

public class BossBoosterHelperPopupContent : PopupContent {
    private DataManager dataManager = null;
    private GSManager gsManager = null;

    private GameController gameController;

    [Header("Main")]
    public TMPro.TextMeshPro labelTitle;
    public TMPro.TextMeshPro labelDesc;
    public TMPro.TextMeshPro labelBoosterTitle;
    public StandardButton btnCancel;

    [Header("Booster 1")]
    public TMPro.TextMeshPro labelBooster_1_1;
    public TMPro.TextMeshPro labelBooster_1_2;
    public PurchaseButton buttonBooster_1;

    [Header("Booster 2")]
    public TMPro.TextMeshPro labelBooster_2_1;
    public TMPro.TextMeshPro labelBooster_2_2;
    public PurchaseButton buttonBooster_2;

    /// <summary>
    /// -1 means no purchase is pending. It is set just before the store opens and reset after every
    /// store outcome.
    /// </summary>
    private int boosterLevelToPurchase = -1;

    ////////////////////////////////////////////////////////////////////////////
    // UNITY MONOBEHAVIOUR METHODS

    private void Awake() {
        dataManager = DataManager.Instance;
        gsManager = GSManager.Instance;
    }

    ////////////////////////////////////////////////////////////////////////////

    public void Init(GameController controller) {
        gameController = controller;
        var boosters = dataManager.bossBoosters;

        popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/HELPER_TITLE"));

        labelTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/HELPER_TITLE_2");
        labelDesc.text = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/HELPER_DESC");
        labelBoosterTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/HELPER_SELECT_BOOSTER");

        // Both booster options share the same damage caption.
        labelBooster_1_2.text = labelBooster_2_2.text = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/DAMAGE");
        // The buttons read indices 1 and 2, so bossBoosters needs at least three entries.
        buttonBooster_1.SetPrice(boosters[1].cost, boosters[1].coinType);
        buttonBooster_2.SetPrice(boosters[2].cost, boosters[2].coinType);

        btnCancel.text = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/HELPER_CANCEL_BUTTON");

        // Registers RefreshLevel on the game controller's GameObject as this popup's close
        // callback.
        popup.SetCloseCallBack(gameController.gameObject, "RefreshLevel");

        LogEvents("Open");
    }

    ////////////////////////////////////////////////////////////////////////////
    // BUTTON CALLBACKS

    private void On_ButtonUp(Button button) {
        string btnName = button.buttonName;

        // Purchase booster
        if(btnName.Contains("BoosterPurchase")) {
            // The last character is the level: "BoosterPurchase2" gives 2. Only single digits
            // work, and a non-digit makes int.Parse throw.
            int boosterLevel = int.Parse(btnName[btnName.Length - 1].ToString());
            bool purchased = PurchaseBooster(boosterLevel);
            // Any false result opens the coin store, including a hard-coin booster that can never
            // complete here.
            if(purchased) {
                popup.Close();
            }
            // Need more coin
            else {
                boosterLevelToPurchase = boosterLevel;
                PurchaseBoosterViaCoinPopup();
            }
        }
        else if(btnName == "Cancel") {
            popup.Close();
            LogEvents("Cancel");
        }
    }

    /// <summary>
    /// Example: cost 50 with softCoin 40 returns false. With softCoin 60 the balance drops to 10
    /// and the controller receives the level. A null controller still charges coins but applies
    /// nothing.
    /// </summary>
    private bool PurchaseBooster(int boosterLevel) {
        bool completed = false;

        // Purchase process
        var booster = dataManager.bossBoosters[boosterLevel];
        int cost = booster.cost;
        var coinType = booster.coinType;
        string key = booster.key;

        // Zero or negative costs count as free.
        if(cost > 0) {
            if(coinType == CoinType.Soft) {
                if(cost <= dataManager.softCoin) {
                    // Finalize purchase
                    gsManager.BoughtBossHelpWithSoftCoins(key, cost);

                    // Update SoftCoin
                    dataManager.softCoin -= cost;

                    LogEvents("PurchaseComplete", key);
                    AnalyticsManager.LoseResource(AnalyticsManager.ResourceCurrency.SoftCoin, cost, AnalyticsManager.ResourceItemType.BossBooster, key);
                    completed = true;
                }
            }
            else if(coinType == CoinType.Hard) {
                // Hard-coin boss boosters are not supported; completed stays false.
                Debug.LogWarning("User trying purchase Boss Bosster by Hard Coin!");
            }
        }
            // Free :)
        else {
            completed = true;
            LogEvents("Free", key);
        }

        if(completed && gameController != null) {
            gameController.SetBossBooster(boosterLevel);
        }

        return completed;
    }

    /// <summary>
    /// The store popup is made the next popup before this one closes, so the store appears in its
    /// place.
    /// </summary>
    private void PurchaseBoosterViaCoinPopup() {
        Popup popup = PopupManager.CreateStorePopup("BossBoosterPopup", StoreContent.TAB_COINS);

        this.popup.SetNextPopup(popup);
        this.popup.Close(false, false);

        LogEvents("CoinPopupOpen");
    }

    ////////////////////////////////////////////////////////////////////////////
    // COIN POPUP EVENT METHODS

    private void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup) {
        // Retries only if a level is pending. On success this popup is destroyed. Otherwise it is
        // shown again after the info popup, for example when the new coins are still short.
        bool completed = false;
        if(boosterLevelToPurchase > -1)
            completed = PurchaseBooster(boosterLevelToPurchase);
        if(completed)
            popup.Destroy();
        else
            infoPopup.SetNextPopup(popup, false);
        // Cleared so a later store event cannot reuse an old level.
        boosterLevelToPurchase = -1;
    }

    /// <summary>
    /// A failed coin purchase returns to this popup and drops the pending level.
    /// </summary>
    private void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup) {
        infoPopup.SetNextPopup(popup, false);
        boosterLevelToPurchase = -1;
    }

    /// <summary>
    /// A cancel returns from the coin popup itself, because there is no info popup.
    /// </summary>
    private void OnCoinPurchaseCanceled(Popup coinPopup) {
        coinPopup.SetNextPopup(popup, false);
        boosterLevelToPurchase = -1;
    }

    ////////////////////////////////////////////////////////////////////////////

    public override void OnButtonStatusChanged(bool enabled) {
        buttonBooster_1.isActive = enabled;
        buttonBooster_2.isActive = enabled;
        btnCancel.isActive = enabled;
    }

    public override void OnCloseButtonPressed() {
        base.OnCloseButtonPressed();
        LogEvents("Close");
    }

    ////////////////////////////////////////////////////////////////////////////
    // ANALYTICS

    private void LogEvents(string eventName, string boosterName = null) {
        // A null booster name concatenates as empty, giving "Purchase:BossBooster:InGame:Open:".
        AnalyticsManager.LogEvent("Purchase:BossBooster:InGame:" + eventName + ":" + boosterName);
    }

    ////////////////////////////////////////////////////////////////////////////

    private void OnEnable() {
        // The events are static; UnregisterEvents removes these handlers on disable and on
        // destroy.
        StoreContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
        StoreContent.OnPurchaseFailed += OnCoinPurchaseFailed;
        StoreContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;
    }

    private void OnDisable() {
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
