/*
 * Decides when and which bonus to throw after a slice, keeps a pool of Bonus objects, turns a
 * touched bonus into a power-up, and runs the miss-count logic behind the bonus-touch tutorial and
 * reminder. SetBonuses rebuilds the pool and the list of allowed types with their thresholds for a
 * level. ThrowBonus filters those types, picks one, computes position and force, and starts
 * GenerateBonus, which after a delay takes a pooled Bonus and throws it. Bonus calls back
 * OnBonusTouched or OnBonusMissed. Both feed SetBonusMissCount, whose tutorial and reminder flags
 * are read when the next bonus is thrown.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using miraTo;

/// <summary>
/// A type that may be thrown in the current level, with its threshold. ThrowBonus allows the type
/// only when this value is at most the percentage it receives.
/// </summary>
internal struct BonusSettings {
    // public methods

    public BonusSettings(BonusType type, float percantage) {
        this.type = type;
        this.percentage = percantage;
    }

    // fields

    public BonusType type;
    public float percentage;
}

/// <summary>
/// Packs everything GenerateBonus needs into one value, because StartCoroutine by name passes a
/// single argument.
/// </summary>
internal struct BonusThrowData {
    // public methods

    public BonusThrowData(BonusType type, Vector3 position, Vector3 force, float delay) {
        this.type = type;
        this.position = position;
        this.force = force;
        this.delay = delay;
    }

    // fields

    public BonusType type;
    public Vector3 position;
    public Vector3 force;
    public float delay;
}

public class BonusController : MonoBehaviour {
    [Header("Linked Objects")]
    public GameController gameController = null;
    public PowerUpController powerUpController = null;
    public AssetManager assetManager = null;
    public TutorialManager tutorialManager = null;

    [Header("Settings")]
    public float bonusGenerateDelay = 1;
    public float bonusGenerateZ = -0.5f;
    public Vector3 bonusGenerateForceMin = new Vector3(25, 300, -5);
    public Vector3 bonusGenerateForceMax = new Vector3(50, 350, -20);

    DataManager dataManager;
    /// <summary>
    /// Holds every instance, shown or hidden. GetBonus reuses hidden ones by type.
    /// </summary>
    List<Bonus> bonuses = new List<Bonus>(5);
    LevelStats levelStats;
    List<Star> stars;

    List<BonusSettings> bonusSettings;
    Transform bonusContainer;
    /// <summary>
    /// Copied into each bonus's isActive. It starts false, so bonuses ignore touches until
    /// SetInteractionEnabled(true).
    /// </summary>
    bool interactionEnable = false;
    bool isTutorialEnabled = false;
    bool isBonusTouchTutorialEnabled = false;
    bool isBonusTouchReminderEnabled = false;
    /// <summary>
    /// When set, the pick is made among types whose threshold lies within
    /// bonusPriorityPercentageToleration of the highest one, instead of uniformly among all
    /// candidates.
    /// </summary>
    bool priorityBiggestPercentageBonus;
    float bonusPriorityPercentageToleration;
    /// <summary>
    /// While false, SetBonusMissCount returns at once, so neither the reminder nor a tutorial
    /// restart can be triggered by misses.
    /// </summary>
    bool bonusTouchHelperEnabled = false;
    int bonusMissCountForTouchReminder;
    int bonusMissCountForResetTouchTutorial;
    /// <summary>
    /// Starts at -1, which differs from any real count, so the first SetBonusMissCount call is
    /// never skipped as unchanged.
    /// </summary>
    int _bonusMissCount = -1;

    /// <summary>
    /// Scratch lists reused on each throw instead of allocating new ones. Each is cleared after
    /// use.
    /// </summary>
    List<BonusSettings> tmpQuickList = new List<BonusSettings>(5);
    List<BonusSettings> tmpBiggestList = new List<BonusSettings>(5);
    List<BonusSettings> tmpBonuses = new List<BonusSettings>(5);

    void Awake() {
        dataManager = DataManager.Instance;
    }

    void Start() {
        stars = gameController.stars;
        levelStats = gameController.levelStats;
        var basicSettings = dataManager.basicSettings;

        priorityBiggestPercentageBonus = basicSettings.priorityBiggestPercentageBonus;
        bonusPriorityPercentageToleration = basicSettings.bonusPriorityPercentageToleration;
        bonusMissCountForResetTouchTutorial = basicSettings.bonusMissCountForResetTouchTutorial;
        bonusMissCountForTouchReminder = basicSettings.bonusMissCountForTouchReminder;

        int limitLevel = basicSettings.bonusTouchReminderLevelLimit;
        int level = Mathf.Max(dataManager.GetLastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual), dataManager.GetLastFinishedLevel(Level.mainLevelSetName, LevelMode.Ninja));
        // Example: with a limit of 5, a player whose best finished level in either mode is 6 gets
        // the helper, while one at 5 does not. A limit of 0 or less enables it for everyone.
        bonusTouchHelperEnabled = (limitLevel <= 0 || limitLevel < level);

        // Loads the count DataManager holds. OnDestroy stores it back.
        SetBonusMissCount(dataManager.bonusMissCountForReminder);
    }

    /// <summary>
    /// Destroys every pooled bonus. Then, for each enabled entry, it unlocks the type if its unlock
    /// level is at most this level, and for each unlocked type creates one hidden instance and
    /// records its threshold. Types with no prefab are left out of both lists. User data is saved
    /// only when something was newly unlocked.
    /// </summary>
    public void SetBonuses(int level, List<LevelBonusData> data) {
        if (bonusSettings == null) {
            bonusSettings = new List<BonusSettings>();
        }
        else {
            bonusSettings.Clear();
        }

        // Remove old bonuses
        if (bonuses.Count > 0) {
            foreach (var item in bonuses) {
                Destroy(item.gameObject);
            }
            bonuses.Clear();
        }

        // Init bonus container
        if (bonusContainer == null) {
            // Created once and kept across levels. Only its children are replaced.
            bonusContainer = (new GameObject("- Bonuses")).transform;
        }

        bool anyNewBonusUnlocked = false;

        foreach (var bonusData in data) {
            if (bonusData.enabled) {
                var bonusType = bonusData.type;
                bool isUnlockedBonus = dataManager.IsBonusUnlocked(bonusType);
                if (!isUnlockedBonus && dataManager.GetBonusUnlockLevel(bonusType) <= level) {
                    dataManager.BonusUnlocked(bonusType, false);
                    isUnlockedBonus = true;
                    anyNewBonusUnlocked = true;
                }

                if (isUnlockedBonus) {
                    var bonusController = CreateBonus(bonusType);
                    if (bonusController != null) {
                        bonusController.gameObject.SetActive(false);
                        bonuses.Add(bonusController);
                        bonusSettings.Add(new BonusSettings(bonusType, bonusData.percentage));
                    }
                }
            }
        }
        
        // Reads bonuses.Count, so it must run after the loop. With no bonus created, the tutorial
        // is not armed.
        if (CanStartBonusTouchTutorial()) {
            isBonusTouchTutorialEnabled = true;
        }

        if (anyNewBonusUnlocked) {
            dataManager.SaveUserData();
        }
    }

    /// <summary>
    /// Returns null when the asset manager has no prefab for the type. Otherwise the instance is
    /// parented to the container and linked back to this controller.
    /// </summary>
    private Bonus CreateBonus(BonusType type) {
        GameObject obj = assetManager.GetBonusPrefab(type);
        if (obj == null) {
            return null;
        }
        GameObject bonusObj = Instantiate(obj) as GameObject;
        bonusObj.transform.parent = bonusContainer;
        bonusObj.name = "Bonus - " + type;
        var controller = bonusObj.GetComponent<Bonus>();
        controller.controller = this;
        return controller;
    }

    /// <summary>
    /// Reactivates the first hidden instance of the type and resets it. Otherwise it creates a new
    /// one and adds it to the pool, so the pool grows when several bonuses of one type are in
    /// flight.
    /// </summary>
    private Bonus GetBonus(BonusType type) {
        foreach (var item in bonuses) {
            GameObject obj = item.gameObject;
            if (!obj.activeSelf && item.type == type) {
                obj.SetActive(true);
                item.Reset();
                return item;
            }
        }
        var newBonus = CreateBonus(type);
        bonuses.Add(newBonus);
        return newBonus;
    }

    public void ThrowBonus(float percantage, IntersectionPoint point1, IntersectionPoint point2, Vector3 shapeForce) {
        // Nothing is thrown when the level allows no types or there are no stars.
        if (bonusSettings == null || bonusSettings.Count == 0 || stars.Count == 0) {
            return;
        }

        foreach (var item in bonusSettings) {
            // A type qualifies when its threshold is at most the given percentage and it is not
            // the power-up already active.
            if (item.percentage <= percantage && powerUpController.activeBonus != item.type) {
                tmpQuickList.Add(item);
            }
        }

        if (tmpQuickList.Count > 0) {
            int bombCount = 0, bambooCount = 0, iceCount = 0;
            foreach (var item in stars) {
                // Only stars in Normal status count. Bomb, Bamboo and Ice each need at least one
                // star that is explodable, changeable to bamboo or freezable respectively. Other
                // types need no star.
                if (item.coreStatus != StarStatus.Normal) continue;
                if (item.explodable) bombCount++;
                if (item.changableToBamboo) bambooCount++;
                if (item.freezable) iceCount++;
            }

            foreach (var item in tmpQuickList) {
                if (item.type == BonusType.Bomb && bombCount == 0) continue;
                if (item.type == BonusType.Bamboo && bambooCount == 0) continue;
                if (item.type == BonusType.Ice && iceCount == 0) continue;
                tmpBonuses.Add(item);
            }
            
            tmpQuickList.Clear();
        }

        if (tmpBonuses.Count > 0) {
            BonusSettings bonus = priorityBiggestPercentageBonus ? GetBigestPercentageBonus(tmpBonuses) : tmpBonuses[UnityEngine.Random.Range(0, tmpBonuses.Count)];
            tmpBonuses.Clear();

            shapeForce.Normalize();
            // The spawn point is the midpoint of the two intersection points, at the fixed depth
            // bonusGenerateZ.
            Vector3 pos = new Vector3((point1.x + point2.x) * 0.5f, (point1.y + point2.y) * 0.5f, bonusGenerateZ);
            // bonus float
            float orthoScreenHeight = Device.orthoScreenHeight;
            // percent is 1 at y = -h/2 and 0 at y = +h/2, so lower spawns get more upward force.
            // Example: h = 10, min y 300, max y 350, pos.y = -2.5 gives percent 0.75 and forceY
            // 337.5.
            float percent = 1 - ((orthoScreenHeight * 0.5f + pos.y) / orthoScreenHeight);
            float forceY = ((bonusGenerateForceMax.y - bonusGenerateForceMin.y) * percent) + bonusGenerateForceMin.y;
            if (isBonusTouchTutorialEnabled) {
                forceY *= 0.75f;
            }
            // Only the direction of the normalized shape force's x is kept, scaled by a random
            // magnitude. z is random within its range and does not depend on the shape.
            Vector3 vec = new Vector3(shapeForce.x * UnityEngine.Random.Range(bonusGenerateForceMin.x, bonusGenerateForceMax.x), forceY, UnityEngine.Random.Range(bonusGenerateForceMin.z, bonusGenerateForceMax.z));
            // Tutorial throws wait 0.2 s instead of bonusGenerateDelay.
            BonusThrowData data = new BonusThrowData(bonus.type, pos, vec, isBonusTouchTutorialEnabled ? 0.2f : bonusGenerateDelay);
            // Started by name so StopNewGeneratedBonuses can stop it by the same name.
            StartCoroutine("GenerateBonus", data);
        }
    }

    /// <summary>
    /// Return bonuses list item with biggest percentage value.
    /// </summary>
    private BonusSettings GetBigestPercentageBonus(List<BonusSettings> bonuses) {
        // Takes the highest threshold, lowers it by the toleration, and picks uniformly among
        // entries at or above that cutoff. Example: thresholds 0.2, 0.5 and 0.45 with toleration
        // 0.1 give a cutoff of 0.4, so 0.5 or 0.45 is chosen. It needs a non-empty list, which
        // ThrowBonus ensures.
        int count = bonuses.Count;
        float value = bonuses[0].percentage;
        for (int i = 1; i < count; i++) {
            float localValue = bonuses[i].percentage;
            if (localValue > value) {
                value = localValue;
            }
        }

        value -= bonusPriorityPercentageToleration;
        tmpBiggestList.Clear();
        for (int i = 0; i < count; i++) {
            if (bonuses[i].percentage >= value) {
                tmpBiggestList.Add(bonuses[i]);
            }
        }

        return tmpBiggestList[UnityEngine.Random.Range(0, tmpBiggestList.Count)];
    }

    public void StopNewGeneratedBonuses() {
        // Affects only throws still waiting out their delay. A coroutine that has already thrown
        // its bonus has finished.
        StopCoroutine("GenerateBonus");
    }

    IEnumerator GenerateBonus(BonusThrowData data) {
        if (data.delay > 0) {
            yield return new WaitForSeconds(data.delay);
        }
        BonusType bonusType = data.type;
        Bonus bonus = GetBonus(bonusType);
        // Takes the interaction state at throw time. The tutorial wins over the reminder, and the
        // tutorial itself is started only after Throw, once the bonus is in flight.
        bonus.isActive = interactionEnable;
        if (isBonusTouchTutorialEnabled) {
            bonus.BonusTouchTutorialEnabled();
        }
        else if (isBonusTouchReminderEnabled) {
            bonus.RemindBonusTouch();
        }
        bonus.Throw(data.position, data.force);
        if (isBonusTouchTutorialEnabled) {
            StartBonusTouchTutorial();
        }
        levelStats.BonusThrowed(bonusType);
        EventManager.BonusThrowed(bonus);
    }

    void UseBombBonus() {
        powerUpController.UseBombPowerUp(true);
    }

    void UseBuddhaBonus() {
        powerUpController.UseBuddhaPowerUp();
    }

    void UseIceBonus() {
        powerUpController.UseIcePowerUp();
    }

    void UseBambooBonus() {
        powerUpController.UseBambooPowerUp();
    }

    void UseShieldBonus() {
        powerUpController.AddShieldPowerUp(true, true);
        // Shields used during any tutorial do not count toward the achievement.
        if (!isTutorialEnabled) {
            AchievementManager.ShieldBonusUsed();
        }
    }

    public void SetInteractionEnabled(bool enabled) {
        // Returns when unchanged. Otherwise the value is pushed to every pooled bonus, hidden ones
        // included.
        if (interactionEnable == enabled) {
            return;
        }

        interactionEnable = enabled;
        foreach (var item in bonuses) {
            item.isActive = enabled;
        }        
    }

    public void OnBonusTouched(Bonus bonus) {
        BonusType bonusType = bonus.type;
        // Types without a case, None among them, apply no power-up, but the count reset and usage
        // records below still run.
        switch (bonusType) {
            case BonusType.Bomb:
                UseBombBonus();
                break;
            case BonusType.Buddha:
                UseBuddhaBonus();
                break;
            case BonusType.Ice:
                UseIceBonus();
                break;
            case BonusType.Bamboo:
                UseBambooBonus();
                break;
            case BonusType.Shield:
                UseShieldBonus();
                break;
        }

        // A touch sets the count to 0. With the helper enabled, that turns the reminder off.
        SetBonusMissCount(0);
        levelStats.BonusUsed(bonusType);
        dataManager.BonusUsed(bonusType);
        EventManager.BonusUsed(bonus);
    }

    public void OnBonusMissed(Bonus bonus) {
        SetBonusMissCount(_bonusMissCount + 1);
        levelStats.BonusMissed(bonus.type);
    }

    /// <summary>
    /// Stores the count and takes the first matching branch. At or past the reset threshold, the
    /// tutorial is reset and, if it can start, re-armed with the count at 0 and the reminder off;
    /// if it cannot start, the reminder is left as it was. At or past the reminder threshold, the
    /// reminder turns on. Below both, it turns off. A threshold of 0 or less disables its branch.
    /// Example: reminder 3, reset 6: misses 3 to 5 show the reminder.
    /// </summary>
    void SetBonusMissCount(int count) {
        if (!bonusTouchHelperEnabled || _bonusMissCount == count) {
            return;
        }
        _bonusMissCount = count;
        if (bonusMissCountForResetTouchTutorial > 0 && count >= bonusMissCountForResetTouchTutorial) {
            dataManager.ResetTutorial(Tutorial.TUTORIAL_BONUS_TOUCH, true);
            if (CanStartBonusTouchTutorial()) {
                _bonusMissCount = 0;
                // Start bonus touch tutorial again
                isBonusTouchTutorialEnabled = true;
                isBonusTouchReminderEnabled = false;
                AnalyticsManager.LogEvent("Tutorial:BonusTouch:Restart");
            }
        }
        // bonus touch reminder
        else if (bonusMissCountForTouchReminder > 0 && count >= bonusMissCountForTouchReminder) {
            if (!isBonusTouchReminderEnabled) {
                isBonusTouchReminderEnabled = true;
                AnalyticsManager.LogEvent("Tutorial:BonusTouch:Reminder");
            }
        }
        else {
            isBonusTouchReminderEnabled = false;
        }
    }

    bool CanStartBonusTouchTutorial() {
        // True only when the level has bonuses, no tutorial is running, and the bonus-touch
        // tutorial is not yet completed.
        return (bonuses.Count > 0 && !gameController.tutorialManager.hasActiveTutorial && !dataManager.IsTutorialCompleted(Tutorial.TUTORIAL_BONUS_TOUCH));
    }

    void StartBonusTouchTutorial() {
        if (!tutorialManager.hasActiveTutorial) { 
            tutorialManager.SetTutorial(Tutorial.TUTORIAL_BONUS_TOUCH);
            tutorialManager.StartTutorial();
        }
    }

    void OnTutorialStart(string tutorialName) {
        isTutorialEnabled = true;
        // Any other tutorial starting cancels a pending bonus-touch tutorial, so the next throw is
        // a normal one.
        if (tutorialName != Tutorial.TUTORIAL_BONUS_TOUCH) {
            isBonusTouchTutorialEnabled = false;
        }
    }

    void OnTutorialComplete(string tutorialName) {
        isTutorialEnabled = false;
        if (tutorialName == Tutorial.TUTORIAL_BONUS_TOUCH) {
            isBonusTouchTutorialEnabled = false;
            var settings = dataManager.basicSettings;
            int count = dataManager.bonusTouchReminderStartCountForNewBonuses;
            // After the bonus-touch tutorial, the reminder is forced on by raising the miss count
            // to the reminder threshold. This happens only while the stored start count is below
            // the configured maximum, and each time it does, the stored count goes up by one.
            if (dataManager.bonusTouchReminderStartCountForNewBonuses < settings.bonusTouchReminderMaxStartCountForNewUnlockedBonus) {
                if (_bonusMissCount < bonusMissCountForTouchReminder) {
                    SetBonusMissCount(bonusMissCountForTouchReminder);
                }
                dataManager.SetBonusTouchReminderStartCountForNewBonuses(count + 1, false);
            }
        }
    }

    void OnEnable() {
        EventManager.OnTutorialStart += OnTutorialStart;
        EventManager.OnTutorialComplete += OnTutorialComplete;
    }

    void OnDisable() {
        UnregisterEvents();
    }

    void OnDestroy() {
        // Stores the miss count in DataManager before the controller goes away.
        dataManager.SetBonusMissCountForReminder(_bonusMissCount, false);
        UnregisterEvents();
    }

    void UnregisterEvents() {
        EventManager.OnTutorialStart -= OnTutorialStart;
        EventManager.OnTutorialComplete -= OnTutorialComplete;
    }
}
