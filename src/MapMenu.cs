/*
 * Drives the level map screen. It picks the map to display (the main map or one special-event
 * map), lays out and animates the buttons around it, and decides which startup popup, ad, tutorial
 * or energy animation to trigger. The public ShowMap runs its checks in a fixed order: ninja
 * tutorial, just-unlocked events, news, then the welcome social popup. Any of these checks can
 * suppress the map's own start popup before the private ShowMap creates or reuses a map and
 * records the selection in DataManager. Input stays off until the map reports ready through
 * OnMapReady, which either opens a pending news popup or turns input back on. Handlers subscribed
 * while the component is enabled keep buttons, offers, star count and news in step with outside
 * changes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Holoville.HOTween;
using GameSparks.Api.Messages;

public class MapMenu : MonoBehaviour
{
	/// <summary>
	/// Why the map is being shown. It picks the ad location, limits which startup popups may open,
	/// and decides whether the side UI slides in.
	/// </summary>
	public enum ShowReason
	{
		PlayerStartsGame    = 0,
		PlayerCompleteLevel = 1,
		PlayerQuitLevel     = 2
	}
	
	/// <summary>
	/// News popup state. It goes from None to WillOpen when requested before the map is ready, then
	/// to Fired when OnMapReady starts the delayed popup, and back to None inside ShowNewsPopup().
	/// </summary>
	private enum PopupOpenStatus
	{
		None     = 0,
		WillOpen = 1,
		Fired    = 2
	}
	
	private DataManager dataManager;	
	private StoreOfferManager offerManager;
	private SocialManager socialManager;
	private GSManager gsManager;
	
	/// <summary>
	/// Holds the last value passed to SetInputEnabled; the physical back button is ignored while it
	/// is false.
	/// </summary>
	private bool isInputEnabled = true;
	
	/// <summary>
	/// Cleared at the start of every public ShowMap and set by OnMapReady; OnNewsDataUpdated uses
	/// it to either open news now or defer it.
	/// </summary>
	private bool isMapReady = false;
	/// <summary>
	/// Ensures mainMap.InitMap runs once per component lifetime; later shows only call SetMap.
	/// </summary>
	private bool isMainMapInited = false;
	/// <summary>
	/// Holds at most one special-event map. It is destroyed when a different event is requested and
	/// hidden while the main map is shown.
	/// </summary>
	private EventMap eventMap = null;
	
	private TutorialMapNinjaMode ninjaModeTutorial;
	
	/// <summary>
	/// Set when the ninja-unlock popup is scheduled or the tutorial starts. While set, it stops
	/// OnMapReady from re-enabling input, blocks the news and social popups, and keeps the ninja
	/// button locked in UpdateLevelModeButtons. Only StopNinjaModeTutorial clears it.
	/// </summary>
	private bool _isTutorialModeEnabled = false;
	public  bool  isTutorialModeEnabled 
	{
		get { return _isTutorialModeEnabled; }
	}
	
	private bool isCollectedEnergyAnimPlaying = false;
	
	private bool isPopupLayerVisible = false;
	
	private PopupOpenStatus newsPopupOpenStatus = PopupOpenStatus.None;
	private bool isAnyNewsShowed = false;
	/// <summary>
	/// Set to the inverse of the final allowPopupAtStart, so news arriving later through
	/// OnNewsDataUpdated may open only when the map was shown without its own start popup.
	/// </summary>
	private bool canOpensNewsPopupInIdle = false;
	
	/// <summary>
	/// Static, so it lasts beyond this instance. Once CanShowWelcomeSocialPopup passes its login
	/// and friend checks, the popup is not considered again.
	/// </summary>
	private static bool welcomeSocialPopupCheckedAtThisSession = false;
	
	/// <summary>
	/// The level set and mode currently displayed. They are written only when the private ShowMap
	/// succeeds, together with DataManager's current values.
	/// </summary>
	private string selectedLevelSetName;
	private LevelMode selectedLevelMode;
	
	/// <summary>
	/// Recomputed on every public ShowMap. It holds the names of events whose minLevel equals the
	/// level just unlocked on the main map, so their buttons are added locked.
	/// </summary>
	private List<string> unlockedSpecialEvents = null;

	#region Linked Objects
	
	[Header("Linked Objects")]
	
	public AssetManager assetManager;

	public Dashboard dashboard;
	
	public MenuController menuController;
	
	public Map mainMap;
		
	public Button btnSettings;
	public FriendInviteButton btnInvite;
	public MapSpecialOfferButton btnSpecialOffer;
	
	public LevelModeButtonController levelModeButtonCtrl;
	
	public MapPlayerInfo playerInfo;
	
	
	#endregion
	
	#region Sprites
	
	[Header("Sprites")]
	public Sprite spriteCasualLevelButtonOn;
	public Sprite spriteCasualLevelButtonOff;
	public Sprite spriteNinjaLevelButtonOn;
	public Sprite spriteNinjaLevelButtonOff;
	
	#endregion
	
	#region Prefab
	
	[Header("Prefab")]
	public GameObject eventMapPrefab;
	
	#endregion
	
	#region Main
		
	/// <summary>
	/// Caches the singletons and registers OnMapReady as the main map's ready callback. The
	/// special-offer button starts inactive, so the activeSelf check in ShowSpecialOfferButton
	/// plays its entry animation on the first offer.
	/// </summary>
	private void Awake()
	{
		dataManager        = DataManager.Instance;
		offerManager       = dataManager.storeOfferManager;
		socialManager      = SocialManager.Instance;
		gsManager          = GSManager.Instance;
		
		// load new data data from documents
		if(miraTo.Config.LOAD_DATA_FROM_DOCUMENTS && UnityEngine.Application.isEditor == false)
		{
			// Runs only in a player build and only when the config flag is on.
			dataManager.UpdateGameData();
		}
		
		// configure maps
		mainMap.SetMapReadyCallback(gameObject, "OnMapReady");
		
		// setup store
		btnSpecialOffer.gameObject.SetActive(false);
	}
		
	#endregion
	
	#region Show
		
	/// <summary>
	/// Each check below can clear allowPopupAtStart. The ninja-unlock popup, the news popup and the
	/// welcome social popup exclude one another in that priority order, because each later check
	/// requires the earlier ones to be off.
	/// </summary>
	public void ShowMap(int levelToShow, bool allowPopupAtStart, ShowReason showReason)
	{
		// Stays false until the shown map calls OnMapReady.
		isMapReady = false;
		_isTutorialModeEnabled = false;
		
		// Computed before the map switch, because it reads dataManager.currentLevelSetName, which
		// the private ShowMap overwrites.
		unlockedSpecialEvents = GetJustUnlockedSpecialEvents();
		
		string curLevelSetName   = dataManager.currentLevelSetName;
		LevelMode curLevelMode = dataManager.currentLevelMode;
		bool     isEventMapError = false;
		
		// Input stays off until OnMapReady; while the tutorial is on, it stays off even after
		// that.
		SetInputEnabled(false);
		
		// check ninja mode tutorial
		if(curLevelMode == LevelMode.Casual)
		{
			// Example: the player is in Casual, Ninja has just become available and the tutorial
			// was never shown. The unlock popup then opens after 0.5 s, and tutorial mode blocks
			// the news and social checks.
			if(dataManager.IsLevelModeAvailable(Level.mainLevelSetName, LevelMode.Ninja) == true && 
			   dataManager.isNinjaLevelsTutorialShowed == false)
			{
				StartCoroutine(ShowLevelModeUnlockedPopup(LevelMode.Ninja, 0.50f));
				_isTutorialModeEnabled = true;
				
				allowPopupAtStart = false;
			}
		}
		
		// check unlocked special event
		if(unlockedSpecialEvents != null && unlockedSpecialEvents.Count > 0)
		{
			// Pending event unlocks block the news and social popups and the map's own start
			// popup. This flag is local and is not passed to the private ShowMap, which tracks its
			// own result.
			isEventMapError   = true;
			allowPopupAtStart = false;
		}
		
		// check news
		if(_isTutorialModeEnabled == false && isEventMapError == false)
		{
			// News is considered on game start or level quit, never after a completed level.
			if(showReason == ShowReason.PlayerStartsGame ||
			   showReason == ShowReason.PlayerQuitLevel)
			{
			    if(NewsManager.Instance.ShouldShowNews() == true)
				{
					newsPopupOpenStatus = PopupOpenStatus.WillOpen;
					allowPopupAtStart = false;
				}
			}
		}
		
		// check social
		if(showReason == ShowReason.PlayerStartsGame &&
		   newsPopupOpenStatus == PopupOpenStatus.None &&
		   _isTutorialModeEnabled == false && isEventMapError == false &&
		   CanShowWelcomeSocialPopup() == true)
		{
			ShowSendEnergyToFriendPopup("Game");
			
			// This timestamp is the reference point for the repeat interval in
			// CanShowWelcomeSocialPopup.
			dataManager.welcomeSocialPopupLastShowTime = Ixtefen.Utils.GetGMTInSeconds();
			
			allowPopupAtStart = false;
		}
		
		// check energy
		CheckCollectedEnergy();
		
		ShowUI(showReason, _isTutorialModeEnabled);
		
		// forceInit makes the map set up again even when the level set is unchanged, so
		// levelToShow and allowPopupAtStart are applied.
		ShowMap(curLevelSetName, curLevelMode, levelToShow, allowPopupAtStart, true);
		
		canOpensNewsPopupInIdle = !allowPopupAtStart;
		
		// ads
		AdManager adm = AdManager.Instance;
		
		// The ad location follows the show reason; each location makes its own
		// ShouldShowAdInLocation check.
		if(showReason == ShowReason.PlayerStartsGame)
		{
		    if(adm.ShouldShowAdInLocation(AdManager.AdLocation.Map) == true)
			{
				adm.ShowAdInLocation(AdManager.AdLocation.Map, null);
			}
		}
		else if(showReason == ShowReason.PlayerCompleteLevel)
		{
			if(adm.ShouldShowAdInLocation(AdManager.AdLocation.LevelComplete) == true)
			{
				adm.ShowAdInLocation(AdManager.AdLocation.LevelComplete, null);
			}
		}
		else if(showReason == ShowReason.PlayerQuitLevel)
		{
			if(adm.ShouldShowAdInLocation(AdManager.AdLocation.LevelQuit) == true)
			{
				adm.ShowAdInLocation(AdManager.AdLocation.LevelQuit, null);
			}
		}
			
		// level mode buttons
		UpdateLevelModeButtons(showReason == ShowReason.PlayerStartsGame);
	}
	
	/// <summary>
	/// Returns false when a special-event map could not be created. In that case the selection is
	/// not recorded in DataManager, but the star count is still refreshed for whichever level set
	/// the method ended up with.
	/// </summary>
	private bool ShowMap(string levelSetName, LevelMode levelMode, int levelToShow, bool allowPopupAtStart, bool forceInit = false)
	{
		bool isEventMapError = false;
		
		// Does a full setup when forced or when the level set changes; otherwise it only switches
		// the mode on the map already shown.
		if(forceInit == true || selectedLevelSetName != levelSetName)
		{
			if(levelSetName != Level.mainLevelSetName)
			{
				// A map for a different event is destroyed rather than hidden, so at most one
				// EventMap instance exists.
				if(eventMap != null && eventMap.levelSetName != levelSetName)
				{
					Destroy(eventMap.gameObject);
					eventMap = null;
				}
				
				if(eventMap == null)
				{
				    eventMap = CreateSpecialEventMap(levelSetName, levelMode);
				}
				else
				{
					eventMap.gameObject.SetActive(true);
				}
				
				if(eventMap != null)
				{
					mainMap.gameObject.SetActive(false);
					eventMap.SetMap(levelMode, levelToShow, allowPopupAtStart);
				}
				else
				{
					// Falls back to the main Casual map, so something is still shown. The error
					// flag keeps this fallback out of the recorded selection.
					levelSetName = Level.mainLevelSetName;
					levelMode    = LevelMode.Casual;
					isEventMapError = true;
				}
			}
			
			// Also reached after the fallback above.
			if(levelSetName == Level.mainLevelSetName)
			{
				if(eventMap != null)
				{
				    eventMap.gameObject.SetActive(false);
				}
				
				mainMap.gameObject.SetActive(true);
				
				if(isMainMapInited == false)
				{
					mainMap.InitMap(levelSetName, levelMode, assetManager, this);
					isMainMapInited = true;
				}
				
				mainMap.SetMap(levelMode, levelToShow, allowPopupAtStart);
			}
		}
		else
		{
			// Same level set: only the mode changes, with no re-init.
			if(levelSetName == Level.mainLevelSetName)
			{
				mainMap.ChangeLevelMode(levelMode);
			}
			else
			{
				// With no event map present, one is created; a failure here is only reported, with
				// no fallback to the main map.
				if(eventMap == null)
				{
					eventMap = CreateSpecialEventMap(levelSetName, levelMode);
					
					if(eventMap == null)
					{
						isEventMapError = true;	
					}
				}
				else
				{
					eventMap.ChangeLevelMode(levelMode);
				}
			}
		}
		
		if(isEventMapError == false)
		{
		    // The chained assignments keep the local selection and DataManager's current values
		    // identical.
		    dataManager.currentLevelSetName = selectedLevelSetName = levelSetName;
		    dataManager.currentLevelMode    = selectedLevelMode    = levelMode;
		}
		
		playerInfo.SetCurrentStarCount(dataManager.GetLevelStarCount(levelSetName, levelMode));
		
		return (isEventMapError == false);
	}
	
	/// <summary>
	/// Returns null when the event is unknown or its Init fails, in which case the new instance is
	/// destroyed. A created map sits under this object at the origin and uses the same OnMapReady
	/// callback as the main map.
	/// </summary>
	private EventMap CreateSpecialEventMap(string eventName, LevelMode levelMode)
	{
		SpecialEventData specialEvent = dataManager.GetSpecialEvent(eventName);
		if(specialEvent != null)
		{
			EventMap newMap = ((GameObject)Instantiate(eventMapPrefab)).GetComponent<EventMap>();
			newMap.name = "Map " + specialEvent.eventName;
			newMap.transform.parent = transform;
			newMap.transform.position = Vector3.zero;
			
			newMap.SetMapReadyCallback(gameObject, "OnMapReady");
			
			bool hasInit = newMap.Init(specialEvent, levelMode, assetManager, this, Camera.main.GetComponent<CC_GradientRamp>());
			
			if(hasInit == true)
			{
				return newMap;
			}
			else
			{
				Destroy(newMap.gameObject);
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// A pending news popup takes over at readiness: status becomes Fired and the coroutine keeps
	/// input off. Otherwise input comes back unless tutorial mode holds it off.
	/// </summary>
	private void OnMapReady()
	{
		isMapReady = true;
		
		if(newsPopupOpenStatus == PopupOpenStatus.WillOpen)
		{
			newsPopupOpenStatus = PopupOpenStatus.Fired;
			
			StartCoroutine(ShowNewsPopup(0.50f));
		}
		else if(_isTutorialModeEnabled == false)
		{
			SetInputEnabled(true);
		}
	}
	
	/// <summary>
	/// Example: with a prompt threshold of 3 launches and a repeat gap of 86400 s, launch 2 returns
	/// false. Launch 5, with the last prompt 90000 s ago, returns true. The session flag is set
	/// once login and friends pass, even if the later launch or time check fails, so every later
	/// call this session returns false.
	/// </summary>
	private bool CanShowWelcomeSocialPopup()
	{
		// check first time!
		if(welcomeSocialPopupCheckedAtThisSession == true ||
		   gsManager.IsFacebookLoggedIn() == false)
		{
			return false;
		}
		
		// check friend count
		List<SocialManager.FriendProfile> friendProfiles = socialManager.friendProfiles;
		if(friendProfiles == null || friendProfiles.Count == 0)
		{
			return false;
		}
		
		welcomeSocialPopupCheckedAtThisSession = true;
		
		// check count and repeat
		BasicGameSettings basicSettings = dataManager.basicSettings;
		if(dataManager.gameLaunchCount >= basicSettings.welcomeSocialPopupLaunchesUntilPrompt)
		{
			long nowInSec = Ixtefen.Utils.GetGMTInSeconds();
			
			return (nowInSec - dataManager.welcomeSocialPopupLastShowTime) >=
				   basicSettings.welcomeSocialPopupSecondsBetweenPrompts;
		}
		
		return false;
	}
	
	private void ShowSendEnergyToFriendPopup(string refererInfo)
	{
		Popup popup = PopupManager.CreateFriendList(FriendListContent.ActionType.SendEnergy,
													null,
													refererInfo);
		
		popup.Show(true, true);
	}
	
	/// <summary>
	/// Positions are in world units derived from the orthographic screen width. Example: width 10,
	/// margin 0.3, both button widths 1: half = 5 and offset = 4.7, so settings sits at x = 4.2 and
	/// invite directly left of it at x = 3.2.
	/// </summary>
	private void ShowUI(ShowReason reason, bool isNinjaTutorialEnabled)
	{
		bool isGameStarts = (reason == ShowReason.PlayerStartsGame);
		
		float halfOrthoScreenWidth = Device.orthoScreenWidth * 0.5f;
		
		float uiMarginOffset = halfOrthoScreenWidth - miraTo.Config.uiContentMargin;
		
		// level mode buttons
		Vector3 buttonPos  = levelModeButtonCtrl.transform.position;
		buttonPos.x = halfOrthoScreenWidth;
		levelModeButtonCtrl.transform.position = buttonPos;
		
		// setting & invite
		float halfButtonWidth = btnSettings.size.x * 0.5f;
		
		Vector3 btnSettingsPosition = btnSettings.transform.position;
		btnSettingsPosition.x = uiMarginOffset - halfButtonWidth;
		btnSettings.transform.position = btnSettingsPosition;
		
		float halfInviteBtnWidth = btnInvite.size.x * 0.5f;
		Vector3 btnInvitePosition = btnSettingsPosition;
		btnInvitePosition.x -= halfButtonWidth + halfInviteBtnWidth;
		btnInvite.transform.position = btnInvitePosition;
		
		
		if(isGameStarts == true)
		{
			Vector3 toPos = btnInvitePosition;
			toPos.y -= 0.1f + halfInviteBtnWidth;
			// HOTween.From starts the button lower by 0.1 plus half its width and eases it back to
			// the position just set, after a 0.25 s delay.
			HOTween.From(btnInvite.transform, 0.25f, new TweenParms().Delay(0.25f).Prop("position", toPos).Ease(EaseType.EaseOutSine));
		}
		
		// player info
		playerInfo.Init(this);
		
		// The player info box is placed this far in from the left margin.
		float halfPlayerInfoHeight = 0.5320f;
		Vector3 playerInfoPosition = playerInfo.transform.position;
		playerInfoPosition.x = -uiMarginOffset + halfPlayerInfoHeight;
		playerInfo.transform.position = playerInfoPosition;
		
		if(isGameStarts == true)
		{
			Vector3 toPos = playerInfoPosition;
			toPos.y -= 0.1f + halfPlayerInfoHeight;
			HOTween.From(playerInfo.transform, 0.25f, new TweenParms().Delay(0.25f).Prop("position", toPos).Ease(EaseType.EaseOutSine));
		}
		
		// special offer button
		UpdateSpecialOfferButtons();
		
		// social
		UpdateSocialButtons();
	}
	
	/// <summary>
	/// Works in four steps: ensure the main buttons, drop buttons of vanished events, add buttons
	/// for active events, then reselect the current tab. Existing buttons are reused, so repeated
	/// calls add no duplicates. The inverse of withAnimation is passed to AddButton.
	/// </summary>
	private void UpdateLevelModeButtons(bool withAnimation = true)
	{
		// 1. add main level mode buttons
		LevelModeButton mainCasualModeBtn = levelModeButtonCtrl.GetButton(Level.mainLevelSetName, LevelMode.Casual);
		if(mainCasualModeBtn == null)
		{
			levelModeButtonCtrl.AddButton(Level.mainLevelSetName, LevelMode.Casual, true, (withAnimation == false), spriteCasualLevelButtonOn, spriteCasualLevelButtonOff);
		}
		
		LevelModeButton mainNinjaModeBtn = levelModeButtonCtrl.GetButton(Level.mainLevelSetName, LevelMode.Ninja);
		if(mainNinjaModeBtn == null)
		{
			// Ninja starts locked during the tutorial even when available; the tutorial unlocks it
			// through UnlockButton.
			levelModeButtonCtrl.AddButton(Level.mainLevelSetName, LevelMode.Ninja, (_isTutorialModeEnabled == false && dataManager.IsLevelModeAvailable(Level.mainLevelSetName, LevelMode.Ninja)), (withAnimation == false), spriteNinjaLevelButtonOn, spriteNinjaLevelButtonOff);
		}
		else
		{
			mainNinjaModeBtn.Unlocked(_isTutorialModeEnabled == false && dataManager.IsLevelModeAvailable(Level.mainLevelSetName, LevelMode.Ninja));
		}
		
		// 2. remove invije level mode buttons
		List<SpecialEventData> specialEvents = dataManager.specialEvents;
		
		List<LevelModeButton> buttonList = levelModeButtonCtrl.buttons;
		for(int i = 0; i < buttonList.Count; i++)
		{
			LevelModeButton button = buttonList[i];
			
			string levelSetName = button.levelSetName;
			// Event tabs exist only in Casual mode, so a non-main button whose event is gone from
			// dataManager.specialEvents is removed in Casual only.
			if(levelSetName != Level.mainLevelSetName)
			{
				SpecialEventData eventData = specialEvents != null ? specialEvents.Find(x => x.eventName == levelSetName) : null;
				if(eventData == null)
				{
					levelModeButtonCtrl.RemoveButton(levelSetName, LevelMode.Casual);
				}
			}
		}
				
		// 3. add event mode buttons
		if(specialEvents != null)
		{
			foreach(SpecialEventData ev in specialEvents)
			{
				if(ev.isActive == true)
				{
					string eventName = ev.eventName;
					LevelMode levelMode = LevelMode.Casual;
					
					LevelModeButton eventCasualButton = levelModeButtonCtrl.GetButton(eventName, LevelMode.Casual);
					if(eventCasualButton == null)
					{
						AssetBundle bundle = ev.assetBundle;
						if(bundle != null)
						{
							Sprite spriteActive = bundle.LoadAsset<Sprite>("map_tab");
							if(spriteActive != null)
							{
								// The button is added locked, with its separate "map_tab_off"
								// sprite, when the event is not yet available or was just unlocked
								// in this show, so the unlock can be animated later. A missing
								// bundle or sprite skips the button; OnSpecialEventAssetChanged
								// calls this method again.
								if(dataManager.IsLevelModeAvailable(eventName, LevelMode.Casual) == false ||
								   (unlockedSpecialEvents != null && unlockedSpecialEvents.Contains(eventName)))
								{
									Sprite spriteInactive = bundle.LoadAsset<Sprite>("map_tab_off");
									if(spriteInactive != null)
									{
										eventCasualButton = levelModeButtonCtrl.AddButton(eventName, levelMode, false, (withAnimation == false), spriteActive, spriteInactive);
									}
								}
								else
								{
									// Unlocked event buttons use the active sprite for both
									// states.
									eventCasualButton = levelModeButtonCtrl.AddButton(eventName, levelMode, true, (withAnimation == false), spriteActive, spriteActive);
								}
								
								if(eventCasualButton != null)
								{
									eventCasualButton.SetEndTime(ev.endTime);
									// The new badge stays visible while the event's level set has
									// never been played.
									eventCasualButton.SetNewBadgeVisible(dataManager.userData.IsLevelSetPlayed(eventName, levelMode) == false);
								}
							}
						}
					}
				}
			}
		}

		// 4. set & update buttons
		levelModeButtonCtrl.SetButtonSelected(selectedLevelSetName, selectedLevelMode, withAnimation, false);
		
		if(withAnimation == true)
		{
			levelModeButtonCtrl.ShowButtons(true);
		}
	}
	
	/// <summary>
	/// Returns null unless the main set is current and its current level was just unlocked.
	/// Otherwise it returns the active events whose minLevel equals that level, which may be an
	/// empty list. Example: current level 20 with events at minLevel 20 and 30 returns only the
	/// first event.
	/// </summary>
	private List<string> GetJustUnlockedSpecialEvents()
	{
		LevelMode levelMode = dataManager.currentLevelMode;
		
		if(dataManager.currentLevelSetName != Level.mainLevelSetName || dataManager.IsCurrentLevelJustUnlocked(Level.mainLevelSetName, levelMode) == false)
		{
			return null;
		}
		
		List<SpecialEventData> specialEvents = dataManager.specialEvents;
		
		if(specialEvents != null && specialEvents.Count > 0)
		{
			int currentLevel = dataManager.GetCurrentLevel(Level.mainLevelSetName, levelMode);
			List<string> eventList = new List<string>();
			foreach(SpecialEventData ev in specialEvents)
			{
				if(ev.isActive == true && ev.minLevel == currentLevel)
				{
					eventList.Add(ev.eventName);
				}
			}
			
			return eventList;
		}
		
		return null;
	}
	
	/// <summary>
	/// The invite button is visible when already logged in or when login is possible.
	/// </summary>
	private void UpdateSocialButtons()
	{
		// facebook
		if(gsManager.IsFacebookLoggedIn() == true || gsManager.IsFacebookLoginPossible() == true)
		{
			btnInvite.gameObject.SetActive(true);
		}
		else
		{
			btnInvite.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// The flag is set synchronously, so OnMapReady and UpdateLevelModeButtons see it before the
	/// coroutine runs.
	/// </summary>
	private void StartNinjaModeTutorial()
	{
		_isTutorialModeEnabled = true;
		
		StartCoroutine(StartNinjaModeTutorial(0));
	}
	
	/// <summary>
	/// Locks the menu, the map and the dashboard, then activates and unlocks the ninja button
	/// before the tutorial overlay appears one second later.
	/// </summary>
	private IEnumerator StartNinjaModeTutorial(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		SetInputEnabled(false);
		mainMap.SetInputEnabled(false);
		dashboard.SetActive(false);
		
		levelModeButtonCtrl.SetButtonActive(Level.mainLevelSetName, LevelMode.Ninja, true);
		levelModeButtonCtrl.UnlockButton(Level.mainLevelSetName, LevelMode.Ninja);
		
		StartCoroutine(StarterNinjaModeTutorailAction(1f));
	}
	
	private IEnumerator StarterNinjaModeTutorailAction(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		// Marked as shown here, so the next public ShowMap will not schedule the unlock popup
		// again.
		dataManager.isNinjaLevelsTutorialShowed = true;
		
		ninjaModeTutorial = ((GameObject)Instantiate(assetManager.GetGameObject("Tutorial Ninja Mode"))).GetComponent<TutorialMapNinjaMode>();
		ninjaModeTutorial.Init(levelModeButtonCtrl.GetButton(Level.mainLevelSetName, LevelMode.Ninja).transform.position, Camera.main);
		
		AnalyticsManager.LogEvent("Tutorial:NinjaMode:Start");
	}
	
	/// <summary>
	/// Returns early when no tutorial object exists, leaving _isTutorialModeEnabled unchanged. Map
	/// input comes back only when the main map is selected.
	/// </summary>
	private void StopNinjaModeTutorial()
	{
		if(ninjaModeTutorial == null)
		{
			return;
		}
		
		_isTutorialModeEnabled = false;
		
		ninjaModeTutorial.Hide();
		ninjaModeTutorial = null;
		
		if(selectedLevelSetName == Level.mainLevelSetName)
		{
			mainMap.SetInputEnabled(true);
		}
		
		AnalyticsManager.LogEvent("Tutorial:NinjaMode:Complete");
	}
		
	private void UpdateSpecialOfferButtons()
	{
		// get active special offer
		SpecialOfferData specialOfferData = GetSpecialOfferToShow();
		if(specialOfferData != null)
		{
			ShowSpecialOfferButton(specialOfferData);
		}
		else
		{
			HideSpecialOfferButton();
		}
	}


	/// <summary>
	/// Picks the running offer that ends soonest; ties keep the earlier one in the list. Example:
	/// endTimes 500 and 300 return the 300 offer.
	/// </summary>
	private SpecialOfferData GetSpecialOfferToShow()
	{
		SpecialOfferData toShowOffer = null;
		
		List<SpecialOfferData> specialOffers = offerManager.GetSpecialOffers(true);
		if (specialOffers != null)
		{
			foreach (SpecialOfferData offer in specialOffers)
			{
				if (offer.status == SpecialOfferData.SpecialOfferStatus.Running)
				{
					if (toShowOffer == null || toShowOffer.endTime > offer.endTime)
					{
						toShowOffer = offer;
					}
				}
			}
		}

		return toShowOffer;
	}

	private void ShowSpecialOfferButton(SpecialOfferData specialOfferData)
	{
		// The entry animation plays only when the button is hidden; Init refreshes the offer data
		// every time.
		if (btnSpecialOffer.gameObject.activeSelf == false)
		{
			float halfOrthoScreenWidth = Device.orthoScreenWidth * 0.5f;
			float halfOrthoScreenHeight = Device.orthoScreenHeight * 0.5f;
			
			Transform btnTransform = btnSpecialOffer.transform;

			// Range 0..10 compared with ≤ 3 gives the drop-and-bounce animation about 30% of the
			// time; otherwise the button slides in from the left.
			bool isAnimationJump = (UnityEngine.Random.Range(0.0f, 10.0f) <= 3.0f);
			if(isAnimationJump == true)
			{
				// Starts at top + 2.5 (0.5 + 2.0). The steps then move it to top − 1.75, −1.55,
				// −1.65, −1.60 and finally −1.62, which is the same resting height the slide-in
				// uses.
				Vector3 startPos = new Vector3(-halfOrthoScreenWidth + miraTo.Config.uiContentMargin + 0.65f, halfOrthoScreenHeight + 0.50f, 0.0f);
				startPos.y += 2.0f;
				btnTransform.localPosition = startPos;

				startPos.y -= 4.25f;
				Tweener c0 = HOTween.To(btnTransform, 0.15f, new TweenParms().Prop( "localPosition", startPos ));
				startPos.y += 0.20f;
				Tweener c1 = HOTween.To(btnTransform, 0.15f, new TweenParms().Prop( "localPosition", startPos ));
				startPos.y -= 0.10f;
				Tweener c2 = HOTween.To(btnTransform, 0.125f, new TweenParms().Prop( "localPosition", startPos ));
				startPos.y += 0.05f;
				Tweener c3 = HOTween.To(btnTransform, 0.1f, new TweenParms().Prop( "localPosition", startPos ));
				startPos.y -= 0.02f;
				Tweener c4 = HOTween.To(btnTransform, 0.1f, new TweenParms().Prop( "localPosition", startPos ));
				
				// The tweens play back to back after a 0.25 s pause.
				Sequence seq = new Sequence(new SequenceParms());
				seq.AppendInterval(0.25f);
				seq.Append(c0);
				seq.Append(c1);
				seq.Append(c2);
				seq.Append(c3);
				seq.Append(c4);
				seq.Play();
			}
			else
			{
				Vector3 pos = new Vector3(-halfOrthoScreenWidth + miraTo.Config.uiContentMargin + 0.65f, halfOrthoScreenHeight - 1.62f, 0.0f);
				
				Vector3 startPos = new Vector3(-halfOrthoScreenWidth - 0.65f, halfOrthoScreenHeight - 1.62f, 0.0f);
				btnTransform.localPosition = startPos;
				HOTween.To(btnTransform, 0.20f, new TweenParms().Prop("localPosition", pos));
			}
			
			btnSpecialOffer.gameObject.SetActive(true);
		}
		
		btnSpecialOffer.Init(specialOfferData, this);
	}
	
	/// <summary>
	/// Raises the button by 2.5 with back easing. Deactivation waits for the completion callback,
	/// so activeSelf stays true while the button is animating out.
	/// </summary>
	private void HideSpecialOfferButton()
	{
		if(btnSpecialOffer.gameObject.activeSelf == false)
		{
			return;
		}
		
		Transform btnTransform = btnSpecialOffer.transform;
		Vector3 toPos = btnTransform.localPosition;
		toPos.y += 2.50f;
		HOTween.To(btnTransform, 0.35f, new TweenParms().Prop("localPosition", toPos).Ease(EaseType.EaseInBack).OnComplete(OnSpecialOfferButtonHideAnimDidFinish));
	}
	
	private void OnSpecialOfferButtonHideAnimDidFinish()
	{
		btnSpecialOffer.gameObject.SetActive(false);
	}
	
	private void ShowLevelModeRequirementsPopup(string levelSetName, LevelMode levelMode)
	{
		Popup popup = PopupManager.CreateLevelModeRequiretments(levelSetName, levelMode);
		popup.Show(true, true);
		
		AnalyticsManager.LogEvent("UI:Map:LevelMode:NinjaRequirementPopup");
	}
	
	/// <summary>
	/// Locks input before the delay, so nothing can be tapped while the popup is pending.
	/// </summary>
	private IEnumerator ShowLevelModeUnlockedPopup(LevelMode mode, float delay)
	{
		SetInputEnabled(false);
		mainMap.SetInputEnabled(false);
		
		yield return new WaitForSeconds(delay);
		
		ShowLevelModeUnlockedPopup(mode);
	}
	
	private void ShowLevelModeUnlockedPopup(LevelMode mode)
	{
		Popup popup = PopupManager.CreateLevelModeUnlocked(this, mode);
		popup.Show(true, true);
	}
	
	private void ShowMessagesPopup()
	{
		Popup popup = null;
		if(gsManager.IsFacebookLoggedIn() == true)
		{
			popup = PopupManager.CreateMessages();
		}
		else
		{
			popup = PopupManager.CreateFacebookConnect("Messages");
		}
		
		popup.Show(true, true);
	}
		
	/// <summary>
	/// Marks news as shown, so OnNewsDataUpdated will not open it again, and resets the pending
	/// state.
	/// </summary>
	private void ShowNewsPopup()
	{
		isAnyNewsShowed = true;
		
		NewsManager.Instance.ShowCurrentNews();
		
		newsPopupOpenStatus = PopupOpenStatus.None;
	}
	
	private IEnumerator ShowNewsPopup(float delay)
	{
		SetInputEnabled(false);
		mainMap.SetInputEnabled(false);
		
		yield return new WaitForSeconds(delay);
		
		ShowNewsPopup();
	}
	
	private void ShowSettingsPopup()
	{
		Popup popup = PopupManager.CreateSettings("Map");
		popup.Show(true, true);
	}
	
	private void ShowFriendInvitePopup()
	{
		Popup popup;
		if(gsManager.IsFacebookLoggedIn() == true)
		{
		    popup = PopupManager.CreateFriendInvite();
		}
		else
		{
			popup = PopupManager.CreateFacebookConnect("FriendInvite");
		}
		
		popup.Show(true, true);
	}
		
	private void ShowStoreOfferPopup()
	{
		Popup popup = PopupManager.CreateStorePopup("Map", "Offers");
		popup.Show(true, true);
	}
	
	#endregion
	
	#region Input
		
	/// <summary>
	/// Covers the menu's own buttons only; callers change the map's input separately.
	/// </summary>
	private void SetInputEnabled(bool enabled)
	{
		isInputEnabled = enabled;
		
		levelModeButtonCtrl.SetAllButtonsActive(enabled);
		
		btnSettings.isActive      = btnSpecialOffer.isActive = btnInvite.isActive = enabled;
				
		playerInfo.SetButtonActive(enabled);
	}
	
	/// <summary>
	/// Dispatches by button name; unknown names are ignored.
	/// </summary>
	private void On_ButtonUp(Button button)
	{
		string buttonName = button.buttonName;
		
		if(buttonName == "Home")
		{
			ShowHomeMenu();
		}
		else if(buttonName == "Settings")
		{
			ShowSettingsPopup();
		}
		else if(buttonName == "StoreOfferPack")
		{
			ShowStoreOfferPopup();
		}
		else if(buttonName == "FriendInvite")
		{
			ShowFriendInvitePopup();
		}
	}
	
	/// <summary>
	/// A tap on the current tab does nothing, and an unavailable mode shows the requirements popup.
	/// The tutorial stops only after a successful switch to Ninja.
	/// </summary>
	public void OnLevelModeButtonUp(string levelSetName, LevelMode levelMode)
	{
		if(selectedLevelSetName == levelSetName && selectedLevelMode == levelMode)
		{
			return;
		}
		
		if(dataManager.IsLevelModeAvailable(levelSetName, levelMode) == true)
		{
			bool isEventMapError = !ShowMap(levelSetName, levelMode, -1, false, false);
			
			if(isEventMapError == false)
			{
			    if(_isTutorialModeEnabled == true && levelMode == LevelMode.Ninja)
				{
					StopNinjaModeTutorial();
				}
				
				levelModeButtonCtrl.SetButtonSelected(levelSetName, levelMode, true, true);
				AnalyticsManager.LogEvent("UI:Map:" + levelSetName + ":LevelMode:" + levelMode.ToString());
			}
		}
		else
		{
			ShowLevelModeRequirementsPopup(levelSetName, levelMode);
		}
	}
	
	public void OnPlayerInfoButtonUp()
	{
		// facebook popup
		if(gsManager.IsFacebookLoggedIn() == true || gsManager.IsFacebookLoginPossible() == true)
		{
			ShowMessagesPopup();
		}
	}
		
	private void ShowHomeMenu()
	{
		menuController.ShowMainMenu();
		AnalyticsManager.LogEvent("UI:Map:Home");
	}
		
	#endregion
	
	#region Collected Energy
	
	/// <summary>
	/// Plays only when the energy item is empty, some collected energy exists, energy is not
	/// infinite and no animation is running.
	/// </summary>
	private void CheckCollectedEnergy()
	{
		if(isCollectedEnergyAnimPlaying == true ||
		   dataManager.energyItem.count != 0 ||
		   dataManager.collectedEnergyCount == 0 ||
		   dataManager.userData.hasInfiniteEnergy == true)
		{
			return;
		}
		
		StartCoroutine(UseCollectedEnergy(0.50f));
	}
	
	private IEnumerator UseCollectedEnergy(float delay)
	{
		// Set before the delay, so repeated checks during the wait do not start a second
		// animation.
		isCollectedEnergyAnimPlaying = true;
		
		yield return new WaitForSeconds(delay);
		
		CollectedEnergyUse energyAnim = ((GameObject)Instantiate(assetManager.GetGameObject("Collected Energy Use"))).GetComponent<CollectedEnergyUse>();
		
		Vector3 startPosition = dashboard.energyCell.transform.position;
		startPosition.y -= 1.25f;
		
		Vector3 endPosition = dashboard.energyCell.icon.transform.position;
		// The named callback clears the playing flag when the animation ends.
		energyAnim.Init(startPosition, endPosition, 0.8f, 101, gameObject, null, "OnCollectedEnergyAnimDidFinish");
	}
	
	private void OnCollectedEnergyAnimDidFinish()
	{
		isCollectedEnergyAnimPlaying = false;
	}
	
	#endregion
	
	#region Events
	
	private void OnPopupLayerVisible()
	{
		isPopupLayerVisible = true;
		
		SetInputEnabled(false);
	}

	/// <summary>
	/// Closing the popup layer restores input and checks whether collected energy can now be used.
	/// </summary>
	private void OnPopupLayerInvisible()
	{
		isPopupLayerVisible = false;
		
		SetInputEnabled(true);
		
		CheckCollectedEnergy();
	}
	
	/// <summary>
	/// A map action locks both the menu and the dashboard until OnMapActionDidFinish.
	/// </summary>
	private void OnMapActionStart()
	{
		SetInputEnabled(false);
		dashboard.isActive = false;
	}
	
	private void OnMapActionDidFinish()
	{
		SetInputEnabled(true);
		dashboard.isActive = true;
	}
	
	/// <summary>
	/// Marks the offer expired, then recomputes which offer to show; this may switch the button to
	/// another offer or hide it.
	/// </summary>
	public void OnSpeicalOfferExpired(string offerId)
	{
		offerManager.SpecialOfferExpired(offerId, true);
		UpdateSpecialOfferButtons();
	}

	private void OnStoreOffersChanged()
	{
		UpdateSpecialOfferButtons();
	}
	
	/// <summary>
	/// A non-forced show of the user's saved selection; if the level set is unchanged, only the
	/// mode changes.
	/// </summary>
	private void OnUserChanged(string playerId, UserData userData)
	{
		ShowMap(userData.currentLevelSetName, userData.currentLevelMode, -1, false, false);
	}
	
	private void OnAnyOfUserLevelStatusChanged()
	{
		UpdateLevelModeButtons(true);
	}
	
	/// <summary>
	/// Refreshes the star count only when the changed set and mode are the ones displayed.
	/// </summary>
	private void OnLevelStatusChanged(string levelSetName, LevelMode levelMode, UserData userData)
	{
		if(selectedLevelSetName == levelSetName && selectedLevelMode == levelMode)
		{
			playerInfo.SetCurrentStarCount(dataManager.GetLevelStarCount(levelSetName, levelMode));
		}
	}
	
	private void OnSpecialEventAssetChanged(string eventName)
	{
		UpdateLevelModeButtons(true);
	}
	
	private void OnFacebookStatusChange(bool status)
	{
		UpdateSocialButtons();
	}
	
	/// <summary>
	/// Opens news only if none was shown yet, no popup layer is up, the map allowed idle news and
	/// nothing is pending. Before the map is ready, the request waits as WillOpen and OnMapReady
	/// fires it.
	/// </summary>
	private void OnNewsDataUpdated()
	{
		if(isAnyNewsShowed == false &&
		   isPopupLayerVisible == false &&
		   canOpensNewsPopupInIdle == true && 
		   newsPopupOpenStatus == PopupOpenStatus.None)
		{
			if(NewsManager.Instance.ShouldShowNews() == true)
			{
				if(isMapReady == true)
				{
					ShowNewsPopup();
				}
				else
				{
					newsPopupOpenStatus = PopupOpenStatus.WillOpen;
				}
			}
		}
	}
	
	/// <summary>
	/// Matches events by the last finished main level, not by the level argument, and animates the
	/// unlock of any matching active event tab still locked.
	/// </summary>
	private void OnNewLevelUnlocked(string levelSetName, LevelMode levelMode, int level)
	{
		if(levelSetName == Level.mainLevelSetName)
		{
			int lastFinishedLevel = dataManager.GetLastFinishedLevel(levelSetName, levelMode);
			foreach(SpecialEventData ev in dataManager.specialEvents)
			{
				if(ev.minLevel == lastFinishedLevel && ev.isActive == true)
				{
					LevelModeButton eventCasualBtn = levelModeButtonCtrl.GetButton(ev.eventName, LevelMode.Casual);
					if(eventCasualBtn != null && eventCasualBtn.isUnlocked == false)
					{
						eventCasualBtn.UnlockWithAnimation(1.0f);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The back button is ignored while input is disabled, for example during popups, map actions
	/// or the tutorial.
	/// </summary>
	private void OnPhysicalBackButtonPressed()
	{
		if(isInputEnabled == true)
		{
			ShowHomeMenu();	
		}
	}
	
	#endregion
	
	#region Center
	
	/// <summary>
	/// Handlers are added on enable and removed on disable and on destroy; removing a delegate that
	/// is not attached has no effect in C#.
	/// </summary>
	private void OnEnable()
    {
        SubscribeEvents();
    }

    private void OnDisable()
    {
        UnsubscribeEvents();
    }

    private void OnDestroy()
    {
        UnsubscribeEvents();
    }

    private void SubscribeEvents()
    {
        EventManager.OnPopupLayerVisible   += OnPopupLayerVisible;
        EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
		
		EventManager.OnUserChanged              += OnUserChanged;
        EventManager.OnAnyOfUserLevelStatusChanged += OnAnyOfUserLevelStatusChanged;
        EventManager.OnUserLevelStatusChanged      += OnLevelStatusChanged;
        EventManager.OnSpecialEventAssetChanged    += OnSpecialEventAssetChanged;
		EventManager.OnNewsDataUpdated             += OnNewsDataUpdated;
        EventManager.OnNewLevelUnlocked            += OnNewLevelUnlocked;
		
		EventManager.OnSpecialOffersChanged        += OnStoreOffersChanged;
		
		EventManager.OnPhysicalBackButtonPressed   += OnPhysicalBackButtonPressed;

		Map.OnMapActionStart      += OnMapActionStart;
		Map.OnMapActionDidFinish  += OnMapActionDidFinish;
		
		GSEventManager.OnFacebookAuthChange += OnFacebookStatusChange;
		GSEventManager.OnFacebookLoginPossibleChanged += OnFacebookStatusChange;
    }

    private void UnsubscribeEvents()
    {
        EventManager.OnPopupLayerVisible   -= OnPopupLayerVisible;
        EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
		
		EventManager.OnUserChanged                 -= OnUserChanged;
        EventManager.OnAnyOfUserLevelStatusChanged -= OnAnyOfUserLevelStatusChanged;
        EventManager.OnUserLevelStatusChanged      -= OnLevelStatusChanged;
        EventManager.OnSpecialEventAssetChanged    -= OnSpecialEventAssetChanged;
		EventManager.OnNewsDataUpdated             -= OnNewsDataUpdated;
        EventManager.OnNewLevelUnlocked            -= OnNewLevelUnlocked;
		
		EventManager.OnSpecialOffersChanged        -= OnStoreOffersChanged;
		
		EventManager.OnPhysicalBackButtonPressed   -= OnPhysicalBackButtonPressed;

		Map.OnMapActionStart      -= OnMapActionStart;
		Map.OnMapActionDidFinish  -= OnMapActionDidFinish;
		
		GSEventManager.OnFacebookAuthChange -= OnFacebookStatusChange;
		GSEventManager.OnFacebookLoginPossibleChanged -= OnFacebookStatusChange;
    }
	#endregion
}
