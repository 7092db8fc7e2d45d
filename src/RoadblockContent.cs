/*
 * Runs the roadblock popup for one roadblock in a level set and mode. It shows how many stars are
 * still missing, a hard-coin unlock option and the friends who have sent passes. Init must run
 * first: it caches the item, cost and ids that UpdateContent, the purchase path and every event
 * handler read. A purchase disables input and either sends a server request or, when coins are
 * short, opens the coin store and sets isWaitingCoinPurchase. StoreContent's static events then
 * retry the purchase, and that flag and the two cached popups decide how the success, failure and
 * error callbacks route the UI. Those callbacks reset the state through ClearPurchaseStatus.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Ixtefen;

public class RoadblockContent : PopupContent {
    /// <summary>
    /// PurchaseItem returns WaitingForServer, NotEnoughCoin or Error. PurchaseButtonPressed acts
    /// only on NotEnoughCoin; the other outcomes are handled by the server callbacks.
    /// </summary>
    private enum PurchaseStatus {
        Purchased,
        WaitingForServer,
        NotEnoughCoin,
        Error
    }
    
    [Header("Linked Objects - Stars")]
    public TextMeshPro starDescLabel;
    public TextMeshPro starCountLabel;
    public Transform starIcon;
    
    [Header("Linked Objects - Purchase")]
    public TextMeshPro purchaseTitleLabel;
    public TextMeshPro purchaseDescLabel;
    public PurchaseButton purchaseButton;
    public StandardButton purchaseOffButton;
    public StandardButton purchaseUnlockedButton;
    
    [Header("Linked Objects - Friends")]
    public PlayerAvatarWithCheck[] avatars;
    public TextMeshPro friendsTitleLabel;
    public StandardButton friendsAskButton;
    public StandardButton friendsAskOffButton;
    public StandardButton friendsUnlockedButton;
    
    [Header("Sprites")]
    public Sprite roadblockIconSprite;
    
    /// <summary>
    /// Cached in Awake, so they are available before Init runs.
    /// </summary>
    DataManager dataManager;
    GSManager gsManager;

    /// <summary>
    /// roadblockId keys Roadblock.unlockLevels, the friend-pass lookup, event filtering and
    /// analytics. The prefixed form is only sent with the server purchase request.
    /// </summary>
    string roadblockId;
    string roadblockIdWithPrefix;
    string levelSetName;
    LevelMode levelMode;

    /// <summary>
    /// Filled by Init. itemCost drives both the affordability check in PurchaseItem and the
    /// currency reported in OnPurchaseSucceed.
    /// </summary>
    InGameItem item;
    InGameItemSettings itemSettings;
    InGameItemCost itemCost;
    
    /// <summary>
    /// isPurchased makes UpdateContent deactivate the purchase and ask buttons.
    /// isWaitingCoinPurchase stays true from opening the store until an outcome or a cancel.
    /// interactionEnabled set to false stops OnButtonStatusChanged from re-enabling the buttons
    /// mid-purchase.
    /// </summary>
    bool isPurchased;
    bool isWaitingCoinPurchase;
    bool interactionEnabled = true;

    /// <summary>
    /// coinBuyPopup is set when the store opens, and coinBuyInfoPopup arrives with
    /// OnCoinPurchaseCompleted. Both are nulled by ClearPurchaseStatus.
    /// </summary>
    StoreContent coinBuyPopup;
    Popup coinBuyInfoPopup;

    private void Awake() {
        dataManager = DataManager.Instance;
        gsManager = GSManager.Instance;
    }
    
    public void Init(string aRoadblockId, string aLevelSetName, LevelMode aLevelMode) {
        roadblockId = aRoadblockId;
        levelSetName = aLevelSetName;
        levelMode = aLevelMode;

        roadblockIdWithPrefix = Roadblock.GetRoadblockIdWithPrefix(levelMode, roadblockId);

        item = dataManager.GetRoadblockItem(levelMode);
        itemSettings = item.settings;
        itemCost = itemSettings.cost;

        popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/TITLE"));

        // Calculate remaining star count
        int starCount = Roadblock.GetNeededLevelStarCount(levelSetName, levelMode, roadblockId) -
            dataManager.GetLevelStarCount(levelSetName, levelMode);
        // Clamped so a player who already has more stars sees 0. For example, 30 needed minus 34
        // owned gives -4, which is shown as 0.
        if (starCount < 0) {
            starCount = 0;
        }
        
        starDescLabel.text = String.Format(
            I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/LEVEL_STARS_DESC"),
            starCount
        );

        purchaseTitleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/PURCHASE_TITLE");
        purchaseDescLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/PURCHASE_DESC");

        friendsTitleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/INVITE_FRIENDS_TITLE");

        friendsAskButton.text = I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/ASK_FRIENDS");

        // Centres the count and icon as one group around the parent origin. For example, text
        // width 1.0 and icon width 0.6 give width 1.6: the label's origin goes to -0.8, and the
        // icon's centre goes to 0.8 - 0.3 = 0.5, so its right edge lands at 0.8.
        starCountLabel.text = starCount.ToString();
        float textSize = Utils.GetTextWidth(starCountLabel, true);
        float iconSize = starIcon.GetComponent<SpriteRenderer>().bounds.size.x;
        float width = textSize + iconSize;
        
        Vector3 starLabelPos = starCountLabel.transform.localPosition;
        starLabelPos.x = -width * 0.5f;
        starCountLabel.transform.localPosition = starLabelPos;

        Vector3 starIconPos = starIcon.transform.localPosition;
        starIconPos.x = width * 0.5f - iconSize * 0.5f;
        starIcon.transform.localPosition = starIconPos;
        
        // Runs after the static labels are set, because UpdateContent only overwrites button texts
        // and visibility.
        UpdateContent();

        LogEvent("Open");
    }

    /// <summary>
    /// Picks one of three button states. If the pass is already full, both action buttons are
    /// hidden and the "free pass" buttons are shown. If a purchase just succeeded, the buttons stay
    /// visible but inactive. Otherwise the buttons depend on level progress and login status. It is
    /// re-run by every event handler, so each branch sets what it needs without relying on earlier
    /// calls.
    /// </summary>
    void UpdateContent() {
        UpdateAvatars();

        if (dataManager.IsRoadblockPassFull(roadblockId, levelMode)) {
            purchaseButton.gameObject.SetActive(false);
            friendsAskButton.gameObject.SetActive(false);

            purchaseUnlockedButton.gameObject.SetActive(true);
            purchaseUnlockedButton.text = I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/FREE_PASS");
            
            friendsUnlockedButton.gameObject.SetActive(true);
            friendsUnlockedButton.text = I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/FREE_PASS");
        } else {
            if (isPurchased) {
                purchaseButton.isActive = false;
                friendsAskButton.isActive = false;
            } else {
                bool isActive = isRoadblockActive();
                InGameItemCost cost = item.settings.cost;
                
                if (!isActive) {
                    SetFriendButtonEnabled(false, I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/ASK_FRIENDS"));
                } else {
                    // Asking is offered when a login is at least possible, because ShowFriendPopup
                    // opens the connect screen for players who are not logged in.
                    if (gsManager.IsFacebookLoggedIn() || gsManager.IsFacebookLoginPossible()) {
                        SetFriendButtonEnabled(true);
                    } else {
                        SetFriendButtonEnabled(false, I2.Loc.LocalizationManager.GetTermTranslation("GENERAL/NA"));
                    }
                }

                // Before the unlock level is reached, the priced button is replaced by the off
                // button. Pressing the off button explains the level requirement instead of
                // buying.
                if (isActive) {
                    purchaseButton.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/UNLOCK");
                    purchaseButton.SetPrice(cost);
                } else {
                    SetPurchaseButtonEnabled(false, I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/BUY"));
                }
            
                purchaseUnlockedButton.gameObject.SetActive(false);
                friendsUnlockedButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// True once the last finished level reaches the unlock level. For example, with an unlock
    /// level of 20, finishing level 20 activates the roadblock and level 19 does not.
    /// </summary>
    bool isRoadblockActive() {
        return dataManager.GetLastFinishedLevel(levelSetName, levelMode) >= Roadblock.unlockLevels[roadblockId];
    }

    /// <summary>
    /// Fills avatar slots in order with non-empty player ids and stops when the slots run out, then
    /// clears any unused slots. For example, 3 slots with passes ["a","","b"] put a and b into
    /// slots 0 and 1 and clear slot 2. A null list clears every slot.
    /// </summary>
    void UpdateAvatars() {
        List<string> friendPasses = dataManager.GetRoadblockFriendPasses(roadblockId, levelMode);
        int avCount = 0;
        int avatarCount = avatars.Length;
        if (friendPasses != null) {
            for (int i = 0; i < friendPasses.Count; i++) {
                string playerId = friendPasses[i];
                if (!String.IsNullOrEmpty(playerId)) {
                    avatars[avCount++].Init(playerId, 115, 115);
                }
                if (avCount >= avatarCount) {
                    break;
                }
            }
        }
        for (int i = avCount; i < avatarCount; i++) {
            avatars[i].Clear();
        }
    }

    /// <summary>
    /// Input is disabled before anything else so a second tap cannot send another request. It is
    /// re-enabled by the failure, error and store-cancel paths; after a success it stays off while
    /// the popup closes.
    /// </summary>
    void PurchaseButtonPressed() {
        SetInterractions(false);

        PurchaseStatus status = PurchaseItem();
        
        if (status == PurchaseStatus.NotEnoughCoin) {
            PurchaseViaCoinPopup();
        }

        LogEvent("Select");
    }

    /// <summary>
    /// Only hard-coin costs can be bought. The cost is compared with the current balance: cost 50
    /// against 40 coins returns NotEnoughCoin. The manager's bool result tells whether the request
    /// went out; false fires OnPurchaseError straight away, and true means the outcome arrives
    /// later through OnPurchaseSucceed or OnPurchaseFailed.
    /// </summary>
    PurchaseStatus PurchaseItem() {
        if (itemCost.coinType == CoinType.Hard) {
            if (itemCost.cost <= dataManager.hardCoin) {
                bool result = gsManager.BuyRoadBlockPassWithHardCoins(
                    roadblockIdWithPrefix,
                    itemCost.cost,
                    OnPurchaseSucceed,
                    OnPurchaseFailed
                );

                if (!result) {
                    OnPurchaseError();
                }
                return result ? RoadblockContent.PurchaseStatus.WaitingForServer : RoadblockContent.PurchaseStatus.Error;
            } else {
                return PurchaseStatus.NotEnoughCoin;
            }
        } else {
            Debug.LogWarning("User trying purchase Roadblock by Soft Coin!");
            return PurchaseStatus.Error;
        }
    }

    /// <summary>
    /// Opens the store on its coins tab and makes it the next popup. This popup is then closed
    /// without animation and without being destroyed, and the flag is set so later results go
    /// through the store's popups.
    /// </summary>
    void PurchaseViaCoinPopup() {
        Popup coinBuyPopup = PopupManager.CreateStorePopup(
            "RoadblockPopup",
            StoreContent.TAB_COINS
        );
        // The cast assumes the store popup's content is a StoreContent; any other content type
        // throws here.
        this.coinBuyPopup = (StoreContent) coinBuyPopup.content;
        popup.SetNextPopup(coinBuyPopup);
        popup.Close(false, false);

        isWaitingCoinPurchase = true;
    }

    /// <summary>
    /// On a direct purchase, the popup closes after half a second. After a store top-up, the
    /// roadblock is added to the store's info popup, the store is told the item succeeded, and this
    /// popup is destroyed. The purchase state is cleared only after this branch, because the branch
    /// still reads the cached popups.
    /// </summary>
    void OnPurchaseSucceed(GSManager.HTResult result) {
        isPurchased = true;

        if (!isWaitingCoinPurchase) {
            StartCoroutine(ClosePopup(0.5f));
        } else {
            if (coinBuyPopup != null) {
                IconBadgeSettings iconBadgeSettings = new IconBadgeSettings(
                    IconBadgeType.ItemCount,
                    1
                );
                
                ((ItemBuyInfoPopupContent) coinBuyInfoPopup.content).AddItem(
                    I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/NAME"),
                    roadblockIconSprite,
                    iconBadgeSettings, true);

                coinBuyPopup.ItemPurchaseSuccessfuly();
            }

            popup.Destroy();
        }

        ClearPurchaseStatus();
        LogEvent("PurchaseComplete");
        // The currency follows the configured coin type, and PurchaseItem only sends requests for
        // hard coin.
        AnalyticsManager.ResourceCurrency currency = itemCost.coinType == CoinType.Hard ? AnalyticsManager.ResourceCurrency.HardCoin : AnalyticsManager.ResourceCurrency.SoftCoin;
        AnalyticsManager.LoseResource(currency, itemCost.cost, AnalyticsManager.ResourceItemType.RoadblockUnlock, roadblockId);
    }
    
    /// <summary>
    /// Undoes the pending purchase. A direct purchase shows the error popup; a store purchase
    /// points the info popup back at this popup and reports the failure to the store.
    /// </summary>
    void OnPurchaseFailed(GSManager.HTResult result) {
        SetInterractions(true);
        
        if (!isWaitingCoinPurchase) {
            ShowErrorPopup();
        } else {
            if (coinBuyPopup != null) {
                if (coinBuyInfoPopup != null) {
                    coinBuyInfoPopup.SetNextPopup(popup);
                }
                
                coinBuyPopup.ItemPurchaseFailed();
            }
        }
        ClearPurchaseStatus();

        isPurchased = false;
        
        LogEvent("PurchaseFail");
    }
    
    /// <summary>
    /// Mirrors OnPurchaseFailed, but runs when the request could not be sent at all.
    /// </summary>
    void OnPurchaseError() {
        SetInterractions(true);

        if (!isWaitingCoinPurchase) {
            ShowErrorPopup();
        } else {
            if (coinBuyPopup) {
                coinBuyPopup.ItemPurchaseFailed();
            }
            if (coinBuyInfoPopup) {
                coinBuyInfoPopup.SetNextPopup(popup);
            }
        }
        ClearPurchaseStatus();

        isPurchased = false;
        
        LogEvent("PurchaseError");
    }

    void ClearPurchaseStatus() {
        isWaitingCoinPurchase = false;
        coinBuyPopup = null;
        coinBuyInfoPopup = null;
    }

    /// <summary>
    /// Exactly one of the pair is visible at a time; the off button's text is replaced only when it
    /// is the one being shown.
    /// </summary>
    void SetPurchaseButtonEnabled(bool enabled, string offString = null) {
        purchaseButton.gameObject.SetActive(enabled);
        purchaseOffButton.gameObject.SetActive(!enabled);
        if (!enabled) {
            purchaseOffButton.SetText(offString);
        }
    }

    /// <summary>
    /// Raised through StoreContent's static event after coins are bought. It keeps the info popup
    /// for the result callbacks and retries the purchase with the new balance. The returned status
    /// is not checked here.
    /// </summary>
    public void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup) {
        coinBuyInfoPopup = infoPopup;
        PurchaseItem();
    }

    /// <summary>
    /// Re-enables input and queues this popup after the store. Unlike a cancel, it leaves the
    /// pending-purchase state in place.
    /// </summary>
    public void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup) {
        SetInterractions(true);
        coinPopup.SetNextPopup(popup, false);
    }

    /// <summary>
    /// Clears the pending state. The comparison avoids making this popup its own next popup.
    /// </summary>
    public void OnCoinPurchaseCanceled(Popup coinPopup) {
        SetInterractions(true);
        ClearPurchaseStatus();
        
        if (coinPopup != popup) {
            coinPopup.SetNextPopup(popup, false);
        }
    }
    
    /// <summary>
    /// Opens the friend list when logged in and the connect screen otherwise. Each popup is set as
    /// the other's next popup, and this one closes and is destroyed. The local variable hides the
    /// inherited field, which is why this.popup is written out.
    /// </summary>
    void ShowFriendPopup() {
        Popup popup = null;
        if (gsManager.IsFacebookLoggedIn()) {
            popup = PopupManager.CreateFriendList(
                FriendListContent.ActionType.RequestPass,
                roadblockId
            );
        } else {
            popup = PopupManager.CreateFacebookConnect("RequestPass");
        }
        popup.SetNextPopup(this.popup);
        this.popup.SetNextPopup(popup);
        this.popup.Close(withAnimation: false, destroy: true);
    }

    void SetFriendButtonEnabled(bool enabled, string offString = null) {
        friendsAskButton.gameObject.SetActive(enabled);
        friendsAskOffButton.gameObject.SetActive(!enabled);
        if (!enabled) {
            friendsAskOffButton.SetText(offString);
        }
    }

    void ShowErrorPopup() {
        Popup errorPopup = PopupManager.CreateError();
        errorPopup.Show(withShowAnimation: true);
    }
    
    /// <summary>
    /// Both off buttons lead here, and the dialog shows the required level read from
    /// Roadblock.unlockLevels.
    /// </summary>
    void ShowReachLevelPopup() {
        int neededLevel = Roadblock.unlockLevels[roadblockId];
        string title = I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/TITLE");
        string desc = string.Format(
            I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/REACH_LEVEL_DESC"),
            neededLevel);
        string button = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/OK");
        
        Popup reachLevelPopup = PopupManager.CreateTextInfo(title, null, desc, button);
        reachLevelPopup.Show(withShowAnimation: true);
    }

    /// <summary>
    /// Dispatches on the button name, so the names must match those set on the buttons. Any other
    /// name is ignored.
    /// </summary>
    void On_ButtonUp(Button button) {
        string buttonName = button.buttonName;
        if (buttonName == "Purchase") {
            PurchaseButtonPressed();
        } else if (buttonName == "AskFriends") {
            ShowFriendPopup();
        } else if (buttonName == "Unlock") {
            popup.Close();
        } else if (buttonName == "PurchaseOff") {
            ShowReachLevelPopup();
        } else if (buttonName == "AskFriendsOff") {
            ShowReachLevelPopup();
        }
    }

    /// <summary>
    /// The stored flag keeps OnButtonStatusChanged from turning the buttons back on while a
    /// purchase is pending.
    /// </summary>
    void SetInterractions(bool enabled) {
        interactionEnabled = enabled;
        SetButtonsEnabled(enabled);
    }

    void SetButtonsEnabled(bool enabled) {
        friendsAskButton.isActive = enabled;
        friendsUnlockedButton.isActive = enabled;
        friendsAskOffButton.isActive = enabled;
        purchaseButton.isActive = enabled;
        purchaseUnlockedButton.isActive = enabled;
        purchaseOffButton.isActive = enabled;
    }

    /// <summary>
    /// The popup's own buttons are turned off during the delay so nothing can be pressed before the
    /// close.
    /// </summary>
    IEnumerator ClosePopup(float delay) {
        popup.ChangeButtonStatus(false);
        yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
        popup.Close();
    }

    /// <summary>
    /// For example, roadblock "r3" with "Open" logs "Purchase:Roadblock:r3:Open".
    /// </summary>
    void LogEvent(string eventName) {
        AnalyticsManager.LogEvent(String.Format("Purchase:Roadblock:{0}:{1}", roadblockId, eventName));
    }
    
    public override void OnButtonStatusChanged(bool enabled) {
        if (interactionEnabled) {
            SetButtonsEnabled(enabled);
        }
    }

    public override void OnCloseButtonPressed() {
        base.OnCloseButtonPressed();
        LogEvent("Close");
    }

    #region GSEventHanlders

    void OnUserChanged(string playerId, UserData userData) {
        UpdateContent();
    }

    /// <summary>
    /// Roadblock events are filtered by both mode and id, so other roadblocks do not trigger a
    /// refresh.
    /// </summary>
    void OnRoadblockUnlocked(LevelMode aLevelMode, string aRoadblockId) {
        if (levelMode == aLevelMode && roadblockId == aRoadblockId) {
            UpdateContent();
        }
    }
    
    void OnRoadblockFriendPassReceived(LevelMode aLevelMode, string aRoadblockId) {
        if (levelMode == aLevelMode && roadblockId == aRoadblockId) {
            UpdateContent();
        }
    }

    void OnFacebookStatusChange(bool status) {
        UpdateContent();
    }

    #endregion

    #region UnityEvents

    /// <summary>
    /// Subscriptions follow the enabled state. OnDisable and OnDestroy both unsubscribe, and
    /// removing a handler that is not subscribed does nothing in C#, so the second removal is
    /// harmless.
    /// </summary>
    void OnEnable() {
        EventManager.OnUserChanged += OnUserChanged;
        EventManager.OnRoadblockUnlocked += OnRoadblockUnlocked;
        EventManager.OnRoadblockFriendPassReceived += OnRoadblockFriendPassReceived;

        StoreContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
        StoreContent.OnPurchaseFailed += OnCoinPurchaseFailed;
        StoreContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;

        GSEventManager.OnFacebookAuthChange += OnFacebookStatusChange;
        GSEventManager.OnFacebookLoginPossibleChanged += OnFacebookStatusChange;
    }

    void OnDisable() {
        UnsubscribeEvent();
    }

    void OnDestroy() {
        UnsubscribeEvent();
    }

    void UnsubscribeEvent() {
        EventManager.OnUserChanged -= OnUserChanged;
        EventManager.OnRoadblockUnlocked -= OnRoadblockUnlocked;
        EventManager.OnRoadblockFriendPassReceived -= OnRoadblockFriendPassReceived;

        StoreContent.OnPurchaseCompleted -= OnCoinPurchaseCompleted;
        StoreContent.OnPurchaseFailed -= OnCoinPurchaseFailed;
        StoreContent.OnPurchaseCanceled -= OnCoinPurchaseCanceled;

        GSEventManager.OnFacebookAuthChange -= OnFacebookStatusChange;
        GSEventManager.OnFacebookLoginPossibleChanged -= OnFacebookStatusChange;
    }
    #endregion
}
