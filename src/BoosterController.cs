/*
 * Manages in-game boosters. It reads booster tuning from item settings, decides which boosters a
 * level offers, sends button presses to the power-up controller, charges the inventory and keeps
 * each button's enabled state in step with game events. A press goes from BoosterButtonPressed
 * through UseBooster to a per-type handler, and only a successful handler leads to BoosterUsed.
 * Thunderbolt takes two steps: the press opens a confirm popup, and the charge comes when that
 * popup's OK is pressed. A booster bought from an empty button is remembered and used once its
 * item changes and the popup layer hides.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoosterController : MonoBehaviour {
    /// <summary>
    /// Public statics hold defaults that InitBoosterSettings overwrites from item settings during
    /// Awake. Being static, they hold one value shared by every instance, and the last controller
    /// to run Awake sets it.
    /// </summary>
    public static int extraSlashCount = 3;
    public static float extraBambooPercent = .05f;

    private DataManager dataManager;
    private GSManager gsManager;
    private LevelStats levelStats;
    /// <summary>
    /// Deferred purchase state. willBoosterPurchase is the type chosen when an empty button was
    /// pressed, and willBoosterPurchaseOk turns true once that item changes. OnPopupLayerInvisible
    /// needs both before it uses the booster.
    /// </summary>
    private bool willBoosterPurchaseOk = false;
    private BoosterType willBoosterPurchase = BoosterType.None;
    /// <summary>
    /// Cached in Awake and set again by OnTutorialComplete. It gates enabling Dragon Breath when a
    /// smoke boss starts.
    /// </summary>
    private bool isSmokeBombTutorialCompleted;
    /// <summary>
    /// Bombs used in the current level, checked against settingsMaxBombUseCountInLevel and cleared
    /// in OnReset.
    /// </summary>
    private int bombUseCountInLevel;
    /// <summary>
    /// Number of obstacles currently on fire, kept by OnObstacleFireStatusChanged so that only the
    /// first fire enables Dragon Breath.
    /// </summary>
    private int burningFireObstacleCount;
    public GameController gameController;
    public PowerUpController powerUpController;
    public GameBoard gameBoard;
    public static float dragonBreathObstacleFireBreakTime;
    /// <summary>
    /// Limits copied from basic settings in Awake. A limit of 0 or less means no limit in the
    /// button checks.
    /// </summary>
    private int settingsMaxBombUseCountInLevel;
    private int settingsBombNeededMinStarCount;
    private int settingsMaxShieldUseCountSameTime;

    /// <summary>
    /// Does setup that needs only the data singletons. levelStats waits until Start, which Unity
    /// calls after every active object's Awake has run.
    /// </summary>
    private void Awake() {
        dataManager = DataManager.Instance;
        gsManager = GSManager.Instance;
        settingsMaxBombUseCountInLevel = dataManager.basicSettings.bombBoosterMaxUseCountInLevel;
        settingsBombNeededMinStarCount = dataManager.basicSettings.bombBoosterNeededMinStarCount;
        settingsMaxShieldUseCountSameTime = dataManager.basicSettings.shieldBoosterMaxUseCountSameTime;

        isSmokeBombTutorialCompleted = dataManager.IsTutorialCompleted(Tutorial.TUTORIAL_SMOKE_BOMB);

        InitBoosterSettings();
    }

    private void Start() {
        levelStats = gameController.levelStats;
    }

    /// <summary>
    /// Copies matching child values of each booster's extra XML into the statics. A missing item
    /// leaves the default, and if several children share a name the last one wins. Floats are
    /// parsed with the invariant culture, so a value such as 0.05 reads the same under any device
    /// locale.
    /// </summary>
    private void InitBoosterSettings() {
        // DragonBreath
        InGameItem dragonBreath = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(BoosterType.DragonBreath));
        if (dragonBreath != null) {
            System.Xml.XmlNode extraDataXML = dragonBreath.settings.extraDataXML;
            foreach (System.Xml.XmlNode node in extraDataXML.ChildNodes) {
                if (node.Name == "obstacleFireBreakTime") {
                    dragonBreathObstacleFireBreakTime = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }
        // ExtraSlash
        InGameItem extraSlash = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(BoosterType.ExtraSlash));
        if (extraSlash != null) {
            System.Xml.XmlNode extraDataXML = extraSlash.settings.extraDataXML;
            foreach (System.Xml.XmlNode node in extraDataXML.ChildNodes) {
                if (node.Name == "extraSlashCount") {
                    extraSlashCount = int.Parse(node.InnerText);
                }
            }
        }
        // ExtraBamboo
        InGameItem extraBamboo = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(BoosterType.ExtraBamboo));
        if (extraBamboo != null) {
            System.Xml.XmlNode extraDataXML = extraBamboo.settings.extraDataXML;
            foreach (System.Xml.XmlNode node in extraDataXML.ChildNodes) {
                if (node.Name == "extraBambooPercent") {
                    extraBambooPercent = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }
    }

    /// <summary>
    /// Builds a level's booster list in display order: every unlocked booster, plus at most one
    /// locked booster whose unlock level is reached, reported through nowUnlocked. Example: order
    /// A, B, C with A unlocked, and B and C locked at levels 5 and 3. For level 6 the list is A, B
    /// and nowUnlocked is B. C is left out because a new unlock was already chosen.
    /// </summary>
    public void GetBoosters(string levelSetName, int level, out List<BoosterType> boosters, out BoosterType nowUnlocked) {
        LevelData levelData = dataManager.GetLevelData(levelSetName, level);
        boosters = new List<BoosterType>();
        nowUnlocked = BoosterType.None;
        foreach (BoosterType type in GameBoard.boosterDisplayOrder) {
            if (dataManager.IsBoosterUnlocked(type)) {
                boosters.Add(type);
            }
            else if (nowUnlocked == BoosterType.None && dataManager.GetBoosterUnlockLevel(type) <= level) {
                boosters.Add(type);
                nowUnlocked = type;
            }
        }
        // The level's special booster goes after the regular ones, under the same one-new-unlock
        // rule.
        BoosterType specialBooster = GetSpecialBooster(levelData);
        if (specialBooster != BoosterType.None && dataManager.IsBoosterUnlocked(specialBooster)) {
            boosters.Add(specialBooster);
        }
        else if (nowUnlocked == BoosterType.None && dataManager.GetBoosterUnlockLevel(specialBooster) <= level) {
            boosters.Add(specialBooster);
            nowUnlocked = specialBooster;
        }
    }

    /// <summary>
    /// Dragon Breath is offered for a smoke or general boss, or for any fire obstacle. Other levels
    /// get None.
    /// </summary>
    public BoosterType GetSpecialBooster(LevelData levelData) {
        if ((levelData.boss != null && (levelData.boss.type == BossType.Smoke || levelData.boss.type == BossType.General)) || LevelData.HasFireObstacle(levelData))
            return BoosterType.DragonBreath;

        return BoosterType.None;
    }

    /// <summary>
    /// Dispatches to the per-type handler. Types with no case, such as ExtraSlash and ExtraBamboo,
    /// fail here. Tutorial mode skips the inventory charge but still raises the used event. It also
    /// completes the tutorial step for Thunderbolt, even though that handler reports false.
    /// </summary>
    private bool UseBooster(BoosterType type, bool isTutorialMode = false) {
        bool successful = false;
        switch (type) {
            case BoosterType.Shield:
                successful = ShieldBoosterButtonPressed();
                break;
            case BoosterType.Bomb:
                successful = BombBoosterButtonPressed();
                break;
            case BoosterType.Thunderbolt:
                successful = ThunderboltBoosterButtonPressed(isTutorialMode);
                break;
            case BoosterType.PowerSlash:
                successful = PowerSlashBoosterButtonPressed();
                break;
            case BoosterType.DragonBreath:
                successful = DragonBreathBoosterButtonPressed();
                break;
        }

        if (successful) {
            if (!isTutorialMode) {
                BoosterUsed(type, 1);
            }
            EventManager.BoosterUsed(type);
        }

        if (isTutorialMode) {
            if (successful || type == BoosterType.Thunderbolt)
                gameController.tutorialManager.CurrentActionCompleted(true);
        }

        return successful;
    }

    private bool ShieldBoosterButtonPressed() {
        return powerUpController.AddShieldPowerUp(false, false);
    }

    private bool BombBoosterButtonPressed() {
        bool successful = powerUpController.UseBombPowerUp(false);
        if (successful) {
            bombUseCountInLevel++;
        }
        return successful;
    }

    /// <summary>
    /// Returns false even when selection starts, so UseBooster neither charges nor reports the use
    /// at press time. The charge comes from OnConfirmPopupOkButtonPressed. Outside the tutorial the
    /// confirm popup opens here; in the tutorial it opens on the ThunderboltConfirm action instead.
    /// </summary>
    private bool ThunderboltBoosterButtonPressed(bool isTutorialMode = false) {
        bool successful = powerUpController.UseThunderboltPowerUp();
        if (successful && !isTutorialMode) {
            ShowThunderboltConfirmPopup();
        }
        return false;
    }

    /// <summary>
    /// Backs out of a Thunderbolt selection and closes the popup, which also removes the event
    /// handlers that call this method.
    /// </summary>
    private void CancelThunderbolt() {
        powerUpController.CancelThunderboltPowerUp();
        CloseThunderboltConfirmPopup();
    }

    private bool PowerSlashBoosterButtonPressed() {
        return powerUpController.UsePowerSlashPowerUp();
    }

    private bool DragonBreathBoosterButtonPressed() {
        bool successful = powerUpController.UseDragonBreathPowerUp();
        if (successful) {
            // Once used, Dragon Breath stays disabled until a smoke start, a first fire or a
            // button refresh enables it again.
            gameBoard.SetBoosterButtonEnabled(BoosterType.DragonBreath, false);
        }
        return successful;
    }

    private bool UseExtraSlashBooster() {
        return UseExtraSlashBooster(false, Vector3.zero);
    }
    public bool UseExtraSlashPreBooster(Vector3 slashCounterPosition) {
        return UseExtraSlashBooster(true, slashCounterPosition);
    }

    /// <summary>
    /// The pre-booster path passes the counter position to the power-up controller. The booster is
    /// charged only when the controller reports success.
    /// </summary>
    private bool UseExtraSlashBooster(bool isPreBooster, Vector3 slashCounterPosition) {
        bool successful = powerUpController.UseExtraSlashPowerUp(isPreBooster, slashCounterPosition);
        if (successful) {
            BoosterUsed(BoosterType.ExtraSlash, 1);
        }
        return successful;
    }
    public bool UseExtraBambooPreBooster(Vector3 ribbonPosition) {
        bool successful = powerUpController.UseExtraBambooPowerUp(ribbonPosition);
        if (successful) {
            BoosterUsed(BoosterType.ExtraBamboo, 1);
        }
        return successful;
    }

    /// <summary>
    /// While the popup is open, slicing a shape, completing the level or reaching game over cancels
    /// the selection. CloseThunderboltConfirmPopup removes these same three handlers.
    /// </summary>
    private void ShowThunderboltConfirmPopup(bool isTutorialMode = false) {
        gameBoard.ShowConfirmPopup(BoosterType.Thunderbolt, isTutorialMode);
        EventManager.OnShapeSliced += OnShapeSliced;
        EventManager.OnLevelComplete += CancelThunderbolt;
        EventManager.OnGameOver += CancelThunderbolt;
    }

    private void CloseThunderboltConfirmPopup() {
        gameBoard.CloseConfirmPopup();
        EventManager.OnShapeSliced -= OnShapeSliced;
        EventManager.OnLevelComplete -= CancelThunderbolt;
        EventManager.OnGameOver -= CancelThunderbolt;
    }

    private void ShowPurchasePopup(BoosterType type) {
        Popup popup = PopupManager.CreateBoosterBuyPopup(type, false, false);
        popup.Show();
    }

    /// <summary>
    /// Lowers the stored count by amount, clamped at zero, then reports the use to the game
    /// service, level stats and data manager. Example: count 1 and amount 1 gives 0; count 0 and
    /// amount 1 gives -1, stored as 0. An amount of 0 changes and reports nothing.
    /// </summary>
    private void BoosterUsed(BoosterType type, int amount) { 
        if (amount == 0) {
            return;
        }
        InGameItem inGameItem = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));
        int newCount = inGameItem.count; 
        newCount -= amount;
        if (newCount < 0) {
            newCount = 0;
        }
        dataManager.ChangeInGameItemCount(inGameItem, newCount);
        gsManager.BoosterUsed(type.ToString(), amount);
        levelStats.BoosterUsed(type);
        dataManager.BoosterUsed(type);
    }

    /// <summary>
    /// Bomb is disabled when the per-level limit is set and reached, or when there are fewer
    /// explodable stars than needed. Example: a limit of 2 with 2 uses disables it. A limit of 0
    /// never disables by count, so only the star check applies.
    /// </summary>
    private void UpdateBombButton() {
        bool enabled = true;
        if (settingsMaxBombUseCountInLevel > 0 && bombUseCountInLevel >= settingsMaxBombUseCountInLevel) {
            enabled = false;
        }
        else if (gameController.explodableStarCount < settingsBombNeededMinStarCount) {
            enabled = false;
        }
        gameBoard.SetBoosterButtonEnabled(BoosterType.Bomb, enabled);
    }

    private void UpdateThunderboltButton() {
        if (gameController.ironObjectCount > 0) {
            gameBoard.SetBoosterButtonEnabled(BoosterType.Thunderbolt, true);
        }
        else {
            gameBoard.SetBoosterButtonEnabled(BoosterType.Thunderbolt, false);
        }
    }

    /// <summary>
    /// Power Slash needs iron objects and stays off while it is already the active booster.
    /// </summary>
    private void UpdatePowerSlashButton() {
        if (gameController.ironObjectCount > 0 && powerUpController.activeBooster != BoosterType.PowerSlash) {
            gameBoard.SetBoosterButtonEnabled(BoosterType.PowerSlash, true);
        }
        else {
            gameBoard.SetBoosterButtonEnabled(BoosterType.PowerSlash, false);
        }
    }

    /// <summary>
    /// Shield is disabled while the active shield count is at the limit. A limit of 0 or less means
    /// no limit.
    /// </summary>
    private void UpdateShieldButton() {
        bool enabled = true;
        if (settingsMaxShieldUseCountSameTime > 0 && powerUpController.shieldCount >= settingsMaxShieldUseCountSameTime) {
            enabled = false;
        }
        gameBoard.SetBoosterButtonEnabled(BoosterType.Shield, enabled);
    }

    /// <summary>
    /// Refreshes every button. The extra button is handled only when it holds Dragon Breath, and
    /// here it is enabled only for levels with a fire obstacle. A smoke boss level therefore starts
    /// with it off until OnBossSmokeStart.
    /// </summary>
    private void UpdateButtonsStatus() {
        UpdateBombButton();
        UpdateThunderboltButton();
        UpdatePowerSlashButton();
        UpdateShieldButton();

        BoosterButton extraButton = gameBoard.extraBoosterButton;
        if (extraButton.boosterType == BoosterType.DragonBreath) {
            LevelData levelData = gameController.levelData;
            if (LevelData.HasFireObstacle(levelData))
                extraButton.SetBoosterEnabled(true);
            else 
                extraButton.SetBoosterEnabled(false);
        }
    }

    private void SetDragonBreathEnabled(bool enabled) {
        gameBoard.SetBoosterButtonEnabled(BoosterType.DragonBreath, enabled);
    }
	
	/// <summary>
	/// With no stock outside the tutorial, the press opens the purchase popup. The type is
	/// remembered only if the button was enabled, so a disabled booster is bought but not used on
	/// its own. With stock, or in the tutorial, the booster is used only when its button is
	/// enabled.
	/// </summary>
	public void BoosterButtonPressed(BoosterButton button, bool isTutorialMode = false) {
        BoosterType type = button.boosterType;
        InGameItem inGameItem = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));
        int count = inGameItem.count;
        if (count <= 0 && !isTutorialMode) {
            ShowPurchasePopup(type);
            willBoosterPurchase = button.isBoosterEnabled ? type : BoosterType.None;
        }
        else if (button.isBoosterEnabled) {
            UseBooster(type, isTutorialMode);
        }
	}

    /// <summary>
    /// Second step of Thunderbolt: confirms the selection, charges one outside the tutorial, and
    /// closes the popup with its handlers. Other types are ignored.
    /// </summary>
    public void OnConfirmPopupOkButtonPressed(BoosterType boosterType, bool isTutorialMode) {
        if (boosterType == BoosterType.Thunderbolt) {
            powerUpController.ConfirmThunderboltPowerUpSelection();
            if (!isTutorialMode) {
                BoosterUsed(BoosterType.Thunderbolt, 1);
            }
            CloseThunderboltConfirmPopup();
        }
    }
    public void OnConfirmPopupCancelButtonPressed(BoosterType type) {
        CancelConfirmPopup(type);
    }
    public void CancelConfirmPopup(BoosterType type) {
        if (type == BoosterType.Thunderbolt) {
            CancelThunderbolt();
        }
    }

    private void OnGameReady() {
        UpdateButtonsStatus();
    }
    private void OnExplodableStarCountChanged() {
        UpdateBombButton();
    }
    private void OnIronObjectCountChanged() {
        UpdateThunderboltButton();
        UpdatePowerSlashButton();
    }
    private void OnBossSmokeStart() {
        if (isSmokeBombTutorialCompleted) {
            SetDragonBreathEnabled(true);
        }
    }
    private void OnBossSmokeEnd() {
        SetDragonBreathEnabled(false);
    }
    /// <summary>
    /// Counts burning obstacles and enables Dragon Breath only on the step from 0 to 1. Example:
    /// two fires start (0→1 enables, 1→2 does not), then one ends (2→1). This method never disables
    /// the button.
    /// </summary>
    private void OnObstacleFireStatusChanged(BaseObstacle obstacle, bool fireStatus) {
        if (fireStatus && burningFireObstacleCount == 0) {
            SetDragonBreathEnabled(true);
        }
        burningFireObstacleCount += fireStatus ? 1 : -1;
    }
    public void OnPowerSlashPowerUpStart() {
        gameBoard.SetBoosterButtonEnabled(BoosterType.PowerSlash, false);
    }
    public void OnPowerSlashPowerUpDidFinished() {
        gameBoard.SetBoosterButtonEnabled(BoosterType.PowerSlash, gameController.ironObjectCount > 0);
    }
    private void OnShapeSliced(float slicePercentage) {
        CancelThunderbolt();
    }
    /// <summary>
    /// Marks the pending purchase as done when the changed item is the remembered booster.
    /// OnPopupLayerInvisible uses the booster later.
    /// </summary>
    private void OnInGameItemChanged(InGameItem item) {
        if (willBoosterPurchase != BoosterType.None && InGameItemKeys.GetBoosterKey(willBoosterPurchase) == item.settings.key) {
            willBoosterPurchaseOk = true;
        }
    }
    private void OnShieldCountChanged(int count) {
        UpdateShieldButton();
    }
    /// <summary>
    /// Uses the bought booster only after the popup layer hides, then clears the pending state so
    /// the booster is used once.
    /// </summary>
    private void OnPopupLayerInvisible() {
        if (willBoosterPurchaseOk && willBoosterPurchase != BoosterType.None) {
            UseBooster(willBoosterPurchase);
            willBoosterPurchaseOk = false;
            willBoosterPurchase = BoosterType.None;
        }
    }
    private void OnTutorialComplete(string tutorialName) {
        if (tutorialName == Tutorial.TUTORIAL_SMOKE_BOMB) {
            isSmokeBombTutorialCompleted = true;
        }
    }
    private void OnTutorialActionReady(TutorialAction action) {
        if (action.name == "ThunderboltConfirm") {
            ShowThunderboltConfirmPopup(true);
        }
    }
    /// <summary>
    /// Clears per-level counters, closes the confirm popup, refreshes the buttons and drops any
    /// pending purchase.
    /// </summary>
    private void OnReset() {
        bombUseCountInLevel = 0;
        burningFireObstacleCount = 0;
        gameBoard.CloseConfirmPopup();
        UpdateButtonsStatus();
        willBoosterPurchase = BoosterType.None;
        willBoosterPurchaseOk = false;
    }

    /// <summary>
    /// Handlers follow the enabled state. OnDestroy also removes the Thunderbolt popup handlers,
    /// which are added only while that popup is open.
    /// </summary>
    private void OnEnable() {
        EventManager.OnGameReady += OnGameReady;
        EventManager.OnGameLateReset += OnReset;
        EventManager.OnExplodableStarCountChanged += OnExplodableStarCountChanged;
        EventManager.OnIronObjectCountChanged += OnIronObjectCountChanged;
        EventManager.OnBossSmokeStart += OnBossSmokeStart;
        EventManager.OnBossSmokeEnd += OnBossSmokeEnd;
        EventManager.OnObstacleFireStatusChanged += OnObstacleFireStatusChanged;
        EventManager.OnInGameItemChanged += OnInGameItemChanged;
        EventManager.OnShieldCountChanged += OnShieldCountChanged;
        EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
        EventManager.OnTutorialComplete += OnTutorialComplete;
        EventManager.OnTutorialActionReady += OnTutorialActionReady;
    }

    private void OnDisable() {
        UnregisterEvents();
    }

    private void OnDestroy() {
        UnregisterEvents();
        EventManager.OnShapeSliced -= OnShapeSliced;
        EventManager.OnLevelComplete -= CancelThunderbolt;
        EventManager.OnGameOver -= CancelThunderbolt;
    }

    private void UnregisterEvents() {
        EventManager.OnGameReady -= OnGameReady;
        EventManager.OnGameLateReset -= OnReset;
        EventManager.OnExplodableStarCountChanged -= OnExplodableStarCountChanged;
        EventManager.OnIronObjectCountChanged -= OnIronObjectCountChanged;
        EventManager.OnBossSmokeStart -= OnBossSmokeStart;
        EventManager.OnBossSmokeEnd -= OnBossSmokeEnd;
        EventManager.OnObstacleFireStatusChanged -= OnObstacleFireStatusChanged;
        EventManager.OnInGameItemChanged -= OnInGameItemChanged;
        EventManager.OnShieldCountChanged -= OnShieldCountChanged;
        EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
        EventManager.OnTutorialComplete -= OnTutorialComplete;
        EventManager.OnTutorialActionReady -= OnTutorialActionReady;
    }
}
