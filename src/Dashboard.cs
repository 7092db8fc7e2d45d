/*
 * Drives a top-of-screen bar that holds energy, soft-coin and hard-coin cells and a store button.
 * It slides the bar between an on-screen and an off-screen position and keeps the cell contents in
 * step with DataManager through EventManager callbacks. It also greys the cells out while the
 * popup layer is shown. A four-value status tracks the slide: most data refreshes are skipped only
 * while fully Invisible, and presses are honoured only when Visible and active. Popup-layer
 * changes that arrive while the bar is off-screen are parked in _isWillActive, and OnWillVisible
 * applies them on the next Show.
 */
using Holoville.HOTween;
using UnityEngine;

public class Dashboard : MonoBehaviour {

    /*
     * Dashboard status
     * 0. WillVisible
     * 1. Visible
     * 2. WillInvisible
     * 3. Invisible
     */
    public enum DashboardStatus {
        /// <summary>
        /// WillVisible is set before the slide-in starts and Visible only when it ends;
        /// WillInvisible and Invisible mirror this for the slide-out.
        /// </summary>
        WillVisible, Visible, WillInvisible, Invisible
    }

    /*
     * Dashboard height = 0.6f
     */
    private const float dashboardHeight = 0.6f;

    /*
     * Data manager
     */
    private DataManager dataManager;

    /*
     * Visible position
     */
    private Vector3 visiblePos;

    /*
     * Invisible position
     */
    private Vector3 invisiblePos;

    [Header("Linked Objects")]
    public GameObject board;
    public DashboardCell energyCell;
    public DashboardCell softCoinCell;
    public DashboardCell hardCoinCell;
    public DashboardTimer energyTimer;
    public Button storeButton;

    /*
     * Instance
     */
    private static Dashboard _instance;
    public static Dashboard Instance {
        get {
            return _instance;
        }
    }

    [Header("Sprites")]
    public Sprite infiniteEnergySprite;

    private DashboardStatus _status = DashboardStatus.Invisible;
    /// <summary>
    /// _isActive is the state the cells currently show; _isWillActive is the state OnWillVisible
    /// applies on the next Show, so popup-layer changes made while hidden are kept.
    /// </summary>
    private bool _isActive = true;
    private bool _isWillActive = true;
    /// <summary>
    /// Setting this goes through SetActive, so it also overwrites the pending value.
    /// </summary>
    public bool isActive {
        get {
            return _isActive;
        }
        set {
            SetActive(value);
        }
    }

    public DashboardStatus status {
        get {
            return _status;
        }
    }

    void Awake () {
        // Only the first Dashboard to awake becomes Instance and runs Init.
        if (_instance == null) {
            _instance = this;
            Init();
        }
    }

    void Init () {
        dataManager = DataManager.Instance;
        // The two rest positions sit half the bar height below and above the line at half of
        // Device.orthoScreenHeight: with a value of 10 that line is y = 5, so visiblePos.y = 4.7
        // and invisiblePos.y = 5.3. x and z keep the scene placement.
        visiblePos = new Vector3(transform.position.x, Device.orthoScreenHeight * 0.5f - dashboardHeight / 2f, transform.position.z);
        invisiblePos = new Vector3(transform.position.x, Device.orthoScreenHeight * 0.5f + dashboardHeight / 2f, transform.position.z);

        // Default status
        _status = DashboardStatus.Invisible;
        // Starts parked off-screen with the board disabled to match the Invisible status, so the
        // first Show runs the full slide-in.
        transform.position = invisiblePos;
        board.SetActive(false);

        // Hiding the timer without animation also disables its component, which stops its polling
        // until UpdateEnergy shows it again.
        energyTimer.Hide(false);

        InitCells();
    }

    void InitCells () {
        // Set position for cells
        float margin = miraTo.Config.uiContentMargin;
        float w = Device.orthoScreenWidth;
        float buttonW = storeButton.size.x;
        // Spare width for the three gaps between the four items after both margins, clamped so the
        // gap is never negative.
        float recalculatedPadding = (w - (energyCell.GetWidth(false) + softCoinCell.GetWidth(false) + hardCoinCell.GetWidth(false) + buttonW) - margin * 2f) / 3f;
        if (recalculatedPadding < 0f) {
            recalculatedPadding = 0f;
        }
        // Long backgrounds are tried only when the short layout leaves more than 0.5 per gap, and
        // kept only if they still leave more than 0.2. Example: width 6.4, margin 0.2, button 0.5
        // and short cells of 1.2 give (6.4 - 4.1 - 0.4) / 3 ≈ 0.63; long cells of 1.4 give (6.4 -
        // 4.7 - 0.4) / 3 ≈ 0.43, so long backgrounds are used with that gap.
        if (recalculatedPadding > 0.5f) {
            // use long bg
            float recalculatedPaddingForLongBg = (w - (energyCell.GetWidth(true) + softCoinCell.GetWidth(true) + hardCoinCell.GetWidth(true) + buttonW) - margin * 2f) / 3f;
            if (recalculatedPaddingForLongBg > 0.2f) {
                recalculatedPadding = recalculatedPaddingForLongBg;
                energyCell.SetLongBg(true);
                softCoinCell.SetLongBg(true);
                hardCoinCell.SetLongBg(true);
            }
        }
        // Energy and soft coin are laid out left to right from the left margin using currentWidth,
        // which already reflects the background chosen above.
        Vector3 pos = energyCell.transform.position;
        pos.x = -w * 0.5f + margin + energyCell.currentWidth * 0.5f;
        energyCell.transform.position = pos;
        float energyX = pos.x;
        
        pos = softCoinCell.transform.position;
        pos.x = energyX + recalculatedPadding + energyCell.currentWidth * 0.5f + softCoinCell.currentWidth * 0.5f;
        softCoinCell.transform.position = pos;

        // The store button is pinned to the right margin and the hard-coin cell sits one gap to
        // its left; with an unclamped gap, the space left between the two coin cells works out to
        // the same gap.
        pos = storeButton.transform.position;
        pos.x = w * 0.5f - margin - buttonW * 0.5f;
        storeButton.transform.position = pos;

        pos = hardCoinCell.transform.position;
        pos.x = storeButton.transform.position.x - recalculatedPadding - buttonW * 0.5f - hardCoinCell.currentWidth * 0.5f;
        hardCoinCell.transform.position = pos;

        pos = energyTimer.transform.position;
        // The timer is placed relative to the energy cell's right edge.
        pos.x = energyX + energyCell.currentWidth * 0.5f - 0.48f;
        energyTimer.transform.position = pos;
    }

    /// <summary>
    /// Does nothing if the bar is already showing or sliding in. OnWillVisible refreshes the cells
    /// before the bar moves; OnVisible runs when the 0.25 s tween ends, so presses stay blocked
    /// during the slide.
    /// </summary>
    public void Show(bool withAnimation = true) {
        if (_status == DashboardStatus.WillVisible || _status == DashboardStatus.Visible) {
            return;
        }

        OnWillVisible();
        if (withAnimation) {
            HOTween.To(transform, 0.25f, new TweenParms()
                       .Prop("position", visiblePos)
                       .Ease(EaseType.EaseOutSine)
                       .OnComplete(OnVisible));
        } else {
            // Without animation, the status becomes Visible and the bar snaps into place in the
            // same call.
            OnVisible();
            transform.position = visiblePos;
        }
    }

    /// <summary>
    /// Does nothing if the bar is already hidden or sliding out. The status becomes WillInvisible
    /// at once, so data events still refresh the cells during the 0.2 s slide; OnInvisible disables
    /// the board at the end.
    /// </summary>
    public void Hide(bool withAnimation = true) {
        if (_status == DashboardStatus.WillInvisible || _status == DashboardStatus.Invisible) {
            return;
        }
        OnWillInvisible();
        if (withAnimation) {
            HOTween.To(transform, 0.2f, new TweenParms()
                       .Prop("position", invisiblePos)
                       .Ease(EaseType.EaseInSine)
                       .OnComplete(OnInvisible));
        } else {
            OnInvisible();
            transform.position = invisiblePos;
        }
    }

    void OnWillVisible () {
        _status = DashboardStatus.WillVisible;
        board.SetActive(true);

        // Enable or disable cells based on current popup's type value
        SetActive(_isWillActive);

        // Contents are re-read here because the coin and item handlers ignore events while
        // Invisible. UpdateEnergy runs while the status is WillVisible, so a timer that needs
        // showing appears without animation.
        UpdateEnergy();
        UpdateSoftCoin();
        UpdateHardCoin();
    }

    void OnVisible () {
        _status = DashboardStatus.Visible;
    }

    void OnWillInvisible () {
        _status = DashboardStatus.WillInvisible;
    }

    void OnInvisible () {
        _status = DashboardStatus.Invisible;
        board.SetActive(false);
    }

    /// <summary>
    /// A repeated value returns early, so the cells' dark-mode tweens start only on a real change.
    /// Assigning both flags keeps the pending state equal to the current one.
    /// </summary>
    public void SetActive (bool isActive) {
        if (_isActive == isActive) {
            return;
        }
        _isActive = _isWillActive = isActive;

        // Inactive cells and store button stop reacting to presses, and the three cells tween to
        // the darker tint; the store button gets no dark mode.
        energyCell.SetActive(isActive);
        softCoinCell.SetActive(isActive);
        hardCoinCell.SetActive(isActive);
        storeButton.SetActive(isActive);

        // Dark mode for cells
        energyCell.SetDarkModeEnabled(!isActive);
        softCoinCell.SetDarkModeEnabled(!isActive);
        hardCoinCell.SetDarkModeEnabled(!isActive);
    }

    void UpdateEnergy () {
        // Shows count/max, for example 3/5, and runs the refill timer only while below the
        // maximum. With infinite energy the sprite replaces the text and the timer is hidden.
        if (!dataManager.userData.hasInfiniteEnergy) {
            InGameItem item = dataManager.energyItem;
            InGameItemSettings itemSettings = item.settings;
            int count = item.count;
            int maxAmount = itemSettings.maxAmount;

            energyCell.SetContent(count + "/" + maxAmount);

            if (count < maxAmount) {
                // Showing animates only when the bar is fully Visible. Hiding also animates during
                // WillInvisible, while the bar is still on screen.
                ShowEnergyTimer(_status == DashboardStatus.Visible);
            } else {
                HideEnergyTimer(_status == DashboardStatus.Visible || _status == DashboardStatus.WillInvisible);
            }
        } else {
            energyCell.SetContent(infiniteEnergySprite);
            HideEnergyTimer(_status == DashboardStatus.Visible || _status == DashboardStatus.WillInvisible);
        }
    }

    void UpdateSoftCoin () {
        softCoinCell.SetContent(dataManager.softCoin.ToString());
    }

    void UpdateHardCoin() {
        hardCoinCell.SetContent(dataManager.hardCoin.ToString());
    }

    void OnHardCoinCountChanged () {
        // The coin and item handlers skip work while Invisible; OnWillVisible catches up on the
        // next Show.
        if (_status == DashboardStatus.Invisible) {
            return;
        }
        UpdateHardCoin();
    }

    void OnSoftCoinCountChanged () {
        if (_status == DashboardStatus.Invisible) {
            return;
        }
        UpdateSoftCoin();
    }

    void OnInGameItemChanged (InGameItem item) {
        if (_status == DashboardStatus.Invisible) {
            return;
        }

        string key = item.settings.key;
        // Only changes to the energy item affect the bar.
        if (key == InGameItemKeys.GetEnergyKey()) {
            UpdateEnergy();
        }
    }

    void ShowEnergyTimer (bool withAnimation) {
        energyTimer.Show(withAnimation);
    }

    void HideEnergyTimer (bool withAnimation) {
        energyTimer.Hide(withAnimation);
    }

    void OnPopupLayerVisible () {
        // While on-screen or sliding in, the cells are greyed out at once; otherwise the choice is
        // stored for OnWillVisible.
        if (_status == DashboardStatus.Visible || _status == DashboardStatus.WillVisible) {
            SetActive(false);
        } else {
            _isWillActive = false;
        }
    }

    void OnPopupLayerInvisible () {
        if (_status == DashboardStatus.Visible || _status == DashboardStatus.WillVisible) {
            SetActive(true);
        } else {
            _isWillActive = true;
        }
    }

    void OnPopupVisible (Popup popup) {
        // Full-screen popups hide the store button object outright, separately from the active and
        // dark-mode state.
        if (popup.type == PopupType.FullScreen) {
            storeButton.gameObject.SetActive(false);
        }
    }

    void OnPopupInvisible (Popup popup) {
        if (popup.type == PopupType.FullScreen) {
            storeButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Unlike the coin and item handlers, this and OnUserChanged redraw energy whatever the status.
    /// </summary>
    void OnGameSettingsChanged () {
        UpdateEnergy();
    }

    void OnUserChanged (string playerId, UserData userData) {
        UpdateEnergy();
    }

    void OnVGoodsChanged (string[] vGoods) {
        bool hasChanged = true;
        foreach (string vGoodName in vGoods) {
            if (vGoodName == Energy.INFINITE_ENERGY_KEY) {
                hasChanged = true;
                break;
            }
        }

        if (hasChanged) {
            UpdateEnergy();
        }
    }

    public void OnCellButtonPressed (string cellName) {
        // Presses are ignored while greyed out or during either slide. cellName comes from each
        // DashboardCell and must match these strings exactly.
        if (!_isActive || _status != DashboardStatus.Visible) {
            return;
        }

        if (cellName == "Energy") {
            Popup popup = PopupManager.CreateEnergyBuyBigPopup("EnergyCell");
            popup.Show(true, true);
        } else if (cellName == "Soft Coin") {
            Popup popup = PopupManager.CreateStorePopup("Dashboard", StoreContent.TAB_COINS);
            popup.Show(true, true);
        } else if (cellName == "Hard Coin") {
            Popup popup = PopupManager.CreateStorePopup("Dashboard", StoreContent.TAB_COINS);
            popup.Show(true, true);
        }
    }

    public void OnButtonPressed (Button button) {
        if (!_isActive || _status != DashboardStatus.Visible) {
            return;
        }

        string name = button.buttonName;

        if (name == "Store") {
            // The store button passes no tab, unlike the coin cells, which pass TAB_COINS.
            Popup popup = PopupManager.CreateStorePopup("Dashboard", null);
            popup.Show(true, true);
        }
    }

    /// <summary>
    /// Paired with UnsubscribeEvent on disable and destroy, so a disabled dashboard gets no events;
    /// removing a handler twice is harmless in C#.
    /// </summary>
    void OnEnable () {
        EventManager.OnHardCoinCountChanged += OnHardCoinCountChanged;
        EventManager.OnSoftCoinCountChanged += OnSoftCoinCountChanged;
        EventManager.OnInGameItemChanged += OnInGameItemChanged;
        EventManager.OnGameSettingsChanged += OnGameSettingsChanged;
        EventManager.OnPopupLayerVisible += OnPopupLayerVisible;
        EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
        EventManager.OnPopupVisible += OnPopupVisible;
        EventManager.OnPopupInvisible += OnPopupInvisible;
        EventManager.OnUserChanged += OnUserChanged;
        EventManager.OnVGoodsChanged += OnVGoodsChanged;
    }

    void OnDisable () {
        UnsubscribeEvent();
    }

    void OnDestroy () {
        UnsubscribeEvent();
    }

    void UnsubscribeEvent () {
        EventManager.OnHardCoinCountChanged -= OnHardCoinCountChanged;
        EventManager.OnSoftCoinCountChanged -= OnSoftCoinCountChanged;
        EventManager.OnInGameItemChanged -= OnInGameItemChanged;
        EventManager.OnGameSettingsChanged -= OnGameSettingsChanged;
        EventManager.OnPopupLayerVisible -= OnPopupLayerVisible;
        EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
        EventManager.OnPopupVisible -= OnPopupVisible;
        EventManager.OnPopupInvisible -= OnPopupInvisible;
        EventManager.OnUserChanged -= OnUserChanged;
        EventManager.OnVGoodsChanged -= OnVGoodsChanged;
    }
}
