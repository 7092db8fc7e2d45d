/*
 * Shows the boss of the level about to start and three booster options priced from bossBoosters
 * indices 0 to 2, the first labelled as no boost. A booster button checks energy and then pays in
 * soft coin, or takes the option free at a cost of zero or less. It takes the level's start energy
 * unless energy is infinite, and loads the game with that booster level. Short on soft coins, it
 * closes into a coins-tab store popup. The store events only lead back here, so the player must
 * press again. Closing this popup returns to the level start popup given to Init.
 */
using UnityEngine;

public class BossBoosterPopupContent : PopupContent {
    private DataManager dataManager = null;
    private GSManager gsManager = null;
    private AssetManager assetManager = null;

    private Popup levelStartPopup;
    private string levelSetName;
    private int level;

    [Header("Boss")]
    public SpriteRenderer avatar;
    public TMPro.TextMeshPro titleLabel;
    public TMPro.TextMeshPro descLabel;
    public TMPro.TextMeshPro descLabel2;

    [Header("Booster 1")]
    public TMPro.TextMeshPro boosterLabel1_1;
    public TMPro.TextMeshPro boosterLabel1_2;
    public PurchaseButton boosterButton1;

    [Header("Booster 2")]
    public TMPro.TextMeshPro boosterLabel2_1;
    public TMPro.TextMeshPro boosterLabel2_2;
    public PurchaseButton boosterButton2;

    [Header("Booster 3")]
    public TMPro.TextMeshPro boosterLabel3_1;
    public TMPro.TextMeshPro boosterLabel3_2;
    public PurchaseButton boosterButton3;

    ////////////////////////////////////////////////////////////////////////////
    // UNITY MONOBEHAVIOUR METHODS

    private void Awake() {
        dataManager = DataManager.Instance;
        gsManager = GSManager.Instance;
        // Found by searching the scene; Init needs it to load the boss avatar.
        assetManager = (AssetManager)GameObject.FindObjectOfType(typeof(AssetManager));
    }

    ////////////////////////////////////////////////////////////////////////////

    public void Init(string aLevelSetName, int aLevel, Popup aLevelStartPopup) {
        // Stored for the energy checks, the energy deduction, loading the level and analytics.
        levelSetName = aLevelSetName;
        level = aLevel;
        levelStartPopup = aLevelStartPopup;

        var levelData = dataManager.GetLevelData(aLevelSetName, aLevel);
        var boosters = dataManager.bossBoosters;

        var bossType = levelData.boss.type;

        popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("BOSS/TITLE"));
        // The sprite name is built from the boss type, as "Boss Avatar - " followed by its text.
        avatar.sprite = assetManager.GetSprite("Boss Avatar - " + bossType);
        titleLabel.text = Boss.GetLocalizedName(bossType);
        descLabel.text = Boss.GetLocalizedInfo(bossType);
        descLabel2.text = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/NEED_EXTRA");

        boosterLabel1_1.text = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/NO_BOOST_LINE_1");
        boosterLabel1_2.text = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/NO_BOOST_LINE_2");
        boosterLabel2_2.text = boosterLabel3_2.text = I2.Loc.LocalizationManager.GetTermTranslation("BOSS/BOOST/DAMAGE");

        // On_ButtonUp indexes the same list with each button name's final digit, so those names
        // must end in the matching index 0, 1 or 2.
        boosterButton1.SetPrice(boosters[0].cost, boosters[0].coinType);
        boosterButton2.SetPrice(boosters[1].cost, boosters[1].coinType);
        boosterButton3.SetPrice(boosters[2].cost, boosters[2].coinType);

        LogUIEvents("Open");
    }

    ////////////////////////////////////////////////////////////////////////////
    // BUTTON EVENTS

    private void On_ButtonUp(PurchaseButton button) {
		// Only names containing "BoosterPurchase" are handled. Energy is checked before any coins
		// are spent.
		string btnName = button.buttonName;
        if(btnName.Contains("BoosterPurchase")) {
            bool hasInfEnergy = dataManager.userData.hasInfiniteEnergy;
            // Infinite energy skips the energy check and later skips the deduction.
            if(hasInfEnergy || dataManager.UserHasEnoughEnergyForLevel(levelSetName, level)) {
                bool purchaseComplete = false;
                // The last character is the bossBoosters index: "BoosterPurchase0" gives 0. A
                // non-digit makes int.Parse throw.
                int boosterLevel = int.Parse(btnName[btnName.Length - 1].ToString());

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

                            LogPurchaseEvents("PurchaseComplete", key);
                            AnalyticsManager.LoseResource(AnalyticsManager.ResourceCurrency.SoftCoin, cost, AnalyticsManager.ResourceItemType.BossBooster, key);
                            purchaseComplete = true;
                        }
                        else {
                            // Short on coins: the store replaces this popup and the method
                            // returns, so no energy is taken and no level loads.
                            Popup popup = PopupManager.CreateStorePopup("BossBoosterPopup", StoreContent.TAB_COINS);

                            this.popup.SetNextPopup(popup);
                            this.popup.Close(false, false);

                            LogPurchaseEvents("CoinPopupOpen", key);

                            return;
                        }
                    }
                    else if(coinType == CoinType.Hard) {
                        // A hard-coin booster only logs a warning. Nothing is charged, nothing
                        // loads and no store opens.
                        Debug.LogWarning("User trying purchase Boss Bosster by Hard Coin!");
                    }
                }
                    // Free :)
                else {
                    purchaseComplete = true;
                    LogPurchaseEvents("Free", key);
                }

                if(purchaseComplete) {
                    // Energy is taken only after payment succeeded.
                    if(!hasInfEnergy) {
                        // Reduce energy limit
                        dataManager.GetLevelStartEnergyFromUser(levelSetName, level);
                    }

                    // Load level
                    LoadLevel(boosterLevel);
                }
            }
                // Not enough energy
            else {
                // The popup is given the level's start-energy cost and "LevelStart" as its source.
                Popup popup = PopupManager.CreateOutOfEnergyPopup(dataManager.energySettings.LevelStartEnergyCost(levelSetName, level), "LevelStart");
                popup.Show();
            }
        }
    }

    private void LoadLevel(int boosterLevel) {
        // The booster level passed on is the same bossBoosters index chosen above.
        SceneController.LoadGame(level, boosterLevel);
    }

    ////////////////////////////////////////////////////////////////////////////
    // COIN POPUP EVENT METHODS

    private void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup) {
        // Buying coins does not buy the booster. This popup is shown again after the info popup so
        // the player can press the button again.
        infoPopup.SetNextPopup(popup, false);
    }

    private void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup) {
        infoPopup.SetNextPopup(popup, false);
    }

    private void OnCoinPurchaseCanceled(Popup coinPopup) {
        coinPopup.SetNextPopup(popup, false);
    }

    ////////////////////////////////////////////////////////////////////////////

    public override void OnButtonStatusChanged(bool enabled) {
        boosterButton1.isActive = enabled;
        boosterButton2.isActive = enabled;
        boosterButton3.isActive = enabled;
    }

    public override void OnCloseButtonPressed() {
        base.OnCloseButtonPressed();
        // Sends the player back to the level start popup given to Init.
        popup.SetNextPopup(levelStartPopup);
        LogUIEvents("Close");
    }

    ////////////////////////////////////////////////////////////////////////////
    // ANALYTICS

    private void LogUIEvents(string eventName) {
        // "d4" pads the level to at least four digits: level 7 gives "Level0007", and 12345 stays
        // "Level12345".
        AnalyticsManager.LogEvent(
            "UI:BossBooster:" + dataManager.currentLevelMode + ":Level" + level.ToString("d4") + ":" + eventName);
    }

    private void LogPurchaseEvents(string eventName, string boosterName = null) {
        // A null booster name ends the event with an empty field after the last colon.
        AnalyticsManager.LogEvent(
            "Purchase:BossBooster:" + dataManager.currentLevelMode + ":Level" + level.ToString("d4") + ":" + eventName + ":" + boosterName);
    }

    ////////////////////////////////////////////////////////////////////////////

    private void OnEnable() {
        // The events are static, so the handlers are removed on disable and on destroy.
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
