/*
 * Creates popups by looking up a named entry that pairs a frame prefab type with a content object,
 * instantiating the frame and handing it the content. Live popups are kept in a list whose order
 * sets each one's zIndex. Popups report back through OnPopupVisible, OnPopupInvisible and
 * OnPopupDestroyed, which keep a visible count and fire layer events on the first show and the
 * last hide. PopupManager is a static front end: the controller registers itself on Awake, and
 * each factory creates a popup by name, casts its content to the expected class and calls that
 * class's Init.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using miraTo;
using LaunchScreenId = Metrics.Events.LaunchScreenId;

/// <summary>
/// Serializable so the list can be edited on the component; name is the key that CreatePopup looks
/// up.
/// </summary>
[System.Serializable]
public class PopupControllerItem
{
    public string name;
    /// <summary>
    /// Chooses which frame prefab wraps the content, through GetPopupPrefab.
    /// </summary>
    public PopupType type;
    /// <summary>
    /// Each PopupManager factory casts the created popup's content to one class, so the entry it
    /// names must match that class.
    /// </summary>
    public GameObject content;
}

public class PopupController : MonoBehaviour
{
    /// <summary>
    /// Number of popups currently reported visible, kept by OnPopupVisible and OnPopupInvisible.
    /// </summary>
    public int visiblePopupCount { get { return _visiblePopupCount; } }

    /// <summary>
    /// Searched front to back, so if two entries share a name the first one wins.
    /// </summary>
    public List<PopupControllerItem> popups;
    public GameObject smallPopupPrefab;
    public GameObject midPopupPrefab;
    public GameObject bigPopupPrefab;
    public GameObject transparentPopupPrefab;
    public GameObject fullscreenPopupPrefab;
    /// <summary>
    /// Used only by CreateLeaderboardPopup; GetPopupPrefab has no case that returns it.
    /// </summary>
    public GameObject leaderboardPopupPrefab;

    private int _visiblePopupCount;
    /// <summary>
    /// Popups created and not yet destroyed, in creation order; a popup's index here equals its
    /// zIndex.
    /// </summary>
    private List<Popup> activePopups = new List<Popup>();

    private void Awake()
    {
        // Registers this instance with the static PopupManager, whose factories need this to have
        // run; a controller that wakes later replaces the earlier one.
        PopupManager.SetController(this);
    }

    /// <summary>
    /// An unknown name logs an error and returns null. For a known name the frame prefab is
    /// instantiated and linked back to this controller. It gets a zIndex equal to the number of
    /// live popups before it is added, then receives the content. With two popups open, the new one
    /// gets zIndex 2 and sits at index 2.
    /// </summary>
    public Popup CreatePopup(string name)
    {
        PopupControllerItem item = GetPopup(name);
        if (item != null)
        {
            GameObject popupObject = Instantiate<GameObject>(GetPopupPrefab(item.type));
            popupObject.name = "Popup - " + name;
            Popup popup = popupObject.GetComponent<Popup>();
            popup.controller = this;
            popup.zIndex = activePopups.Count;
            popup.SetContent(item.content);
            activePopups.Add(popup);
            return popup;
        }

        Debug.LogError("Popup not found! Name: " + name);
        return null;
    }

    /// <summary>
    /// Any type without a matching case returns null.
    /// </summary>
    private GameObject GetPopupPrefab(PopupType type)
    {
        switch (type)
        {
            case PopupType.Small:
                return smallPopupPrefab;
            case PopupType.Medium:
                return midPopupPrefab;
            case PopupType.Big:
                return bigPopupPrefab;
            case PopupType.Transparent:
                return transparentPopupPrefab;
            case PopupType.FullScreen:
                return fullscreenPopupPrefab;
            default:
                return null;
        }
    }

    /// <summary>
    /// The layer event fires only on the step from 0 to 1. Showing two popups raises
    /// PopupLayerVisible once and PopupVisible twice, leaving the count at 2.
    /// </summary>
    public void OnPopupVisible(Popup popup)
    {
        if (_visiblePopupCount == 0)
        {
            EventManager.PopupLayerVisible();
        }
        _visiblePopupCount++;
        EventManager.PopupVisible(popup);
    }

    public void OnPopupInvisible(Popup popup)
    {
        // The count drops first, so PopupLayerInvisible fires when it goes from 1 to 0. Each call
        // must pair with an earlier OnPopupVisible to keep the count from going below zero.
        _visiblePopupCount--;
        if (_visiblePopupCount == 0)
        {
            EventManager.PopupLayerInvisible();
        }
        EventManager.PopupInvisible(popup);
    }

    public void OnPopupDestroyed(Popup popup)
    {
        // Removing a popup that is not in the list changes nothing; otherwise the remaining popups
        // are renumbered so zIndex values stay dense.
        activePopups.Remove(popup);
        if (activePopups.Count > 0)
        {
            ReorderPopupsZ();
        }
    }

    private PopupControllerItem GetPopup(string name)
    {
        foreach (PopupControllerItem item in popups)
        {
            if (item.name == name)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// With popups at zIndex 0, 1 and 2, destroying the middle one leaves two popups renumbered 0
    /// and 1 in their original order.
    /// </summary>
    private void ReorderPopupsZ()
    {
        Popup popup = null;
        for (int i = 0; i < activePopups.Count; i++)
        {
            popup = activePopups[i];
            popup.zIndex = i;
        }
    }

    /// <summary>
    /// Built from its own prefab rather than a named entry and not added to activePopups, so it
    /// gets no zIndex or destroy tracking here.
    /// </summary>
    public LeaderboardPopup CreateLeaderboardPopup(int level)
    {
        GameObject leaderboardObject = Instantiate<GameObject>(leaderboardPopupPrefab);
        LeaderboardPopup leaderboardPopup = leaderboardObject.GetComponent<LeaderboardPopup>();
        leaderboardPopup.Init(level, true);
        return leaderboardPopup;
    }

    /// <summary>
    /// Instantiates a frame of the given type and destroys it at once; nothing is kept.
    /// </summary>
    public void CachePopup(PopupType type)
    {
        GameObject popupObject = Instantiate<GameObject>(GetPopupPrefab(type));
        Destroy(popupObject);
    }
}

/// <summary>
/// Every method goes through the controller stored by SetController, and the named entry's content
/// must be of the class each factory casts to, or the cast throws.
/// </summary>
public static class PopupManager
{
    /// <summary>
    /// Null until a PopupController wakes; every factory dereferences it.
    /// </summary>
    private static PopupController popupController = null;

    public static void SetController(PopupController controller)
    {
        popupController = controller;
    }

    public static Popup CreateBoosterBuyPopup(BoosterType boosterType, bool isPreBooster, bool useSpecialCost)
    {
        Popup popup = popupController.CreatePopup("Booster Buy");
        ((BoosterBuyPopupContent) popup.content).Init(boosterType, isPreBooster, useSpecialCost);
        return popup;
    }

    public static Popup CreateBoosterUnlockPopup(BoosterType boosterType)
    {
        Popup popup = popupController.CreatePopup("Booster Unlock");
        ((BoosterUnlockPopupContent) popup.content).Init(boosterType);
        return popup;
    }

    /// <summary>
    /// Three overloads share the "Energy Buy" entry and differ in the context they hand to
    /// InitOutOfEnergy; this one passes only the needed energy and the referer info.
    /// </summary>
    public static Popup CreateOutOfEnergyPopup(int neededEnergy, string refererInfo)
    {
        Popup popup = popupController.CreatePopup("Energy Buy");
        ((EnergyBuyPopupContent) popup.content).InitOutOfEnergy(neededEnergy, refererInfo);
        return popup;
    }

    /// <summary>
    /// Passes the game controller and a fixed false as the last argument.
    /// </summary>
    public static Popup CreateOutOfEnergyPopup(int neededEnergy, GameController gameController, string refererInfo)
    {
        Popup popup = popupController.CreatePopup("Energy Buy");
        ((EnergyBuyPopupContent) popup.content).InitOutOfEnergy(neededEnergy, gameController, refererInfo, false);
        return popup;
    }

    /// <summary>
    /// Also passes the popup that led here, along with the game controller.
    /// </summary>
    public static Popup CreateOutOfEnergyPopup(int neededEnergy, Popup refererPopup, string refererInfo, GameController gameController)
    {
        Popup popup = popupController.CreatePopup("Energy Buy");
        ((EnergyBuyPopupContent) popup.content).InitOutOfEnergy(neededEnergy, refererPopup, refererInfo, gameController);
        return popup;
    }

    /// <summary>
    /// Uses the separate "Energy Buy Big" entry, with the second Init argument fixed to false.
    /// </summary>
    public static Popup CreateEnergyBuyBigPopup(string refererInfo)
    {
        Popup popup = popupController.CreatePopup("Energy Buy Big");
        ((EnergyBuyBigPopupContent) popup.content).Init(refererInfo, false);
        return popup;
    }

    public static Popup CreateExtraSlashBuyPopup(GameController gameController)
    {
        Popup popup = popupController.CreatePopup("Extra Slash Buy");
        ((ExtraSlashBuyContent) popup.content).Init(gameController);
        return popup;
    }

    /// <summary>
    /// The only factory that returns its popup without calling an Init on the content.
    /// </summary>
    public static Popup CreateItemBuyInfoPopup()
    {
        Popup popup = popupController.CreatePopup("Item Buy Info");
        return popup;
    }

    public static Popup CreateLevelStartPopup(string levelSetName, LevelMode levelMode, int level, bool openByUser)
    {
        Popup popup = popupController.CreatePopup("Level Start");
        ((LevelStartPopupContent) popup.content).Init(levelSetName, levelMode, level, openByUser);
        // Attaches a leaderboard bottom popup for the same level when AddLeaderboardPopup's login
        // condition holds.
        AddLeaderboardPopup(popup, level);
        return popup;
    }

    public static Popup CreateBossBoosterPopup(string levelSetName, int level, Popup levelStartPopup)
    {
        Popup popup = popupController.CreatePopup("Level Boss");
        ((BossBoosterPopupContent) popup.content).Init(levelSetName, level, levelStartPopup);
        return popup;
    }

    public static Popup CreateBossBoosterHelperPopup(GameController gameController)
    {
        Popup popup = popupController.CreatePopup("Boss Booster Helper");
        ((BossBoosterHelperPopupContent) popup.content).Init(gameController);
        return popup;
    }

    public static Popup CreatePausePopup(int level, GameController gameController)
    {
        Popup popup = popupController.CreatePopup("Pause");
        ((PausePopupContent) popup.content).Init(level, gameController);
        return popup;
    }

    public static Popup CreateQuitLevelPopup(GameController gameController)
    {
        Popup popup = popupController.CreatePopup("Quit Level");
        ((QuitLevelPopupContent) popup.content).Init(gameController);
        return popup;
    }

    public static Popup CreateLevelCompletePopup(GameController gameController, NewScoreKeeper scoreKeeper)
    {
        Popup popup = popupController.CreatePopup("Level Complete");
        ((LevelCompletePopupContent) popup.content).Init(gameController, scoreKeeper);
        // The leaderboard level comes from gameController.level rather than from a separate
        // argument.
        AddLeaderboardPopup(popup, gameController.level);
        return popup;
    }

    public static Popup CreateSaveMePopup(GameController gameController, SaveMe.SaveMeOfferReason offerReason)
    {
        Popup popup = popupController.CreatePopup("Save Me");
        ((SaveMeContent) popup.content).Init(gameController, offerReason);
        return popup;
    }

    public static Popup CreateLevelModeRequiretments(string levelSetName, LevelMode levelMode)
    {
        Popup popup = popupController.CreatePopup("Level Mode Req");
        ((LevelModeReqContent) popup.content).Init(levelSetName, levelMode);
        return popup;
    }

    public static Popup CreateLevelModeUnlocked(MapMenu mapMenu, LevelMode levelMode)
    {
        Popup popup = popupController.CreatePopup("Level Mode Unlocked");
        ((LevelModeUnlockedContent) popup.content).Init(mapMenu, levelMode);
        return popup;
    }

    public static Popup CreateError()
    {
        Popup popup = popupController.CreatePopup("Error");
        ((ErrorPopupContent) popup.content).Init();
        return popup;
    }

    public static Popup CreateMessages()
    {
        Popup popup = popupController.CreatePopup("Messages");
        ((MessagesContent) popup.content).Init();
        return popup;
    }

    public static Popup CreateFriendList(FriendListContent.ActionType actionType, string roadblockId = null, string refererInfo = null)
    {
        Popup popup = popupController.CreatePopup("Friend List");
        ((FriendListContent) popup.content).Init(actionType, roadblockId, refererInfo);
        return popup;
    }

    public static Popup CreateRoadblock(string roadblockId, string levelSetName, LevelMode levelMode)
    {
        Popup popup = popupController.CreatePopup("Roadblock");
        ((RoadblockContent) popup.content).Init(roadblockId, levelSetName, levelMode);
        return popup;
    }

    public static Popup CreateSettings(string refererInfo)
    {
        Popup popup = popupController.CreatePopup("Settings");
        ((SettingsPopupContent) popup.content).Init(refererInfo);
        return popup;
    }

    public static Popup CreateAppUpdate(bool isMajorUpdate)
    {
        Popup popup = popupController.CreatePopup("App Update");
        ((AppUpdatePopupContent) popup.content).Init(isMajorUpdate);
        return popup;
    }

    public static Popup CreateFacebookConnect(string reasonInfo)
    {
        Popup popup = popupController.CreatePopup("Facebook Connect");
        ((FacebookConnectContent) popup.content).Init(reasonInfo);
        return popup;
    }

    public static Popup CreateTextInfo(string popupTitle, string textTitle, string text, string buttonText, bool isCloseButtonVisible = true)
    {
        Popup popup = popupController.CreatePopup("Text Info");
        ((TextInfoPopupContent) popup.content).Init(popupTitle, textTitle, text, buttonText, isCloseButtonVisible);
        return popup;
    }

    public static Popup CreateUserDataSaveFailed()
    {
        Popup popup = popupController.CreatePopup("User Data Save Failed");
        ((UserDataSaveFailedPopupContent) popup.content).Init();
        return popup;
    }

    public static Popup CreateFriendInvite()
    {
        var popup = popupController.CreatePopup("Friend Invite");
        ((FriendInviteContent) popup.content).Init();
        return popup;
    }

    public static Popup CreateFriendInviteReward(RewardData rewardData)
    {
        // Uses the "Reward Collect" entry, a different name from the "Collect Reward" entry that
        // CreateCollectReward uses.
        var popup = popupController.CreatePopup("Reward Collect");
        ((FriendInviteRewardContent) popup.content).Init(rewardData);
        return popup;
    }

    public static Popup CreateAbout()
    {
        var popup = popupController.CreatePopup("About");
        ((AboutContent) popup.content).Init();
        return popup;
    }

    public static Popup CreateNews(SessionDataManager.NewsItem newsItem)
    {
        var popup = popupController.CreatePopup("News");
        ((NewsContent) popup.content).Init(newsItem);
        return popup;
    }

    public static Popup CreateCollectReward(RewardData rewardData, CollectRewardContent.OnCollect onCollect)
    {
        var popup = popupController.CreatePopup("Collect Reward");
        ((CollectRewardContent) popup.content).Init(rewardData, onCollect);
        return popup;
    }

    public static Popup CreateStorePopup(string refererInfo, string selectedTab = null)
    {
        var popup = popupController.CreatePopup("Store");
        ((StoreContent) popup.content).Init(refererInfo, selectedTab);
        return popup;
    }
    
    private static void AddLeaderboardPopup(Popup popup, int level)
    {
        GSManager gsManager = GSManager.Instance;
        // Adds the leaderboard only when GSManager reports a Facebook login or says one is
        // possible; otherwise the popup is returned without it.
        if (gsManager.IsFacebookLoggedIn() || gsManager.IsFacebookLoginPossible())
        {
            popup.AddBottomPopup(popupController.CreateLeaderboardPopup(level));
        }
    }
}
