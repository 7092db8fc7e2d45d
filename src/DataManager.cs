/*
 * Central singleton that holds the current player's UserData and all game configuration parsed
 * from encrypted XML. Gameplay actions such as coins, energy and other timed items, level results,
 * roadblocks, boosters and bonuses go through it to UserData, and from there to GSManager,
 * AnalyticsManager and EventManager. The private constructor reads launch and install bookkeeping
 * and data versions from PlayerPrefs, builds UserData and the reward and offer managers, then
 * loads level data, game settings, user settings and special events before wiring items and
 * roadblocks. Handshake data can start downloads of newer level or settings files; a finished
 * download only records a waiting version, which CheckAndUpdateGameData later decrypts, unzips,
 * re-encrypts and reloads. Special events load from cached asset bundles or are re-requested
 * through GSManager, and failures queue in failedSpecialEvents until a handshake or availability
 * change retries them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Globalization;
using Ixtefen;
using GameSparks.Api.Requests;
using GameSparks.Core;

/// <summary>
/// Construction subscribes instance handlers to EventManager and GSEventManager, and the class has
/// no unsubscription, so the instance stays referenced by those events for as long as they exist.
/// </summary>
public class DataManager
{
	#region Keys
	/// <summary>
	/// Holds the install time as a decimal string of seconds from Utils.GetGMTInSeconds, because
	/// PlayerPrefs has setters only for int, float and string and the value is a long.
	/// </summary>
	private const string gameInstallTimeKey = "GameInstallTime";
	/// <summary>
	/// Launch counter, also stored as a string so it can hold a long; it goes up by one each time
	/// DataManager is constructed.
	/// </summary>
	private const string gameLaunchCountKey = "GameLaunchCount";
	
	/// <summary>
	/// Last active player id; when the key is absent the constructor falls back to
	/// UserData.guestPlayerName.
	/// </summary>
	private const string currentPlayerIdStoreKey = "CurrentPlayerId";
	/// <summary>
	/// Comma-separated list of every player id that SwitchPlayerId has switched to on this device;
	/// GetAllPlayerIds returns the raw string.
	/// </summary>
	private const string playerIdsUsedOnDeviceKey = "PlayerIdsUsedOnDevice";
	
	/*
	 * This version data can be set when we receive default game settings from server or downloaded settings.
	 * We don't want to prompt to user more than 1 for the same version.
	 * */	
	private const string lastRecommendedAppVersion = "LastRecommendedAppVersion";
	
	/// <summary>
	/// A waiting version has been downloaded but not yet decrypted and loaded; -1, which is also
	/// the value when the key is missing, means nothing is pending.
	/// </summary>
	private const string waitingToPrepairLevelDataVerKey = "WaitingToPrepairLevelDataVersion";
	/// <summary>
	/// Same meaning as the level data key, for the game settings file.
	/// </summary>
	private const string waitingToPrepairGameSettingsVerKey = "WaitingToPrepairGameSettingsVersion";
	/// <summary>
	/// Last version that was prepared from a download; LoadData uses it to decide whether the
	/// persisted file is newer than the built-in one, and -1 means none.
	/// </summary>
	private const string lastDownloadedLevelDataVerKey = "LastDownladedLevelDataVersion";
	/// <summary>
	/// Settings counterpart of the last downloaded level data version.
	/// </summary>
	private const string lastDownloadedGameSettingsVerKey = "LastDownloadedGameSettingsVersion";
	
	/// <summary>
	/// Stored as int 1 or 0; a missing key reads as 0, so the flag starts false.
	/// </summary>
	private const string remoteNotificationRegisteredOnceKey = "RemoteNotificationRegisteredOnce";
	
	/// <summary>
	/// Stored as a string because the time is a long.
	/// </summary>
	private const string welcomeSocialPopupLastShowTimeKey = "WelcomeSocialPopupLastShowTime";
	private const string welcomeSocialPopupLastShowedTypeKey = "welcomeSocialPopupLastShowedType";
	#endregion // Keys
	
	/// <summary>
	/// Guards InitFirstFrameSettings so its version check runs once per instance.
	/// </summary>
	private bool _firstFrameSettingsInited = false;
	/// <summary>
	/// Mirrors the persisted CurrentPlayerId key; ChangeCurrentPlayerId keeps the field and
	/// PlayerPrefs in step.
	/// </summary>
	private string _currentPlayerId = null;
	private UserData _userData;
	/// <summary>
	/// Seconds from Utils.GetGMTInSeconds at the last accepted progress sync;
	/// CheckAndUpdateUserData measures elapsed time from here.
	/// </summary>
	private float _lastUserDataSyncTime = 0f;
	/// <summary>
	/// Same dictionary object UserData exposes as inGameItems, re-read whenever UserData is
	/// rebuilt.
	/// </summary>
	private Dictionary<string, InGameItem> _inGameItems = null;
	private Dictionary<string, InGameItemSettings> _inGameItemSettings = null;
	/// <summary>
	/// Cached energy entry from _inGameItems; it is looked up again after each player switch
	/// because the items belong to the current UserData.
	/// </summary>
	private InGameItem _energyItem = null;
	/// <summary>
	/// Filled in Enum.GetValues(LevelMode) order while GetRoadblockItem indexes it with
	/// (int)levelMode, so the two agree when the enum values run 0, 1, 2 in order.
	/// </summary>
	private InGameItem[] _roadblockItems;
	private string _currentLevelSetName = Level.mainLevelSetName;
	private LevelMode _currentLevelMode = LevelMode.Casual;
	/// <summary>
	/// Counts every LevelFail call since the instance was created, including fails on already
	/// finished levels; it is not persisted.
	/// </summary>
	private int _levelFailCountInThisSession = 0;
	
	private RewardManager _rewardManager;
	private StoreOfferManager _storeOfferManager;
	
	/// <summary>
	/// Level arrays keyed by level set name: the main set comes from the level data file, and each
	/// special event adds a set under its event name.
	/// </summary>
	private Dictionary<string, LevelData[]> _levels;
	
	private SetSettingsData[] _setSettings;
	private TutorialData[] _tutorialsData;
	/// <summary>
	/// Filled only for the main level set, through LoadMainLevels.
	/// </summary>
	private Dictionary<string, RoadblockData[]> _roadblockData;
	private ShapeSettingsData[] _shapePresets;
	private DecalData[] _shapeDecals;
	private DecalData[] _shapeBorders;
	
	private StoreCoinPack[] _coinPacks;
	private BossData[] _bosses;
	private BossBoosterSettings _bossBoosterSettings;
	private BossBoosterData[] _bossBoosters;
	private BasicGameSettings _basicSettings;
	private SaveMeSettings _saveMeSettings;
	private EnergySettings _energySettings;
	
	/// <summary>
	/// Parsed from the versions section of game settings; IngestHandShakeData compares it with the
	/// offered settings version to decide whether to download.
	/// </summary>
	private int _settingsVersion = 0;
	private int _priceDataVersion = 0;
	/// <summary>
	/// Parsed from the version element of the level data file and compared with the handshake's
	/// offered level version.
	/// </summary>
	private int _levelDataVersion = 0;
	
	private int _defaultEnergySlotCount = 0;
	
	/// <summary>
	/// Unlock level per booster type, read from the first child of each settings node.
	/// </summary>
	private Dictionary<BoosterType, int> _boosterUnlockLevels;
	/// <summary>
	/// Pre-booster counterpart of the booster unlock levels; LevelComplete uses it through
	/// UnlockPreboosters.
	/// </summary>
	private Dictionary<BoosterType, int> _preBoosterUnlockLevels;
	private Dictionary<BonusType, int> _bonusUnlockLevels;
	private Cloud.CloudSettings _cloudSettings;
	
	/// <summary>
	/// All three user settings default to true until LoadUserSettings reads PlayerPrefs; a missing
	/// key keeps them true.
	/// </summary>
	private bool _isSoundEnabled = true;
	private bool _isMusicEnabled = true;
	private bool _isReminderNotificationsEnabled = true;
	
	#region Special Event
	private List<SpecialEventData> _specialEvents = new List<SpecialEventData>();
	#endregion // Special Event
	
	#region Data Version
	/// <summary>
	/// Version currently downloading, or -1 when idle; IngestHandShakeData starts no second level
	/// data download while this is not -1.
	/// </summary>
	private int downloadingLevelDataVersion = -1;
	/// <summary>
	/// Settings counterpart of downloadingLevelDataVersion, with the same -1 idle marker.
	/// </summary>
	private int downloadingGameSettingsVersion = -1;
	
	/// <summary>
	/// In-memory copy of the persisted waiting version; hasNewLevelData reports it as anything
	/// other than -1.
	/// </summary>
	private int _waitingToPrepairLevelDataVersion = -1;
	private int _waitingToPrepairGameSettingsVersion = -1;

	/// <summary>
	/// In-memory copy of the persisted last downloaded version that LoadData compares with the
	/// built-in version.
	/// </summary>
	private int _lastDownloadedLevelDataVersion = -1;
	private int _lastDownloadedGameSettingsVersion = -1;
	
	private bool _appUpdateRecommended = false;
	private bool _appUpdateRequired = false;
	/// <summary>
	/// Set when the player or the user segment changes, so CheckAndUpdateGameData reloads settings
	/// with the current segments; UpdateGameSettings clears it.
	/// </summary>
	private bool gameSettingsMustUpdate = false;
	#endregion // Data Version
	
    #region Analytics
	private long _gameInstallTime;
	private long _gameLaunchCount;
	#endregion Analytics
	
	#region Push Notifications
	/// <summary>
	/// Restored from PlayerPrefs in the constructor and written back only when the property value
	/// changes.
	/// </summary>
	private bool _remoteNotificationRegisteredOnce = false;
	#endregion Push Notifications
	
	#region Welcome Social Popup
	/// <summary>
	/// Zero when no show time has been stored.
	/// </summary>
	private long _welcomeSocialPopupLastShowTime = 0;
	#endregion Welcome Social Popup

	#region Singleton
	/// <summary>
	/// Order matters here: UserData must exist before LoadAllData because LoadGameSettings segments
	/// the XML with _userData.segments, and LoadAllData must finish before InitInGameItems and
	/// InitRoadblocks because both need the parsed item settings.
	/// </summary>
	private DataManager()
	{
		// The count survives restarts: the stored string is read, pre-incremented and written
		// back, so a first launch stores 1 and a stored "4" becomes "5".
		if(PlayerPrefs.HasKey(gameLaunchCountKey))
		{
			// long.Parse throws if the stored text is not a number.
			_gameLaunchCount = long.Parse(PlayerPrefs.GetString(gameLaunchCountKey));
		}
		PlayerPrefs.SetString(gameLaunchCountKey, (++_gameLaunchCount).ToString());
		
		if(PlayerPrefs.HasKey(gameInstallTimeKey))
		{
			_gameInstallTime = long.Parse(PlayerPrefs.GetString(gameInstallTimeKey));
		}
		
		// A missing key or a stored value of zero or less both count as a fresh install.
		if (_gameInstallTime <= 0) //new install
		{
			// Deviceda kurulum tarihi yoksa, şu anki zamanı tarih olarak kaydet!
			_gameInstallTime = Utils.GetGMTInSeconds();
			PlayerPrefs.SetString(gameInstallTimeKey, _gameInstallTime.ToString());
		}

		_currentPlayerId = PlayerPrefs.HasKey(DataManager.currentPlayerIdStoreKey) ? PlayerPrefs.GetString(DataManager.currentPlayerIdStoreKey) : UserData.guestPlayerName;

		// Pending and last downloaded versions come back as -1 when absent, so a restart still
		// prepares a download that finished but had not been loaded.
		_waitingToPrepairLevelDataVersion = PlayerPrefs.HasKey(waitingToPrepairLevelDataVerKey) ? PlayerPrefs.GetInt(waitingToPrepairLevelDataVerKey) : -1;
		_waitingToPrepairGameSettingsVersion = PlayerPrefs.HasKey(waitingToPrepairGameSettingsVerKey) ? PlayerPrefs.GetInt(waitingToPrepairGameSettingsVerKey) : -1;
		_lastDownloadedLevelDataVersion = PlayerPrefs.HasKey(lastDownloadedLevelDataVerKey) ? PlayerPrefs.GetInt(lastDownloadedLevelDataVerKey) : -1;
		_lastDownloadedGameSettingsVersion = PlayerPrefs.HasKey(lastDownloadedGameSettingsVerKey) ? PlayerPrefs.GetInt(lastDownloadedGameSettingsVerKey) : -1;
		
		// Any stored value other than 1, or a missing key, gives false.
		_remoteNotificationRegisteredOnce = PlayerPrefs.GetInt(remoteNotificationRegisteredOnceKey) == 1;
		
		_welcomeSocialPopupLastShowTime = PlayerPrefs.HasKey(welcomeSocialPopupLastShowTimeKey)? long.Parse(PlayerPrefs.GetString(welcomeSocialPopupLastShowTimeKey)) : 0;
		
		// Built from the stored player id, which may be the guest name on a first run.
		_userData = new UserData(_currentPlayerId, this);
		
		_rewardManager = new RewardManager(this);
		_storeOfferManager = new StoreOfferManager(this);
		LoadAllData();
		
		// Game Data Initing
		// -- Requires Level Data
		_userData.InitInGameItems(_inGameItemSettings);
		_inGameItems = _userData.inGameItems;
		// GetInGameItem indexes the dictionary directly, so the item settings must contain the
		// energy key or construction throws KeyNotFoundException.
		_energyItem = GetInGameItem(InGameItemKeys.GetEnergyKey());
		
		// Level set and mode are restored from UserData, so the last played set and mode carry
		// over between sessions.
		_currentLevelSetName = userData.currentLevelSetName;
		_currentLevelMode = _userData.currentLevelMode;
		// Construction counts as a sync, so CheckAndUpdateUserData waits a full
		// userDataMinSyncTime before the first GetGameProgress request.
		_lastUserDataSyncTime = Utils.GetGMTInSeconds();
		
		// Persists the id UserData reports, which can differ from the stored id; no write happens
		// when they match.
		ChangeCurrentPlayerId(_userData.playerId);
		InitRoadblocks();
		
		// These handlers keep the cached player id, settings flag and timed item fills in step
		// with events raised elsewhere.
		EventManager.OnUserDataChanged += OnUserDataChanged;
		EventManager.OnUserSegmentChanged += OnSegmentDataChanged;
		EventManager.OnTimerIsUp += OnTimerIsUp;

		EventManager.OnSpecialEventsUserDataUpdated += UpdateSpecialEvents;
		
		// GameSparks
		GSEventManager.OnFinishProcessingMessage += OnFinishProcessingMessage;

		// Special event URL callbacks and server state changes feed the retry queue in
		// failedSpecialEvents.
		GSEventManager.OnEventURLsLoaded += OnSpecialEventURLsLoaded;
		GSEventManager.OnEventURLsLoadFailed += OnSpecialEventURLsLoadFailed;
		GSEventManager.OnHandShakeCompleted += OnHandShakeCompleted;
		GSEventManager.OnGSAvailableChanged += OnGSAvailableChanged;
	}
	
	/// <summary>
	/// Created lazily on first Instance access and never replaced afterwards.
	/// </summary>
	private static DataManager _instance = null;
	/// <summary>
	/// Lock object for the Instance getter only; no other member takes it.
	/// </summary>
	private static readonly System.Object padlock = new System.Object();
	
	/// <summary>
	/// Creation happens under the lock so concurrent first reads build one instance; every later
	/// read also takes the lock before returning the stored reference.
	/// </summary>
	public static DataManager Instance
	{
		get
		{
			lock(DataManager.padlock)
			{
				if (_instance == null)
				{
					_instance = new DataManager();
				}
				
				return _instance;
			}
		}
	}
	#endregion // Singleton

	#region Prepare at first frame
	/// <summary>
	/// Runs CheckVersionChanges at most once per instance; SwitchPlayer calls CheckVersionChanges
	/// directly instead of going through this guard.
	/// </summary>
	public void InitFirstFrameSettings()
	{
		if(_firstFrameSettingsInited) return;
		_firstFrameSettingsInited = true;

		CheckVersionChanges();
	}
	
	/// <summary>
	/// Records the running bundle version when none is stored or the stored one is lower, using
	/// System.Version ordering; for example stored 1.2 and bundle 1.10 compare minor 2 against 10,
	/// so 1.10 is saved. A lower bundle version leaves the stored value alone, and a malformed
	/// version string makes the Version constructor throw.
	/// </summary>
	private void CheckVersionChanges()
	{
		const string LAST_INSTALLED_VERSION_KEY = "LAST_INSTALLED_VERSION";
		
		string lastInstalledVersion = PlayerPrefs.GetString(LAST_INSTALLED_VERSION_KEY);

		if(string.IsNullOrEmpty(lastInstalledVersion) || new Version(lastInstalledVersion) < new Version(BundleInfo.version))
			PlayerPrefs.SetString(LAST_INSTALLED_VERSION_KEY, BundleInfo.version);
	}
	#endregion // Prepare at first frame

	/// <summary>
	/// Level data loads first, then game settings, user settings and special events; the final pass
	/// needs _setSettings from game settings because each level's setId indexes that array.
	/// </summary>
	private void LoadAllData()
	{
		LoadMainLevels();
		LoadGameSettings();
		LoadUserSettings();
		
		LoadSpecialEvents();
		
		UpdateAllLevelDataWithSettings();
	}
	
	#region Player
	public UserData userData
	{
		get
		{
			return this._userData;
		}
	}
	
	/// <summary>
	/// Writes the current player's data through UserData.Save.
	/// </summary>
	public void SaveUserData()
	{
		_userData.Save();
	}

	public string currentPlayerId
	{
		get
		{
			return this._currentPlayerId;
		}
	}
	
	/// <summary>
	/// Skips the PlayerPrefs write when the id is unchanged.
	/// </summary>
	private void ChangeCurrentPlayerId(string playerId)
	{
		if (_currentPlayerId == playerId)
			return;
		
		_currentPlayerId = playerId;
		PlayerPrefs.SetString(DataManager.currentPlayerIdStoreKey, playerId);
	}

	/// <summary>
	/// Re-initialize the UserData if playerId is not equal to stored playerId. It also ingest serverData to userData after this putaway. (Only used in Handshake response)
	/// </summary>
	/// <returns>Current userData</returns>
	public UserData SwitchPlayer(string playerId, ServerData serverData)
	{
		// A null or empty id leaves everything untouched and returns the current UserData.
		if (!string.IsNullOrEmpty(playerId))
		{
			// The outgoing player's data is saved before its UserData is replaced.
			_userData.Save();

			// Updates the stored current id and the device's player history before the new
			// UserData is built.
			SwitchPlayerId(playerId);

			_userData = new UserData(playerId, this);

			_userData.InitInGameItems(_inGameItemSettings);
			// Server data is ingested after item settings are applied, so the new UserData starts
			// from configured items before the server values arrive.
			_userData.IngestServerData(serverData);
			
			// Every cache taken from the previous UserData is re-read here, and InitRoadblocks
			// below does the same for roadblock items, so nothing keeps pointing at the old
			// player's items.
			_inGameItems = _userData.inGameItems;
			_energyItem = GetInGameItem(InGameItemKeys.GetEnergyKey());
			
			_currentLevelSetName = _userData.currentLevelSetName;
			_currentLevelMode = _userData.currentLevelMode;
			_lastUserDataSyncTime = Utils.GetGMTInSeconds();
			
			// we don't want to re-download game settings, when we already download current settings.
			// to prevent this, when the user is switched (when we log out, while playing or we logged back to guest)
			// we must know that we have to download settings again. so we will set this bool to true.
			// this check is in this classes Update function.
			gameSettingsMustUpdate = true;			
			
			InitRoadblocks();
			
			CheckVersionChanges();
			
			// Listeners receive the new id and UserData only after all caches are rebuilt.
			EventManager.UserChanged(playerId, _userData);
		}
		
		return this._userData;
	}
	
	/// <summary>
	/// Keeps a history of played users in the device.
	/// </summary>
	/// <returns><c>true</c>, if player id was switched, <c>false</c> otherwise.</returns>
	/// <param name="playerId">Player identifier.</param>
	private bool SwitchPlayerId(string playerId)
	{
		// An empty id returns false; any other id returns true, and an id equal to the current one
		// writes nothing.
		if (string.IsNullOrEmpty(playerId))
			return false;
			
		if (playerId != _currentPlayerId)
		{
			ChangeCurrentPlayerId(playerId);
			
			// The history is split on commas with empty entries dropped, and an exact string match
			// prevents duplicates; for example stored "a,b" with new "c" becomes "a,b,c", while
			// new "b" leaves it unchanged.
			string playerIds = PlayerPrefs.GetString(DataManager.playerIdsUsedOnDeviceKey);
			if (!string.IsNullOrEmpty(playerIds))
			{
				char[] separator = {','};
				var ids = playerIds.Split(separator, StringSplitOptions.RemoveEmptyEntries);
				bool alreadyExists = false;
				
				for (int i = 0; i < ids.Length; i++)
				{
					if (ids[i] == playerId)
					{
						alreadyExists = true;
						break;
					}
				}
				
				if (!alreadyExists)
				{
					playerIds += "," + playerId;
					PlayerPrefs.SetString(DataManager.playerIdsUsedOnDeviceKey, playerIds);
				}
				
				Debug.Log("User Already Exists:" + alreadyExists);
			}
			else
			{
				// The first entry is stored on its own, without a leading comma.
				PlayerPrefs.SetString(DataManager.playerIdsUsedOnDeviceKey, playerId);
			}
			// Flushes PlayerPrefs to disk so the new id and history survive an unexpected exit.
			PlayerPrefs.Save();
		}
		
		return true;
	}
	
	/// <summary>
	/// Returns the comma-separated history exactly as stored, or an empty string when none exists.
	/// </summary>
	public string GetAllPlayerIds()
	{
		return PlayerPrefs.GetString(DataManager.playerIdsUsedOnDeviceKey);
	}
	
	private void OnUserDataChanged(UserData userData)
	{
		if (_currentPlayerId != _userData.playerId)
		{
			SwitchPlayerId(userData.playerId);
		}
	}
	
	/// <summary>
	/// Segment changes alter how LoadData filters the settings XML, so settings are reloaded on the
	/// next CheckAndUpdateGameData.
	/// </summary>
	private void OnSegmentDataChanged()
	{
		gameSettingsMustUpdate = true;
	}
	
	/// <summary>
	/// Throttles progress sync: with userDataMinSyncTime 300 and the last sync at 1000, a call at
	/// 1301 syncs (300 &lt; 301) while a call at 1300 does not. It reads _basicSettings, so game
	/// settings must have loaded.
	/// </summary>
	public void CheckAndUpdateUserData()
	{
		if (_basicSettings.userDataMinSyncTime < Utils.GetGMTInSeconds() - _lastUserDataSyncTime)
		{
			UpdateUserData();
		}
	}
	
	/// <summary>
	/// The sync time moves forward only when GSManager accepts the request, so a refused attempt is
	/// retried on the next check.
	/// </summary>
	private bool UpdateUserData()
	{
		bool canUpdate = GSManager.Instance.GetGameProgress();
		
		if (canUpdate)
			_lastUserDataSyncTime = Utils.GetGMTInSeconds();
			
		return canUpdate;
	}
	
	/// <summary>
	/// A completed handshake retries special events whose URLs or bundles failed earlier.
	/// </summary>
	private void OnHandShakeCompleted(bool status)
	{
		if (status)
		{
			CheckFailedSpecialEvents();
		}
	}
	
	/// <summary>
	/// The same retry runs when the server becomes available again.
	/// </summary>
	private void OnGSAvailableChanged(bool status)
	{
		if (status)
		{
			CheckFailedSpecialEvents();
		}
	}
	#endregion // - Player

	#region Coin
	/// <summary>
	/// Setting goes through SetHardCoin, so negative values clamp to zero and the change event
	/// fires.
	/// </summary>
	public int hardCoin
	{
		get
		{
			return _userData.hardCoin;
		}
		set
		{
			SetHardCoin(value);
		}
	}

	/// <summary>
	/// Changes the hard coin count.
	/// </summary>
	/// <param name="count"> Cannot be negative. We change the coin count to 0 if count is negative. </param>
	/// <param name="save"> Keeps the value ready to save. </param>
	public void SetHardCoin(int count, bool save = true)
	{
		// Clamping happens before the comparison, so a request of -5 on a zero balance becomes 0,
		// matches the balance, and raises no event.
		count = Mathf.Max(count, 0);

		if(userData.hardCoin != count)
		{			
			_userData.SetHardCoin(count, save);
			// Listeners are told only on a real change, after UserData already holds the new
			// value.
			EventManager.HardCoinCountChanged();
		}
	}
	
	public int softCoin
	{
		get
		{
			return _userData.softCoin;
		}
		set
		{
			SetSoftCoin(value);
		}
	}
	
	/// <summary>
	/// Changes the soft coin count.
	/// </summary>
	/// <param name="count"> Cannot be negative. We change the coin count to 0 if count is negative. </param>
	/// <param name="save"> Keeps the value ready to save. </param>
	public void SetSoftCoin(int count, bool save = true)
	{
		// Same clamping and change-only event as SetHardCoin, for the soft currency.
		count = Mathf.Max(count, 0);
		
		if(userData.softCoin != count)
		{			
			_userData.SetSoftCoin(count, save);
			EventManager.SoftCoinCountChanged();
		}
	}
	#endregion // Coin

	#region Energy
	public InGameItem energyItem
	{
		get
		{
			return _energyItem;
		}
	}
	
	public int defaultEnergySlotCount
	{
		get
		{
			return _defaultEnergySlotCount;
		}
	}

	public int collectedEnergyCount
	{
		get
		{
			return _userData.collectedEnergyCount;
		}
	}

	/// <summary>
	/// Moves gifted energy into the energy item without passing maxAmount. A count of -1 means all
	/// collected energy; any other count is capped by what was collected. For example 5 collected,
	/// maxAmount 5 and current energy 3 gives canUseCount 2, leaves 3 collected, and returns 2.
	/// </summary>
	public int UseCollectedEnergy(int count = -1)
	{
		count = (count == -1 ? _userData.collectedEnergyCount : Mathf.Min(_userData.collectedEnergyCount, count));
		int canUseCount = Mathf.Min(count, _energyItem.settings.maxAmount - _energyItem.count);
		
		if (canUseCount > 0)
		{
			// The delta applied by ChangeInGameItemCount is what gets logged as gained energy.
			int energyFilledCount = ChangeInGameItemCount(_energyItem, energyItem.count + canUseCount);
			_userData.collectedEnergyCount -= canUseCount;
			
			AnalyticsManager.LogEvent("Social:Energy:GiftUsed", canUseCount);

			if(energyFilledCount > 0)
				AnalyticsManager.GainResource(AnalyticsManager.ResourceCurrency.Energy, energyFilledCount, AnalyticsManager.ResourceItemType.Gift, "Friend");
		}

		return canUseCount;
	}
	
	/// <summary>
	/// Only adds to the collected pool; nothing reaches the energy item until UseCollectedEnergy
	/// runs.
	/// </summary>
	public void EnergyReceivedFromFriend(int count)
	{
		_userData.collectedEnergyCount += count;
		EventManager.EnergyReceivedFromFriend(count);
	}
	
	/// <summary>
	/// Charges the start cost that EnergySettings gives for this set and level. A zero cost passes
	/// without touching the item, and too little energy returns false with no change.
	/// </summary>
	public bool GetLevelStartEnergyFromUser(string levelSetName, int level)
	{
		int startEnergyCost = _energySettings.LevelStartEnergyCost(levelSetName, level);
		if(startEnergyCost == 0) {
			return true;
		}
		if (_energyItem.count >= startEnergyCost) {
			ChangeInGameItemCount(_energyItem, _energyItem.count - startEnergyCost);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Same test as GetLevelStartEnergyFromUser, without charging.
	/// </summary>
	public bool UserHasEnoughEnergyForLevel(string levelSetName, int level)
	{
		int startEnergyCost = _energySettings.LevelStartEnergyCost(levelSetName, level);
		
		return startEnergyCost == 0 || _energyItem.count >= startEnergyCost;
	}

	/// <summary>
	/// An empty node list logs and keeps the previous EnergySettings, which is null on the first
	/// load.
	/// </summary>
	private void SetEnergySettigns(XmlNodeList nodeList)
	{
		if (nodeList.Count == 0) {
			Debug.LogError("Energy Settings XML is empty!");
			return;
		}

		_energySettings = new EnergySettings(nodeList);
	}
	
	public EnergySettings energySettings
	{
		get
		{
			return _energySettings;
		}
	}
	#endregion // Energy

	#region InGameItem
	public Dictionary<string, InGameItemSettings> inGameItemSettings
	{
		get
		{
			return _inGameItemSettings;
		}
	}

	/// <summary>
	/// Rebuilds the whole settings dictionary; Dictionary.Add throws on a repeated key, so each
	/// item key must be unique in the XML. An empty list keeps the previous dictionary.
	/// </summary>
	private void SetInGameItemSettings(XmlNodeList itemList)
	{
		if (itemList.Count == 0) {
			Debug.LogError("InGameItem Settings XML is empty!");
			return;
		}
		
		_inGameItemSettings = new Dictionary<string, InGameItemSettings>(itemList.Count);
		for (int i = 0; i < itemList.Count; ++i)
		{
			InGameItemSettings itemSettings = new InGameItemSettings(itemList[i]);
			_inGameItemSettings.Add(itemSettings.key, itemSettings);
		}
		
		// The energy item's maxAmount becomes the default slot count; without an energy entry the
		// previous count stays.
		string key = InGameItemKeys.GetEnergyKey();
		if (_inGameItemSettings.ContainsKey(key))
		{
			_defaultEnergySlotCount = _inGameItemSettings[key].maxAmount;
		}
	}

	/// <summary>
	/// Throws KeyNotFoundException for a name that has no item.
	/// </summary>
	public InGameItem GetInGameItem(string name)
	{
		return _inGameItems[name];
	}

	/// <summary>
	/// Sets an absolute count, clamped to 0..maxAmount (maxAmount 0 or less means no upper cap),
	/// and returns the applied change, 0 when nothing changed. It also starts or stops the
	/// auto-fill clock: with maxAutoFillCount 5, dropping from 5 to 4 with no clock running starts
	/// it now, and rising back to 5 or more resets it to 0.
	/// </summary>
	public int ChangeInGameItemCount(InGameItem item, int count, bool save = true)
	{
		InGameItemSettings settings = item.settings;
		int maxAmount = settings.maxAmount;
		
		if (count < 0)
			count = 0;
			
		if (maxAmount > 0 && count > maxAmount)
			count = maxAmount;
		
		int originalCout = item.count;
		if (originalCout == count)
			return 0;
		
		InGameItemTimeCost timeCost = settings.timeCost;
		long filStartTime = item.fillStartTime;
		
		int maxFillCount = timeCost.maxAutoFillCount;
		if (timeCost.autoFillEnabled && filStartTime == 0 && count < maxFillCount) // We collect
			filStartTime = Utils.GetGMTInSeconds();
		else if (filStartTime > 0f && count >= maxFillCount) // Full charge!
			filStartTime = 0;
		
		_userData.SetInGameItem(item, count, filStartTime, false, save);
		
		// For example an item at 2 set to 7 with maxAmount 5 stores 5 and returns 3.
		return count - originalCout;
	}
	
	/// <summary>
	/// Fills each item without saving and saves UserData once at the end.
	/// </summary>
	public void FillAllInGameItems()
	{
		foreach (InGameItem item in _inGameItems.Values)
		{
			FillInGameItem(item, false);
		}
		
		_userData.Save();
	}
	
	public int FillInGameItem(InGameItem item)
	{
		return FillInGameItem(item, true);
	}
	
	/// <summary>
	/// Credits auto-fill earned since fillStartTime. It returns 0 when auto-fill is off, the count
	/// already meets maxAutoFillCount, the period is zero, or less than one period has passed.
	/// Example: period 600 s, itemCount 1, max 5, count 2, start 1000; at 2900 there are 3 whole
	/// periods, the total reaches 5 and the clock resets. At 2300 there are 2 periods, total 4, and
	/// the new start is 2200.
	/// </summary>
	private int FillInGameItem(InGameItem item, bool save)
	{
		InGameItemTimeCost timeCost = item.settings.timeCost;
		
		int count = item.count;
		int maxFillCount = timeCost.maxAutoFillCount;
		int fillingTime = timeCost.amount;
		
		if (!timeCost.autoFillEnabled || count >= maxFillCount || fillingTime == 0)
			return 0;

		long filStartTime = item.fillStartTime;
		long nowTime = Utils.GetGMTInSeconds();
		long timePassed = nowTime - filStartTime;
		
		if (timePassed < fillingTime) // Not filled enough yet!
			return 0;
		
		int fillCount = timeCost.itemCount;
		// Integer division counts whole periods only; the partial period is dropped here and kept
		// by the start time below.
		int fillCountSinceLastFill = (int)(timePassed / fillingTime) * fillCount;
		
		int totalCount = count + fillCountSinceLastFill;
		long newFillStartTime = 0;
		
		if (totalCount >= maxFillCount)
			totalCount = maxFillCount;
		else
			newFillStartTime = filStartTime + fillingTime * (fillCountSinceLastFill / fillCount);
		
		_userData.SetInGameItem(item, totalCount, newFillStartTime, false, save);
		return totalCount - count; // newly filled count
	}

	/// <summary>
	/// Charges cost.cost coins of the cost's type and adds cost.itemCount through
	/// ChangeInGameItemCount with its default save of true; coins are set with save false just
	/// before it. Returns false with nothing charged when the cost is zero or less or the balance
	/// is short.
	/// </summary>
	public bool PurchaseInGameItem(InGameItem item, bool specialCost)
	{
		InGameItemCost cost = specialCost ? item.settings.specialCost : item.settings.cost;
		int costAmount = cost.cost;
		
		if (costAmount > 0)
		{
			if (cost.coinType == CoinType.Hard)
			{
				if (costAmount <= _userData.hardCoin)
				{
					SetHardCoin(_userData.hardCoin - costAmount, false);
				}
				else
				{
					return false;
				}
			}
			else
			{
				if (costAmount <= _userData.softCoin)
				{
					SetSoftCoin(_userData.softCoin - costAmount, false);
				}
				else
				{
					return false;
				}
			}
			
			ChangeInGameItemCount(item, item.count + cost.itemCount);
			return true;
		}
		
		return false;
	}
	#endregion // InGameItem

	#region Roadblock
	private void InitRoadblocks()
	{
		// Builds one roadblock item per LevelMode value, looked up by key in _inGameItems; a
		// missing key throws.
		Array levelModeValues = System.Enum.GetValues(typeof(LevelMode));
		_roadblockItems = new InGameItem[levelModeValues.Length];
		for(int i = 0; i < levelModeValues.Length; i++) {
			// GetValue returns a boxed enum, hence the cast through int back to LevelMode.
			_roadblockItems[i] = _inGameItems[InGameItemKeys.GetRoadblockKey((LevelMode)(int)levelModeValues.GetValue(i))];
		}
	}
	
	public InGameItem GetRoadblockItem(LevelMode levelMode)
	{
		return _roadblockItems[(int)levelMode];
	}
	
	/// <summary>
	/// GSManager hears about the unlock only when UserData reports it as new, with the id prefixed
	/// by mode; the save runs whenever requested, even if nothing changed.
	/// </summary>
	public bool RoadblockUnlocked(LevelMode levelMode, string roadblockId, string unlockReason, bool save = true)
	{
		bool unlocked = _userData.RoadblockUnlocked(levelMode, roadblockId, false);
		
		if (unlocked)
			GSManager.Instance.RoadBlockUnlocked(Roadblock.GetRoadblockIdWithPrefix(levelMode, roadblockId), unlockReason);
		
		if (save)
			userData.Save();
		
		return unlocked;
	}
	
	public bool IsRoadblockUnlocked(string roadblockId, LevelMode levelMode)
	{
		return _userData.IsRoadblockUnlocked(levelMode, roadblockId);
	}
	
	/// <summary>
	/// Gets the roadblock friend passes.
	/// </summary>
	/// <returns>The roadblock friend passes. Null if not exist any.</returns>
	/// <param name="roadblockId">Roadblock identifier.</param>
	/// <param name="levelMode">Level mode.</param>
	public List<string> GetRoadblockFriendPasses(string roadblockId, LevelMode levelMode)
	{
		return _userData.GetRoadblockFriendPasses(levelMode, roadblockId);
	}
	
	/// <summary>
	/// Full means exactly three friend passes; a null list counts as not full.
	/// </summary>
	public bool IsRoadblockPassFull(string roadblockId, LevelMode levelMode)
	{
		List<string> roadblockPasses = _userData.GetRoadblockFriendPasses(levelMode, roadblockId);
		return roadblockPasses != null && roadblockPasses.Count == 3;
	}
	
	/// <summary>
	/// Splits the prefixed id into id and mode, records the friend's pass, and on the third pass
	/// unlocks the roadblock with reason "PASS". Saving and the event happen only when UserData
	/// accepts the pass.
	/// </summary>
	private void RoadblockPassReceivedFromFriend(string roadblockIdWithPrefix, string friendFacebookId)
	{
		string id;
		LevelMode levelMode;
		Roadblock.GetRoadblockIdAndLevelMode(roadblockIdWithPrefix, out id, out levelMode);
		
		bool userCanUnlockWithPass = _userData.RoadblockPassReceivedFromFriend(levelMode, id, friendFacebookId, false);
		if (userCanUnlockWithPass)
		{
			List<string> roadblockPasses = _userData.GetRoadblockFriendPasses(levelMode, id); // full list
			if (roadblockPasses.Count == 3)  // Unlock with pass
			{
				RoadblockUnlocked(levelMode, id, "PASS", false);
			}
			
			userData.Save();
			EventManager.RoadblockFriendPassReceived(levelMode, id);
		}
	}

	/// <summary>
	/// Only the main set has roadblocks, so other sets and missing data return false. The star
	/// total for the mode is compared with each roadblock's star threshold, and the last roadblock
	/// newly unlocked in array order is recorded as the last unlocked one.
	/// </summary>
	public bool UpdateRoadblocks(string levelSetName, LevelMode levelMode, bool save = true)
	{
		if (levelSetName != Level.mainLevelSetName)
			return false;
			
		if (_roadblockData == null || !_roadblockData.ContainsKey(levelSetName))
			return false;
		
		string newRoadblockId = null;
			
		int totalStarCount = GetLevelStarCount(levelSetName, levelMode);
		bool newUnlocked = false;
		
		foreach (RoadblockData roadblockData in _roadblockData[levelSetName])
		{
			if (!_userData.IsRoadblockUnlocked(levelMode, roadblockData.id) &&
				levelMode == LevelMode.Casual && roadblockData.casualStarCount <= totalStarCount ||
				levelMode == LevelMode.Ninja && roadblockData.ninjaStarCount <= totalStarCount)
			{	
				bool isNew = RoadblockUnlocked(levelMode, roadblockData.id, "LEVEL_STARS", false);
				if (isNew)
				{
					newRoadblockId = roadblockData.id;
					newUnlocked = true;
				}
			}
		}
		
		if (!string.IsNullOrEmpty(newRoadblockId))
		{
			_userData.SetLastUnlockedRoadblock(levelSetName, levelMode, newRoadblockId, false);
		}
		
		// Saves only when something new unlocked and the caller allows saving.
		if (newUnlocked && save)
			userData.Save();
		
		return newUnlocked;
	}
	
	/// <summary>
	/// Null when no roadblock data was loaded or the set has none.
	/// </summary>
	public RoadblockData[] GetRoadblockData(string levelSetName)
	{
		if (_roadblockData == null || !_roadblockData.ContainsKey(levelSetName))
		{
			return null;
		}
		return _roadblockData[levelSetName];
	}

	public RoadblockData GetRoadblockData(string levelSetName, string roadblockId)
	{
		if (_roadblockData == null || !_roadblockData.ContainsKey(levelSetName))
		{
			return null;
		}

		// Linear search; the first matching id wins.
		foreach (RoadblockData roadblockData in _roadblockData[levelSetName])
		{
			if (roadblockData.id == roadblockId)
				return roadblockData;
		}
		
		return null;
	}
	#endregion Roadblock
	#region Progress
	
	public LevelProgressData GetUserLevelProgress(string levelSetName, LevelMode levelMode, int levelNumber)
	{
		return _userData.LevelProgress(levelSetName, levelMode, levelNumber);
	}
	
	public List<LevelProgressData> GetUserLevelsProgress(string levelSetName, LevelMode levelMode)
	{
		return _userData.LevelProgress(levelSetName, levelMode);
	}
	
	public int GetLastFinishedLevel(string levelSetName, LevelMode levelMode)
	{
		return _userData.LastFinishedLevel(levelSetName, levelMode);
	}
	
	/// <summary>
	/// Next level to play, capped at the set size: last finished 12 in a 50-level set gives 13, and
	/// last finished 50 gives 50. An unknown set has size 0, so the result is at most 0 there.
	/// </summary>
	public int GetCurrentLevel(string levelSetName, LevelMode levelMode)
	{
		return Mathf.Min(userData.LastFinishedLevel(levelSetName, levelMode) + 1, GetTotalLevelCount(levelSetName));
	}
	
	public bool IsCurrentLevelJustUnlocked(string levelSetName, LevelMode levelMode) {
		return _userData.IsCurrentLevelJustUnlocked(levelSetName, levelMode);
	}
	public void ClearCurrentLevelJustUnlockFlag(string levelSetName, LevelMode levelMode) {
		_userData.SetIsCurrentLevelJustUnlocked(levelSetName, levelMode, false, true);
	}

	public bool IsLastUnlockedChest(string levelSetName, LevelMode levelMode, int level) {
		return _userData.IsLastUnlockedChest(levelSetName, levelMode, level);
	}
	public void SetLastUnlockedChest(string levelSetName, LevelMode levelMode, int level, bool save = true) {
		_userData.SetLastUnlockedChest(levelSetName, levelMode, level, save);
	}
	
	public int GetTotalLevelCount(string levelSetName)
	{
		return (_levels.ContainsKey(levelSetName))? _levels[levelSetName].Length : 0;
	}
	
	/// <summary>
	/// Sums stars over every progress entry for the mode; null progress gives 0.
	/// </summary>
	public int GetLevelStarCount(string levelSetName, LevelMode levelMode)
	{
		List<LevelProgressData> data = _userData.LevelProgress(levelSetName, levelMode);
		int totalStarCount = 0;
		if(data != null) {
			foreach(LevelProgressData levelProgressData in data)
				totalStarCount += levelProgressData.stars;
		}
		
		return totalStarCount;
	}
	
	public int highestLastFinishedLevelInAllModes(string levelSetName)
	{
		return Mathf.Max(GetLastFinishedLevel(levelSetName, LevelMode.Casual), GetLastFinishedLevel(levelSetName, LevelMode.Ninja));
	}
	
	public int HighestCurrentLevelInAllModes(string levelSetName)
	{
		return Mathf.Max(GetCurrentLevel(levelSetName, LevelMode.Casual), GetCurrentLevel(levelSetName, LevelMode.Ninja));
	}

	/// <summary>
	/// A level counts as finished when it is at or below the last finished level.
	/// </summary>
	public bool IsLevelFinished(string levelSetName, LevelMode levelMode, int level)
	{
		return _userData.LastFinishedLevel(levelSetName, levelMode) >= level;
	}
	
	/// <summary>
	/// On the main set, Ninja opens once casual progress reaches basicSettings.ninjaModeMinLevel;
	/// with a minimum of 20 the last finished casual level must be 20 or more. A special event set
	/// opens when the highest finished main level in either mode reaches the event's minLevel, and
	/// unknown sets are unavailable.
	/// </summary>
	public bool IsLevelModeAvailable(string levelSetName, LevelMode levelMode)
	{ 
		if(levelSetName == Level.mainLevelSetName)
		{
			if(levelMode == LevelMode.Ninja) {
				return _userData.LastFinishedLevel(levelSetName, LevelMode.Casual) >= _basicSettings.ninjaModeMinLevel;
			}
			return true;
		}
		else
		{
			SpecialEventData eventData = GetSpecialEvent(levelSetName);
			if (eventData != null)
			{
				return eventData.minLevel <= highestLastFinishedLevelInAllModes(Level.mainLevelSetName);
			}
			
			return false;
		}
	}
	
	/// <summary>
	/// The per-level fail count grows only before the first completion and is sent to GSManager
	/// with its new value, stored without saving; the session counter grows on every fail.
	/// </summary>
	public void LevelFail(string levelSetName, LevelMode levelMode, int level)
	{
		if(!IsLevelFinished(levelSetName, levelMode, level))
		{
			int failCount = _userData.FailCountBeforeFinishLevel(levelSetName, levelMode, level) + 1;
			_userData.SetFailCountBeforeFinishLevel(levelSetName, levelMode, level, failCount, false);
			GSManager.Instance.LevelFailed(levelSetName, levelMode, level, failCount);
		}
		
		_levelFailCountInThisSession++;
	}
	
	/// <summary>
	/// Applies progress, pre-booster unlocks and roadblocks with save false, then saves once. The
	/// fail count before completion reaches analytics and GSManager only on a first completion;
	/// otherwise -1 is sent. When the server call answers, that level's leaderboard is downloaded.
	/// </summary>
	public void LevelComplete(string levelSetName, LevelMode levelMode, int level, int score, int stars, int softRewards)
	{
		bool newLastFinishedLevel = SetLastFinishedLevel(levelSetName, levelMode, level, false);
		_userData.SetLevelsProgress(levelSetName, levelMode, level, score, stars, false);
		// Pre-boosters unlock against the level just completed, so any whose unlock level is at or
		// below it and still locked are unlocked and reported.
		UnlockPreboosters(level, false);
		UpdateRoadblocks(levelSetName, levelMode, false);
		
		_userData.Save();
		
		if (newLastFinishedLevel)
		{
			AnalyticsManager.LevelFailCountBeforeComplete(levelSetName, levelMode, level, _userData.FailCountBeforeFinishLevel(levelSetName, levelMode, level));
		}
		
		long failCountBeforeComplete = -1;
		if(newLastFinishedLevel)
			failCountBeforeComplete = _userData.FailCountBeforeFinishLevel(levelSetName, levelMode, level);
		
		GSManager.Instance.LevelComplete(levelSetName, levelMode, level, stars, score, softRewards, failCountBeforeComplete,
			(gsResponse) =>
			{
				SocialManager.Instance.DownloadLevelLeaderboard(Level.GetLevelSetId(levelSetName, levelMode), level);
			}
		);
	}
	
	/// <summary>
	/// Rejects empty set names, levels of zero or less, and levels not above the current last
	/// finished one, so replays return false. A new record also sets the just-unlocked flag for the
	/// following level.
	/// </summary>
	private bool SetLastFinishedLevel(string levelSetName, LevelMode levelMode, int level, bool save = true)
	{
		if (string.IsNullOrEmpty(levelSetName) || level <= 0 || _userData.LastFinishedLevel(levelSetName, levelMode) >= level)
			return false;
		
		_userData.SetLastFinishedLevel(levelSetName, levelMode, level, false);

		int currentLevel = GetCurrentLevel(levelSetName, levelMode);
		_userData.SetIsCurrentLevelJustUnlocked(levelSetName, levelMode, true, false);
		
		if (save)
			_userData.Save();
		
		return true;
	}

	public int levelFailCountInThisSession
	{
		get
		{
			return _levelFailCountInThisSession;
		}
	}
	
	/// <summary>
	/// The setter writes through to UserData only when the value actually changes.
	/// </summary>
	public string currentLevelSetName
	{
		get {
			return _currentLevelSetName;
		}
		set {
			if (_currentLevelSetName != value)
			{				
				_userData.currentLevelSetName = _currentLevelSetName = value;
			}
		}
	}
	
	/// <summary>
	/// Same change-only write-through as currentLevelSetName.
	/// </summary>
	public LevelMode currentLevelMode
	{
		get {
			return _currentLevelMode;
		}
		set {
			if (_currentLevelMode != value)
			{				
				_userData.currentLevelMode = _currentLevelMode = value;
			}
		}
	}
	
	public bool isNinjaLevelsTutorialShowed {
		get {
			return _userData.isNinjaLevelsTutorialShowed;
		}
		set {
			_userData.isNinjaLevelsTutorialShowed = value;
		}
	}
	#endregion // Progress

	#region PlayerStatistics
	public bool userDidSpendMoney {
		get {
			return _userData.didSpendMoney;
		}
		set {
			_userData.didSpendMoney = value;
		}
	}
	
	public int bonusMissCountForReminder
	{
		get
		{
			return _userData.bonusMissCountForReminder;
		}
	}
	public void SetBonusMissCountForReminder(int count, bool save)
	{
		userData.SetBonusMissCountForReminder(count, save);
	}
	
	public int bonusTouchReminderStartCountForNewBonuses
	{
		get
		{
			return _userData.bonusTouchReminderStartCountForNewBonuses;
		}
	}
	public void SetBonusTouchReminderStartCountForNewBonuses(int count, bool save)
	{
		userData.SetBonusTouchReminderStartCountForNewBonuses(count, save);
	}
	
	/// <summary>
	/// Reports the booster with its item's firstStartAmount to GSManager; GetInGameItem throws when
	/// the booster has no item.
	/// </summary>
	public void BoosterUnlocked(BoosterType type, bool save = true)
	{
		_userData.BoosterUnlocked(type, save);
		GSManager.Instance.BoosterUnlocked(type.ToString(), GetInGameItem(InGameItemKeys.GetBoosterKey(type)).settings.firstStartAmount);
	}
	
	public bool IsBoosterUnlocked(BoosterType type)
	{
		return _userData.IsBoosterUnlocked(type);
	}
	
	public List<BoosterType> unlockedBoosters {
		get {
			return _userData.unlockedBoosters;
		}
	}
	
	/// <summary>
	/// Same report, with UserData.preBossterPrefix prepended to the type name so the server sees a
	/// pre-booster name distinct from the booster of the same type.
	/// </summary>
	public void PreBoosterUnlocked(BoosterType type, bool save = true)
	{
		_userData.PreBoosterUnlocked(type, save);
		GSManager.Instance.BoosterUnlocked(UserData.preBossterPrefix + type.ToString(), GetInGameItem(InGameItemKeys.GetBoosterKey(type)).settings.firstStartAmount);
	}
	
	public bool IsPreBoosterUnlocked(BoosterType type)
	{
		return _userData.IsPreBoosterUnlocked(type);
	}
	
	public List<BoosterType> unlockedPreBoosters {
		get {
			return _userData.unlockedPreBoosters;
		}
	}
	
	/// <summary>
	/// On a first unlock, the bonus-touch tutorial is reset only while the number of unlocked
	/// bonuses is at most bonusTutorialMaxRestartCountForNewUnlockedBonus; a limit of 0 or less
	/// disables the reset. With a limit of 3 the first three unlocks reset it and the fourth does
	/// not. GSManager is told on every call, new or not.
	/// </summary>
	public void BonusUnlocked(BonusType type, bool save = true)
	{
		bool firstTime = _userData.BonusUnlocked(type, false);
		if(firstTime) {
			// no need to show tutorial if user has too many unlocked bonuses
			int maxRestartCountForNewUnlockedBonus = _basicSettings.bonusTutorialMaxRestartCountForNewUnlockedBonus;
			if(maxRestartCountForNewUnlockedBonus > 0 && _userData.unlockedBonuses.Count <= maxRestartCountForNewUnlockedBonus) {
				ResetTutorial(Tutorial.TUTORIAL_BONUS_TOUCH, false);
			}
		}
		if(save) {
			_userData.Save();
		}
		GSManager.Instance.BonusesUnlocked(type.ToString());
	}
	
	public bool IsBonusUnlocked(BonusType type)
	{
		return _userData.IsBonusUnlocked(type);
	}
	
	public List<BonusType> unlockedBonuses {
		get {
			return _userData.unlockedBonuses;
		}
	}
	
	public bool TutorialCompleted(string tutorialName, bool save = true)
	{
		return _userData.TutorialCompleted(tutorialName, save);
	}
	
	public bool IsTutorialCompleted(string tutorialName)
	{
		return _userData.IsTutorialCompleted(tutorialName);
	}
	
	public void ResetTutorial(string tutorialName, bool save = true)
	{
		_userData.ResetTutorial(tutorialName, save);
	}
	
	public string playerGender {
		get {
			return _userData.playerGender;
		}
	}
	public void SetPlayerGender(string gender, bool save = true)
	{
		_userData.SetPlayerGender(gender, save);
	}
	
	public int BonusUseCount(BonusType bonusType)
	{
		return _userData.BonusUseCount(bonusType);
	}
	
	public void BonusUsed(BonusType bonusType)
	{
		_userData.BonusUsed(bonusType);
	}
	
	public int BoosterUseCount(BoosterType boosterType)
	{
		return _userData.BoosterUseCount(boosterType);
	}
	
	public void BoosterUsed(BoosterType boosterType)
	{
		_userData.BoosterUsed(boosterType);
	}
	
	public void SetStatisticsData(bool save = true)
	{
		_userData.SetStatisticsData(save);
	}
	#endregion // PlayerStatistics

	#region UserSettings

	/// <summary>
	/// Each user-setting setter persists to PlayerPrefs as 1 or 0 and, for sound and music, raises
	/// the status event, only when the value changes.
	/// </summary>
	public bool isSoundEnabled
	{
		get
		{
			return _isSoundEnabled;
		}
		set
		{
			if (_isSoundEnabled != value)
			{
				_isSoundEnabled = value;
				PlayerPrefs.SetInt("SoundEnabled", value ? 1 : 0);

				EventManager.SoundStatusChanged(value);
			}
		}
	}
	
	public bool isMusicEnabled
	{
		get
		{
			return _isMusicEnabled;
		}
		set
		{
			if (_isMusicEnabled != value)
			{
				_isMusicEnabled = value;
				PlayerPrefs.SetInt("MusicEnabled", value ? 1 : 0);

				EventManager.MusicStatusChanged(value);
			}
		}
	}
	
	public bool isReminderNotificationsEnabled
	{
		get
		{
			return _isReminderNotificationsEnabled;
		}
		// Persists on change but raises no event.
		set
		{
			if (_isReminderNotificationsEnabled != value)
			{
				_isReminderNotificationsEnabled = value;
				PlayerPrefs.SetInt("ReminderNotificationsEnabled", value ? 1 : 0);
			}
		}
	}
	
	/// <summary>
	/// A stored value other than 1 reads as false; a missing key reads as true.
	/// </summary>
	private void LoadUserSettings()
	{
		_isSoundEnabled = (PlayerPrefs.HasKey("SoundEnabled") ? PlayerPrefs.GetInt("SoundEnabled") == 1 ? 1 : 0 : 1) == 1;
		_isMusicEnabled = (PlayerPrefs.HasKey("MusicEnabled") ? PlayerPrefs.GetInt("MusicEnabled") == 1 ? 1 : 0 : 1) == 1;
		_isReminderNotificationsEnabled = (PlayerPrefs.HasKey("ReminderNotificationsEnabled") ? PlayerPrefs.GetInt("ReminderNotificationsEnabled") == 1 ? 1 : 0 : 1) == 1;
	}
	#endregion // UserSettings

	#region GameSparks
	/// <summary>
	/// LifeSent adds one energy to the collected pool; RoadBlockSent records a friend's pass for
	/// the prefixed roadblock id in the message. Other message types are ignored here.
	/// </summary>
	private void OnFinishProcessingMessage(ISMessages.Message message)
	{
		if (message.type == ISMessages.MessageType.LifeSent) {
			EnergyReceivedFromFriend(1);
			AnalyticsManager.LogEvent("Social:Energy:GiftReceived", 1);
		}
		else if (message.type == ISMessages.MessageType.RoadBlockSent) {
			RoadblockPassReceivedFromFriend(message.roadBlockId, message.fromFacebookId);
			AnalyticsManager.GainResource(AnalyticsManager.ResourceCurrency.RoadblockPass, 1, AnalyticsManager.ResourceItemType.Gift, "Friend");
		}
	}
	#endregion // GameSparks

	#region Tutorial
	public TutorialData[] tutorialsData
	{
		get
		{
			return _tutorialsData;
		}
	}
	#endregion // Tutorial

	public RewardManager rewardManager
	{
		get
		{
			return _rewardManager;
		}
	}
	
	public StoreOfferManager storeOfferManager
	{
		get
		{
			return _storeOfferManager;
		}
	}

	#region GameData
	/// <summary>
	/// Prefers the persisted downloaded file only when FORCE_TO_USE_LOCAL_GAME_DATA is off and the
	/// recorded download version beats the version built into the bundle; otherwise, or if that
	/// file is missing or fails to parse, it reads the packaged resource. Persisted files are read
	/// with UserDData.GP21(), packaged ones with UserDData.GP22(), and segments, when given, are
	/// applied to the parsed document.
	/// </summary>
	private XmlDocument LoadData(string filename, Dictionary<string,string> segments = null)
	{
		XmlDocument dataDoc = null;
		
		// Matched by substring, so any filename containing the level data name is treated as level
		// data.
		bool isLevelData = filename.Contains(miraTo.Config.levelDataFilename);
		
		// Check in persistance data
		if (miraTo.Config.FORCE_TO_USE_LOCAL_GAME_DATA == false && dataDoc == null)
		{
			// With built-in level version 3 and last downloaded 4 the persisted file is tried;
			// with last downloaded -1 it never is.
			if ((isLevelData && this._lastDownloadedLevelDataVersion > BundleInfo.builtInLevelDataVersion) ||
				(!isLevelData && this._lastDownloadedGameSettingsVersion > BundleInfo.builtInGameSettingsVersion))
			{
				// Decrypt + Load data
				string data = FileUtils.LoadEncryptedFile("Data/" + filename, UserDData.GP21());
				if (data != null)
				{
					dataDoc = CreateXMLDocument(data);
				}
			}
		}

		// Check in application package data
		if (dataDoc == null)
		{
			// Decrypt + Load data
			string data = FileUtils.LoadEncryptedResources("Data/" + filename, UserDData.GP22());
			if (data != null)
			{
				dataDoc = CreateXMLDocument(data);
			}
		}
		
		
		// Check if data found & Segment the data
		if (dataDoc == null)
		{
			// Both sources missing or unparsable gives null, and callers then return early keeping
			// their previous data.
			Debug.LogError("File Corrupted: " + filename);
			return null;
		}
		
		if (segments != null)
		{
			Segmentation.SegmentDocument(dataDoc, segments);
		}
		
		return dataDoc;
	}
	
	/// <summary>
	/// Reloads the main levels and then the settings, reapplying settings to every level set and
	/// raising both change events.
	/// </summary>
	public void UpdateGameData()
	{
		UpdateLevels();
		UpdateGameSettings();
	}
	
	/// <summary>
	/// Rebuilds the main set from the level data file, capped at Config.totalLevel levels, then
	/// refreshes tutorials, roadblocks and main-set level rewards from the same document. It
	/// returns false with no changes when the file fails or has no level elements.
	/// </summary>
	private bool LoadMainLevels()
	{
		XmlDocument xmlDocument = LoadData(miraTo.Config.levelDataFilename);
		
		if (xmlDocument == null)
			return false;
		
		XmlNodeList levels = xmlDocument.GetElementsByTagName("level");
		
		if (levels.Count == 0) {
			// Error!
			Debug.LogError("Main Level Data XML is empty!");
			return false;
		}
		
		XmlNodeList versions = xmlDocument.GetElementsByTagName("version");
		if (versions != null && versions.Count > 0)
		{
			// int.Parse throws when the version text is not a number.
			_levelDataVersion = int.Parse(versions[0].InnerText);
		}
		
		// With 120 level elements and totalLevel 100, the first 100 in document order are kept.
		int levelCount = Mathf.Min(levels.Count, miraTo.Config.totalLevel);
		
		if (_levels == null)
			_levels = new Dictionary<string, LevelData[]>();
		
		LevelData[] levelData = new LevelData[levelCount];
			
		for (int i = 0; i < levelCount; ++i)
		{
			levelData[i] = new LevelData(levels[i].ChildNodes);
		}
		
		_levels[Level.mainLevelSetName] = levelData;
		
		XmlNodeList tutorials = xmlDocument.GetElementsByTagName("tutorialData");
		XmlNodeList roadblocks = xmlDocument.GetElementsByTagName("roadblock");
		XmlNodeList levelRewards = xmlDocument.GetElementsByTagName("levelReward");
		XmlNodeList timedLevelRewards = xmlDocument.GetElementsByTagName("timedLevelReward");
		
		SetTutorials(tutorials);
		SetRoadblocks(Level.mainLevelSetName, roadblocks);
		_rewardManager.SetLevelRewards(Level.mainLevelSetName, levelRewards);
		_rewardManager.SetTimedLevelRewards(Level.mainLevelSetName, timedLevelRewards);

		return true;
	}

	/// <summary>
	/// Entries without a name are dropped; an empty list keeps the previous tutorials.
	/// </summary>
	private void SetTutorials(XmlNodeList tutorials)
	{
		int count = tutorials.Count;
		
		if (count == 0)
		{
			Debug.LogWarning("Tutorial XML is empty!");
			return;
		}
		
		List<TutorialData> tutorialList = new List<TutorialData>();
		for (int i = 0; i < count; ++i)
		{
			TutorialData data = new TutorialData(tutorials[i]);
			if(data != null && data.name != null) {
				tutorialList.Add(data);
			}
		}
		
		_tutorialsData = tutorialList.ToArray();
	}
	
	/// <summary>
	/// Entries without an id are dropped, and the new array replaces the set's previous roadblocks;
	/// an empty list keeps them.
	/// </summary>
	private void SetRoadblocks(string levelSetName, XmlNodeList roadblocks)
	{
		int count = roadblocks.Count;
		
		if (count == 0)
		{
			Debug.LogWarning("Roadblocks XML is empty!");
			return;
		}
		
		List<RoadblockData> roadblockList = new List<RoadblockData>();
		for (int i = 0; i < count; ++i) {
			RoadblockData data = new RoadblockData(roadblocks[i]);
			if(data != null && data.id != null) {
				roadblockList.Add(data);
			}
		}
		
		if(_roadblockData == null)
			_roadblockData = new Dictionary<string, RoadblockData[]>();
		
		_roadblockData[levelSetName] = roadblockList.ToArray();
	}

	private XmlDocument CreateXMLDocument(string xmlText)
	{
		XmlDocument xmlDocument = new XmlDocument ();
		// A null resolver stops the parser from fetching external DTDs or entities referenced by
		// the text.
		xmlDocument.XmlResolver = null;
		
		try
		{
			xmlDocument.LoadXml (xmlText);
		}
		catch (System.Exception ex)
		{
			// Parse errors are logged and become null, letting LoadData fall back to the packaged
			// copy.
			Debug.LogWarning("XML Parse Error: " + ex);
			return null;
		}
		
		return xmlDocument;
	}
	
	/// <summary>
	/// Does nothing before any level set exists; otherwise each set, main and event alike, gets the
	/// current settings applied.
	/// </summary>
	private void UpdateAllLevelDataWithSettings()
	{
		if (_levels == null)
			return;
			
		foreach (string levelSetName in _levels.Keys)
		{
			UpdateLevelDataWithSettings(levelSetName);
		}
	}
	
	/// <summary>
	/// Fills each level's effective preset and mesh settings from its set settings: presetIdRaw -1
	/// means use the set's shapePresetId, and a null raw mesh copies the set's mesh settings,
	/// otherwise the two are merged. setId indexes _setSettings directly, so it must be in range.
	/// </summary>
	private void UpdateLevelDataWithSettings(string levelSetName)
	{
		if (_levels == null || !_levels.ContainsKey(levelSetName))
			return;
		
		foreach (LevelData levelData in _levels[levelSetName])
		{
			LevelShapeData shapeData = levelData.shape;
			SetSettingsData setSettings = _setSettings[levelData.setId];
			
			shapeData.presetId = shapeData.presetIdRaw == -1 ? setSettings.shapePresetId : shapeData.presetIdRaw;
			shapeData.meshSettings = shapeData.meshSettingsRaw == null ? new MeshCreatorSettings(setSettings.meshSettings) : MeshCreatorSettings.Merge(shapeData.meshSettingsRaw, setSettings.meshSettings);
		}
	}
	
	public LevelData[] GetLevels(string levelSetName)
	{
		return _levels.ContainsKey(levelSetName) ? _levels[levelSetName] : null;
	}

	/// <summary>
	/// Level numbers are 1-based, so level 1 maps to index 0, and numbers above the set size return
	/// null.
	/// </summary>
	public LevelData GetLevelData(string levelSetName, int levelNumber)
	{
		if(!_levels.ContainsKey(levelSetName))
			return null;
		
		LevelData[] levelArray = _levels[levelSetName];
		if (levelArray.Length < levelNumber)
			return null;
		
		return levelArray[levelNumber - 1];
	}
	
	public bool HasLevelSet(string levelSetName)
	{
		return _levels.ContainsKey(levelSetName);
	}
	
	/// <summary>
	/// Reloads and reapplies settings to the main set only; special event sets keep their data.
	/// </summary>
	private void UpdateLevels()
	{
		LoadMainLevels();
		UpdateLevelDataWithSettings(Level.mainLevelSetName);
		
		EventManager.LevelDataChanged();
	}

	/// <summary>
	/// Each section is read from the first element with its tag, so every tag listed here must be
	/// present: for a missing one the indexer returns null and the ChildNodes access throws.
	/// Versions come first, and setSettings and shapeSettings are read before
	/// UpdateAllLevelDataWithSettings can use them.
	/// </summary>
	private bool LoadGameSettings()
	{
		XmlDocument xmlDocument = LoadData(miraTo.Config.gameSettingsFilename, _userData.segments);
		
		if (xmlDocument == null)
			return false;
		
		XmlNodeList versions = xmlDocument.GetElementsByTagName("versions")[0].ChildNodes;
		SetSettingsVersions(versions);
		
		XmlNodeList basicSettings = xmlDocument.GetElementsByTagName("basicSettings")[0].ChildNodes;
		SetBasicSettings(basicSettings);
		
		XmlNodeList energySettings = xmlDocument.GetElementsByTagName("energy")[0].ChildNodes;
		SetEnergySettigns(energySettings);
		
		XmlNodeList saveMeSettings = xmlDocument.GetElementsByTagName("saveMe")[0].ChildNodes;
		SetSaveMeSettings(saveMeSettings);
		
		XmlNodeList inGameItemSettings = xmlDocument.GetElementsByTagName("inGameItems")[0].ChildNodes;
		SetInGameItemSettings(inGameItemSettings);
		
		XmlNodeList bossSettings = xmlDocument.GetElementsByTagName("bosses")[0].ChildNodes;
		SetBossSettings(bossSettings);
		
		XmlNode bossBoosterSettings = xmlDocument.GetElementsByTagName("bossBoosters")[0];
		SetBossBooster(bossBoosterSettings);
		
		XmlNodeList coinSettings = xmlDocument.GetElementsByTagName("coins")[0].ChildNodes;
		SetCoinPacks(coinSettings);
		
		XmlNodeList boosterSettings = xmlDocument.GetElementsByTagName("boosters")[0].ChildNodes;
		SetBoosterSettings(boosterSettings);
		
		XmlNodeList preBoosterSettings = xmlDocument.GetElementsByTagName("preBoosters")[0].ChildNodes;
		SetPreBoosterSettings(preBoosterSettings);
		
		XmlNodeList bonusSettings = xmlDocument.GetElementsByTagName("bonuses")[0].ChildNodes;
		SetBonusSettings(bonusSettings);
		
		XmlNodeList cloudSettings = xmlDocument.GetElementsByTagName("cloud")[0].ChildNodes;
		SetCloudSettings(cloudSettings);
		
		XmlNodeList setSettings = xmlDocument.GetElementsByTagName("setSettings")[0].ChildNodes;
		SetLevelSetSettings(setSettings);
		
		XmlNodeList shapeSettings = xmlDocument.GetElementsByTagName("shapeSettings")[0].ChildNodes;
		SetShapeSettings(shapeSettings);

		XmlNodeList rewardList = xmlDocument.GetElementsByTagName("rewards")[0].ChildNodes;
		_rewardManager.SetRewards(rewardList);

		XmlNodeList offerList = xmlDocument.GetElementsByTagName("offers")[0].ChildNodes;
		_storeOfferManager.SetOfferPacks(offerList);

		return true;
	}
	
	/// <summary>
	/// Reloads settings, reapplies them to all level sets, clears the pending-update flag and
	/// announces the change to listeners.
	/// </summary>
	private void UpdateGameSettings()
	{
		LoadGameSettings();
		UpdateAllLevelDataWithSettings();
		
		gameSettingsMustUpdate = false;
		EventManager.GameSettingsChanged();
	}

	#endregion GameData
	
	#region Special Event Methods
	
	/// <summary>
	/// Restores events stored in UserData at startup. Events whose bundle is already cached load
	/// straight away; the others go to failedSpecialEvents for a later URL request. downloadingUrl
	/// and downloadingVersion are set first because the load callbacks find the event by that pair.
	/// </summary>
	private void LoadSpecialEvents()
	{
		List<SpecialEventUserData> list = _userData.specialEvents;
		if (list == null || list.Count == 0)
			return;
			
		foreach (SpecialEventUserData data in list)
		{
			SpecialEventData eventData = new SpecialEventData(data.eventName, null, 0, data.minLevel, data.startTime, data.endTime);
			
			string url = data.url;
			int version = data.version;
			if (!string.IsNullOrEmpty(url) && AssetBundleManager.IsAssetBundleCached(url, version))
			{
				eventData.downloadingUrl = url;
				eventData.downloadingVersion = version;
				AssetBundleManager.DownloadAssetBundle(url, version, OnEventAssetLoaded, OnEventAssetLoadFail);
			}
			else
			{
				failedSpecialEvents.Add(eventData.eventName);
			}
			
			_specialEvents.Add(eventData);
		}
	}
	
	/// <summary>
	/// Found by its downloading pair; the event is moved to its loaded url and version, then its
	/// levels and rewards are built.
	/// </summary>
	private void OnEventAssetLoaded(string url, int version)
	{
		SpecialEventData eventData = GetSpecialEvent(url, version);
		if (eventData != null)
		{
			eventData.downloadingUrl = null;
			eventData.downloadingVersion = 0;
			eventData.url = url;
			eventData.version = version;
			
			InitSpecialEventData(eventData);
		}
	}
	
	/// <summary>
	/// Clears both the downloading and loaded pairs and queues the event for a fresh URL request.
	/// </summary>
	private void OnEventAssetLoadFail(string url, int version)
	{
		SpecialEventData eventData = GetSpecialEvent(url, version);
		if (eventData != null)
		{
			eventData.downloadingUrl = null;
			eventData.downloadingVersion = 0;
			eventData.url = null;
			eventData.version = 0;
			failedSpecialEvents.Add(eventData.eventName);
		}
	}

	/// <summary>
	/// Syncs _specialEvents with UserData's list. Events missing from UserData are disabled;
	/// unknown events are added and asked for with version 0; known events take new times and, when
	/// UserData lists a version that is neither loaded nor downloading, a URL request carrying the
	/// loaded version. SpecialEventsChanged fires only for additions, time changes or version
	/// requests.
	/// </summary>
	private void UpdateSpecialEvents()
	{
		List<SpecialEventUserData> eventDatas = _userData.specialEvents;
		
		if (eventDatas == null || eventDatas.Count == 0)
		{
			// With no events in UserData every known event is disabled, but none are removed from
			// the list.
			foreach (SpecialEventData eventData in _specialEvents)
			{
				eventData.SetEnabled(false);
			}
		}
		else
		{
			bool something_changed = false;
			
			if (_specialEvents != null)
				foreach (SpecialEventData eventData in _specialEvents)
				{
					if (_userData.GetSpecialEvent(eventData.eventName) == null)
					{
						eventData.SetEnabled(false);
					}
				}

			Dictionary<string, int> dict = new Dictionary<string, int>();
			foreach (SpecialEventUserData eventData in eventDatas)
			{
				string eventName = eventData.eventName;
				
				SpecialEventData specialEvent = GetSpecialEvent(eventData.eventName);
				if (specialEvent == null)  // it doesn't exist register it for download!
				{
					// Register event
					specialEvent = new SpecialEventData(eventName, null, 0, eventData.minLevel, eventData.startTime,
					                    eventData.endTime);
					_specialEvents.Add(specialEvent);
					
					// Download event asset bundle
					dict.Add(eventName, 0);
					
					something_changed = true;
				}
				else
				{
					// Update time
					bool timeChanged = specialEvent.startTime != eventData.startTime || specialEvent.endTime != eventData.endTime;
					if (timeChanged)
					{
						specialEvent.UpdateTime(eventData.startTime, eventData.endTime);
						something_changed = true;
					}
					
					// Update url if needed
					if (specialEvent.downloadingVersion != eventData.version && specialEvent.version != eventData.version)
					{
						dict.Add(eventName, specialEvent.version);
						something_changed = true;
					}

					// Mark Event as available!
					specialEvent.SetEnabled(true);
				}
			}
			
			// Download all urls!
			if (dict.Count > 0)
			{
				GSManager.Instance.GetSpecialEventAssetURLs(dict);
			}
			
			if (something_changed)
			{
				EventManager.SpecialEventsChanged();
			}
		}
	}

	/// <summary>
	/// Each returned URL starts a bundle download, and the event is tagged with the downloading
	/// pair so the completion callback can find it again; names not in _specialEvents are ignored.
	/// </summary>
	private void OnSpecialEventURLsLoaded(Dictionary<string, GSManager.GSAssetURL> specialEvents)
	{
		if (specialEvents == null)
			return;
		
		foreach (KeyValuePair<string, GSManager.GSAssetURL> kvp in specialEvents)
		{
			string eventName = kvp.Key;
			GSManager.GSAssetURL data = kvp.Value;
			string url = data.url;
			int version = data.version;
			
			SpecialEventData eventData = GetSpecialEvent(eventName);
			if (eventData != null)
			{
				eventData.downloadingUrl = url;
				eventData.downloadingVersion = version;
				
				AssetBundleManager.DownloadAssetBundle(url, version, OnSpecialEventAssetDownloaded, OnSpecialEventAssetDownloadFail);
			}
		}
	}
	
	/// <summary>
	/// Every event named in the failed request is queued for the next retry.
	/// </summary>
	private void OnSpecialEventURLsLoadFailed(Dictionary<string, GSManager.GSAssetURL> specialEvents)
	{
		if (specialEvents == null)
			return;
			
		foreach (KeyValuePair<string, GSManager.GSAssetURL> kvp in specialEvents)
		{
			failedSpecialEvents.Add(kvp.Key);
		}
	}
	
	/// <summary>
	/// Persists the new url and version in UserData with save true, builds the event's levels and
	/// rewards, then announces the asset change.
	/// </summary>
	private void OnSpecialEventAssetDownloaded(string url, int version)
	{
		SpecialEventData specialEvent = GetSpecialEvent(url, version);
		if (specialEvent != null)
		{
			string eventName = specialEvent.eventName;
			specialEvent.downloadingUrl = null;
			specialEvent.downloadingVersion = 0;
			
			// Update Event
			specialEvent.url = url;
			specialEvent.version = version;
			_userData.SetSpecialEventUrl(eventName, url, version, true);
			
			InitSpecialEventData(specialEvent);
			
			EventManager.SpecialEventAssetChanged(eventName);
		}
	}
	
	/// <summary>
	/// Keeps the last loaded url and version, clears only the downloading pair, and queues the
	/// event for retry.
	/// </summary>
	private void OnSpecialEventAssetDownloadFail(string url, int version)
	{
		SpecialEventData eventData = GetSpecialEvent(url, version);
		if (eventData != null)
		{
			eventData.downloadingUrl = null;
			eventData.downloadingVersion = 0;
			
			failedSpecialEvents.Add(eventData.eventName);
		}
	}

	/// <summary>
	/// Event names awaiting another URL request; it may hold duplicates, which
	/// CheckFailedSpecialEvents collapses through dictionary keys.
	/// </summary>
	private List<string> failedSpecialEvents = new List<string>();
	/// <summary>
	/// Requests fresh URLs, each with version 0, for every queued name that still matches a known
	/// event.
	/// </summary>
	private void CheckFailedSpecialEvents()
	{
		if (failedSpecialEvents.Count == 0)
			return;
		
		Dictionary<string, int> dict = new Dictionary<string, int>();
		foreach (string id in failedSpecialEvents)
		{
			SpecialEventData eventData = GetSpecialEvent(id);
			if (eventData != null)
				dict[eventData.eventName] = 0;
		}
		
		// Clear count to avoid leaking if it fails again while it is loading!
		failedSpecialEvents.Clear();
		
		// Re-download
		GSManager.Instance.GetSpecialEventAssetURLs(dict);
	}
	
	/// <summary>
	/// Builds a level set named after the event from the bundle's level nodes, capped at
	/// Config.totalLevel like the main set, applies set settings, and registers the event's level
	/// and timed rewards. When InitAssets fails, an error is logged and nothing changes.
	/// </summary>
	private void InitSpecialEventData(SpecialEventData specialEvent)
	{
		if (specialEvent == null)
			return;

		string eventName = specialEvent.eventName;
		
		XmlNodeList levels, levelRewards, timedLevelRewards;
		bool initiated = specialEvent.InitAssets(out levels, out levelRewards, out timedLevelRewards);
		if (!initiated)
		{
			Debug.LogError(eventName + " Assets are corrupted!");
			return;
		}
		
		if (_levels == null)
			_levels = new Dictionary<string, LevelData[]>();
		
		int levelCount = Mathf.Min(levels.Count, miraTo.Config.totalLevel);
		LevelData[] levelData = new LevelData[levelCount];
		for (int i = 0; i < levelCount; ++i)
		{
			levelData[i] = new LevelData(levels[i].ChildNodes);
		}
		_levels[eventName] = levelData;
		UpdateLevelDataWithSettings(eventName);
		
		// set reward datas
		_rewardManager.SetLevelRewards(eventName, levelRewards);
		_rewardManager.SetTimedLevelRewards(eventName, timedLevelRewards);
	}
	
	public List<SpecialEventData> specialEvents
	{
		get
		{
			return _specialEvents;
		}
	}

	/// <summary>
	/// Linear search by name; the first match wins and null means not known.
	/// </summary>
	public SpecialEventData GetSpecialEvent(string eventName)
	{
		if (_specialEvents == null) return null;
		
		foreach (SpecialEventData data in _specialEvents)
		{
			if (data.eventName == eventName)
			{
				return data;
			}
		}
		return null;
	}

	/// <summary>
	/// Looks up by the in-flight download pair, so it finds an event only between the start of a
	/// download and its callback.
	/// </summary>
	private SpecialEventData GetSpecialEvent(string downloadUrl, int downloadVersion)
	{
		if (string.IsNullOrEmpty(downloadUrl))
			return null;

		foreach (SpecialEventData data in _specialEvents)
		{
			if (data.downloadingUrl == downloadUrl && data.downloadingVersion == downloadVersion)
			{
				return data;
			}
		}
		return null;
	}
	#endregion // Special Event Methods
		
	#region Versions
	/// <summary>
	/// Only the settings and price children are read and other names are ignored; int.Parse throws
	/// on non-numeric text.
	/// </summary>
	private void SetSettingsVersions(XmlNodeList nodeList)
	{
		if (nodeList.Count == 0)
		{
			Debug.LogError("Version XML is empty!");
			return;
		}
		
		foreach (XmlNode node in nodeList)
		{
			string name = node.Name;
			
			if(name == "settings")
				_settingsVersion = int.Parse(node.InnerText);
			else if (name == "price")
				_priceDataVersion = int.Parse(node.InnerText);
		}
	}

	public int settingsVersion
	{
		get {
			return _settingsVersion;
		}
	}
	
	public int priceDataVersion
	{
		get
		{
			return _priceDataVersion;
		}
	}
	
	public int levelDataVersion
	{
		get
		{
			return _levelDataVersion;
		}
	}
	#endregion // Versions

	#region Basic Settings
	/// <summary>
	/// An empty list logs and keeps the previous BasicGameSettings, which is null on the first
	/// load.
	/// </summary>
	private void SetBasicSettings(XmlNodeList nodeList)
	{
		if (nodeList.Count == 0)
		{
			Debug.LogError("Basic Settings XML is empty!");
			return;
		}
		
		_basicSettings = new BasicGameSettings (nodeList);
	}
	
	public BasicGameSettings basicSettings
	{
		get {
			return _basicSettings;
		}
	}

	/// <summary>
	/// An empty list logs and keeps the previous SaveMeSettings.
	/// </summary>
	private void SetSaveMeSettings(XmlNodeList nodeList)
	{
		if (nodeList.Count == 0)
		{
			Debug.LogError("SaveMe Settings XML is empty!");
			return;
		}
		
		_saveMeSettings = new SaveMeSettings(nodeList);
	}
	
	public SaveMeSettings saveMeSettings
	{
		get {
			return _saveMeSettings;
		}
	}
	#endregion // Basic Settings

	#region Level Set Settings
	/// <summary>
	/// Array index equals document order, which is the setId that each LevelData uses to find its
	/// set settings.
	/// </summary>
	private void SetLevelSetSettings(XmlNodeList levelSetList)
	{
		if (levelSetList.Count == 0)
		{
			Debug.LogError("Set Settings XML is empty!");
			return;
		}
		
		_setSettings = new SetSettingsData[levelSetList.Count];
		for (int i=0; i<levelSetList.Count; i++)
		{
			_setSettings[i] = new SetSettingsData(levelSetList[i].ChildNodes);
		}
	}
	
	public SetSettingsData[] setSettings
	{
		get {
			return _setSettings;
		}
	}
	
	/// <summary>
	/// setId must be a valid index into the set settings array.
	/// </summary>
	public SetSettingsData GetSetSettings(int setId)
	{
		return _setSettings[setId];
	}
	#endregion // Level Set Settings

	#region Shape Settings
	/// <summary>
	/// Presets, decals and borders each replace their array when present. An empty child list logs
	/// and returns at once, so sections after it in the document are not read during this call.
	/// </summary>
	private void SetShapeSettings(XmlNodeList shapeList)
	{
		if (shapeList.Count == 0)
		{
			Debug.LogError("Shape Settings List XML is Empty!");
			return;
		}
		
		foreach (XmlNode node in shapeList)
		{
			string name = node.Name;
			if (name == "presets")
			{
				XmlNodeList presetList = node.ChildNodes;
				if (presetList.Count == 0)
				{
					Debug.LogError("Shape Preset XML is Empty!");
					return;
				}
				
				_shapePresets = new ShapeSettingsData[presetList.Count];
				for (int i = 0; i < presetList.Count; i++)
				{
					_shapePresets[i] = new ShapeSettingsData(presetList[i].ChildNodes);
				}
			}
			else if (name == "decals")
			{
				XmlNodeList decalList = node.ChildNodes;
				if (decalList.Count == 0)
				{
					Debug.LogError("Shape Decal XML is Empty!");
					return;
				}
				
				_shapeDecals = new DecalData[decalList.Count];
				for (int i = 0; i < decalList.Count; i++)
				{
					_shapeDecals[i] = new DecalData(decalList[i].ChildNodes);
				}
			}
			else if (name == "borders")
			{
				XmlNodeList borderList = node.ChildNodes;
				if (borderList.Count == 0)
				{
					Debug.LogError("Shape Border XML is Empty!");
					return;
				}
				
				_shapeBorders = new DecalData[borderList.Count];
				for (int i = 0; i < borderList.Count; i++)
				{
					_shapeBorders[i] = new DecalData(borderList[i].ChildNodes);
				}
			}
		}
	}
	
	public ShapeSettingsData[] shapePresets
	{
		get {
			return _shapePresets;
		}
	}
	
	/// <summary>
	/// Negative ids mean none and return null; other ids must be in range.
	/// </summary>
	public ShapeSettingsData GetShapeSettings(int presetId)
	{
		if (presetId < 0)
			return null;
			
		return _shapePresets[presetId];
	}
	
	public DecalData[] shapeDecals
	{
		get {
			return _shapeDecals;
		}
	}
	
	/// <summary>
	/// Same negative-means-none rule as GetShapeSettings, for decals.
	/// </summary>
	public DecalData GetShapeDecalData(int id)
	{
		if (id < 0)
			return null;
		
		return _shapeDecals[id];
	}
	
	public DecalData[] shapeBorders
	{
		get {
			return _shapeBorders;
		}
	}
	
	/// <summary>
	/// Same negative-means-none rule, for borders.
	/// </summary>
	public DecalData GetShapeBorderData(int id)
	{
		if (id < 0)
			return null;
		
		return _shapeBorders[id];
	}
	#endregion // Shape Settings

	#region Boss Settings
	/// <summary>
	/// Entries that parse to BossType.None are dropped from the boss list.
	/// </summary>
	private void SetBossSettings(XmlNodeList bossList)
	{
		int count = bossList.Count;
		
		if (count == 0)
		{
			Debug.LogError("Boss Settings XML is empty!");
			return;
		}
		
		List<BossData> filteredBosses = new List<BossData>(count);
		
		for (int i = 0; i < count; ++i)
		{
			BossData data = new BossData(bossList[i]);
			if (data.type != BossType.None)
			{
				filteredBosses.Add(data);
			}
		}
		
		_bosses = filteredBosses.ToArray();
	}
	
	/// <summary>
	/// The same node feeds both: its children become per-booster data, and the node itself builds
	/// BossBoosterSettings.
	/// </summary>
	private void SetBossBooster(XmlNode boosterNode)
	{
		XmlNodeList bossBoosterList = boosterNode.ChildNodes;
		if (bossBoosterList.Count == 0)
		{
			Debug.LogError("Boss Booster Settings XML is empty!");
			return;
		}
		
		_bossBoosters = new BossBoosterData[bossBoosterList.Count];
		for (int i=0; i<bossBoosterList.Count; i++)
		{
			_bossBoosters[i] = new BossBoosterData(bossBoosterList[i]);
		}
		_bossBoosterSettings = new BossBoosterSettings(boosterNode);
	}
	
	/// <summary>
	/// Linear search; null when no boss has that type.
	/// </summary>
	public BossData GetBoss(BossType type)
	{
		foreach (BossData data in _bosses)
		{
			if (data.type == type)
				return data;
		}
		return null;
	}
	
	public BossData[] bosses
	{
		get {
			return _bosses;
		}
	}
	#endregion // Boss Settings

	#region Boss Booster Settings
	public BossBoosterData[] bossBoosters
	{
		get {
			return _bossBoosters;
		}
	}
	
	public BossBoosterSettings bossBoosterSettings
	{
		get {
			return _bossBoosterSettings;
		}
	}
	#endregion // Boss Booster Settings

	#region IAP
	/// <summary>
	/// Hard and soft packs are collected into one array in document order, and other children are
	/// ignored. An empty pack list logs and returns before _coinPacks is assigned, keeping the
	/// previous packs.
	/// </summary>
	private void SetCoinPacks(XmlNodeList coinList)
	{
		if (coinList.Count == 0)
		{
			Debug.LogError("Coin Settings XML is Empty");
			return;
		}
		
		List<StoreCoinPack> coinPacks = new List<StoreCoinPack>();
		foreach (XmlNode node in coinList)
		{
			string name = node.Name;
			if (name == "hardCoinPacks")
			{
				XmlNodeList packList = node.ChildNodes;
				if (packList.Count == 0)
				{
					Debug.LogError("Hard Coin XML is Empty");
					return;
				}
				
				for (int i = 0; i < packList.Count; i++)
				{
					coinPacks.Add(new StoreCoinPack(CoinType.Hard, packList[i]));
				}
			}
			else if (name == "softCoinPacks")
			{
				XmlNodeList packList = node.ChildNodes;
				if (packList.Count == 0)
				{
					Debug.LogError("Soft Coin XML is Empty");
					return;
				}
				
				for (int i = 0; i < packList.Count; i++)
				{
					coinPacks.Add(new StoreCoinPack(CoinType.Soft, packList[i]));
				}
			}
		}
		
		_coinPacks = coinPacks.ToArray();
	}
	
	public StoreCoinPack[] coinPacks
	{
		get {
			return _coinPacks;
		}
	}
	
	/// <summary>
	/// An empty id returns null without searching.
	/// </summary>
	public StoreCoinPack GetCoinPack(string packId)
	{
		if (!string.IsNullOrEmpty(packId))
		{
			foreach (StoreCoinPack kit in coinPacks)
			{
				if (kit.id == packId)
					return kit;
			}
		}
		
		return null;
	}
	#endregion // IAP

	#region Booster, PreBooster, Bonus Settings
	/// <summary>
	/// Node names map to BoosterType; names that give None are skipped, and the unlock level is the
	/// first child's text.
	/// </summary>
	private void SetBoosterSettings(XmlNodeList boosterList)
	{
		if (boosterList.Count == 0)
		{
			Debug.LogError("Booster List XML is Empty!");
			return;
		}
		
		_boosterUnlockLevels = new Dictionary<BoosterType, int>(boosterList.Count);
		foreach (XmlNode node in boosterList)
		{
			BoosterType boosterType = Booster.GetType(node.Name);
			if(BoosterType.None != boosterType) {
				XmlNode levelNode = node.FirstChild;
				_boosterUnlockLevels[boosterType] = int.Parse(levelNode.InnerText);
			}
		}
	}
	/// <summary>
	/// Returns -1 before settings load or for a type with no entry.
	/// </summary>
	public int GetBoosterUnlockLevel(BoosterType type)
	{
		if (_boosterUnlockLevels == null || !_boosterUnlockLevels.ContainsKey(type))
			return -1;
		
		return _boosterUnlockLevels[type];
	}
	
	/// <summary>
	/// Same parsing as SetBoosterSettings, into the pre-booster unlock levels.
	/// </summary>
	private void SetPreBoosterSettings(XmlNodeList boosterList)
	{
		if (boosterList.Count == 0)
		{
			Debug.LogError("PreBooster List XML is Empty!");
			return;
		}
		
		_preBoosterUnlockLevels = new Dictionary<BoosterType, int>(boosterList.Count);
		foreach (XmlNode node in boosterList)
		{
			BoosterType boosterType = Booster.GetType(node.Name);
			if(BoosterType.None != boosterType) {
				XmlNode levelNode = node.FirstChild;
				_preBoosterUnlockLevels[boosterType] = int.Parse(levelNode.InnerText);
			}
		}
	}
	public int GetPreBoosterUnlockLevel(BoosterType type)
	{
		if (_preBoosterUnlockLevels == null)
			return -1;
		
		return _preBoosterUnlockLevels[type];
	}
	/// <summary>
	/// Unlocks, through PreBoosterUnlocked so each one is reported to GSManager, every still-locked
	/// pre-booster whose unlock level is at or below the given level; with levels A 5 and B 10 and
	/// level 7, only A unlocks.
	/// </summary>
	private void UnlockPreboosters(int lastFinishedLevel, bool save = true) {
		foreach(KeyValuePair<BoosterType, int> pair in _preBoosterUnlockLevels) {
			if(pair.Value <= lastFinishedLevel && IsPreBoosterUnlocked(pair.Key) == false) {
				PreBoosterUnlocked(pair.Key, save);
			}
		}
	}
	
	/// <summary>
	/// Same parsing as the booster settings, keyed by BonusType.
	/// </summary>
	private void SetBonusSettings(XmlNodeList bonusList)
	{
		if (bonusList.Count == 0)
		{
			Debug.LogError("Bonus List XML is Empty!");
			return;
		}
		
		_bonusUnlockLevels = new Dictionary<BonusType, int>(bonusList.Count);
		foreach (XmlNode node in bonusList)
		{
			BonusType bonusType = Bonus.GetType(node.Name);
			if(BonusType.None != bonusType) {
				XmlNode levelNode = node.FirstChild;
				_bonusUnlockLevels[bonusType] = int.Parse(levelNode.InnerText);
			}
		}
	}
	
	public int GetBonusUnlockLevel(BonusType type)
	{
		if (_bonusUnlockLevels == null)
			return -1;
		
		return _bonusUnlockLevels[type];
	}
	#endregion // Booster, PreBooster, Bonus Settings

	#region Cloud Settigns
	public Cloud.CloudSettings cloudSettings
	{
		get {
			return _cloudSettings;
		}
	}

	/// <summary>
	/// Starts from new CloudSettings, reads speeds, scales and alphas as invariant-culture floats,
	/// then takes timing values from the removeEndOfLevel node's children when its enabled
	/// attribute is "1", or from the top-level list otherwise.
	/// </summary>
	private void SetCloudSettings(XmlNodeList nodeList)
	{
		if (nodeList.Count == 0)
		{
			Debug.LogError("Clound Settings List XML is Empty!");
			return;
		}
		
		XmlNode removeAtEndOfLevelTimeSetting = null;
		bool removeAtEndOfLevelTimeSettingsEnabled = false;
		_cloudSettings = new Cloud.CloudSettings();
		foreach (XmlNode node in nodeList)
		{
			string name = node.Name;
			if (name == "speed") {
				// InvariantCulture keeps the dot as decimal separator on any device locale, so
				// "0.5" is not misread where commas mark decimals.
				_cloudSettings.speed = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			}
			else if (name == "slowDownSpeed") {
				_cloudSettings.slowDownSpeed = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			}
			else if (name == "cloudsBaseScale") {
				_cloudSettings.cloudsBaseScale = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			}
			else if (name == "maxCloudScale") {
				_cloudSettings.maxCloudScale = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			}
			else if (name == "minCloudScale") {
				_cloudSettings.minCloudScale = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			}
			else if (name == "motherCloudAlpha") {
				_cloudSettings.motherCloudAlpha = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			}
			else if (name == "minChildCloudAlpha") {
				_cloudSettings.minChildCloudAlpha = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			}
			else if (name == "maxChildCloudAlpha") {
				_cloudSettings.maxChildCloudAlpha = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			}
			else if (name == "removeEndOfLevel") {
				removeAtEndOfLevelTimeSetting = node;
				// The enabled attribute must exist on this node for the lookup to succeed.
				removeAtEndOfLevelTimeSettingsEnabled = node.Attributes.GetNamedItem("enabled").Value == "1";
			}
		}
		
		if (removeAtEndOfLevelTimeSettingsEnabled) {
			_cloudSettings.removeAtEndOfLevel = true;
			// Passed by ref so the helper writes straight into _cloudSettings.
			SetCloudTimeSettings(removeAtEndOfLevelTimeSetting.ChildNodes, ref _cloudSettings);
		}
		else {
			_cloudSettings.removeAtEndOfLevel = false;
			SetCloudTimeSettings(nodeList, ref _cloudSettings);
		}
	}
	
	/// <summary>
	/// Unknown node names are ignored, which lets the top-level list be passed in with its
	/// non-timing entries.
	/// </summary>
	private void SetCloudTimeSettings(XmlNodeList nodeList, ref Cloud.CloudSettings settings) {
		foreach (XmlNode node in nodeList)
		{
			string name = node.Name;
			if (name == "minAppearTime") {
				settings.minAppearTime = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			}
			else if (name == "maxAppearTime") {
				settings.maxAppearTime = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			}
			else if (name == "minReappearTime") {
				settings.minReappearTime = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			}
			else if (name == "maxReappearTime") {
				settings.maxReappearTime = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			}
			else if (name == "minAfterWindAppearTime") {
				settings.minAfterWindAppearTime = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			}
			else if (name == "maxAfterWindAppearTime") {
				settings.maxAfterWindAppearTime = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			}
		}
	}
	#endregion // Cloud Settings
	
	#region AppUpdate
	
	/// <summary>
	/// Ingest HandShake data.
	/// This data can contain trigger game data updates.
	/// </summary>
	public void IngestHandShakeData(HandShakeData handShakeData)
	{
		// Versions compare through System.Version, so 1.10 ranks above 1.9.
		Version appVersion = new Version(BundleInfo.version);
		
		string minForceVersion = handShakeData.minForceVersion;
		
		// Ask user to update his app!
		if (minForceVersion != null)
		{
			// A required update raises its event and returns early, so no recommendation and no
			// data download starts.
			_appUpdateRequired = new Version(minForceVersion) > appVersion;
			if (_appUpdateRequired)
			{
				EventManager.AppUpdateRequired();
				return;
			}
		}
		
		string minWarnVersion = handShakeData.minWarnVersion;
		if (minWarnVersion != null)
		{
			Version recommenedVersion = new Version(minWarnVersion);
			
			// Recommends once per warn version: app 1.2, warn 1.4 and stored 1.3 prompts and
			// stores 1.4; a later handshake with 1.4 finds the stored 1.4 not below and stays
			// silent.
			if (recommenedVersion > appVersion && (string.IsNullOrEmpty(PlayerPrefs.GetString(DataManager.lastRecommendedAppVersion)) || new Version(PlayerPrefs.GetString(DataManager.lastRecommendedAppVersion)) < recommenedVersion)) // New version detected + not showed before
			{
				_appUpdateRecommended = true;
				PlayerPrefs.SetString(DataManager.lastRecommendedAppVersion, minWarnVersion);
				EventManager.AppUpdateRecommended();
			}
		}
		
		// Try To trigger level data update when we reach to server init states...
		if (downloadingLevelDataVersion == -1)
		{
			// A level data download starts only when idle, when the offered version is above both
			// the loaded version and any version already waiting, and when a URL is given; loaded
			// 7, waiting -1 and offered 8 downloads, while offered 8 with 8 waiting does not.
			if (handShakeData.levelsVersionToUse.HasValue)
			{
				int newLevelDataVersion = (int)handShakeData.levelsVersionToUse.Value;
				if (newLevelDataVersion > _levelDataVersion && newLevelDataVersion > _waitingToPrepairLevelDataVersion)
				{
					string dataUrl = handShakeData.levelsXmlURL;
					if (!string.IsNullOrEmpty(dataUrl))
					{
						// Set before the call so the callbacks log and store this version.
						downloadingLevelDataVersion = newLevelDataVersion;
						DownloadManager.Instance.DownloadFile(dataUrl, "Data/LevelData_Downloaded", OnLevelDataDownloadSuccess, OnLevelDataDownloadFail);
					}
				}
			}
		}

		// Try To trigger game settings update when we reach to server init states...
		if (downloadingGameSettingsVersion == -1)
		{
			// Same rules as the level data download, against the loaded and waiting settings
			// versions.
			if (handShakeData.settingsVersionToUse.HasValue)
			{
				int newGameSettingVersion = (int)handShakeData.settingsVersionToUse.Value;
				if (newGameSettingVersion > _settingsVersion && newGameSettingVersion > _waitingToPrepairGameSettingsVersion)
				{
					string dataUrl = handShakeData.settingsXmlURL;
					if (!string.IsNullOrEmpty(dataUrl))
					{
						downloadingGameSettingsVersion = newGameSettingVersion;
						DownloadManager.Instance.DownloadFile(dataUrl, "Data/GameSettings_Downloaded", OnSettingsDownloadSuccess, OnSettingsDownloadFail);
					}
				}
			}
		}
	}

	#region Download Action
	/// <summary>
	/// Marks the version as waiting, persisting it so a restart still prepares it, and frees the
	/// download slot; the file is prepared later in CheckAndUpdateGameData.
	/// </summary>
	private void OnLevelDataDownloadSuccess(string filename)
	{
		SetWaitingToPrepairLevelDataVersion(downloadingLevelDataVersion);
		
		AnalyticsManager.LogEvent("GameData:LevelData:DownloadCompleted:Ver" + downloadingLevelDataVersion);
		downloadingLevelDataVersion = -1;
		
		EventManager.NewLevelDataReady ();
	}
	
	/// <summary>
	/// A failure only frees the slot, so the next handshake can try again.
	/// </summary>
	private void OnLevelDataDownloadFail(string filename)
	{
		AnalyticsManager.LogError("GameData:LevelData:DownloadFailed:Ver" + downloadingLevelDataVersion);
		downloadingLevelDataVersion = -1;
	}
	
	/// <summary>
	/// Settings counterpart of OnLevelDataDownloadSuccess.
	/// </summary>
	private void OnSettingsDownloadSuccess(string filename)
	{
		SetWaitingToPrepairGameSettingsVersion(downloadingGameSettingsVersion);
		
		AnalyticsManager.LogEvent("GameData:GameSettings:DownloadComplete:Ver" + downloadingGameSettingsVersion);
		downloadingGameSettingsVersion = -1;
		
		EventManager.NewGameSettingsReady ();
	}
	
	private void OnSettingsDownloadFail(string filename)
	{
		AnalyticsManager.LogError("GameData:GameSettings:DownloadFailed:Ver" + downloadingGameSettingsVersion);
		downloadingGameSettingsVersion = -1;
	}
	
	#endregion // Download Action
	
	/// <summary>
	/// Writes PlayerPrefs only on change; -1 clears the pending state.
	/// </summary>
	private void SetWaitingToPrepairLevelDataVersion(int version) {
		if(version == _waitingToPrepairLevelDataVersion)
			return;
		_waitingToPrepairLevelDataVersion = version;
		PlayerPrefs.SetInt(DataManager.waitingToPrepairLevelDataVerKey, version);
	}
	public bool hasNewLevelData {
		get {
			return _waitingToPrepairLevelDataVersion != -1;
		}
	}
	
	private void SetWaitingToPrepairGameSettingsVersion(int version) {
		if(version == _waitingToPrepairGameSettingsVersion)
			return;
		_waitingToPrepairGameSettingsVersion = version;
		PlayerPrefs.SetInt(DataManager.waitingToPrepairGameSettingsVerKey, version);
	}
	public bool hasNewGameSettings {
		get {
			return _waitingToPrepairGameSettingsVersion != -1;
		}
	}
	
	/// <summary>
	/// Read by LoadData to decide whether the persisted file is used, so it must be set before the
	/// data is reloaded.
	/// </summary>
	private void SetLastDownloadedLevelDataVersion(int version) {
		if(version == _lastDownloadedLevelDataVersion)
			return;
		_lastDownloadedLevelDataVersion = version;
		PlayerPrefs.SetInt(DataManager.lastDownloadedLevelDataVerKey, version);
	}
	
	private void SetLastDownloadedGameSettingsVersion(int version) {
		if(version == _lastDownloadedGameSettingsVersion)
			return;
		_lastDownloadedGameSettingsVersion = version;
		PlayerPrefs.SetInt(DataManager.lastDownloadedGameSettingsVerKey, version);
	}

	/// <summary>
	/// Reload game settings from local, for new downloaded game data!
	/// </summary>
	public void CheckAndUpdateGameData()
	{		
		// Pending downloads are prepared first; if settings were reloaded there, the flag is
		// already cleared and the segment reload below is skipped.
		SetNewLevelData();
		SetNewGameSettings();
		
		if (gameSettingsMustUpdate)
		{
			UpdateGameSettings();
		}
	}
	
	/// <summary>
	/// The waiting version is cleared whether preparation worked or not, so a bad download is not
	/// prepared again from disk. On success the last downloaded version is recorded before
	/// reloading, because LoadData checks it to pick the persisted file.
	/// </summary>
	private void SetNewLevelData()
	{
		if (_waitingToPrepairLevelDataVersion == -1)
			return;
		
		bool success = PrepareDownloadedGameData("Data/LevelData_Downloaded", miraTo.Config.levelDataFilename, this._waitingToPrepairLevelDataVersion);
		if (success)
		{
			SetLastDownloadedLevelDataVersion(_waitingToPrepairLevelDataVersion);
			
			UpdateLevels();
		}
		
		SetWaitingToPrepairLevelDataVersion(-1);
	}
	
	/// <summary>
	/// Same flow as SetNewLevelData, for the settings file.
	/// </summary>
	private void SetNewGameSettings()
	{
		if (_waitingToPrepairGameSettingsVersion == -1)
			return;
		
		bool success = PrepareDownloadedGameData("Data/GameSettings_Downloaded", miraTo.Config.gameSettingsFilename, this._waitingToPrepairGameSettingsVersion);
		if (success)
		{
			SetLastDownloadedGameSettingsVersion(_waitingToPrepairGameSettingsVersion);
			UpdateGameSettings();
		}
		
		SetWaitingToPrepairGameSettingsVersion(-1);
	}

	/// <summary>
	/// Decrypts downloaded file, unzips it and re-crypts with store key.
	/// </summary>
	private bool PrepareDownloadedGameData(string path, string originalFilename, int dataVersion)
	{
		// Returns early without touching any temporary file when the download is absent.
		if(!FileUtils.IsFileExists(path)) {			
			return false;
		}
		bool success = true;
		// For a file name F the working files are F.zip and F.xml in the Data folder, and the
		// final encrypted file is F itself.
		string encryptedTempFilePath = FileUtils.GetFullPath(path);
		
		string dataFolderPath = FileUtils.GetFullPath("Data/");
		string zipFilePath = dataFolderPath + originalFilename + ".zip";
		string plainFilePath = dataFolderPath + originalFilename + ".xml";
		string encryptedFilePath = dataFolderPath + originalFilename;
		string analyticsFileName = originalFilename.Contains(miraTo.Config.levelDataFilename) ? "LevelData" : "GameSettings";
		
		// - Decrypt downloaded data with download key to zip file path
		if(System.IO.File.Exists(encryptedTempFilePath)) {
			try {
				// Decrypted with the same UserDData.GP22() value used for packaged resources.
				Crypto.DecryptFile(encryptedTempFilePath, zipFilePath, UserDData.GP22());
			}
			catch(Exception ex) {
				Debug.LogWarning("Decrypt Error: " + ex.Message);
				AnalyticsManager.LogError("GameData:" + analyticsFileName + ":Prepare:DecryptFailed:Ver" + dataVersion + ":" + ex.Message);
				success = false;
			}
		}
		else {
			AnalyticsManager.LogError("GameData:" + analyticsFileName + ":Prepare:DownloadedFileNotFound:Ver" + dataVersion);
			success = false;
		}
		// - Extract downloaded & decrypted data.
		if(success) {
			if (System.IO.File.Exists(zipFilePath))
			{
				try {
					// The archive must contain F.xml for the re-encryption step.
					ZipUtil.Unzip(zipFilePath, dataFolderPath);
				}
				catch(Exception ex) {
					Debug.LogWarning("UnZip Error: " + ex.Message);
					AnalyticsManager.LogError("GameData:" + analyticsFileName + ":Prepare:UnzipFailed:Ver " + dataVersion);
					success = false;
				}
			}
			else {
				AnalyticsManager.LogError("GameData:" + analyticsFileName + ":Prepare:ZipFileNotFound:Ver" + dataVersion);
				success = false;
			}
		}
		if(success) {
			// - Encrypt extracted data with store key
			if (System.IO.File.Exists(plainFilePath))
			{
				try {
					// Re-encrypted with UserDData.GP21(), the value LoadData uses for persisted
					// files.
					Crypto.EncryptFile(plainFilePath, encryptedFilePath, UserDData.GP21());
				}
				catch(Exception ex) {
					Debug.LogWarning("Encrypt Error: " + ex.Message);
					AnalyticsManager.LogError("GameData:" + analyticsFileName + ":Prepare:EncryptFailed:Ver " + dataVersion + ":" + ex.Message);
					success = false;
				}
			}
			else {
				AnalyticsManager.LogError("GameData:" + analyticsFileName + ":Prepare:PlainFileNotFound:Ver" + dataVersion);
				success = false;
			}
		}
		
		if(success == true)
			AnalyticsManager.LogEvent("GameData:" + analyticsFileName + ":PrepareFinished:Ver" + dataVersion);
		
		// temporary files
		System.IO.File.Delete(encryptedTempFilePath); // sifreli cikan
		// All three temporaries are deleted on success and failure alike; File.Delete does nothing
		// for a missing file in an existing folder.
		System.IO.File.Delete(zipFilePath); // sifreli zip
		System.IO.File.Delete(plainFilePath); // acilmis xml
		
		return success;
	}
	
	public bool appUpdateRecommended
	{
		get
		{
			return _appUpdateRecommended;
		}
	}
	
	public bool appUpdateRequried
	{
		get
		{
			return _appUpdateRequired;
		}
	}

	#endregion Versions

	#region Timer
	/// <summary>
	/// Only InGameItemTimer timers are handled; the public FillInGameItem overload saves the
	/// result.
	/// </summary>
	private void OnTimerIsUp(Timer timer)
	{
		if (timer is InGameItemTimer)
		{
			FillInGameItem(((InGameItemTimer)timer).item);
		}
	}
	#endregion Timer

	#region Analytics Getters
	public long gameLaunchCount
	{
		get {
			return _gameLaunchCount;
		}
	}

	public long gameInstallTime
	{
		get {
			return _gameInstallTime;
		}
	}
	#endregion Analytics Getters
	
	#region RemoteNotification
	/// <summary>
	/// Persists as 1 or 0, only when the value changes.
	/// </summary>
	public bool remoteNotificationRegisteredOnce
	{
		get
		{
			return _remoteNotificationRegisteredOnce;
		}
		set
		{
			if (_remoteNotificationRegisteredOnce != value) {
				_remoteNotificationRegisteredOnce = value;
				PlayerPrefs.SetInt(DataManager.remoteNotificationRegisteredOnceKey, _remoteNotificationRegisteredOnce? 1 : 0);
			}
		}
	}
	#endregion // RemoteNotification
	
	#region WelcomeSocialPopup
	/// <summary>
	/// Binds to a natively linked function through the "__Internal" library name that Unity uses
	/// for statically linked iOS plugins.
	/// </summary>
	[DllImport("__Internal")]
	public static extern string LoadFromITunesDocuments (string filename);
	
	/// <summary>
	/// Stored as a string because it is a long; written only when the value changes.
	/// </summary>
	public long welcomeSocialPopupLastShowTime
	{
		get
		{
			return this._welcomeSocialPopupLastShowTime;
		}
		set
		{
			if (_welcomeSocialPopupLastShowTime != value)
			{
				_welcomeSocialPopupLastShowTime = value;
				PlayerPrefs.SetString(DataManager.welcomeSocialPopupLastShowTimeKey, _welcomeSocialPopupLastShowTime.ToString());
			}
		}
	}
	#endregion // WelcomeSocialPopup
}
