/*
 * Displays one coin pack in the store grid, with its icon, amount, an optional localized badge and
 * a price button, and reports taps to its owner with the pack id. Hard-coin packs show the store's
 * real-money price from Unibiller, filled in once the biller is ready. Soft-coin packs show a
 * hard-coin price tinted red when unaffordable, and the tint is redone whenever the hard coin
 * count changes. Event subscriptions follow the component's enabled state.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreCoinItem : MonoBehaviour
{
    [Header("Sprites")]

    public List<SpriteListItem> coinSprites;

    [Header("Linked Objects")]

    public SpriteRenderer iconRenderer;
    public TMPro.TextMeshPro countLabel;
    public PurchaseButton purchaseButton;
    public StandardButton standardButton;
    public TextBadge badge;

    // Event Delegates

    public delegate void OnStoreCoinItemPressed(string id);

    // Getters

    public string id {
        get {
            return _id;
        }
    }

    public CoinType coinType {
        get {
            return _coinType;
        }
    }

    // Privates

    private string _id;
    private CoinType _coinType;
    private int _cost;

    /// <summary>
    /// Callback set in Init; without it, taps are ignored.
    /// </summary>
    private OnStoreCoinItemPressed _onPressed;

    // Functions

    public void Init(StoreCoinPack coinPack, OnStoreCoinItemPressed onPressed)
    {
        // A null pack leaves the item unconfigured.
        if (coinPack == null) {
            return;
        }

        _id = coinPack.id;
        _coinType = coinPack.coinType;
        _onPressed = onPressed;
        _cost = coinPack.cost;

        // Hard packs use the standard button for a real-money price; soft packs use the purchase
        // button, priced in hard coins.
        if (_coinType == CoinType.Hard) {
            purchaseButton.gameObject.SetActive(false);
            standardButton.gameObject.SetActive(true);
            UpdateHardCoinContent();
        } else {
            purchaseButton.gameObject.SetActive(true);
            purchaseButton.SetPrice(_cost, CoinType.Hard);
            standardButton.gameObject.SetActive(false);
            UpdateSoftCoinContent();
        }

        countLabel.text = coinPack.amount + "";
        iconRenderer.sprite = SpriteListItem.GetSprite(coinSprites, coinPack.spriteName);

        UpdateBadges();
    }

    /// <summary>
    /// Does nothing until the biller is initialised, and OnBillerReady calls it again once the
    /// biller reports success. An id the store does not know shows "N/A".
    /// </summary>
    private void UpdateHardCoinContent()
    {
        if (!Unibiller.Initialised) {
            return;
        }

        PurchasableItem item = Unibiller.GetPurchasableItemById(_id);

        if (item != null) {
            // Set price
            standardButton.SetPrice(item);
        } else {
            // Loading Store Info
            standardButton.text = "N/A";
        }
    }

    /// <summary>
    /// The price is white when affordable and red otherwise: a cost of 30 is white with 30 hard
    /// coins and red with 29.
    /// </summary>
    private void UpdateSoftCoinContent()
    {
        DataManager dataManager = DataManager.Instance;

        // Set price
        purchaseButton.SetPriceTextColor((dataManager.hardCoin >= _cost) ? Color.white : Color.red);
    }

    /// <summary>
    /// Looks up badge data by pack id; its text is a localization term, and a missing scale
    /// defaults to 1. When no entry matches, the badge is hidden.
    /// </summary>
    private void UpdateBadges()
    {
        SessionDataManager sessionDataManager = SessionDataManager.Instance;

        SessionDataManager.StoreBadge badgeData = FindBadgeData(_id, sessionDataManager.infoBadges);

        if (badgeData != null) {
            string badgeText = I2.Loc.LocalizationManager.GetTermTranslation(badgeData.text);

            if (!string.IsNullOrEmpty(badgeText)) {
                badge.gameObject.SetActive(true);

                float scale = (badgeData.scale != null) ? (float)badgeData.scale : 1.0f;

                badge.Init(badgeText, scale, badgeData.bgColor, badgeData.labelColor);
            }
        }
        else {
            badge.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The first entry whose uniformId matches wins; the result is null when none matches.
    /// </summary>
    private SessionDataManager.StoreBadge FindBadgeData(string id, List<SessionDataManager.StoreBadge> badges)
    {
        foreach (SessionDataManager.StoreBadge badgeData in badges) {
            if (badgeData.uniformId == id) {
                return badgeData;
            }
        }

        return null;
    }

    // Events

    private void On_ButtonUp(Button button)
    {
        // A press on either button reports the same pack id.
        if (_onPressed != null) {
            _onPressed(_id);
        }
    }

    public void SetInputEnabled(bool enabled)
    {
        // Both price buttons share one input state.
        purchaseButton.isActive = standardButton.isActive = enabled;
    }

    private void OnBillerReady(UnibillState state)
    {
        // SUCCESS_WITH_ERRORS also counts as ready; in that case, items the store lacks show
        // "N/A".
        if (_coinType == CoinType.Hard && (state == UnibillState.SUCCESS || state == UnibillState.SUCCESS_WITH_ERRORS)) {
            UpdateHardCoinContent();
        }
    }

    private void OnHardCoinCountChanged()
    {
        if (_coinType == CoinType.Soft) {
            UpdateSoftCoinContent();
        }
    }

    // Event Handlers

    protected virtual void OnEnable()
    {
        SubscribeEvents();
    }

    protected virtual void OnDisable()
    {
        UnsubscribeEvents();
    }

    protected virtual void OnDestroy()
    {
        UnsubscribeEvents();
    }

    /// <summary>
    /// These hooks are protected virtual, so subclasses can extend the subscription set.
    /// </summary>
    protected virtual void SubscribeEvents()
    {
        EventManager.OnHardCoinCountChanged += OnHardCoinCountChanged;

        GSEventManager.OnStoreBadgesChanged += UpdateBadges;
        Unibiller.onBillerReady += OnBillerReady;
    }

    protected virtual void UnsubscribeEvents()
    {
        EventManager.OnHardCoinCountChanged -= OnHardCoinCountChanged;

        GSEventManager.OnStoreBadgesChanged -= UpdateBadges;
        Unibiller.onBillerReady -= OnBillerReady;
    }
}
