/*
 * Acts as a central static publish-subscribe hub for game, UI, audio, data and service
 * notifications. Each notification is a public static event with a matching static method that
 * invokes it with the given arguments, or does nothing when no handler is attached. Publishers
 * call the method, and subscribers attach with += on the event, typically in OnEnable, and detach
 * with -= in OnDisable or OnDestroy, as MusicManager and NewsManager do. No state is kept besides
 * the handler lists, and handlers run synchronously inside the raising call, so the raiser sees
 * all their side effects once it returns.
 */
using UnityEngine;

/// <summary>
/// Every member is static, so raising or subscribing needs no instance of this component in a
/// scene; deriving from MonoBehaviour lets it be attached to an object but adds no behaviour here.
/// </summary>
public class EventManager : MonoBehaviour {
    /// <summary>
    /// Parameterless signature shared by most notifications; a handler method with no parameters
    /// can be attached to any SimpleAction event, and also to the AppVersionAction, GameDataAction
    /// and AndroidButtonAction events, which have the same shape but are distinct delegate types.
    /// </summary>
    public delegate void SimpleAction();
    /// <summary>
    /// Because these events are static, each attached handler keeps its target object reachable
    /// until it is removed, so a component that is destroyed without unsubscribing is still called
    /// and still held in memory.
    /// </summary>
    public static event SimpleAction OnGameReady;
    public static event SimpleAction OnGameStart;
    public static event SimpleAction OnGameReset;
    /// <summary>
    /// Reset and late reset are raised by separate methods, and nothing here fires one after the
    /// other, so the order between them is set entirely by whoever calls GameReset and
    /// GameLateReset.
    /// </summary>
    public static event SimpleAction OnGameLateReset;
    public static event SimpleAction OnGameOver;
    public static event SimpleAction OnLevelComplete;
    /// <summary>
    /// Carries the level set name, mode and level number of the newly available level; the values
    /// reach handlers unchanged.
    /// </summary>
    public delegate void NewLevelUnlockAction(string levelSetName, LevelMode levelMode, int level);
    public static event NewLevelUnlockAction OnNewLevelUnlocked;
    public static event SimpleAction OnGamePause;
    public static event SimpleAction OnGameResume;
    public static event SimpleAction OnPlayerCollided;
    // Slices
    public static event SimpleAction OnExplodableStarCountChanged;
    public static event SimpleAction OnIronObjectCountChanged;
    /// <summary>
    /// The slice percentage is passed through as given, with no range enforced here, so handlers
    /// must cope with whatever value the slicing code computes.
    /// </summary>
    public delegate void ShapeSliceAction(float slicePercentage);
    public static event ShapeSliceAction OnShapeSliced;
    // Bonuses
    public delegate void BonusAction(Bonus bonus);
    /// <summary>
    /// Throwing and using a bonus share one delegate type, so a single handler method taking a
    /// Bonus can serve both events.
    /// </summary>
    public static event BonusAction OnBonusThrowed;
    public static event BonusAction OnBonusUsed;
    // Boosters
    public delegate void BoosterAction(BoosterType boosterType);
    public static event BoosterAction OnBoosterUsed;
    /// <summary>
    /// Handlers receive the new shield count itself rather than a difference, so they can overwrite
    /// a displayed value directly.
    /// </summary>
    public delegate void ShieldAction(int count);
    public static event ShieldAction OnShieldCountChanged;
    public delegate void DragonBreathBoosterAction(miraTo.Direction windDirection);
    public static event DragonBreathBoosterAction OnDragonBreathPowerUpUsed;
    // Clouds
    public static event SimpleAction OnCloudEnterScreen;
    public static event SimpleAction OnCloudExitScreen;
    // Boss
    public static event SimpleAction OnBossSmokeStart;
    public static event SimpleAction OnBossSmokeEnd;
    // Combo
    public static event SimpleAction OnPowerComboStart;
    public static event SimpleAction OnPowerComboEnd;
    // Spawner
    public delegate void ObstacleFireStatusAction(BaseObstacle obstacle, bool fireStatus);
    public static event ObstacleFireStatusAction OnObstacleFireStatusChanged;
    // Items
    public static event SimpleAction OnHardCoinCountChanged;
    public static event SimpleAction OnSoftCoinCountChanged;
    public delegate void InGameItemAction(InGameItem item);
    public static event InGameItemAction OnInGameItemChanged;
    /// <summary>
    /// The same array instance is handed to every handler in turn, so a handler that changes its
    /// elements changes what later handlers see.
    /// </summary>
    public delegate void VGoodsChangeAction(string[] vGoods);
    public static event VGoodsChangeAction OnVGoodsChanged;
    // Popups
    public delegate void PopupAction(Popup popup);
    /// <summary>
    /// Visibility of a single popup is reported per instance, while the layer events below carry no
    /// popup and describe the popup layer as a whole.
    /// </summary>
    public static event PopupAction OnPopupVisible;
    public static event PopupAction OnPopupInvisible;
    public static event SimpleAction OnPopupLayerVisible;
    public static event SimpleAction OnPopupLayerInvisible;
    // Fading
    public delegate void FadeToBlackAction(float amount, float time, float delay);
    public static event FadeToBlackAction OnFadeToBlack;
    public delegate void FadeToWhiteAction(float time, float delay);
    public static event FadeToWhiteAction OnFadeToWhite;
    // Audio
    public delegate void AudioAction(bool enabled);
    public static event AudioAction OnMusicStatusChanged;
    public static event AudioAction OnSoundStatusChanged;
    // Tutorial
    public delegate void TutorialEventAction(string tutorialName);
    public static event TutorialEventAction OnTutorialStart;
    public static event TutorialEventAction OnTutorialComplete;
    /// <summary>
    /// Ready, start and end of a tutorial step share this delegate type, and each passes the
    /// TutorialAction involved.
    /// </summary>
    public delegate void TutorialActionAction(TutorialAction action);
    public static event TutorialActionAction OnTutorialActionReady;
    public static event TutorialActionAction OnTutorialActionStart;
    public static event TutorialActionAction OnTutorialActionEnd;
    // GameSpark
    public delegate void EnergyReceivedAction(int count);
    public static event EnergyReceivedAction OnEnergyReceivedFromFriend;
    // Roadblocks
    public delegate void RoadblockAction(LevelMode levelMode, string roadblockId);
    public static event RoadblockAction OnRoadblockUnlocked;
    public static event RoadblockAction OnRoadblockFriendPassReceived;
    // Data Manager Events
    public delegate void UserChangeAction(string playerId, UserData userData);
    public static event UserChangeAction OnUserChanged;
    public delegate void UserDataAction(UserData userData);
    public static event UserDataAction OnUserDataChanged;
    public static event SimpleAction OnUserDataSaved;
    public static event SimpleAction OnUserDataSaveFailed;
    /// <summary>
    /// The per-set status event carries set name, mode and user data, whereas
    /// OnAnyOfUserLevelStatusChanged below carries no arguments at all.
    /// </summary>
    public delegate void LevelDataAction(string levelSetName, LevelMode levelMode, UserData userData);
    public static event LevelDataAction OnUserLevelStatusChanged;
    public static event SimpleAction OnAnyOfUserLevelStatusChanged;
    public static event SimpleAction OnUserRewardsChanged;
    public static event SimpleAction OnUserSegmentChanged;
    public static event SimpleAction OnFriendListForFriendRewardUpdated;
    // Timer
    public delegate void TimerStatusAction(Timer timer, bool status);
    public static event TimerStatusAction OnTimerStatusChanged;
    public delegate void TimerIsUpAction(Timer timer);
    public static event TimerIsUpAction OnTimerIsUp;
    // GS Data
    public delegate void AppVersionAction();
    public static event AppVersionAction OnAppUpdateRequired;
    public static event AppVersionAction OnAppUpdateRecommended;
    public delegate void GameDataAction();
    /// <summary>
    /// New level data ready, new game settings ready, level data changed and game settings changed
    /// are four distinct events; raising one never raises another.
    /// </summary>
    public static event GameDataAction OnNewLevelDataReady;
    public static event GameDataAction OnNewGameSettingsReady;
    public static event GameDataAction OnLevelDataChanged;
    public static event GameDataAction OnGameSettingsChanged;
    /// <summary>
    /// Handlers receive the whole QualityManager.QualityLevelSettings value rather than a level
    /// index.
    /// </summary>
    public delegate void QualitySettingsAction(QualityManager.QualityLevelSettings settings);
    public static event QualitySettingsAction OnQualitySettingsChanged;
    public delegate void SceneAction(string sceneName);
    public static event SceneAction OnSceneChanged;
    // Localization
    public static event SimpleAction OnLanguageChanged;
    // Special Events
    public static event SimpleAction OnSpecialEventsUserDataUpdated;
    public static event SimpleAction OnSpecialEventsChanged;
    /// <summary>
    /// Names the special event whose asset changed; the other special-event, offer and news
    /// notifications carry no arguments.
    /// </summary>
    public delegate void SpecialEventAssetAction(string eventName);
    public static event SpecialEventAssetAction OnSpecialEventAssetChanged;
    // Special Offers
    public static event SimpleAction OnSpecialOffersChanged;
    // News
    public static event SimpleAction OnNewsDataUpdated;

    // Android Back Button
    public delegate void AndroidButtonAction();
    /// <summary>
    /// The back button notification has its own parameterless delegate type;
    /// PhysicalBackButtonPressed below raises it.
    /// </summary>
    public static event AndroidButtonAction OnPhysicalBackButtonPressed;

    /// <summary>
    /// Each raiser only checks that the event has a handler: with none attached the call is a
    /// no-op, otherwise every attached handler runs in the order it was added, and an exception
    /// thrown by one handler propagates out of the raiser and skips the handlers after it.
    /// </summary>
    public static void GameReady() { if (EventManager.OnGameReady != null) EventManager.OnGameReady(); }
    public static void GameStart() { if (EventManager.OnGameStart != null) EventManager.OnGameStart(); }
    /// <summary>
    /// GameLateReset is declared before GameReset, but declaration order has no effect; only the
    /// order in which callers invoke them matters.
    /// </summary>
    public static void GameLateReset() { if (EventManager.OnGameLateReset != null) EventManager.OnGameLateReset(); }
    public static void GameReset() { if (EventManager.OnGameReset != null) EventManager.OnGameReset(); }

    public static void GameOver() { if (EventManager.OnGameOver != null) EventManager.OnGameOver(); }
    public static void PlayerCollided() { if (EventManager.OnPlayerCollided != null) EventManager.OnPlayerCollided(); }
    public static void LevelComplete() { if (EventManager.OnLevelComplete != null) EventManager.OnLevelComplete(); }
    /// <summary>
    /// Arguments are forwarded in the order declared on NewLevelUnlockAction.
    /// </summary>
    public static void NewLevelUnlocked(string levelSetName, LevelMode levelMode, int level) { if (EventManager.OnNewLevelUnlocked != null) EventManager.OnNewLevelUnlocked(levelSetName, levelMode, level); }
    public static void GamePaused() { if (EventManager.OnGamePause != null) EventManager.OnGamePause(); }
    public static void GameResumed() { if (EventManager.OnGameResume != null) EventManager.OnGameResume(); }

    public static void ExplodableStarCountChanged() { if (EventManager.OnExplodableStarCountChanged != null) EventManager.OnExplodableStarCountChanged(); }
    public static void IronObjectCountChanged() { if (EventManager.OnIronObjectCountChanged != null) EventManager.OnIronObjectCountChanged(); }

    public static void ShapeSliced(float slicePercentage) { if (EventManager.OnShapeSliced != null) EventManager.OnShapeSliced(slicePercentage); }

    public static void BonusThrowed(Bonus bonus) { if (EventManager.OnBonusThrowed != null) EventManager.OnBonusThrowed(bonus); }
    public static void BonusUsed(Bonus bonus) { if (EventManager.OnBonusUsed != null) EventManager.OnBonusUsed(bonus); }

    public static void BoosterUsed(BoosterType boosterType) { if (EventManager.OnBoosterUsed != null) EventManager.OnBoosterUsed(boosterType); }
    /// <summary>
    /// For example, ShieldCountChanged(2) invokes each attached handler with count 2.
    /// </summary>
    public static void ShieldCountChanged(int count) { if (EventManager.OnShieldCountChanged != null) EventManager.OnShieldCountChanged(count); }
    public static void DragonBreathPowerUpUsed(miraTo.Direction windDirection) { if (EventManager.OnDragonBreathPowerUpUsed != null) EventManager.OnDragonBreathPowerUpUsed(windDirection); }

    public static void CloudEnterScreen() { if (EventManager.OnCloudEnterScreen != null) EventManager.OnCloudEnterScreen(); }
    public static void CloudExitScreen() { if (EventManager.OnCloudExitScreen != null) EventManager.OnCloudExitScreen(); }

    public static void BossSmokeStart() { if (EventManager.OnBossSmokeStart != null) EventManager.OnBossSmokeStart(); }
    public static void BossSmokeEnd() { if (EventManager.OnBossSmokeEnd != null) EventManager.OnBossSmokeEnd(); }

    public static void PowerComboStart() { if (EventManager.OnPowerComboStart != null) EventManager.OnPowerComboStart(); }
    public static void PowerComboEnd() { if (EventManager.OnPowerComboEnd != null) EventManager.OnPowerComboEnd(); }

    public static void ObstacleFireStatusChanged(BaseObstacle obstacle, bool fireStatus) { if (EventManager.OnObstacleFireStatusChanged != null) EventManager.OnObstacleFireStatusChanged(obstacle, fireStatus); }

    public static void HardCoinCountChanged() { if (EventManager.OnHardCoinCountChanged != null) EventManager.OnHardCoinCountChanged(); }
    public static void SoftCoinCountChanged() { if (EventManager.OnSoftCoinCountChanged != null) EventManager.OnSoftCoinCountChanged(); }
    public static void InGameItemChanged(InGameItem item) { if (EventManager.OnInGameItemChanged != null) EventManager.OnInGameItemChanged(item); }
    public static void VGoodsChanged(string[] vGoods) { if (EventManager.OnVGoodsChanged != null) EventManager.OnVGoodsChanged(vGoods); }

    public static void PopupVisible(Popup popup) { if (EventManager.OnPopupVisible != null) EventManager.OnPopupVisible(popup); }
    public static void PopupInvisible(Popup popup) { if (EventManager.OnPopupInvisible != null) EventManager.OnPopupInvisible(popup); }
    public static void PopupLayerVisible() { if (EventManager.OnPopupLayerVisible != null) EventManager.OnPopupLayerVisible(); }
    public static void PopupLayerInvisible() { if (EventManager.OnPopupLayerInvisible != null) EventManager.OnPopupLayerInvisible(); }

    /// <summary>
    /// Delay defaults to 0, so FadeToBlack(1, 0.5f) passes amount 1, time 0.5 and delay 0 to every
    /// handler.
    /// </summary>
    public static void FadeToBlack(float amount, float time, float delay = 0) { if (EventManager.OnFadeToBlack != null) EventManager.OnFadeToBlack(amount, time, delay); }
    /// <summary>
    /// Likewise, FadeToWhite(0.5f) passes time 0.5 and delay 0.
    /// </summary>
    public static void FadeToWhite(float time, float delay = 0) { if (EventManager.OnFadeToWhite != null) EventManager.OnFadeToWhite(time, delay); }

    /// <summary>
    /// The enabled flag is passed as is; MusicManager subscribes only to the music event, not the
    /// sound event.
    /// </summary>
    public static void MusicStatusChanged(bool enabled) { if (EventManager.OnMusicStatusChanged != null) EventManager.OnMusicStatusChanged(enabled); }
    public static void SoundStatusChanged(bool enabled) { if (EventManager.OnSoundStatusChanged != null) EventManager.OnSoundStatusChanged(enabled); }

    public static void TutorialStart(string tutorialName) { if (EventManager.OnTutorialStart != null) EventManager.OnTutorialStart(tutorialName); }
    public static void TutorialComplete(string tutorialName) { if (EventManager.OnTutorialComplete != null) EventManager.OnTutorialComplete(tutorialName); }
    public static void TutorialActionReady(TutorialAction action) { if (EventManager.OnTutorialActionReady != null) EventManager.OnTutorialActionReady(action); }
    public static void TutorialActionStart(TutorialAction action) { if (EventManager.OnTutorialActionStart != null) EventManager.OnTutorialActionStart(action); }
    public static void TutorialActionEnd(TutorialAction action) { if (EventManager.OnTutorialActionEnd != null) EventManager.OnTutorialActionEnd(action); }

    public static void EnergyReceivedFromFriend(int count) { if (EventManager.OnEnergyReceivedFromFriend != null) EventManager.OnEnergyReceivedFromFriend(count); }

    public static void RoadblockUnlocked(LevelMode levelMode, string roadblockId) { if (EventManager.OnRoadblockUnlocked != null) EventManager.OnRoadblockUnlocked(levelMode, roadblockId); }
    public static void RoadblockFriendPassReceived(LevelMode levelMode, string roadblockId) { if (EventManager.OnRoadblockFriendPassReceived != null) EventManager.OnRoadblockFriendPassReceived(levelMode, roadblockId); }

    /// <summary>
    /// Passes both the player id and the user data, though NewsManager's handler ignores both and
    /// only reruns its news update.
    /// </summary>
    public static void UserChanged(string playerId, UserData userData) { if (EventManager.OnUserChanged != null) EventManager.OnUserChanged(playerId, userData); }
    public static void UserDataChanged(UserData userData) { if (EventManager.OnUserDataChanged != null) EventManager.OnUserDataChanged(userData); }
    public static void UserDataSaved() { if (EventManager.OnUserDataSaved != null) EventManager.OnUserDataSaved(); }
    public static void UserDataSaveFailed() { if (EventManager.OnUserDataSaveFailed != null) EventManager.OnUserDataSaveFailed(); }
    /// <summary>
    /// Raising the per-set status event does not also raise the parameterless
    /// OnAnyOfUserLevelStatusChanged; a caller wanting both must call both methods.
    /// </summary>
    public static void UserLevelStatusChanged(string levelSetName, LevelMode levelMode, UserData userData) { if (EventManager.OnUserLevelStatusChanged != null) EventManager.OnUserLevelStatusChanged(levelSetName, levelMode, userData); }
    public static void AnyOfUserLevelStatusChanged() { if (EventManager.OnAnyOfUserLevelStatusChanged != null) EventManager.OnAnyOfUserLevelStatusChanged(); }
    public static void UserRewardsChanged() { if (EventManager.OnUserRewardsChanged != null) EventManager.OnUserRewardsChanged(); }
    public static void UserSegmentChanged() { if (EventManager.OnUserSegmentChanged != null) EventManager.OnUserSegmentChanged(); }
    public static void FriendListForFriendRewardUpdated() { if (EventManager.OnFriendListForFriendRewardUpdated != null) EventManager.OnFriendListForFriendRewardUpdated(); }

    public static void TimerStatusChanged(Timer timer, bool status) { if (EventManager.OnTimerStatusChanged != null) EventManager.OnTimerStatusChanged(timer, status); }
    public static void TimerIsUp(Timer timer) { if (EventManager.OnTimerIsUp != null) EventManager.OnTimerIsUp(timer); }

    public static void AppUpdateRequired() { if (EventManager.OnAppUpdateRequired != null) EventManager.OnAppUpdateRequired(); }
    public static void AppUpdateRecommended() { if (EventManager.OnAppUpdateRecommended != null) EventManager.OnAppUpdateRecommended(); }
    public static void NewLevelDataReady() { if (EventManager.OnNewLevelDataReady != null) EventManager.OnNewLevelDataReady(); }
    public static void NewGameSettingsReady() { if (EventManager.OnNewGameSettingsReady != null) EventManager.OnNewGameSettingsReady(); }
    public static void LevelDataChanged() { if (EventManager.OnLevelDataChanged != null) EventManager.OnLevelDataChanged(); }
    public static void GameSettingsChanged() { if (EventManager.OnGameSettingsChanged != null) EventManager.OnGameSettingsChanged(); }

    public static void QualitySettingsChanged(QualityManager.QualityLevelSettings settings) { if (EventManager.OnQualitySettingsChanged != null) EventManager.OnQualitySettingsChanged(settings); }

    public static void SceneChanged(string sceneName) { if (EventManager.OnSceneChanged != null) EventManager.OnSceneChanged(sceneName); }

    public static void LanguageChanged() { if (EventManager.OnLanguageChanged != null) EventManager.OnLanguageChanged(); }

    public static void SpecialEventsUserDataUpdated() { if (EventManager.OnSpecialEventsUserDataUpdated != null) EventManager.OnSpecialEventsUserDataUpdated(); }
    public static void SpecialEventsChanged() { if (EventManager.OnSpecialEventsChanged != null) EventManager.OnSpecialEventsChanged(); }
    public static void SpecialEventAssetChanged(string eventName) { if (EventManager.OnSpecialEventAssetChanged != null) EventManager.OnSpecialEventAssetChanged(eventName); }
    public static void SpecialOffersChanged() { if (EventManager.OnSpecialOffersChanged != null) EventManager.OnSpecialOffersChanged(); }

    /// <summary>
    /// NewsManager calls this when its news list gains entries, when items are queued for image
    /// download, and after a download succeeds.
    /// </summary>
    public static void NewsDataUpdated() { if (EventManager.OnNewsDataUpdated != null) EventManager.OnNewsDataUpdated(); }

    public static void PhysicalBackButtonPressed() { if (EventManager.OnPhysicalBackButtonPressed != null) EventManager.OnPhysicalBackButtonPressed(); }
}
