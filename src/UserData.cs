/*
 * Keeps the player's save state in two places at once: typed fields and collections for the game
 * to read, and an XmlDocument whose elements mirror them and which Save writes whole to a file
 * named after the player id. The constructor calls Load, which first migrates older layouts in the
 * raw tree and then hands each top-level element to a matching Set* reader; each reader fills its
 * fields and keeps a reference to its element. When no readable file exists, the constructor
 * builds a fresh guest document instead. Every mutator updates a field and its element together
 * and saves only when its save argument is true, so batch callers such as SetServerData pass false
 * and save once at the end. Energy is tied to MainTimer: its refill timer is added, restarted or
 * removed as the count, the maximum and the infinite-energy vGood change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixtefen;
using Ixtefen.Extensions;
using System.Xml;
using GameSparks.Core;

public class UserData {

	/// <summary>
	/// Player id and display name that a new save is created with. While _playerId equals this
	/// value, IngestServerData adopts the server's id and renames the file, and SetPlayerId does
	/// not pass the id to analytics.
	/// </summary>
	public static readonly string guestPlayerName = "guest";
	/// <summary>
	/// Marks server booster names that unlock a pre-booster. SetServerData strips the prefix, so
	/// "Pre_X" unlocks pre-booster X and a plain "X" unlocks booster X.
	/// </summary>
	public static readonly string preBossterPrefix = "Pre_";

	private  DataManager dataManager;
	private MainTimer mainTimer;
	
	/// <summary>
	/// Entry of _inGameItems under the energy key, cached by InitEnergy. It is null until
	/// InitInGameItems or a settings change has run, which is why SetEnergyAsInfinite checks it.
	/// </summary>
	private InGameItem _energyItem;

	private string _userName;
	private string _password;
	private string _playerId;
	private string _displayName;
	private string _facebookId;

	private string _playerGender;
    private string _lastPlayedGameVersion;

	private bool _didRegisterUserName;
	private bool _isTestUser;

	private int _hardCoin;
	private int _softCoin;
	
	/// <summary>
	/// Keyed by InGameItemSettings.key. Items read from the save carry null settings until
	/// UpdateInGameItems attaches the current ones.
	/// </summary>
	private Dictionary<string, InGameItem> _inGameItems;

	private int _collectedEnergyCount;

	private LevelMode _currentLevelMode;
	private string _currentLevelSetName =  Level.mainLevelSetName;
	/// <summary>
	/// Highest finished level per level-set id, which Level.GetLevelSetId builds from set name and
	/// mode. Missing ids read as 0.
	/// </summary>
	private Dictionary<string, int> _lastFinishedLevel = new Dictionary<string, int>();
	private Dictionary<string, bool> _isCurrentLevelJustUnlocked = new Dictionary<string, bool>();
	/// <summary>
	/// Per level-set id, a dense list in which index level-1 holds that level's stars and score.
	/// Gaps below a stored level are filled with zero entries.
	/// </summary>
	private Dictionary<string, List<LevelProgressData>> _levelsProgress = new Dictionary<string, List<LevelProgressData>>();

	private bool _isNinjaLevelsTutorialShowed;

	private bool _didSpendMoney;

	/// <summary>
	/// GMT seconds at which the current energy refill video window began, paired with the count of
	/// videos watched in that window; energyRefillVideoShowCount reads both.
	/// </summary>
	private long _energyRefillVideoTrackTime;
	private int _energyRefillVideoTrackCount;

	private int _bonusMissCountForReminder;
	private int _bonusTouchReminderStartCountForNewBonuses;

	private int _saveMeOfferDismissCountAfterUse;

	/// <summary>
	/// Same pair as the energy video fields, but counted over a fixed 24-hour window by
	/// saveMeRewardVideoLastDayShowCount.
	/// </summary>
	private long _saveMeRewardVideoTrackTime;
	private int _saveMeRewardVideoTrackCount;

	private int _levelRewardPopupHelperButtonShowCount;

	private Dictionary<string, int> _lastUnlockedChest = new Dictionary<string, int>();
	private Dictionary<string, string> _lastUnlockedRoadblock = new Dictionary<string, string>();
	/// <summary>
	/// Up to five most recently played level-set ids, oldest first, stored as one comma-joined
	/// string.
	/// </summary>
	private List<string> _playedLevelSets = new List<string>();

	private List<BoosterType> _unlockedBoosters;
	private List<BoosterType> _unlockedPreBoosters;
	private List<BonusType> _unlockedBonuses;

	private List<string> _completedTutorials;

	/// <summary>
	/// vGood key to count. Keys are written as element names under VGoods, and a positive count
	/// under the infinite-energy key makes hasInfiniteEnergy true.
	/// </summary>
	private Dictionary<string, int> _vGoods;

	/// <summary>
	/// Indexed by (int)LevelMode and sized for two modes. Index 0 pairs with the Casual element in
	/// the XML and index 1 with the Ninja element.
	/// </summary>
	private List<string>[] _unlockedRoadblocks = new List<string>[2];
	private List<string> _collectedRewards;
	/// <summary>
	/// Timed reward states, found by a linear search on id. AddTimedRewardStatus adds each id at
	/// most once.
	/// </summary>
	private List<TimedRewardStatusData> _timedRewardsStatus;

	private List<string> _friendIdsForFriendReward;

	/// <summary>
	/// Per mode index, roadblock id to the ids of friends who sent a pass for it. Each roadblock is
	/// saved as one element whose text is the comma-joined ids.
	/// </summary>
	private Dictionary<string, List<string>>[] _roadblockFriendPasses = new  Dictionary<string, List<string>>[2];

	/// <summary>
	/// Stays null until a Purchases element is loaded or AddDLPurchase runs, so every reader checks
	/// for null first.
	/// </summary>
	private List<DLPurchase> _purchases;

	private List<SpecialEventUserData> _specialEvents;
	private List<SpecialOfferData> _specialOffers;
	/// <summary>
	/// Segment name to value, as last accepted from the server by UpdateSegments.
	/// </summary>
	private Dictionary<string, string> _segments;

	private UserDurableRequestQueue _durableRequestQueue;
	private GSAnalyticsData _gsAnalyticsData;

	/// <summary>
	/// Use counters that reach the XML only when SetStatisticsData(bool) is called; BonusUsed and
	/// BoosterUsed change memory only.
	/// </summary>
	private Dictionary<BonusType, int> _bonusUseCounts = new Dictionary<BonusType, int>();
	private Dictionary<BoosterType, int> _boosterUseCounts = new Dictionary<BoosterType, int>();

	/// <summary>
	/// -1 means no news has been seen. An empty LastSeenNewsId element also loads as -1.
	/// </summary>
	private int _lastSeenNewsId = -1;

	public bool attemptingHandShake;
	public bool handshakeComplete;
	public bool needsToRecoverFromTimeOut;
	
	public bool gettingGameProgress;
	public object currentHardRequest;
	
	/// <summary>
	/// These two maps record, per level-set id, a fail count and the level it belongs to.
	/// FailCountBeforeFinishLevel returns the count only when the stored level matches the level
	/// asked about.
	/// </summary>
	private Dictionary<string, int> _levelNumberForFailCountBeforeFinishLevel = new Dictionary<string, int>();
	private Dictionary<string, int> _failCountBeforeFinishLevel = new Dictionary<string, int>();
	
	/// <summary>
	/// The whole save tree. Every node field below points into it, so new elements must be created
	/// by this document before they are appended.
	/// </summary>
	private XmlDocument xmlDoc;
	private XmlNode rootNode;
	private XmlNode playerNode;
	private XmlNode playerStatusNode;
	private XmlNode resourcesNode;
	private XmlNode inGameItemNode;
	private XmlNode vGoodsNode;
	private XmlNode unlockedBoosterNode;
	private XmlNode unlockedPreBoosterNode;
	private XmlNode unlockedBonusNode;
	private XmlNode completedTutorialNode;
	/// <summary>
	/// Two-element arrays that match _unlockedRoadblocks and _roadblockFriendPasses: index 0 is the
	/// Casual element and index 1 the Ninja element.
	/// </summary>
	private XmlNode[] roadblockFriendPassNode;
	private XmlNode[] unlockedRoadblockNode;
	private XmlNode levelsStatusNode;
	private XmlNode levelsProgressRootNode;
	/// <summary>
	/// Level-set id to its child element under LevelsProgress. PrepareLevelsProgressArrayAndXmlNode
	/// keeps it in step with _levelsProgress.
	/// </summary>
	private Dictionary<string, XmlNode> levelsProgressNodes;
	private XmlNode rewardsNode;
	private XmlNode rewardsCollectedNode;
	private XmlNode rewardsTimedStatusNode;
	private XmlNode rewardsUserSettingsNode;
	private XmlNode purchasesNode;
	private XmlNode specialEventsNode;
	private XmlNode storeSpeicalOfferStatusNode;
	private XmlNode segmentsNode;
	private XmlNode analyticsNode;
	private XmlNode statisticsNode;
	private XmlNode bonusUseCountNode;
	private XmlNode boosterUseCountNode;

	/// <summary>
	/// With a null or empty playerId the constructor returns at once and nothing is set up.
	/// Otherwise it empties MainTimer, creates the collections, subscribes to item and settings
	/// events and tries Load. If loading fails, it builds a guest document with random credentials
	/// and empty section elements, then saves it. The request queue and analytics data are created
	/// after this so they get the final _playerId. CheckVersionChanges runs later, from GSManager.Init,
	/// because it needs the data DataManager loads after this and the server manager.
	/// </summary>
	public UserData (string playerId, DataManager aDataManager) {
		if (string.IsNullOrEmpty(playerId)) {
			return;
		}

		dataManager = aDataManager;
		mainTimer = MainTimer.Instance;
		// Removes every timer from the shared MainTimer before any energy timer for this player
		// can be added by InitEnergy.
		mainTimer.RemoveAll();

		// The collections must exist before Load, because the Set* readers add to them rather than
		// create them.
		_inGameItems = new Dictionary<string, InGameItem>();

		_unlockedBoosters = new List<BoosterType>();
		_unlockedPreBoosters = new List<BoosterType>();
		_unlockedBonuses = new List<BonusType>();

		_completedTutorials = new List<string>();

		_vGoods = new Dictionary<string, int> ();

		_unlockedRoadblocks[0] = new List<string>();
		_unlockedRoadblocks[1] = new List<string>();
		_roadblockFriendPasses[0] = new Dictionary<string, List<string>>();
		_roadblockFriendPasses[1] = new Dictionary<string, List<string>>();
		_collectedRewards = new List<string>();
		_timedRewardsStatus = new List<TimedRewardStatusData>();
		_friendIdsForFriendReward = new List<string>();

		_specialEvents = new List<SpecialEventUserData>();
		_specialOffers = new List<SpecialOfferData>();
		_segments = new Dictionary<string, string>();

		// The player this one replaces (SwitchPlayer) stops listening.
		if (aDataManager.userData != null) {
			EventManager.OnInGameItemChanged -= aDataManager.userData.OnInGameItemChanged;
			EventManager.OnGameSettingsChanged -= aDataManager.userData.OnGameSettingsChanged;
		}
		EventManager.OnInGameItemChanged += OnInGameItemChanged;
		EventManager.OnGameSettingsChanged += OnGameSettingsChanged;

		// Load returns false both when no file exists and when the XML does not parse. The new
		// document is then saved under the guest filename, because SetPlayerId below makes
		// _playerId the guest name.
		bool isSuccess = Load(playerId);
		if (!isSuccess) {
			Debug.Log("User Data Created!");
			xmlDoc = new XmlDocument ();
			rootNode = xmlDoc.CreateNode (XmlNodeType.Element, "UserData", string.Empty);
			xmlDoc.AppendChild (rootNode);
			playerNode = xmlDoc.CreateNode (XmlNodeType.Element, "Player", string.Empty);
			rootNode.AppendChild (playerNode);
			// These setters run with save false while elements are still being built; the single
			// Save at the end writes the complete tree.
			SetPlayerId (guestPlayerName, false);
			SetDisplayName (guestPlayerName, false);
			SetUserName (Utils.RandomUserName(), false);
			SetPassword (Utils.RandomPassword(), false);

			playerStatusNode = xmlDoc.CreateNode (XmlNodeType.Element, "PlayerStatus", string.Empty);
			rootNode.AppendChild (playerStatusNode);

			resourcesNode = xmlDoc.CreateNode (XmlNodeType.Element, "Resources", string.Empty);
			rootNode.AppendChild (resourcesNode);

			inGameItemNode = xmlDoc.CreateNode (XmlNodeType.Element, "InGameItems", string.Empty);
			rootNode.AppendChild (inGameItemNode);

			unlockedBoosterNode = xmlDoc.CreateNode (XmlNodeType.Element, "UnlockedBoosters", string.Empty);
			rootNode.AppendChild (unlockedBoosterNode);

			unlockedPreBoosterNode = xmlDoc.CreateNode (XmlNodeType.Element, "UnlockedPreBoosters", string.Empty);
			rootNode.AppendChild (unlockedPreBoosterNode);

			unlockedBonusNode = xmlDoc.CreateNode (XmlNodeType.Element, "UnlockedBonuses", string.Empty);
			rootNode.AppendChild (unlockedBonusNode);

			// Roadblocks-Unlocked
			XmlNode roadblocksNode = xmlDoc.CreateNode (XmlNodeType.Element, "Roadblocks", string.Empty);
			rootNode.AppendChild (roadblocksNode);
			XmlNode unlockedNode = xmlDoc.CreateNode (XmlNodeType.Element, "Unlocked", string.Empty);
			roadblocksNode.AppendChild (unlockedNode);
			// Element order Casual then Ninja matches the mode indices 0 and 1 that
			// RoadblockUnlocked and RoadblockPassReceivedFromFriend use.
			unlockedRoadblockNode = new XmlNode[2];
			unlockedRoadblockNode[0] = xmlDoc.CreateNode(XmlNodeType.Element, "Casual", string.Empty);
			unlockedNode.AppendChild(unlockedRoadblockNode[0]);
			unlockedRoadblockNode[1] = xmlDoc.CreateNode(XmlNodeType.Element, "Ninja", string.Empty);
			unlockedNode.AppendChild(unlockedRoadblockNode[1]);

			// Roadblocks-FriendPass
			XmlNode friendPassNode = xmlDoc.CreateNode (XmlNodeType.Element, "FriendPass", string.Empty);
			roadblocksNode.AppendChild (friendPassNode);
			roadblockFriendPassNode = new XmlNode[2];
			roadblockFriendPassNode[0] = xmlDoc.CreateNode (XmlNodeType.Element, "Casual", string.Empty);
			friendPassNode.AppendChild (roadblockFriendPassNode[0]);
			roadblockFriendPassNode[1] = xmlDoc.CreateNode (XmlNodeType.Element, "Ninja", string.Empty);
			friendPassNode.AppendChild (roadblockFriendPassNode[1]);
			
			// Tutorials
			completedTutorialNode = xmlDoc.CreateNode (XmlNodeType.Element, "CompletedTutorials", string.Empty);
			rootNode.AppendChild (completedTutorialNode);
			
			
			// LevelStatus
			levelsStatusNode = xmlDoc.CreateNode (XmlNodeType.Element, "LevelsStatus", string.Empty);
			rootNode.AppendChild (levelsStatusNode);

			// LevelProgress
			levelsProgressRootNode = xmlDoc.CreateNode (XmlNodeType.Element, "LevelsProgress", string.Empty);
			rootNode.AppendChild (levelsProgressRootNode);
			// Created here as well, because SetLevelsProgress, which normally creates it, runs
			// only when a LevelsProgress element is loaded.
			levelsProgressNodes = new Dictionary<string, XmlNode>();

			// Segments
			segmentsNode = xmlDoc.CreateNode (XmlNodeType.Element, "Segments", string.Empty);
			rootNode.AppendChild (segmentsNode);

			// Sections not built above (VGoods, Rewards, SpecialEvents, SpecialOffers, Purchases,
			// Analytics, Statistics) are created the first time their writers need them.
			Save();
		}

		// Constructed only after Load or the guest set-up, so they receive the final _playerId.
		// IngestServerData later moves them to the server's id.
		_durableRequestQueue = new UserDurableRequestQueue(_playerId);
		_gsAnalyticsData = new GSAnalyticsData(_playerId);
	}

    ~UserData()
    {
        EventManager.OnInGameItemChanged -= OnInGameItemChanged;
		EventManager.OnGameSettingsChanged -= OnGameSettingsChanged;
    }

    /// <summary>
    /// Runs once per upgrade. When no LastPlayedVersion is stored, or the stored one is older than
    /// BundleInfo.version by System.Version comparison, the current version is recorded. Only for
    /// an existing older version are repairs done first: dataManager updates main-set roadblocks
    /// for both modes, and roadblocks are unlocked up to the last finished level. The file is saved
    /// once if any of these four calls changed something. Example: stored 1.2.0 with bundle 1.3.0
    /// runs the repairs; no stored version skips them and just writes 1.3.0.
    /// </summary>
    public void CheckVersionChanges() {
        if (_lastPlayedGameVersion == null || new Version(_lastPlayedGameVersion) < new Version(BundleInfo.version)) {
			if (_lastPlayedGameVersion != null) {
				bool casualSpecialRoadblockUpdated = dataManager.UpdateRoadblocks(Level.mainLevelSetName, LevelMode.Casual, false);
				bool ninjaSpecialRoadblockUpdated = dataManager.UpdateRoadblocks(Level.mainLevelSetName, LevelMode.Ninja, false);

				bool isCasualRoadblockFixed = FixUnlockedRoadblocksByLastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual);
				bool isNinjaRoadblockFixed = FixUnlockedRoadblocksByLastFinishedLevel(Level.mainLevelSetName, LevelMode.Ninja);

				if (casualSpecialRoadblockUpdated || ninjaSpecialRoadblockUpdated || isCasualRoadblockFixed || isNinjaRoadblockFixed) {
					Save();
				}
			}

            // SetLastPlayedVersion saves by default, so the version bump is written even when no
            // repair changed anything.
            SetLastPlayedVersion(BundleInfo.version);
        }
    }

	/// <summary>
	/// Returns true if any roadblock was newly unlocked. A roadblock counts as passed when
	/// Roadblock.GetRoadblockLevel of its id is at or below the set's last finished level. Each
	/// passed roadblock that is still locked is unlocked through dataManager.RoadblockUnlocked with
	/// source "FIXED_BY_LEVEL" and no save, so the caller saves. Example: last finished level 30,
	/// with roadblocks at levels 20 and 40, unlocks only the one at 20. A null roadblock list
	/// returns false.
	/// </summary>
	private bool FixUnlockedRoadblocksByLastFinishedLevel(string levelSetName, LevelMode levelMode) {
		bool changed = false;

		RoadblockData[] roadblocks = dataManager.GetRoadblockData(levelSetName);

		if (roadblocks != null) {
			int lastFinishedLevelNumber = LastFinishedLevel(levelSetName, levelMode);

			foreach (RoadblockData data in roadblocks) {
				string from = data.id;

				if (!IsRoadblockUnlocked(levelMode, from) && Roadblock.GetRoadblockLevel(from) <= lastFinishedLevelNumber) {
					bool state = dataManager.RoadblockUnlocked(levelMode, from, "FIXED_BY_LEVEL", false);

					if (state) {
						changed = true;
					}
				}
			}
		}

		return changed;
	}

	/// <summary>
	/// Entry point for progress from the server. A guest save adopts the server's player id:
	/// SetPlayerId runs with its default save, which writes the document under the new id's
	/// filename. UserDataIO.RenameFile then moves the guest file to that name, and the request
	/// queue and analytics data switch to the new id. A save owned by a different player id ignores
	/// the data entirely. In both accepted cases, SetServerData does the actual merge.
	/// </summary>
	public void IngestServerData (ServerData serverData) {
		if (_playerId == guestPlayerName) {
			string from = _playerId;
			string to = serverData.playerId;
			SetPlayerId(to);

			UserDataIO.RenameFile(GetFilename(from), GetFilename(to), true);

			if (_durableRequestQueue != null) {
				_durableRequestQueue.ChangePlayerId(to);
			}

			if (_gsAnalyticsData != null) {
				_gsAnalyticsData.ChangePlayerId(to);
			}
		} else {
			// Returning here keeps one account's server data from being merged into another
			// account's save.
			if (_playerId != serverData.playerId) {
				return;
			}
		}

		SetServerData(serverData);
	}

	/// <summary>
	/// Merges every non-null section of serverData with save false, using changed to track whether
	/// anything changed and isChangedLevelStatus to track which level sets need their roadblocks
	/// refreshed. Order matters. Roadblocks and the server's highest completed levels are applied
	/// first. Offers are checked against vGoods only once both are known. The per-set roadblock
	/// update and level events come near the end, followed by one Save and UserDataChanged.
	/// </summary>
	private void SetServerData(ServerData serverData) {
		bool changed = false;

		// Maps level-set id to the highest level completed on the server. It is used twice: first
		// to unlock roadblocks below that level, later to raise _lastFinishedLevel.
		Dictionary<string, long> hcls = serverData.hcls;
		Dictionary<string, bool> isChangedLevelStatus = new Dictionary<string, bool>();
		// Filled on first need with the LevelMode values, since both the roadblock section and the
		// hcls section iterate over the modes.
		Array levelModes = null;

		// Only non-empty server values overwrite the profile fields. The setters skip values that
		// are already equal, but changed is set either way.
		if (!String.IsNullOrEmpty(serverData.playerId)) {
			SetPlayerId(serverData.playerId, false);
			changed = true;
		}

		if (!String.IsNullOrEmpty(serverData.userName)) {
			SetUserName(serverData.userName, false);
			changed = true;
		}

		if (!String.IsNullOrEmpty(serverData.password)) {
			SetPassword(serverData.password, false);
			changed = true;
		}

		// SetFacebookId and SetDisplayName are called with save true, so each of them writes the
		// file at once as well as at the end.
		if (!String.IsNullOrEmpty(serverData.facebookId)) {
			SetFacebookId(serverData.facebookId, true);
			changed = true;
		}

		if (!String.IsNullOrEmpty(serverData.displayName)) {
			SetDisplayName(serverData.displayName, true);
			changed = true;
		}

		// isTestUser, hardCoins, softCoins and didSpendMoney are nullable on ServerData; null
		// means the server sent nothing and the local value stays.
		if (serverData.isTestUser != null) {
			SetTestUser((bool)serverData.isTestUser, false);
			changed = true;
		}

		// The coin value is unboxed as long and then narrowed to int. The change event is raised
		// whether or not the count actually differed.
		if (serverData.hardCoins != null) {
			SetHardCoin((int)((long)serverData.hardCoins), false);

			EventManager.HardCoinCountChanged();
			changed = true;
		}

		if (serverData.softCoins != null) {
			SetSoftCoin((int)((long)serverData.softCoins), false);

			EventManager.SoftCoinCountChanged();
			changed = true;
		}

		if (serverData.didSpendMoney != null) {
			SetDidSpendMoney((bool)serverData.didSpendMoney, false);
			changed = true;
		}

		List<string> boostersUnlocked = serverData.boostersUnlocked;
		if (boostersUnlocked != null) {
			// Length of the prefix, used to cut it off. Example: "Pre_X" gives isPrebooster true
			// and looks up "X". Names that Booster.GetType maps to None are skipped.
			int preChecker = preBossterPrefix.Length;

			foreach (string item in boostersUnlocked) {
				bool isPrebooster = item.StartsWith(preBossterPrefix);

				BoosterType type = Booster.GetType(isPrebooster ? item.Substring(preChecker) : item);

				if (type == BoosterType.None) {
					continue;
				}

				if (!isPrebooster) {
					BoosterUnlocked(type, false);
				} else {
					PreBoosterUnlocked(type, false);
				}
			}

			changed = true;
		}

		List<string> bonusesUnlocked = serverData.bonusesUnlocked;
		if (bonusesUnlocked != null) {
			foreach (string item in bonusesUnlocked) {
				BonusType type = Bonus.GetType(item);

				if (type != BonusType.None) {
					BonusUnlocked(type, false);
				}
			}

			changed = true;
		}

		// Server roadblock names carry a mode prefix from Roadblock.GetRoadblockPrefix. Any name
		// not starting with the Casual prefix is treated as Ninja and has the Ninja prefix length
		// cut off.
		List<string> roadBlocksUnlocked = serverData.roadBlocksUnlocked;
		if (roadBlocksUnlocked != null) {
			if (levelModes == null) {
				levelModes = Enum.GetValues(typeof(LevelMode));
			}

			int min = levelModes.Length;
			// Counts are taken before merging and compared afterwards. A mode whose list grew
			// marks the main level set for that mode as changed, so its roadblocks are refreshed
			// and its level-status event fires.
			int[] prevRoadblockCount = new int[min];

			for (int i = 0; i < min; i++) {
				prevRoadblockCount[i] = _unlockedRoadblocks[i].Count;
			}

			string casualPrefix = Roadblock.GetRoadblockPrefix(LevelMode.Casual);
			string ninjaPrefix = Roadblock.GetRoadblockPrefix(LevelMode.Ninja);

			foreach (string roadblock in roadBlocksUnlocked) {
				LevelMode levelMode = (roadblock.StartsWith(casualPrefix)) ? LevelMode.Casual : LevelMode.Ninja;
				string roadblockId = (levelMode == LevelMode.Casual) ? roadblock.Substring(casualPrefix.Length) : roadblock.Substring(ninjaPrefix.Length);

				RoadblockUnlocked(levelMode, roadblockId, false);
			}

			// index follows the order Enum.GetValues returns, which is the order of the underlying
			// values. That is the same (int)levelMode indexing RoadblockUnlocked uses.
			int index = 0;
			foreach (LevelMode levelMode in levelModes) {
				if (_unlockedRoadblocks[index].Count > prevRoadblockCount[index]) {
					isChangedLevelStatus[Level.GetLevelSetId(Level.mainLevelSetName, levelMode)] = true;
				}

				index++;
			}

			changed = true;
		}

		// For each mode's main set, when the server's highest completed level is above the local
		// last finished level, each roadblock in Roadblock.unlockLevels whose level is strictly
		// below the server value is unlocked. Example: server 25, local 10, unlock levels 10 and
		// 30 unlocks only the roadblock at 10. This runs before _lastFinishedLevel is raised
		// further down, so the comparison still sees the old local value.
		if (hcls != null) {
			if (levelModes == null) {
				levelModes = Enum.GetValues(typeof(LevelMode));
			}

			foreach (LevelMode levelMode in levelModes) {
				string levelSetId = Level.GetLevelSetId(Level.mainLevelSetName, levelMode);

				if (hcls.ContainsKey(levelSetId)) {
					int highestCompletedLevelNumberOnServer = (int)hcls[levelSetId];
					int lastFinishedLevelNumber = LastFinishedLevel(levelSetId);

					if (highestCompletedLevelNumberOnServer > lastFinishedLevelNumber) {
						foreach (KeyValuePair<string, int> unlockLevel in Roadblock.unlockLevels) {
							if (highestCompletedLevelNumberOnServer > unlockLevel.Value) {
								RoadblockUnlocked(levelMode, unlockLevel.Key, false);
							}
						}
					}
				}
			}
		}

		// A vGoods key that names an in-game item changes that item's count through dataManager.
		// Any other key is stored as a vGood, and only keys whose count actually changed are
		// collected in vGoodsChanges for the VGoodsChanged event.
		List<string> vGoodsChanges = null;
		Dictionary<string, int> vGoodsData = serverData.vGoods;
		if(vGoodsData!=null){
			vGoodsChanges = new List<string>();

			foreach(KeyValuePair<string,int> item in vGoodsData){
				string key = item.Key;
				int count = item.Value;
				
				if(_inGameItems.ContainsKey(key)){
					dataManager.ChangeInGameItemCount(_inGameItems[key], count, false);
				} else {
					bool changeState = SetVGood(key, count, false);
					
					if (changeState) {
						// When the infinite-energy vGood changes, energy is filled to its maximum
						// and its refill timer is removed.
						if (key == Energy.INFINITE_ENERGY_KEY) {
							SetEnergyAsInfinite(false);
						}

                        vGoodsChanges.Add(key);
					}
				}
			}
			
			changed = true;
		}

		// Only raises _lastFinishedLevel: a server value at or below the local one is skipped, so
		// finished progress never goes backwards. Example: local 12 with server 15 stores 15 and
		// marks the set as changed; server 9 does nothing.
		if (hcls != null) {
			string casualLevelSetId = Level.GetLevelSetId(Level.mainLevelSetName, LevelMode.Casual);

			foreach (KeyValuePair<string, long> hcl in hcls) {
				string key = hcl.Key;
				int num = (int)hcl.Value;

				if (_lastFinishedLevel.ContainsKey(key)) {
					if (num <= _lastFinishedLevel[key]) {
						continue;
					}
				}
				
				// Example: with ninjaModeMinLevel 20, a Casual main-set server value of 21 marks
				// the Ninja tutorial as shown; a value of 20 does not.
				if (key == casualLevelSetId && num > dataManager.basicSettings.ninjaModeMinLevel) {
					if (!_isNinjaLevelsTutorialShowed) {
						SetIsNinjaLevelsTutorialShowed(true, false);
					}
				}
				
				SetLastFinishedLevel(key, num, false);
				isChangedLevelStatus[key] = true;
				changed = true;
			}
		}

		// Per level set, a map from keys to GSData that holds ST and SC values. The text after a
		// key's first character is the level number. Null entries are skipped, and every non-null
		// set is marked as changed even if no value differed.
		Dictionary<string, IDictionary<string, object>> levelProgress = serverData.levelProgress;
		
		if (levelProgress != null) {
			foreach (KeyValuePair<string, IDictionary<string, object>> item in levelProgress) {
				IDictionary<string, object> progress = item.Value;
				if (progress == null) {
					continue;
				}

				string key = item.Key;

				UpdateLevelStatus(key, progress, false);
				isChangedLevelStatus[key] = true;
				changed = true;
			}
		}

		// Gifts set to true are collected rewards. RewardManager.GetRewardPrefixAndParamater
		// splits the id; a task number of 0 stores the reward under its prefix alone, any other
		// number under the full id. CollectReward is silenced here, and one UserRewardsChanged
		// follows only if at least one reward was new.
		Dictionary<string, bool> gifts = serverData.gifts;
		if (gifts != null) {
			bool isChanged = false;

			foreach (KeyValuePair<string, bool> item in gifts) {
				if (item.Value) {
					string rewardPrefix;
					int taskNumber;

					string rewardId = item.Key;

					RewardManager.GetRewardPrefixAndParamater(rewardId, out rewardPrefix, out taskNumber);
					
					bool status = CollectReward((taskNumber == 0)?rewardPrefix:rewardId, true, false);

					if (status) {
						isChanged = true;
					}
				}
			}

			if (isChanged) {
				EventManager.UserRewardsChanged();
				changed = true;
			}
		}

		// For a known reward, the earlier start time and the status with the higher enum value are
		// kept, unless the reward is already Collected locally. An unknown id is added with the
		// server's endTS as its start time. Example: local start 1000, server end 900 and a higher
		// server status give start 900 and the server's status.
		Dictionary<string, ServerData.TimedGift> timeGifts = serverData.timedGifts;
		if (timeGifts != null) {
			bool isChanged = false;

			foreach (KeyValuePair<string, ServerData.TimedGift> item in timeGifts) {
				string rewardId = item.Key;

				if (!string.IsNullOrEmpty(rewardId)) {
					ServerData.TimedGift timeGift = item.Value;
					long endTime = timeGift.endTS;
					TimedRewardStatusData.TimedRewardStatus status = TimedRewardStatusData.GetRewardStatus(timeGift.status);
					TimedRewardStatusData data = GetTimedRewardStatus(rewardId);

					if (data != null) {
						if (data.status != TimedRewardStatusData.TimedRewardStatus.Collected) {
							long startTime = data.startTime;

							long minStartTime = (startTime < endTime) ? startTime : endTime;
							TimedRewardStatusData.TimedRewardStatus maxStatus = ((int)status > (int)data.status) ? status : data.status;

							bool changeState = ChangeTimedRewardStatus(rewardId, maxStatus, minStartTime, false);

							if (changeState) {
								isChanged = true;
							}
						}
					} else {
						AddTimedRewardStatus(rewardId, status, endTime, false);
						isChanged = true;
					}
				}
			}

			if (isChanged) {
				changed = true;
			}

		}
		
		// After either gift section, every collected reward that RewardManager knows as a timed
		// level reward is forced to a Collected timed status.
		if (gifts != null || timeGifts != null) {
			bool isChanged = UpdateTimedRewardStatus(false);
			
			if (isChanged) {
				changed = true;
			}
		}

		// Special events are replaced as a whole only when something differs, and
		// SpecialEventsUserDataUpdated fires only in that case.
		Dictionary<string, ServerData.miraToEvent> specialEvents = serverData.specialEvents;
		if (specialEvents != null) {
			bool isChanged = UpdateSpecialEvents(specialEvents, false);
			
			if (isChanged) {
				EventManager.SpecialEventsUserDataUpdated();
				
				changed = true;
			}
		}

		// Each server offer gets a status from its end time against the current GMT seconds. No
		// end time (0 or null) gives NotSetted, an end at or before now gives Expired, and
		// anything later gives Running. Example: now 1000 with endTS 1500 is Running; endTS 1000
		// is Expired.
		bool isSpecialOfferChangedFromServer = false;
		Dictionary<string, ServerData.SpecialOffer> specialOffers = serverData.specialOffers;
		if (specialOffers != null) {
			long gmt = Utils.GetGMTInSeconds();
			
			foreach (KeyValuePair<string, ServerData.SpecialOffer> item in specialOffers) {
				string id = item.Key;

				if (!string.IsNullOrEmpty(id)) {
					SpecialOfferData specialOfferStatus = GetSpecialOfferStatus(id);
					ServerData.SpecialOffer data = item.Value;

					long tempOfferNumber = data.offerId;
					long tempEndTime = (data.endTS != null) ? (long)data.endTS : 0;

					SpecialOfferData.SpecialOfferStatus tempStatus;

					if (tempEndTime <= 0) {
						tempStatus = SpecialOfferData.SpecialOfferStatus.NotSetted;
					} else if (tempEndTime <= gmt) {
						tempStatus = SpecialOfferData.SpecialOfferStatus.Expired;
					} else {
						tempStatus = SpecialOfferData.SpecialOfferStatus.Running;
					}

					// An existing offer is replaced outright when the server's offer number is
					// higher and the local offer is not Running. Otherwise, if the server sends a
					// different positive end time and the local offer is neither Bought nor
					// Expired, it takes that end time. Its status becomes Expired if the end has
					// passed, else Running if either side is Running, else stays as it was.
					// Unknown ids are added as sent.
					if (specialOfferStatus != null) {
						SpecialOfferData.SpecialOfferStatus oldStatus = specialOfferStatus.status;

						if (specialOfferStatus.number < tempOfferNumber && oldStatus != SpecialOfferData.SpecialOfferStatus.Running) {
							bool changeState = ChangeSpecialOfferStatus(id, tempOfferNumber, tempStatus, data.duration, tempEndTime, false);

							if (changeState) {
								isSpecialOfferChangedFromServer = true;
							}
						} else if (tempEndTime > 0 && specialOfferStatus.endTime != tempEndTime && oldStatus != SpecialOfferData.SpecialOfferStatus.Bought && oldStatus != SpecialOfferData.SpecialOfferStatus.Expired) {
							SpecialOfferData.SpecialOfferStatus _tmpStatus = oldStatus;

							if (tempStatus == SpecialOfferData.SpecialOfferStatus.Expired) {
								_tmpStatus = SpecialOfferData.SpecialOfferStatus.Expired;
							} else if (oldStatus == SpecialOfferData.SpecialOfferStatus.Running || tempStatus == SpecialOfferData.SpecialOfferStatus.Running) {
								_tmpStatus = SpecialOfferData.SpecialOfferStatus.Running;
							}

							bool changeState = ChangeSpecialOfferStatus(id, tempOfferNumber, _tmpStatus, data.duration, tempEndTime, false);

							if (changeState) {
								isSpecialOfferChangedFromServer = true;
							}
						}
					} else {
						AddSpecialOfferStatus(id, tempOfferNumber, tempStatus, data.duration, tempEndTime, false);

						isSpecialOfferChangedFromServer = true;
					}
				}
			}
		}

		// When offers or vGoods changed, each offer whose id matches a vGood with a positive count
		// is marked Bought. Owning the good and having its offer still open then cannot both hold.
		// Events fire for the offers and for the changed vGood keys, and changed is set even if this
		// pass changed nothing more.
		if (isSpecialOfferChangedFromServer || (vGoodsChanges != null && vGoodsChanges.Count > 0)) {
			if (_vGoods != null && _vGoods.Count > 0 && _specialOffers != null && _specialOffers.Count > 0) {
				foreach (KeyValuePair<string, int> vGood in _vGoods) {
					if (vGood.Value <= 0) {
						continue;
					}

					SpecialOfferData specialOffer = _specialOffers.Find(x => { return x.id == vGood.Key; });
					if (specialOffer != null && specialOffer.status != SpecialOfferData.SpecialOfferStatus.Bought) {
						bool changeState = ChangeSpecialOfferStatus(specialOffer.id, SpecialOfferData.SpecialOfferStatus.Bought, false);
						if (changeState) {
							isSpecialOfferChangedFromServer = true;
						}
					}
				}
			}

			if (isSpecialOfferChangedFromServer) {
				EventManager.SpecialOffersChanged();
			}

			if (vGoodsChanges != null && vGoodsChanges.Count > 0) {
				EventManager.VGoodsChanged(vGoodsChanges.ToArray());
			}

			changed = true;
		}

		// Segments are replaced as a whole only when IsSegmentDataChanged finds a difference; that
		// check also logs each added and removed pair.
		if (serverData.segments != null) {
			bool isSegmentsChanged = UpdateSegments(serverData.segments, false);
			
			if (isSegmentsChanged) {
				EventManager.UserSegmentChanged();

				changed = true;
			}
		}

		// For each level set marked as changed, Level.GetLevelSetNameAndMode splits the id back
		// into set name and mode, and ids it cannot split are skipped. Roadblocks are refreshed
		// through dataManager and a per-set event is raised. One AnyOfUserLevelStatusChanged then
		// covers them all.
		bool isLevelStatusChanged = false;
		foreach (KeyValuePair<string, bool> item in isChangedLevelStatus) {
			if (item.Value == true) {
				string levelSetName;
				LevelMode levelMode;

				if (Level.GetLevelSetNameAndMode(item.Key, out levelSetName, out levelMode)) {
					dataManager.UpdateRoadblocks(levelSetName, levelMode, false);
					EventManager.UserLevelStatusChanged(levelSetName, levelMode, this);

					isLevelStatusChanged = true;
				}
			}
		}

		if (isLevelStatusChanged) {
			EventManager.AnyOfUserLevelStatusChanged();
		}

		if (changed) {
			Save();
		}

		if (changed) {
			EventManager.UserDataChanged(this);
		}
	}
	
	/// <summary>
	/// Parses one level set's GSData entries and stores each through IngestLevelProgress; entries
	/// missing ST or SC are skipped. The level number is the key text after its first character,
	/// read with int.Parse. Server values replace the stored ones for every level sent.
	/// </summary>
	private void UpdateLevelStatus(string levelSetId, IDictionary<string, object> progress, bool save = true) {
		if (string.IsNullOrEmpty(levelSetId) || progress == null) {
			return;
		}

		// Must run first, because IngestLevelProgress indexes both dictionaries by levelSetId
		// without checking.
		PrepareLevelsProgressArrayAndXmlNode(levelSetId);

		foreach (KeyValuePair<string, object> item in progress) {
			// The cast requires each value to be GSData; any other type throws
			// InvalidCastException.
			GSData data = (GSData)item.Value;

			long? maxStars = data.GetNumber("ST");
			long? score = data.GetNumber("SC");
			
			if (maxStars == null || score == null) {
				continue;
			}

			IngestLevelProgress(levelSetId, int.Parse(item.Key.Substring(1)), (int)((long)score), (int)((long)maxStars), false);
		}

		if (save) {
			Save();
		}
	}

	/// <summary>
	/// Returns true if any timed status was added or changed. Changes go through
	/// dataManager.rewardManager with save false, and only rewards it finds as timed level rewards
	/// are touched. The caller saves when true comes back.
	/// </summary>
	private bool UpdateTimedRewardStatus(bool save = true) {
		bool changed = false;

		RewardManager rewardManager = dataManager.rewardManager;

		foreach (string rewardId in collectedRewards) {
			RewardData data = rewardManager.FindRawTimedLevelRewardData(rewardId);

			if (data != null) {
				TimedRewardStatusData statusData = GetTimedRewardStatus(rewardId);
				if (statusData != null) {
					if (statusData.status != TimedRewardStatusData.TimedRewardStatus.Collected) {
						rewardManager.ChangeTimedRewardStatus(rewardId, TimedRewardStatusData.TimedRewardStatus.Collected, false);
						changed = true;
					}
				} else {
					rewardManager.AddTimedRewardStatus(rewardId, TimedRewardStatusData.TimedRewardStatus.Collected, 0, false);
					changed = true;
				}
			}
		}

		if (changed && save) {
			Save();
		}

		return changed;
	}

	/// <summary>
	/// Must run before energy is used. It attaches settings to every item, creates items missing
	/// from the save with their firstStartAmount, and then caches and configures the energy item.
	/// InitEnergy indexes _inGameItems directly, so the energy key and the extra-energy-slot key
	/// must be present in the settings.
	/// </summary>
	public void InitInGameItems(Dictionary<string, InGameItemSettings> inGameItemSettings) {
		UpdateInGameItems(inGameItemSettings);
		InitEnergy();
	}
	
	/// <summary>
	/// Existing items receive the new settings. Keys found only in the settings are added both to
	/// the dictionary and to the XML, with count firstStartAmount and fill start 0. Saved items
	/// whose key has no setting keep their current settings.
	/// </summary>
	private void UpdateInGameItems(Dictionary<string, InGameItemSettings> inGameItemSettings) {
		foreach (InGameItemSettings setting in inGameItemSettings.Values) {
			string key = setting.key;
			
			if (_inGameItems.ContainsKey(key)) {
				InGameItem item = _inGameItems[key];
				item._SetSettings(setting);
			} else {
				AddInGameItems(key, new InGameItem(setting.firstStartAmount, 0, setting));
			}
		}
	}

	/// <summary>
	/// With infinite energy, the slot count and timer are left as they are. Otherwise the maximum
	/// is recomputed from the extra slot item, and the refill timer is brought in line with the
	/// count.
	/// </summary>
	private void InitEnergy() {
		_energyItem = _inGameItems[InGameItemKeys.GetEnergyKey()];

		if (!hasInfiniteEnergy) {
			int tempExtraCount = _inGameItems[InGameItemKeys.GetExtraEnergySlotKey()].count;
			UpdateEnergyExtraSlotCount(tempExtraCount, true);

			UpdateEnergyTimer();
		}
	}

	/// <summary>
	/// The timer is keyed by the energy settings key. Below maxAmount a timer must exist: it is
	/// added if absent; otherwise its end time is reset to fillStartTime plus timeCost.amount and
	/// it is restarted if neither running nor finished. At or above maxAmount the timer is removed.
	/// Example: fillStartTime 1000 and timeCost 300 give an end time of 1300.
	/// </summary>
	private void UpdateEnergyTimer() {
		InGameItemSettings energySettings = _energyItem.settings;
		string timerName = energySettings.key;

		InGameItemTimer timer = (InGameItemTimer)mainTimer.GetTimer(timerName);

		if (_energyItem.count < energySettings.maxAmount) {
			if (timer == null) {
				mainTimer.Add(new InGameItemTimer(timerName, _energyItem));
			} else {
				timer.SetEndTime(_energyItem.fillStartTime + energySettings.timeCost.amount);
				if (!timer.isRunning && !timer.isTimeUp) {
					timer.StartTimer();
				}
			}
		} else {
			if (timer != null) {
				mainTimer.Remove(timer);
			}
		}
	}

	/// <summary>
	/// Fills energy to settings.maxAmount with fill start 0, silencing the item's change event, and
	/// removes the refill timer. It does nothing before InitEnergy has cached _energyItem.
	/// </summary>
	private void SetEnergyAsInfinite(bool save) {
		if (_energyItem == null) {
			return;
		}

		InGameItemSettings settings = _energyItem.settings;

		SetInGameItem(_energyItem, settings.maxAmount, 0, true, save);
		
		InGameItemTimer energyTimer = (InGameItemTimer)mainTimer.GetTimer(settings.key);

		if (energyTimer != null) {
			mainTimer.Remove(energyTimer);
		}
	}

	/// <summary>
	/// True while the infinite-energy vGood count is above zero; a missing key counts as 0.
	/// </summary>
	public bool hasInfiniteEnergy {
		get {
			return GetVGoodCount(Energy.INFINITE_ENERGY_KEY) > 0;
		}
	}

	/// <summary>
	/// The maximum is dataManager.defaultEnergySlotCount plus count, and that one value is passed
	/// as maxAmount, maxAutoFillCount and both cost counts. An energy count above the new maximum is
	/// then lowered to it with fill start 0. Example: a default of 5 with 2 extra slots gives 7 for
	/// all four settings, and an energy count of 9 becomes 7.
	/// </summary>
	private void UpdateEnergyExtraSlotCount(int count, bool silence, bool save = true) {
		int newMaxAmount = dataManager.defaultEnergySlotCount + count;
		
		SetInGameItemSettings(_energyItem, newMaxAmount, newMaxAmount, newMaxAmount, newMaxAmount, silence, save);
		
		if (_energyItem.count > newMaxAmount) {
			_energyItem._Change(newMaxAmount, 0, false);
		}
	}

	public string playerId {
		get {
			return _playerId;
		}
	}

	/// <summary>
	/// An equal id returns early without touching the XML or saving, as in the other setters. Ids
	/// other than the guest name are also passed to AnalyticsManager.SetPlayerId. Changing the id
	/// does not rename the file; IngestServerData does that separately.
	/// </summary>
	private void SetPlayerId (string playerId, bool save = true) {
		if (_playerId == playerId) {
			return;
		}

		_playerId = playerId;
		ChangeNodeValue (playerNode, "PlayerId", playerId);
		
		if (playerId != guestPlayerName) {
			AnalyticsManager.SetPlayerId(playerId);
		}

		if (save) {
			Save ();
		}
	}

	public string displayName {
		get {
			return _displayName;
		}
	}
	
	private void SetDisplayName(string displayName, bool save = true) {
		if (_displayName == displayName) {
			return;
		}
		
		_displayName = displayName;
		ChangeNodeValue(playerNode, "DisplayName", displayName);
		
		if (save) {
			Save();
		}
	}

	public string userName {
		get {
			return _userName;
		}
	}

	private void SetUserName (string userName, bool save = true) {
		if (_userName == userName) {
			return;
		}

		_userName = userName;
		ChangeNodeValue (playerNode, "UserName", userName);

		if (save) {
			Save ();
		}
	}

	public string password {
		get {
			return _password;
		}
	}
	
	private void SetPassword (string password, bool save = true) {
		if (_password == password) {
			return;
		}

		_password = password;
		ChangeNodeValue (playerNode, "Password", password);
		
		if (save) {
			Save ();
		}
	}

	public string facebookId {
		get {
			return _facebookId;
		}
	}

	private void SetFacebookId (string fadebookId, bool save = true) {
		if (_facebookId == fadebookId) {
			return;
		}

		_facebookId = fadebookId;
		ChangeNodeValue (playerNode, "FacebookId", fadebookId);
		
		if (save) {
			Save ();
		}
	}

	public bool HasLinkedFBAccount() {
		return !String.IsNullOrEmpty(_facebookId);
	}

	/// <summary>
	/// Unlike the private setters, this property saves on every change. Bools are stored as "1" or
	/// "0".
	/// </summary>
	public bool didRegisterUserName {
		get {
			return _didRegisterUserName;
		}
		set {
			if (_didRegisterUserName != value) {
				_didRegisterUserName = value;
				ChangeNodeValue(playerNode, "DidRegisterUserName", value);
				Save();
			}
		}
	}

	public bool isTestUser {
		get {
			return _isTestUser;
		}
	}
	
	private void SetTestUser (bool enabled, bool save = true) {
		if (_isTestUser == enabled) {
			return;
		}
		
		_isTestUser = enabled;
		ChangeNodeValue (playerNode, "TestUser", enabled);

		if (save) {
			Save ();
		}
	}

	public string playerGender {
		get {
			return _playerGender;
		}
	}
	
	public void SetPlayerGender (string gender, bool save = true) {
		if (_playerGender == gender) {
			return;
		}
		
		_playerGender = gender;
		ChangeNodeValue (playerNode, "PlayerGender", gender);

		if (save) {
			Save ();
		}
	}

    public string lastPlayedGameVersion {
        get {
            return _lastPlayedGameVersion;
        }
    }

    private void SetLastPlayedVersion(string version, bool save = true) {
        if (_lastPlayedGameVersion == version) {
            return;
        }

        _lastPlayedGameVersion = version;
        ChangeNodeValue(playerNode, "LastPlayedVersion", _lastPlayedGameVersion);

        if (save) {
            Save();
        }
    }
	
	/// <summary>
	/// Reads each known child of Player into its field and keeps the node for later writes. Unknown
	/// children are ignored, and missing ones leave the field at its default. A bool child counts
	/// as true only when its text is exactly "1".
	/// </summary>
	private void SetPlayer (XmlNode node) {
		playerNode = node;
		
		foreach (XmlNode item in node.ChildNodes) {
			string innerText = item.Name;
			
			switch (innerText) {
			case "PlayerId":
				_playerId = item.InnerText;
				break;
			case "DisplayName":
				_displayName = item.InnerText;
				break;
			case "UserName":
				_userName = item.InnerText;
				break;
			case "Password":
				_password = item.InnerText;
				break;
			case "FacebookId":
				_facebookId = item.InnerText;
				break;
			case "DidRegisterUserName":
				_didRegisterUserName = (item.InnerText == "1") ? true : false;
				break;
			case "TestUser":
				_isTestUser = (item.InnerText == "1") ? true : false;
				break;
			case "PlayerGender":
				_playerGender = item.InnerText;
				break;
            case "LastPlayedVersion":
                _lastPlayedGameVersion = item.InnerText;
                break;
			}
		}
	}

	/// <summary>
	/// Numeric children are parsed with int.Parse or long.Parse, which throw on malformed text. The
	/// element name EnegryRefillVideoTrackCount must match the one SetEnergyRefillVideoTrackCount
	/// writes, or the count will not load.
	/// </summary>
	private void SetPlayerStatus(XmlNode node) {
		playerStatusNode = node;

		foreach (XmlNode item in node.ChildNodes) {
			string innerText = item.Name;

			switch (innerText) {
			case "IsNinjaLevelsTutorialShowed":
				_isNinjaLevelsTutorialShowed = (item.InnerText == "1") ? true : false;
				break;
			case "DidSpendMoney":
				_didSpendMoney = (item.InnerText == "1") ? true : false;
				break;
			case "EnergyRefillVideoTrackTime":
				_energyRefillVideoTrackTime = long.Parse(item.InnerText);
				break;
			case "EnegryRefillVideoTrackCount":
				_energyRefillVideoTrackCount = int.Parse(item.InnerText);
				break;
			case "SaveMeRewardVideoTrackTime":
				_saveMeRewardVideoTrackTime = long.Parse(item.InnerText);
				break;
			case "SaveMeRewardVideoTrackCount":
				_saveMeRewardVideoTrackCount = int.Parse(item.InnerText);
				break;
			case "BonusMissCountForReminder":
				_bonusMissCountForReminder = int.Parse(item.InnerText);
				break;
			case "BonusTouchReminderStartCountForNewBonuses":
				_bonusTouchReminderStartCountForNewBonuses = int.Parse(item.InnerText);
				break;
			// Comma-separated ids. Empty pieces, such as those from a trailing comma, are dropped,
			// and the rest are appended to the list created in the constructor.
			case "FriendIdsForFriendReward":
				string unparsedfriendIdsForFriendReward = item.InnerText;
				
				if (!string.IsNullOrEmpty(unparsedfriendIdsForFriendReward)) {
					string[] friendIds = unparsedfriendIdsForFriendReward.Split(new char[] {','});
					
					foreach (string fId in friendIds) {
						if(!string.IsNullOrEmpty(fId)) {
							_friendIdsForFriendReward.Add(fId);
						}
					}
				}
				break;
			case "LastSeenNewsId":
				string lastSeenNewId = item.InnerText;
				_lastSeenNewsId = string.IsNullOrEmpty(lastSeenNewId) ? - 1 : int.Parse(lastSeenNewId);
				break;
			case "SaveMeOfferDismissCountAfterUse":
				_saveMeOfferDismissCountAfterUse = int.Parse(item.InnerText);
				break;
			}
		}
	}

	public bool isNinjaLevelsTutorialShowed {
		get {
			return _isNinjaLevelsTutorialShowed;
		}
		set {
			SetIsNinjaLevelsTutorialShowed(value);
		}
	}

	private void SetIsNinjaLevelsTutorialShowed(bool status, bool save = true) {
		if (_isNinjaLevelsTutorialShowed == status) {
			return;
		}

		_isNinjaLevelsTutorialShowed = status;
		ChangeNodeValue (playerStatusNode, "IsNinjaLevelsTutorialShowed", _isNinjaLevelsTutorialShowed);

		if (save) {
			Save ();
		}
	}
	
	public bool didSpendMoney {
		get {
			return _didSpendMoney;
		}
		set {
			SetDidSpendMoney(value);
		}
	}

	private void SetDidSpendMoney(bool spend, bool save = true) {
		if (_didSpendMoney == spend) {
			return;
		}

		_didSpendMoney = spend;
		ChangeNodeValue (playerStatusNode, "DidSpendMoney", spend);
		
		if (save) {
			Save ();
		}
	}
	
	/// <summary>
	/// Returns 0 once more than energySettings.refillVideoSecondsBetweenWatch seconds have passed
	/// since the tracked time, and the stored count otherwise. Example: a 3600-second window
	/// tracked from 1000 gives 0 at 4700 and the count at 4500.
	/// </summary>
	public int energyRefillVideoShowCount {
		get {
			return Utils.GetGMTInSeconds() - _energyRefillVideoTrackTime > dataManager.energySettings.refillVideoSecondsBetweenWatch ? 0 : _energyRefillVideoTrackCount;
		}
	}
	
	/// <summary>
	/// When the old window has passed, starts a new window at the current time with count 1;
	/// otherwise adds one. Both setters run with save false, so at most one Save follows.
	/// </summary>
	public void IncreaseEnergyRefillVideoShowCount(bool save = true) {
		long time = Utils.GetGMTInSeconds();
		
		if (time - _energyRefillVideoTrackTime > dataManager.energySettings.refillVideoSecondsBetweenWatch) {
			SetEnergyRefillVideoTrackTime(time, false);
			SetEnergyRefillVideoTrackCount(1, false);
		} else {
			SetEnergyRefillVideoTrackCount(_energyRefillVideoTrackCount + 1, false);
		}
		
		if (save) {
			Save();
		}
	}
	
	private void SetEnergyRefillVideoTrackTime (long time, bool save = true) {
		if (_energyRefillVideoTrackTime == time) {
			return;
		}
		
		_energyRefillVideoTrackTime = time;
		ChangeNodeValue(playerStatusNode, "EnergyRefillVideoTrackTime", time);
		
		if (save) {
			Save ();
		}
	}
	
	private void SetEnergyRefillVideoTrackCount (int count, bool save = true) {
		if (_energyRefillVideoTrackCount == count) {
			return;
		}
		
		_energyRefillVideoTrackCount = count;
		ChangeNodeValue(playerStatusNode, "EnegryRefillVideoTrackCount", count);
		
		if (save) {
			Save ();
		}
	}

	/// <summary>
	/// Same windowing as energyRefillVideoShowCount, with a fixed span of 24 * 3600 = 86400
	/// seconds.
	/// </summary>
	public int saveMeRewardVideoLastDayShowCount {
		get {
			return Utils.GetGMTInSeconds() - _saveMeRewardVideoTrackTime > (24 * 3600) ? 0 : _saveMeRewardVideoTrackCount;
		}
	}

	public void IncreaseSaveMeRewardVideoShowCount(bool save = true) {
		long time = Utils.GetGMTInSeconds();

		if (time - _saveMeRewardVideoTrackTime > (24 * 3600)) {
			SetSaveMeRewardVideoTrackTime(time, false);
			SetSaveMeRewardVideoTrackCount(1, false);
		} else {
			SetSaveMeRewardVideoTrackCount(_saveMeRewardVideoTrackCount + 1, false);
		}

		if (save) {
			Save();
		}
	}

	private void SetSaveMeRewardVideoTrackTime (long time, bool save = true) {
		if (_saveMeRewardVideoTrackTime == time) {
			return;
		}
		
		_saveMeRewardVideoTrackTime = time;
		ChangeNodeValue (playerStatusNode, "SaveMeRewardVideoTrackTime", time);
		
		if (save) {
			Save ();
		}
	}
	
	private void SetSaveMeRewardVideoTrackCount (int count, bool save = true) {
		if (_saveMeRewardVideoTrackCount == count) {
			return;
		}
		
		_saveMeRewardVideoTrackCount = count;
		ChangeNodeValue (playerStatusNode, "SaveMeRewardVideoTrackCount", count);
		
		if (save) {
			Save ();
		}
	}
	
    public int bonusMissCountForReminder {
		get {
			return _bonusMissCountForReminder;
		}
		set {
			SetBonusMissCountForReminder(value);
		}
	}
    
    public void SetBonusMissCountForReminder(int count, bool save = true) {
        if (_bonusMissCountForReminder == count) {
            return;
        }

        _bonusMissCountForReminder = count;
        ChangeNodeValue (playerStatusNode, "BonusMissCountForReminder", count);

        if (save) {
            Save ();
        }
    }

    

	public int bonusTouchReminderStartCountForNewBonuses {
		get {
			return _bonusTouchReminderStartCountForNewBonuses;
		}
		set {
			SetBonusTouchReminderStartCountForNewBonuses(value);
		}
	}
    
    public void SetBonusTouchReminderStartCountForNewBonuses(int count, bool save = true) {
        if (_bonusTouchReminderStartCountForNewBonuses == count) {
            return;
        }

        _bonusTouchReminderStartCountForNewBonuses = count;
        ChangeNodeValue (playerStatusNode, "BonusTouchReminderStartCountForNewBonuses", count);

        if (save) {
            Save ();
        }
    }
	
	public List<string> friendIdsForFriendReward {
		get {
			return _friendIdsForFriendReward;
		}
	}

	/// <summary>
	/// Keeps the caller's list itself rather than a copy, so later edits the caller makes show in
	/// friendIdsForFriendReward but reach the XML only when this runs again. The ids are stored
	/// comma-joined, and an empty list writes an empty element. Null returns false and changes
	/// nothing.
	/// </summary>
	public bool UpdateFriendIdsForFriendReward (List<string> friendIds, bool save) {
		if (friendIds == null) {
			return false;
		}
		
		_friendIdsForFriendReward = friendIds;
		string friendIdsInLine = string.Empty;
		
		for (int i = 0; i < _friendIdsForFriendReward.Count; i++) {
			string fId = _friendIdsForFriendReward[i];
			
			if (i == 0) {
				friendIdsInLine = fId;
			} else {
				friendIdsInLine = friendIdsInLine + "," + fId;
			}
		}
		
		ChangeNodeValue(playerStatusNode, "FriendIdsForFriendReward", friendIdsInLine);

		if (save) {
			Save ();
		}

		return true;
	}

	public int lastSeenNewsId {
		get {
			return _lastSeenNewsId;
		}
		set {
			SetLastSeenNewsId(value);
		}
	}

	public void SetLastSeenNewsId(int newsId, bool save = true) {
		if (_lastSeenNewsId == newsId) {
			return;
		}
		
		_lastSeenNewsId = newsId;
		ChangeNodeValue (playerStatusNode, "LastSeenNewsId", newsId);
		
		if (save) {
			Save ();
		}
	}

	public int saveMeOfferDismissCountAfterUse {
		get {
			return _saveMeOfferDismissCountAfterUse;
		}
		set {
			SaveMeOfferDismissCountAfterUse(value);
		}
	}

	public void SaveMeOfferDismissCountAfterUse(int count, bool save = true) {
		if (_saveMeOfferDismissCountAfterUse == count) {
			return;
		}

		_saveMeOfferDismissCountAfterUse = count;
		ChangeNodeValue (playerStatusNode, "SaveMeOfferDismissCountAfterUse", count);

		if (save) {
			Save ();
		}
	}

	public int hardCoin {
		get {
			return _hardCoin;
		}
		set {
			SetHardCoin(value);
		}
	}
	
	public void SetHardCoin (int count, bool save = true) {
		if (_hardCoin == count) {
			return;
		}
		
		_hardCoin = count;
		ChangeNodeValue (resourcesNode, "HardCoin", count);
		
		if (save) {
			Save ();
		}
	}
	
	public int softCoin {
		get {
			return _softCoin;
		}
		set {
			SetSoftCoin(value);
		}
	}

	public void SetSoftCoin (int count, bool save = true) {
		if (_softCoin == count) {
			return;
		}

		_softCoin = count;
		ChangeNodeValue (resourcesNode, "SoftCoin", count);
		
		if (save) {
			Save ();
		}
	}

	/// <summary>
	/// Saves on every change. The CollectedEnergy element is added on the first write if the save
	/// lacks it.
	/// </summary>
	public int collectedEnergyCount {
		get {
			return _collectedEnergyCount;
		}
		set {
			if (_collectedEnergyCount == value) {
				return;
			}
			
			_collectedEnergyCount = value;
			ChangeNodeValue(resourcesNode, "CollectedEnergy", value);
			Save();
		}
	}
	
	private void SetResources (XmlNode node) {
		resourcesNode = node;
		
		foreach (XmlNode item in node.ChildNodes) {
			string name = item.Name;
			
			switch (name) {
			case "HardCoin":
				_hardCoin = int.Parse(item.InnerText);
				break;
			case "SoftCoin":
				_softCoin = int.Parse(item.InnerText);
				break;
			case "CollectedEnergy":
				_collectedEnergyCount = int.Parse(item.InnerText);
				break;
			}
		}
	}

	/// <summary>
	/// Malformed numbers here fall back to 0 with a logged warning instead of throwing. Each map is
	/// rebuilt from its element and keyed by child element name, which is the level-set id.
	/// </summary>
	private void SetLevelsStatus(XmlNode node) {
		levelsStatusNode = node;

		foreach (XmlNode item in node.ChildNodes) {
			switch (item.Name) {
			case "CurrentLevelMode":
				int temCurrentLevelMode = 0;

				if (!int.TryParse(item.InnerText, out temCurrentLevelMode)) {			
					temCurrentLevelMode = 0;
					Debug.LogWarning("INT-PARSE-ERROR - currentLevelMode = '" + item.InnerText + "'");				
				}

				// CurrentLevelMode is stored as the enum's integer value.
				_currentLevelMode = (LevelMode)temCurrentLevelMode;
				break;
			case "LastFinishedLevels":
				_lastFinishedLevel = new Dictionary<string, int>();
                foreach (XmlNode lls in item.ChildNodes) {
                    string key = lls.Name;

                    if (!string.IsNullOrEmpty(key)) {
                        int num = 0;
                        if(!int.TryParse(lls.InnerText, out num)){
                            num = 0;
                            Debug.LogWarning("INT-PARSE-ERROR - lastFinishedLevel = '" + lls.InnerText + "'");
                        }
                        
                        _lastFinishedLevel[key] = num;
                    }
                }

				break;
			case "IsCurrentLevelJustUnlocked":
				_isCurrentLevelJustUnlocked = new Dictionary<string, bool>();

                foreach (XmlNode lls in item.ChildNodes) {
					string key = lls.Name;

					if (!string.IsNullOrEmpty(key)) {
						_isCurrentLevelJustUnlocked[key] = (lls.InnerText == "1") ? true : false;
					}
				}

				break;
			case "LastUnlockedChest":
				_lastUnlockedChest = new Dictionary<string, int>();
				
                foreach (XmlNode llc in item.ChildNodes) {
                    string key = llc.Name;

                    if (!string.IsNullOrEmpty(key)) {
                        int num = 0;
                        if(!int.TryParse(llc.InnerText, out num)){
                            num = 0;
                            Debug.LogWarning("INT-PARSE-ERROR - lastUnlockedChest = '" + llc.InnerText + "'");
                        }
                        
                        _lastUnlockedChest[key] = num;
                    }
                }
				
				break;
			case "LastUnlockedRoadblock":
				_lastUnlockedRoadblock = new Dictionary<string, string>();

                foreach (XmlNode llc in item.ChildNodes) {
                    string key = llc.Name;
                    string value = llc.InnerText;

                    if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value)) {
                        _lastUnlockedRoadblock[key] = value;
                    }
                }
				
				break;
			// One comma-joined string of level-set ids; empty entries are dropped.
			case "PlayedLevelSets":
				_playedLevelSets = new List<string>();
				string rawPlayedLevelSets = item.InnerText;
				
				if (!string.IsNullOrEmpty(rawPlayedLevelSets)) {
					string[] playedLevelSets = rawPlayedLevelSets.Split(new char[] { ',' });
					
					foreach (string s in playedLevelSets) {
						if (!string.IsNullOrEmpty(s)) {
							_playedLevelSets.Add(s);
						}
					}
				}
				
				break;
			}
		}
	}

	/// <summary>
	/// Not stored in the XML, so every new UserData starts at Level.mainLevelSetName.
	/// </summary>
	public string currentLevelSetName {
		get {
			return _currentLevelSetName;
		}
		set {
			_currentLevelSetName = value;
		}
	}

	public LevelMode currentLevelMode {
		get {
			return _currentLevelMode;
		}
		set {
			if (_currentLevelMode == value) {
				return;
			}

			_currentLevelMode = value;
			ChangeNodeValue (levelsStatusNode, "CurrentLevelMode", (int)_currentLevelMode);
			Save();
		}
	}

	public int LastFinishedLevel(string levelSetName, LevelMode levelMode) {
		return LastFinishedLevel(Level.GetLevelSetId(levelSetName, levelMode));
	}

	/// <summary>
	/// A missing id reads as 0, meaning no level has been finished in that set.
	/// </summary>
	private int LastFinishedLevel(string levelSetId) {
		return _lastFinishedLevel.ContainsKey(levelSetId) ? _lastFinishedLevel[levelSetId] : 0;
	}

	public void SetLastFinishedLevel (string levelSetName, LevelMode levelMode, int level, bool save = true) {
		SetLastFinishedLevel(Level.GetLevelSetId(levelSetName, levelMode), level, save);
	}

	/// <summary>
	/// Creates LastFinishedLevels on the first write, then sets or adds the child named by the
	/// level-set id. The id must therefore be a valid XML element name, or CreateNode throws.
	/// </summary>
	private void SetLastFinishedLevel (string levelSetId, int level, bool save) {
		if (_lastFinishedLevel.ContainsKey(levelSetId) && _lastFinishedLevel[levelSetId] == level) {
			return;
		}

		_lastFinishedLevel[levelSetId] = level;
		XmlNode lastFinishedLevelsNode = FindNode(levelsStatusNode, "LastFinishedLevels");

		if (lastFinishedLevelsNode == null) {
			lastFinishedLevelsNode = AppendValueToParent(levelsStatusNode, "LastFinishedLevels", string.Empty);    
		}

		ChangeNodeValue(lastFinishedLevelsNode, levelSetId, level);
		
		if (save) {
			Save();
		}
	}

	public bool IsCurrentLevelJustUnlocked (string levelSetName, LevelMode levelMode) {
		string levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
		return (_isCurrentLevelJustUnlocked.ContainsKey(levelSetId)) ? _isCurrentLevelJustUnlocked[levelSetId] : false;
	}

	/// <summary>
	/// Stores the flag per level-set id under IsCurrentLevelJustUnlocked, creating that element on
	/// first use.
	/// </summary>
	public void SetIsCurrentLevelJustUnlocked (string levelSetName, LevelMode levelMode, bool unlocked, bool save = true) {
		string levelSetId = Level.GetLevelSetId(levelSetName, levelMode);

		if (_isCurrentLevelJustUnlocked.ContainsKey(levelSetId) && _isCurrentLevelJustUnlocked[levelSetId] == unlocked) {
			return;
		}

		_isCurrentLevelJustUnlocked[levelSetId] = unlocked;
		XmlNode tmpNode = FindNode(levelsStatusNode, "IsCurrentLevelJustUnlocked");

		if (tmpNode == null) {
			tmpNode = AppendValueToParent(levelsStatusNode, "IsCurrentLevelJustUnlocked", string.Empty);
		}

		ChangeNodeValue(tmpNode, levelSetId, unlocked);
		
		if (save) {
			Save();
		}
	}

	/// <summary>
	/// True only when a chest level is stored for the set and equals level.
	/// </summary>
	public bool IsLastUnlockedChest (string levelSetName, LevelMode levelMode, int level) {
		string levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
		return _lastUnlockedChest.ContainsKey(levelSetId) ? _lastUnlockedChest[levelSetId] == level : false;
	}

	public void SetLastUnlockedChest (string levelSetName, LevelMode levelMode, int level, bool save = true) {
		string levelSetId = Level.GetLevelSetId(levelSetName, levelMode);

		if (_lastUnlockedChest.ContainsKey(levelSetId) && _lastUnlockedChest[levelSetId] == level) {
			return;
		}

		_lastUnlockedChest[levelSetId] = level;
		XmlNode tmpNode = FindNode(levelsStatusNode, "LastUnlockedChest");
		
		if (tmpNode == null) {
			tmpNode = AppendValueToParent(levelsStatusNode, "LastUnlockedChest", string.Empty);
		}
		
		ChangeNodeValue(tmpNode, levelSetId, level);
		
		if (save) {
			Save();
		}
	}

	public string LastUnlockedRoadblockId(string levelSetName, LevelMode levelMode) {
		string levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
		return _lastUnlockedRoadblock.ContainsKey(levelSetId) ? _lastUnlockedRoadblock[levelSetId] : null;
	}

	/// <summary>
	/// A non-empty id is stored and written. A null or empty id removes the entry and its XML child
	/// if they exist. Save runs in both branches, even when nothing was removed.
	/// </summary>
	public void SetLastUnlockedRoadblock(string levelSetName, LevelMode levelMode, string roadblockId, bool save = true) {
		string levelSetId = Level.GetLevelSetId(levelSetName, levelMode);

		if (_lastUnlockedRoadblock.ContainsKey(levelSetId) && _lastUnlockedRoadblock[levelSetId] == roadblockId) {
			return;
		}

        if (!string.IsNullOrEmpty(roadblockId)) {
    		_lastUnlockedRoadblock[levelSetId] = roadblockId;
    		XmlNode tmpNode = FindNode(levelsStatusNode, "LastUnlockedRoadblock");
    		
    		if (tmpNode == null) {
    			tmpNode = AppendValueToParent(levelsStatusNode, "LastUnlockedRoadblock", string.Empty);
    		}
    		
    		ChangeNodeValue(tmpNode, levelSetId, roadblockId);
        } else {
            if (_lastUnlockedRoadblock.ContainsKey(levelSetId)) {
                _lastUnlockedRoadblock.Remove(levelSetId);
                XmlNode tmpNode = FindNode(levelsStatusNode, "LastUnlockedRoadblock");
                
                if (tmpNode != null) {
                    XmlNode node = FindNode(tmpNode, levelSetId);
                    
                    if (node != null) {
                        tmpNode.RemoveChild(node);
                    }
                }
            }
        }

		if (save) {
			Save();
		}
	}
	
	public bool IsLevelSetPlayed(string levelSetName, LevelMode levelMode) {
		if (string.IsNullOrEmpty(levelSetName)) {
			return false;
		}
		
		string _levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
		
		return _playedLevelSets.Contains(_levelSetId);
	}
	
	/// <summary>
	/// Adds each id once. When a sixth distinct set is added, the oldest is dropped so at most five
	/// remain, and the whole list is rewritten as one string. Example: with A,B,C,D,E stored,
	/// playing F leaves B,C,D,E,F.
	/// </summary>
	public void SetAsLevelSetPlayed(string levelSetName, LevelMode levelMode, bool save = true) {
		if (string.IsNullOrEmpty(levelSetName)) {
			return;
		}
		
		string _levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
		
		if (_playedLevelSets.Contains(_levelSetId)) {
			return;
		}

		_playedLevelSets.Add(_levelSetId);
		
		if (_playedLevelSets.Count > 5) {
			_playedLevelSets.RemoveAt(0);
		}

		string playedSets = string.Empty;
		
		for (int i = 0; i < _playedLevelSets.Count; i++) {
			if (i == 0) {
				playedSets = _playedLevelSets[i];
			} else {
				playedSets = playedSets + "," + _playedLevelSets[i];
			}
		}
		
		ChangeNodeValue(levelsStatusNode, "PlayedLevelSets", playedSets);
		
		if (save) {
			Save();
		}
	}

	public Dictionary<string, InGameItem> inGameItems {
		get {
			return _inGameItems;
		}
	}

	/// <summary>
	/// Changes the item through _Change, then finds the Item element whose key attribute matches
	/// and updates its count and fillStartTime children. Without a matching element, only the
	/// in-memory item changes.
	/// </summary>
	public void SetInGameItem (InGameItem item, int count, long fillStartTime, bool silence = false, bool save = true) {
		string key = item.settings.key;
		item._Change(count, fillStartTime, silence);
		
		foreach (XmlNode node in inGameItemNode.ChildNodes) {
			if (node.Attributes["key"].Value == key) {
				ChangeNodeValue(node, "count", count);
				ChangeNodeValue(node, "fillStartTime", fillStartTime);
				break;
			}
		}

		if (save) {
			Save();
		}
	}

	/// <summary>
	/// Negative limits are raised to 0. If the item refills over time, has a positive auto-fill
	/// limit, is below that limit and has no fill start yet, its fill start is first set to now so
	/// refilling begins from this moment. Only that fill start is written to the save; the new
	/// limits are kept in settings alone.
	/// </summary>
	public void SetInGameItemSettings (InGameItem item, int maxAmount, int maxAutoFillCount, int costItemCount = -1, int specialCostItemCount = -1, bool silence = false, bool save = true) {
		InGameItemSettings settings = item.settings;

		if (maxAmount < 0) {
			maxAmount = 0;
		}
		
		if (maxAutoFillCount < 0) {
			maxAutoFillCount = 0;
		}

		if (item.settings.timeCost.amount > 0 && maxAutoFillCount > 0 && item.count < maxAutoFillCount && item.fillStartTime == 0)  {
			SetInGameItem(item, item.count, Utils.GetGMTInSeconds(), true, save);
		}

		settings._Change(maxAmount, maxAutoFillCount, costItemCount, specialCostItemCount, silence);
	}

	/// <summary>
	/// Each Item element gives a key attribute and count and fillStartTime children. Settings stay
	/// null until UpdateInGameItems runs, and a duplicate key throws from Dictionary.Add.
	/// </summary>
	private void SetInGameItems (XmlNode node) {
		inGameItemNode = node;
		
		foreach (XmlNode item in node.ChildNodes) {
			_inGameItems.Add(item.Attributes["key"].Value,
			                 new InGameItem(int.Parse(item.SelectSingleNode("count").InnerText),
										    long.Parse(item.SelectSingleNode("fillStartTime").InnerText),
											null));
		}
	}

	/// <summary>
	/// Writes the same layout SetInGameItems reads: an Item element with a key attribute and count
	/// and fillStartTime children.
	/// </summary>
	private void AddInGameItems (string key, InGameItem item) {
		_inGameItems.Add(key, item);
		
		XmlNode node = xmlDoc.CreateNode (XmlNodeType.Element, "Item", string.Empty);
		inGameItemNode.AppendChild (node);
		
		XmlAttribute keyAttribute = xmlDoc.CreateAttribute ("key");
		keyAttribute.Value = key;
		node.Attributes.Append (keyAttribute);
		
		AppendValueToParent (node, "count", item.count);
		AppendValueToParent (node, "fillStartTime", item.fillStartTime);
	}

	/// <summary>
	/// Element names go through Booster.GetType; names that map to None are dropped.
	/// </summary>
	private void SetBoosterStatus (XmlNode node) {
		unlockedBoosterNode = node;
		
		foreach (XmlNode item in node.ChildNodes) {
			BoosterType type = Booster.GetType(item.Name);
			
			if (type != BoosterType.None) {
				_unlockedBoosters.Add(type);
			}
		}
	}
	
	/// <summary>
	/// Returns true only for a valid type not yet unlocked. The element name is type.ToString(),
	/// which SetBoosterStatus parses back with Booster.GetType.
	/// </summary>
	public bool BoosterUnlocked (BoosterType type, bool save = true) {
		if (type == BoosterType.None) {
			return false;
		}
		
		if (_unlockedBoosters.Contains(type)) {
			return false;
		}	
		
		_unlockedBoosters.Add(type);
		
		XmlNode node = xmlDoc.CreateNode (XmlNodeType.Element, type.ToString(), string.Empty);
		unlockedBoosterNode.AppendChild (node);

		if (save) {
			Save();
		}

		return true;
	}

	public bool IsBoosterUnlocked (BoosterType type) {
		return _unlockedBoosters.Contains(type);
	}

	public List<BoosterType> unlockedBoosters {
		get {
			return _unlockedBoosters;
		}
	}
	
	private void SetPreBoosterStatus (XmlNode node) {
		unlockedPreBoosterNode = node;
		
		foreach (XmlNode item in node.ChildNodes) {
			BoosterType type = Booster.GetType(item.Name);
			
			if (type != BoosterType.None) {
				_unlockedPreBoosters.Add(type);
			}
		}
	}
	
	public bool PreBoosterUnlocked (BoosterType type, bool save = true) {
		if (type == BoosterType.None) {
			return false;
		}
		
		if (_unlockedPreBoosters.Contains(type)) {
			return false;
		}	
		
		_unlockedPreBoosters.Add(type);
		
		XmlNode node = xmlDoc.CreateNode (XmlNodeType.Element, type.ToString(), string.Empty);
		unlockedPreBoosterNode.AppendChild (node);
		
		if (save) {
			Save();
		}
		
		return true;
	}
	
	public bool IsPreBoosterUnlocked (BoosterType type) {
		return _unlockedPreBoosters.Contains(type);
	}
	
	public List<BoosterType> unlockedPreBoosters {
		get {
			return _unlockedPreBoosters;
		}
	}

	private void SetBonusStatus (XmlNode node) {
		unlockedBonusNode = node;
		
		foreach (XmlNode item in node.ChildNodes) {
			BonusType type = Bonus.GetType(item.Name);
			if (type != BonusType.None) {
				_unlockedBonuses.Add(type);
			}
		}
	}

	public bool BonusUnlocked (BonusType type, bool save = true) {
		if (type == BonusType.None) {
			return false;
		}
		
		if (_unlockedBonuses.Contains(type)) {
			return false;
		}	
		
		_unlockedBonuses.Add(type);
		
		XmlNode node = xmlDoc.CreateNode (XmlNodeType.Element, type.ToString(), string.Empty);
		unlockedBonusNode.AppendChild (node);
		
		if (save) {
			Save();
		}

		return true;
	}

	public bool IsBonusUnlocked (BonusType type) {
		return _unlockedBonuses.Contains(type);
	}

	public List<BonusType> unlockedBonuses {
		get {
			return _unlockedBonuses;
		}
	}

	/// <summary>
	/// Each child name is a vGood key and its text the count, read with int.Parse.
	/// </summary>
	private void SetVGoods (XmlNode node) {
		vGoodsNode = node;
		
		foreach (XmlNode item in node.ChildNodes) {
			string itemName = item.Name;
			
			if(!String.IsNullOrEmpty(itemName)) {
				_vGoods[itemName] = int.Parse(item.InnerText);
			}
		}
	}

	/// <summary>
	/// Returns false for an empty name or an unchanged count. The VGoods element is created on the
	/// first write, because fresh saves do not contain one.
	/// </summary>
	private bool SetVGood (string name, int count, bool save) {
		if (String.IsNullOrEmpty(name)) {
			return false;
		}
		
		if (_vGoods.ContainsKey(name) && _vGoods[name] == count) {
			return false;
		}

		_vGoods[name] = count;

		if (vGoodsNode == null){
			vGoodsNode = xmlDoc.CreateNode(XmlNodeType.Element, "VGoods", string.Empty);
			rootNode.AppendChild(vGoodsNode);
		}
		
		XmlNode node = FindNode (vGoodsNode, name);
		if (node != null) {
			node.InnerText = count.ToString();
		} else {
			AppendValueToParent(vGoodsNode, name, count);
		}
			
		if (save) {
			Save();
		}

		return true;
	}

	private int GetVGoodCount (string name) {
		return (_vGoods.ContainsKey(name)) ? _vGoods[name] : 0;
	}

	public Dictionary<string, int> vGoods {
		get {
			return _vGoods;
		}
	}

	/// <summary>
	/// Rebuilds the node arrays from the Unlocked and FriendPass sections. A child named Casual
	/// goes to index 0 and any other name to index 1. Each roadblock is an element named by its id,
	/// and a friend-pass element's text holds the comma-joined friend ids; a duplicate friend-pass
	/// element throws from Dictionary.Add.
	/// </summary>
	private void SetRoadblocks (XmlNode node) {
		unlockedRoadblockNode = new XmlNode[2];
		roadblockFriendPassNode = new XmlNode[2];

		foreach (XmlNode item in node.ChildNodes) {
			string name = item.Name;

			if (name == "Unlocked") {
				foreach (XmlNode item2 in item.ChildNodes) {
					int pos = (item2.Name == "Casual") ? 0 : 1;
					unlockedRoadblockNode[pos] = item2;

					foreach (XmlNode item3 in item2.ChildNodes) {
						_unlockedRoadblocks[pos].Add(item3.Name);
					}
				}
			} else if (name == "FriendPass") {
				foreach (XmlNode item2 in item.ChildNodes) {
					int pos = (item2.Name == "Casual") ? 0 : 1;
					roadblockFriendPassNode[pos] = item2;

					foreach (XmlNode item3 in item2.ChildNodes) {
						string pass = item3.Name;
						string unparsed = item3.InnerText;

						if (!string.IsNullOrEmpty(pass) && !string.IsNullOrEmpty(unparsed)) {
							_roadblockFriendPasses[pos].Add(pass, new List<string> (unparsed.Split(new char[] { ',' })));
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true only when the roadblock is new for that mode, and raises RoadblockUnlocked
	/// after the optional Save. The id becomes an element name, so it must be a valid XML name.
	/// </summary>
	public bool RoadblockUnlocked (LevelMode levelMode, string roadblockId, bool save = true) {
		if (string.IsNullOrEmpty(roadblockId)) {
			return false;
		}
		
		int levelModeIndex = (int) levelMode;

		if (_unlockedRoadblocks[levelModeIndex].Contains(roadblockId)) {
			return false;
		}
		
		_unlockedRoadblocks[levelModeIndex].Add(roadblockId);
		
		XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, roadblockId, string.Empty);
		unlockedRoadblockNode[levelModeIndex].AppendChild(node);
		
		if (save) {
			Save();
		}

		EventManager.RoadblockUnlocked(levelMode, roadblockId);

		return true;
	}

	public bool IsRoadblockUnlocked (LevelMode levelMode, string roadblockId) {
		return _unlockedRoadblocks[(int)levelMode].Contains(roadblockId);
	}

	public List<string> UnlockedRoadblocks (LevelMode levelMode) {
		return _unlockedRoadblocks[(int)levelMode];
	}

	/// <summary>
	/// Records each friend's pass once per roadblock and mode. A repeat sender is only logged and
	/// returns false. A new sender is appended and the roadblock's element is rewritten with all
	/// ids comma-joined. The element is created when the roadblock had no entry, or when an entry
	/// exists but no child with that name is found.
	/// </summary>
	public bool RoadblockPassReceivedFromFriend (LevelMode levelMode, string roadblockId, string friendFacebookId, bool save = true) {
		if (string.IsNullOrEmpty(roadblockId) || string.IsNullOrEmpty(friendFacebookId)) {
			return false;
		}

		bool changed = false;
		XmlNode node = null;
		int levelModeIndex = (int) levelMode;

		Dictionary<string, List<string>> _tmpRoadblockFriendPasses = _roadblockFriendPasses[levelModeIndex];

		List<string> friendIds = null;
		
		if (_tmpRoadblockFriendPasses.ContainsKey(roadblockId)) {
			friendIds = _tmpRoadblockFriendPasses[roadblockId];

			if (friendIds.Contains(friendFacebookId)) {
				Debug.Log("Facebook Id already sent pass! id: " + friendFacebookId);
			} else {
				friendIds.Add(friendFacebookId);
				
				foreach (XmlNode n in roadblockFriendPassNode[levelModeIndex].ChildNodes) {
					if (n.Name == roadblockId) {
						node = n;
						break;
					}
				}

				changed = true;
			}
		} else {
			friendIds = new List<string>(1);
			friendIds.Add(friendFacebookId);
			_tmpRoadblockFriendPasses.Add(roadblockId, friendIds);
			
			changed = true;
		}

		if (changed) {
			if (node == null) {
				node = xmlDoc.CreateNode(XmlNodeType.Element, roadblockId, string.Empty);
				roadblockFriendPassNode[levelModeIndex].AppendChild(node);
			}

			// friendIds has at least one entry here, because both branches that set changed added
			// one. Example: ids a and b give the text "a,b".
			string friendIdsInLine = friendIds[0];
			
			for (int i = 1; i < friendIds.Count; i++) {
				friendIdsInLine = friendIdsInLine + "," + friendIds[i];
			}

			node.InnerText = friendIdsInLine;
			
			if (save) {
				Save();
			}
		}

		return changed;
	}

	/// <summary>
	/// Returns the live list, or null when no friend has passed that roadblock.
	/// </summary>
	public List<string> GetRoadblockFriendPasses (LevelMode levelMode, string roadblockId) {
		int levelModeIndex = (int) levelMode;

		if (_roadblockFriendPasses[levelModeIndex].ContainsKey(roadblockId)) {
			return _roadblockFriendPasses[levelModeIndex][roadblockId];
		}

		return null;
	}

	private void SetTutorials (XmlNode node) {
		completedTutorialNode = node;
		
		foreach (XmlNode item in node.ChildNodes) {
			string itemName = item.Name;
			
			if(!String.IsNullOrEmpty(itemName)) {
				_completedTutorials.Add(itemName);
			}
		}
	}
	
	/// <summary>
	/// Returns false for null or an already completed name; otherwise adds an element named by the
	/// tutorial.
	/// </summary>
	public bool TutorialCompleted (string tutorialName, bool save = true) {
		if (tutorialName == null) {
			return false;
		}
		
		if (_completedTutorials.Contains(tutorialName)) {
			return false;
		}	
		
		_completedTutorials.Add(tutorialName);
		
		XmlNode node = xmlDoc.CreateNode (XmlNodeType.Element, tutorialName, string.Empty);
		completedTutorialNode.AppendChild (node);
		
		if (save) {
			Save();
		}
		
		return true;
	}
	
	public bool IsTutorialCompleted (string tutorialName) {
		return _completedTutorials.Contains(tutorialName);
	}

	/// <summary>
	/// Removes the first element with that name from CompletedTutorials. Returns false if the
	/// tutorial was not completed.
	/// </summary>
	public bool ResetTutorial (string tutorialName, bool save = true) {
		if (tutorialName == null) {
			return false;
		}

		if (!_completedTutorials.Contains(tutorialName)) {
			return false;
		}
		
		_completedTutorials.Remove(tutorialName);
		
		foreach (XmlNode item in completedTutorialNode.ChildNodes) {
			if (item.Name == tutorialName) {
				completedTutorialNode.RemoveChild(item);
				Debug.Log("Remove Name: " + item.Name);
				break;
			}
		}

		if (save) {
			Save();
		}
		
		return true;
	}

	/// <summary>
	/// Each child of LevelsProgress is a level set whose Level children hold stars and score for
	/// levels 1, 2, 3 and so on. A level's number comes from its position, not from a stored value.
	/// </summary>
	private void SetLevelsProgress (XmlNode node) {
		levelsProgressRootNode = node;
		levelsProgressNodes = new Dictionary<string, XmlNode>();
		
		foreach (XmlNode item in node.ChildNodes) {
			string levelSetId = item.Name;
			List<LevelProgressData> levelProgress = new List<LevelProgressData>();
					
			foreach (XmlNode levelNode in item.ChildNodes) {
				int score = int.Parse(levelNode.SelectSingleNode("score").InnerText);
				int stars = int.Parse(levelNode.SelectSingleNode("stars").InnerText);
				
				levelProgress.Add(new LevelProgressData(stars, score));
			}

			_levelsProgress[levelSetId] = levelProgress;
			levelsProgressNodes[levelSetId] = item;
		}
	}

	public void SetLevelsProgress (string levelSetName, LevelMode levelMode, int level, int score, int stars, bool save) {
		
		string levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
		PrepareLevelsProgressArrayAndXmlNode(levelSetId);

		IngestLevelProgress(levelSetId, level, score, stars, save);
	}

	/// <summary>
	/// Makes sure both the list and the XML element for a level set exist, creating whichever is
	/// missing.
	/// </summary>
	private void PrepareLevelsProgressArrayAndXmlNode(string levelSetId) {
		if(!_levelsProgress.ContainsKey(levelSetId)) {
			_levelsProgress[levelSetId] = new List<LevelProgressData>();
		}
		
		if(!levelsProgressNodes.ContainsKey(levelSetId)) {
			XmlNode levelSetIdNode = xmlDoc.CreateNode(XmlNodeType.Element, levelSetId, string.Empty);
			levelsProgressRootNode.AppendChild(levelSetIdNode);
			levelsProgressNodes[levelSetId] = levelSetIdNode;
		}
	}

	/// <summary>
	/// A level already within the list is edited in memory and in the Level element at the same
	/// position. Example: with 3 levels stored, storing level 6 adds zero entries for 4 and 5 and
	/// then the real entry for 6. Level must be at least 1, since index level-1 is used.
	/// </summary>
	private void IngestLevelProgress(string levelSetId, int level, int score, int stars, bool save) {
		List<LevelProgressData> levelProgress = _levelsProgress[levelSetId];
		XmlNode levelProgressNode = levelsProgressNodes[levelSetId];
		
		// If Level is already stored edit it, otherwise create it
		if (levelProgress.Count >= level) {
			LevelProgressData p = levelProgress[level - 1];
			
			if (p.score != score || p.stars != stars) {
				p.Change(stars, score);
				
				XmlNode node = levelProgressNode.ChildNodes[level - 1];
				
				ChangeNodeValue(node, "score", p.score);
				ChangeNodeValue(node, "stars", p.stars);
			}
		} else {
			int count = levelProgress.Count;
			
			// Fill up the space between levels first
			for (int i = 1; i < level - count; i++) {
				AddLevelProgress(levelProgress, levelProgressNode, 0, 0);
			}
			
			AddLevelProgress(levelProgress, levelProgressNode, stars, score);
		}

		if (save) {
			Save();
		}
	}

	public List<LevelProgressData> LevelProgress (string levelSetName, LevelMode levelMode) {
		string levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
		return (_levelsProgress.ContainsKey(levelSetId)) ? _levelsProgress[levelSetId] : null;
	}

	/// <summary>
	/// Unknown sets and levels past the end return a new zero entry rather than null, so callers
	/// can read stars and score directly.
	/// </summary>
	public LevelProgressData LevelProgress (string levelSetName, LevelMode levelMode, int level) {
		string levelSetId = Level.GetLevelSetId(levelSetName, levelMode);

		if (!_levelsProgress.ContainsKey(levelSetId) || _levelsProgress[levelSetId].Count < level) {
			return new LevelProgressData(0, 0);
		}

		return _levelsProgress[levelSetId][level - 1];
	}

	private void AddLevelProgress (List<LevelProgressData> levelProgress, XmlNode levelProgressNode, int stars, int score) {
		levelProgress.Add(new LevelProgressData(stars, score));

		XmlNode newLevelItemNode = xmlDoc.CreateNode (XmlNodeType.Element, "Level", string.Empty);
		levelProgressNode.AppendChild (newLevelItemNode);

		AppendValueToParent (newLevelItemNode, "stars", stars);
		AppendValueToParent (newLevelItemNode, "score", score);
	}

	/// <summary>
	/// Reads three subsections. Collected lists reward ids as element names. Timed holds startTime
	/// and status per reward, defaulting to 0 and NotSetted when missing. UserSettings holds the
	/// helper-button count. The node references are kept so later writes go to the same elements.
	/// </summary>
	private void SetRewardsStatus(XmlNode node) {
		rewardsNode = node;

		foreach (XmlNode item in node.ChildNodes) {
			string name = item.Name;

			if (name == "Collected") {
				rewardsCollectedNode = item;

				foreach (XmlNode rewardNode in item.ChildNodes) {
					string collectedRewardId = rewardNode.Name;

					if (!string.IsNullOrEmpty(collectedRewardId)) {
						_collectedRewards.Add(collectedRewardId);
					}
				}
			} else if (name == "Timed") {
				rewardsTimedStatusNode = item;

				foreach (XmlNode rewardNode in item.ChildNodes) {
					string collectedRewardId = rewardNode.Name;

					if (!string.IsNullOrEmpty(collectedRewardId)) {
						long startTime = 0;
						TimedRewardStatusData.TimedRewardStatus status = TimedRewardStatusData.TimedRewardStatus.NotSetted;

						foreach (XmlNode detailNode in rewardNode.ChildNodes) {
							string detailName = detailNode.Name;

							if (detailName == "startTime") {
								startTime = long.Parse(detailNode.InnerText);
							} else if (detailName == "status") {
								status = TimedRewardStatusData.GetRewardStatus(detailNode.InnerText);
							}
						}

						_timedRewardsStatus.Add(new TimedRewardStatusData(collectedRewardId, startTime, status));
					}
				}
			} else if (name == "UserSettings") {
				rewardsUserSettingsNode = item;

				foreach (XmlNode userSettingNode in item.ChildNodes) {
					string innerText = userSettingNode.Name;

					switch (innerText) {
					case "LevelRewardPopupHelperButtonShowCount":
						_levelRewardPopupHelperButtonShowCount = int.Parse(userSettingNode.InnerText);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Creates each missing rewards element on its own, because a loaded save may have Rewards with
	/// only some of its subsections.
	/// </summary>
	private void CreateRewardNodes() {
		if (rewardsNode == null) {
			rewardsNode = xmlDoc.CreateNode(XmlNodeType.Element, "Rewards", string.Empty);
			rootNode.AppendChild(rewardsNode);
		}

		if (rewardsCollectedNode == null) {
			rewardsCollectedNode = xmlDoc.CreateNode(XmlNodeType.Element, "Collected", string.Empty);
			rewardsNode.AppendChild(rewardsCollectedNode);
		}

		if (rewardsTimedStatusNode == null) {
			rewardsTimedStatusNode = xmlDoc.CreateNode(XmlNodeType.Element, "Timed", string.Empty);
			rewardsNode.AppendChild(rewardsTimedStatusNode);
		}

		if (rewardsUserSettingsNode == null) {
			rewardsUserSettingsNode = xmlDoc.CreateNode(XmlNodeType.Element, "UserSettings", string.Empty);
			rewardsNode.AppendChild(rewardsUserSettingsNode);
		}
	}

	/// <summary>
	/// Returns false for an empty or already collected id. UserRewardsChanged is raised unless
	/// silence is set; SetServerData silences it and raises one event for the whole batch.
	/// </summary>
	public bool CollectReward(string rewardId, bool silence = false, bool save = true) {
		if (string.IsNullOrEmpty(rewardId) || _collectedRewards.Contains(rewardId)) {
			return false;
		}

		_collectedRewards.Add(rewardId);

		if (rewardsCollectedNode == null) {
			CreateRewardNodes();
		}

		XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, rewardId, string.Empty);
		rewardsCollectedNode.AppendChild(node);

		if (!silence) {
			EventManager.UserRewardsChanged();
		}

		if (save) {
			Save();
		}

		return true;
	}

	public bool IsRewardCollected(string rewardId) {
		return _collectedRewards.Contains(rewardId);
	}

	public List<string> collectedRewards {
		get {
			return _collectedRewards;
		}
	}

	public int levelRewardPopupHelperButtonShowCount {
		get {
			return _levelRewardPopupHelperButtonShowCount;
		}
	}

	public bool SetLevelRewardPopupHelperButtonShowCount(int count, bool save = true) {

		if (_levelRewardPopupHelperButtonShowCount == count) {
			return false;
		}
		
		_levelRewardPopupHelperButtonShowCount = count;

		if (rewardsUserSettingsNode == null) {
			CreateRewardNodes();
		}

		ChangeNodeValue(rewardsUserSettingsNode, "LevelRewardPopupHelperButtonShowCount", count);

		if (save) {
			Save();
		}

		return true;
	}

	public List<TimedRewardStatusData> timedRewardsStatus {
		get {
			return _timedRewardsStatus;
		}
	}

	public TimedRewardStatusData GetTimedRewardStatus(string rewardId) {
		foreach (TimedRewardStatusData data in _timedRewardsStatus) {
			if (data.id == rewardId) {
				return data;
			}
		}

		return null;
	}

	/// <summary>
	/// Adds a status only for an id not yet tracked. The element is named by the reward id and
	/// holds startTime and the status name.
	/// </summary>
	public bool AddTimedRewardStatus(string rewardId, TimedRewardStatusData.TimedRewardStatus status, long startTime, bool save = true) {
		TimedRewardStatusData data = GetTimedRewardStatus(rewardId);

		if (data != null) {
			return false;
		}

		_timedRewardsStatus.Add(new TimedRewardStatusData(rewardId, startTime, status));

		if (rewardsTimedStatusNode == null) {
			CreateRewardNodes();
		}

		XmlNode node = AppendValueToParent(rewardsTimedStatusNode, rewardId, string.Empty);

		if (node != null) {
			AppendValueToParent(node, "startTime", startTime);
			AppendValueToParent(node, "status", status.ToString());
		}

		if (save) {
			Save();
		}

		return true;
	}

	/// <summary>
	/// Removes the reward's entries from memory and its element from Timed.
	/// </summary>
	public void RemoveTimedLevelRewardStatus(string rewardId, bool save = true) {
		for (int i = 0; i < _timedRewardsStatus.Count; i++) {
			if (_timedRewardsStatus[i].id == rewardId) {
				_timedRewardsStatus.RemoveAt(i);
			}
		}
		
		if (rewardsTimedStatusNode != null) {
			XmlNode tempTimedRewardStatus = FindNode(rewardsTimedStatusNode, rewardId);
			
			if (tempTimedRewardStatus != null) {
				rewardsTimedStatusNode.RemoveChild(tempTimedRewardStatus);
			}
		}

		if (save) {
			Save();
		}
	}

	/// <summary>
	/// Returns false when the reward is unknown or both status and start time are unchanged;
	/// otherwise overwrites both in memory and in the XML.
	/// </summary>
	public bool ChangeTimedRewardStatus(string rewardId, TimedRewardStatusData.TimedRewardStatus status, long startTime, bool save = true) {
		TimedRewardStatusData data = GetTimedRewardStatus(rewardId);

		if (data == null || (data.status == status && data.startTime == startTime)) {
			return false;
		}

		data.startTime = startTime;
		data.status = status;

		if (rewardsTimedStatusNode != null) {
			XmlNode node = FindNode(rewardsTimedStatusNode, rewardId);
			
			if (node != null) {
				ChangeNodeValue(node, "startTime", startTime);
				ChangeNodeValue(node, "status", status.ToString());
			}
		}

		if (save) {
			Save();
		}

		return true;
	}

	/// <summary>
	/// Each child's own children are handed to SpecialEventUserData to parse.
	/// </summary>
	private void SetSpecialEvents(XmlNode node) {
		specialEventsNode = node;
		_specialEvents.Clear();
		
		foreach (XmlNode child in node.ChildNodes) {
			_specialEvents.Add(new SpecialEventUserData(child.ChildNodes));
		}
	}

	/// <summary>
	/// A different count of events means a change. Otherwise each server event must exist locally
	/// with the same version, minLevel, start and end, where null server times count as 0. Example:
	/// one event on each side with the same key and fields, but server endTS 2000 against local
	/// 1500, returns true.
	/// </summary>
	private bool IsSpecialEventDataChanged (Dictionary<string, ServerData.miraToEvent> specialEvents) {
		if (specialEvents == null) {
			return false;
		}

		int specialEventsCount = specialEvents.Count;
		int _specialEventsCount = _specialEvents.Count;
		
		// Continue if both arrays are either empty or null
		if (specialEventsCount == 0 && _specialEventsCount == 0) {
			return false;
		}
		
		// There is new or deleted special event
		if (specialEventsCount != _specialEventsCount) {
			return true;
		}
		
		foreach (KeyValuePair<string, ServerData.miraToEvent> item in specialEvents) {
			string key = item.Key;
			ServerData.miraToEvent ev = item.Value;

			long specialEventStartTime = (ev.startTS != null) ? (long)ev.startTS : 0;
			long specialEventEndTime = (ev.endTS != null) ? (long)ev.endTS : 0;
			
			SpecialEventUserData data = GetSpecialEvent(key);

			if (data == null || data.version != ev.version || data.minLevel != ev.minLevel || data.startTime != specialEventStartTime || data.endTime != specialEventEndTime) {
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// On any difference, the whole list and the SpecialEvents element are rebuilt from the server
	/// data, skipping empty keys. The element is created if the save lacked one.
	/// </summary>
	private bool UpdateSpecialEvents (Dictionary<string, ServerData.miraToEvent> specialEvents, bool save = true) {
		if (!IsSpecialEventDataChanged(specialEvents)) {
			return false;
		}
		
		_specialEvents.Clear();

		if (specialEventsNode != null) {
			specialEventsNode.RemoveAll();
		} else {
			specialEventsNode = xmlDoc.CreateNode(XmlNodeType.Element, "SpecialEvents", string.Empty);
			rootNode.AppendChild(specialEventsNode);
		}

		if (specialEvents != null) {
			foreach (KeyValuePair<string, ServerData.miraToEvent> item in specialEvents) {
				string key = item.Key;
				
				if (string.IsNullOrEmpty(key)) {
					continue;
				}

				ServerData.miraToEvent ev = item.Value;

				long specialEventStartTime = (ev.startTS != null) ? (long)ev.startTS : 0;
				long specialEventEndTime = (ev.endTS != null) ? (long)ev.endTS : 0;

				SpecialEventUserData data = new SpecialEventUserData(key, ev.version, ev.minLevel, specialEventStartTime, specialEventEndTime);
				
				_specialEvents.Add(data);
				specialEventsNode.AppendChild(data.GetXMLNode(xmlDoc));
			}
		}

		if (save) {
			Save();
		}
		
		return true;
	}
	
	public SpecialEventUserData GetSpecialEvent (string eventName) {
		if (_specialEvents == null) {
			return null;
		}
		
		foreach (SpecialEventUserData data in _specialEvents) {
			if (data.eventName == eventName) {
				return data;
			}
		}
		
		return null;
	}

	public List<SpecialEventUserData> specialEvents {
		get {
			return _specialEvents;
		}
	}

	/// <summary>
	/// Updates url and version in memory and, when the SpecialEvents element exists, replaces the
	/// event's element with a fresh one from GetXMLNode. Unknown event names are ignored.
	/// </summary>
	public void SetSpecialEventUrl (string eventName, string url, int version, bool save = true) {
		SpecialEventUserData data = GetSpecialEvent(eventName);
		
		if (data != null) {
			data.url = url;
			data.version = version;
			
			if (specialEventsNode != null) {
				XmlNode node = FindNode(specialEventsNode, eventName);
				
				if (node != null) {
					specialEventsNode.RemoveChild(node);
				}
				
				specialEventsNode.AppendChild(data.GetXMLNode(xmlDoc));
				
				if (save) {
					Save();
				}
			}
		}
	}
	
	/// <summary>
	/// Each child is named by offer id and holds number, duration, endTime and status; missing
	/// values default to 0 and NotSetted.
	/// </summary>
	private void SetSpecialOffers (XmlNode node) {
		storeSpeicalOfferStatusNode = node;

		foreach (XmlNode item in node.ChildNodes) {
			string itemName = item.Name;

			if (string.IsNullOrEmpty(itemName)) {
				continue;
			}

			long _number = 0;
			long _duration = 0;
			long _endTime = 0;
			SpecialOfferData.SpecialOfferStatus _status = SpecialOfferData.SpecialOfferStatus.NotSetted;

			foreach (XmlNode _item in item.ChildNodes) {
				string _itemName = _item.Name;

				if (_itemName == "number") {
					_number = long.Parse(_item.InnerText);
				} else if (_itemName == "duration") {
					_duration = long.Parse(_item.InnerText);
				} else if (_itemName == "endTime") {
					_endTime = long.Parse(_item.InnerText);
				} else if (_itemName == "status") {
					_status = SpecialOfferData.GetOfferStatus(_item.InnerText);
				}
			}

			_specialOffers.Add(new SpecialOfferData(itemName, _number, _duration, _endTime, _status));
		}
	}

	public List<SpecialOfferData> specialOffers {
		get {
			return _specialOffers;
		}
	}

	public SpecialOfferData GetSpecialOfferStatus(string offerId) {
		foreach (SpecialOfferData data in _specialOffers) {
			if (data.id == offerId) {
				return data;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Adds only unknown ids, and creates the SpecialOffers element on first use.
	/// </summary>
	public bool AddSpecialOfferStatus(string offerId, long offerNumber, SpecialOfferData.SpecialOfferStatus status, long duration, long endTime, bool save = true) {
		SpecialOfferData data = GetSpecialOfferStatus(offerId);
		
		if (data != null) {
			return false;
		}

		_specialOffers.Add(new SpecialOfferData(offerId, offerNumber, duration, endTime, status));

		if (storeSpeicalOfferStatusNode == null) {
			storeSpeicalOfferStatusNode = xmlDoc.CreateNode(XmlNodeType.Element, "SpecialOffers", string.Empty);
			rootNode.AppendChild(storeSpeicalOfferStatusNode);
		}
		
		XmlNode node = AppendValueToParent(storeSpeicalOfferStatusNode, offerId, string.Empty);
		
		if (node != null) {
			AppendValueToParent(node, "number", offerNumber);
			AppendValueToParent(node, "duration", duration);
			AppendValueToParent(node, "endTime", endTime);
			AppendValueToParent(node, "status", status.ToString());
		}
		
		if (save) {
			Save();
		}
		
		return true;
	}
	
	public void RemoveSpecialOfferStatus(string offerId, bool save = true) {
		for (int i = 0; i < _specialOffers.Count; i++) {
			if (_specialOffers[i].id == offerId) {
				_specialOffers.RemoveAt(i);
			}
		}
		
		if (storeSpeicalOfferStatusNode != null) {
			XmlNode tempTimedSpecialOfferStatus = FindNode(storeSpeicalOfferStatusNode, offerId);
			
			if (tempTimedSpecialOfferStatus != null) {
				storeSpeicalOfferStatusNode.RemoveChild(tempTimedSpecialOfferStatus);
			}
		}
		
		if (save) {
			Save();
		}
	}
	
	/// <summary>
	/// Overwrites number, duration, end time and status together. The unchanged check compares
	/// status, end time and duration only.
	/// </summary>
	public bool ChangeSpecialOfferStatus(string offerId, long offerNumber, SpecialOfferData.SpecialOfferStatus status, long duration, long endTime, bool save = true) {
		SpecialOfferData data = GetSpecialOfferStatus(offerId);
		
		if (data == null || (data.status == status && data.endTime == endTime && data.duration == duration)) {
			return false;
		}

		data.number = offerNumber;
		data.duration = duration;
		data.endTime = endTime;
		data.status = status;
		
		if (storeSpeicalOfferStatusNode != null) {
			XmlNode node = FindNode(storeSpeicalOfferStatusNode, offerId);
			
			if (node != null) {
				ChangeNodeValue(node, "number", offerNumber);
				ChangeNodeValue(node, "duration", duration);
				ChangeNodeValue(node, "endTime", endTime);
				ChangeNodeValue(node, "status", status.ToString());
			}
		}
		
		if (save) {
			Save();
		}
		
		return true;
	}
	
	/// <summary>
	/// Overload that changes status alone; SetServerData uses it to mark offers Bought when their
	/// vGood is owned.
	/// </summary>
	public bool ChangeSpecialOfferStatus(string offerId, SpecialOfferData.SpecialOfferStatus status, bool save = true) {
		SpecialOfferData data = GetSpecialOfferStatus(offerId);
		
		if (data == null || data.status == status) {
			return false;
		}

		data.status = status;

		if (storeSpeicalOfferStatusNode != null) {
			XmlNode node = FindNode(storeSpeicalOfferStatusNode, offerId);
			
			if (node != null) {
				ChangeNodeValue(node, "status", status.ToString());
			}
		}
		
		if (save) {
			Save();
		}
		
		return true;
	}

	public Dictionary<string, string> segments {
		get {
			return _segments;
		}
	}

	/// <summary>
	/// Replaces all segments when they changed. Pairs with an empty key or value are skipped in
	/// both memory and XML.
	/// </summary>
	private bool UpdateSegments(Dictionary<string, string> segments, bool save = true) {
		if (!IsSegmentDataChanged(segments)) {
			return false;
		}

		_segments.Clear();
		
		if (segmentsNode != null) {
			segmentsNode.RemoveAll();
		} else {
			segmentsNode = xmlDoc.CreateNode(XmlNodeType.Element, "Segments", string.Empty);
			rootNode.AppendChild(segmentsNode);
		}

		if (segments != null) {
			foreach (KeyValuePair<string, string> item in segments) {
				string key = item.Key;
				string value = item.Value;
				
				if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value)) {
					continue;
				}

				_segments.Add(key, value);
				AppendValueToParent(segmentsNode, key, value);
			}
		}
		
		if (save) {
			Save();
		}
		
		return true;
	}
	
	/// <summary>
	/// Compares pair by pair in both directions. A server pair missing or different locally counts
	/// as added, and a local pair missing or different on the server counts as removed; each is
	/// logged to AnalyticsManager. A changed value counts as both. Example: local tier=a and server
	/// tier=b log "Segments:Removed:tier:a" and "Segments:Added:tier:b" and return true.
	/// </summary>
	private bool IsSegmentDataChanged (Dictionary<string, string> segments) {
		if (segments == null) {
			return false;
		}

		int segmentsCount = segments.Count;
		int _segmentsCount = _segments.Count;
		
		// Continue if both arrays are either empty or null
		if (segmentsCount == 0 && _segmentsCount == 0) {
			return false;
		}

		Dictionary<string, string> addedSegments = null;
		Dictionary<string, string> removedSegments = null;

		if (segmentsCount > 0) {
			foreach (KeyValuePair<string, string> item in segments) {
				string key = item.Key;
				string value = item.Value;

				if (_segmentsCount <= 0 || (!_segments.ContainsKey(key) || _segments[key] != value)) {
					if (addedSegments == null) {
						addedSegments = new Dictionary<string, string>(3);
					}

					addedSegments.Add(key, value);
					continue;
				}
			}

		}
		
		if (_segmentsCount > 0) {
			foreach (KeyValuePair<string, string> item in _segments) {
				string key = item.Key;
				string value = item.Value;

				if (segmentsCount <= 0 || (!segments.ContainsKey(key) || segments[key] != value)) {
					if (removedSegments == null) {
						removedSegments = new Dictionary<string, string>(3);
					}

					removedSegments.Add(key, value);
				}
			}
		}

		if (removedSegments != null) {
			foreach (KeyValuePair<string, string> item in removedSegments) {
				AnalyticsManager.LogEvent("Segments:Removed:" + item.Key + ":" + item.Value);
			}
		}

		if (addedSegments != null) {
			foreach (KeyValuePair<string, string> item in addedSegments) {
				AnalyticsManager.LogEvent("Segments:Added:" + item.Key + ":" + item.Value);
			}
		}
		
		return addedSegments != null || removedSegments != null;
	}

	private void SetSegments(XmlNode node) {
		segmentsNode = node;
		
		foreach (XmlNode item in node.ChildNodes) {
			string itemName = item.Name;
			string itemValue = item.InnerText;

			if (!string.IsNullOrEmpty(itemName) && !string.IsNullOrEmpty(itemValue)) {
				_segments.Add(itemName, itemValue);
			}
		}
	}

	/// <summary>
	/// Appends the purchase and its element, creating the Purchases element and the list on first
	/// use. It saves every time; there is no save argument.
	/// </summary>
	public void AddDLPurchase(DLPurchase purchase) {
		if (purchase == null) {
			return;
		}

		if (purchasesNode == null) {
			CreatePurchasesNode();
		}

		if (_purchases == null) {
			_purchases = new List<DLPurchase>();
		}

		_purchases.Add(purchase);

		purchasesNode.AppendChild(purchase.CreateNode(xmlDoc));
		Save();
	}

	/// <summary>
	/// Removes the first purchase with that receipt, then rebuilds the Purchases element from the
	/// remaining list so the XML order matches the list.
	/// </summary>
	public void RemoveReceipt(string receipt) {
		if (string.IsNullOrEmpty(receipt) || _purchases == null) {
			return;
		}

		int index = FindDLPurchaseIndex(receipt);

		if (index >= 0) {
			_purchases.RemoveAt(index);
			purchasesNode.RemoveAll();

			foreach (DLPurchase purchase in _purchases) {
				purchasesNode.AppendChild(purchase.CreateNode(xmlDoc));
			}

			Save();
		}
	}

	private int FindDLPurchaseIndex(string receipt) {
		for (int i = 0; i < _purchases.Count; i++) {
			if (_purchases[i].receipt == receipt) {
				return i;
			}
		}

		return -1;
	}

	public bool DoesReceiptAlreadyExist(string receipt) {
		return ((_purchases != null) && (FindDLPurchaseIndex(receipt) >= 0));
	}

	/// <summary>
	/// Returns the live list, which is null when no purchase was ever loaded or added.
	/// </summary>
	public List<DLPurchase> UnprocessedPurchases() {
		return _purchases;
	}

	public int UnprocessedPurchaseCount() {
		return (_purchases == null) ? 0 : _purchases.Count;
	}

	private void CreatePurchasesNode() {
		if (purchasesNode != null) {
			return;
		}

		purchasesNode = xmlDoc.CreateNode(XmlNodeType.Element, "Purchases", string.Empty);
		rootNode.AppendChild(purchasesNode);
	}

	private void SetPurchases(XmlNode node) {
		purchasesNode = node;

		XmlNodeList nodeList = node.ChildNodes;

		_purchases = new List<DLPurchase>(nodeList.Count);

		foreach (XmlNode itemNode in nodeList) {
			_purchases.Add(new DLPurchase(itemNode));
		}
	}

	public UserDurableRequestQueue durableRequestQueue {
		get {
			return _durableRequestQueue;
		}
	}

	public GSAnalyticsData gsAnalyticsData {
		get {
			return _gsAnalyticsData;
		}
	}

	private void CreateAnalyticsNode() {
		if (analyticsNode != null) {
			return;
		}

		analyticsNode = xmlDoc.CreateNode(XmlNodeType.Element, "Analytics", string.Empty);
		rootNode.AppendChild(analyticsNode);
	}

	private void SetAnalytics(XmlNode node) {
		analyticsNode = node;

		foreach (XmlNode item in node.ChildNodes) {
			switch (item.Name) {
				case "FailCountBeforeFinishLevel":
                    _failCountBeforeFinishLevel = new Dictionary<string, int>();

                    foreach (XmlNode predNode in item.ChildNodes) {
                        string levelSetId = predNode.Name;

                        if (!string.IsNullOrEmpty(levelSetId)) {
                            int num = 0;

                            if (!int.TryParse(predNode.InnerText, out num)) {
                                num = 0;
                                Debug.LogWarning("INT-PARSE-ERROR - failCountBeforeFinishLevel = '" + predNode.InnerText + "'");
                            }
                            
                            _failCountBeforeFinishLevel[levelSetId] = num;
                        }
                    }
                    
                    break;
				case "LevelNumberForFailCountBeforeFinishLevel":
                    _levelNumberForFailCountBeforeFinishLevel = new Dictionary<string, int>();

                    foreach (XmlNode levelNode in item.ChildNodes) {
                        string levelSetId = levelNode.Name;

                        if (!string.IsNullOrEmpty(levelSetId)) {
                            int num = 0;
                            
                            if (!int.TryParse(levelNode.InnerText, out num)) {
                                num = 0;
                                Debug.LogWarning("INT-PARSE-ERROR - levelNumberForFailCountBeforeFinishLevel = '" + levelNode.InnerText + "'");
                            }
                            
                            _levelNumberForFailCountBeforeFinishLevel[levelSetId] = num;
                        }
                    }
                    
                    break;
			}
		}
	}

	/// <summary>
	/// Stores a level set's fail count and the level it belongs to, replacing any count kept for an
	/// earlier level. Creates Analytics and both child elements on first use.
	/// </summary>
	public void SetFailCountBeforeFinishLevel(string levelSetName, LevelMode levelMode, int level, int failCount, bool save = true) {
		string levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
		
		_levelNumberForFailCountBeforeFinishLevel[levelSetId] = level;
		_failCountBeforeFinishLevel[levelSetId] = failCount;
		
		if (analyticsNode == null) {
			CreateAnalyticsNode();
		}
		
		XmlNode node = FindNode(analyticsNode, "FailCountBeforeFinishLevel");

		if (node == null) {
			node = AppendValueToParent(analyticsNode, "FailCountBeforeFinishLevel", string.Empty);
		}

		ChangeNodeValue(node, levelSetId, failCount);
		
		XmlNode _node = FindNode(analyticsNode, "LevelNumberForFailCountBeforeFinishLevel");
		
		if (_node == null) {
			_node = AppendValueToParent(analyticsNode, "LevelNumberForFailCountBeforeFinishLevel", string.Empty);
		}
		
		ChangeNodeValue(_node, levelSetId, level);

		if (save) {
			Save();
		}
	}

	/// <summary>
	/// Returns the stored count only for the level it was recorded with; any other level gives 0.
	/// Example: level 7 stored with 4 fails returns 4 for level 7 and 0 for level 8.
	/// </summary>
	public int FailCountBeforeFinishLevel(string levelSetName, LevelMode levelMode, int level) {
		string levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
		
		if (_levelNumberForFailCountBeforeFinishLevel.ContainsKey(levelSetId) && _levelNumberForFailCountBeforeFinishLevel[levelSetId] == level) {
			return _failCountBeforeFinishLevel[levelSetId];
		}

		return 0;
	}

	/// <summary>
	/// Keeps the statistics element references so SetStatisticsData(bool) can update them in place.
	/// Counts are read with int.Parse, and unknown type names are skipped.
	/// </summary>
	private void SetStatisticsData(XmlNode node) {
		statisticsNode = node;

		foreach (XmlNode item in node.ChildNodes) {
			switch (item.Name) {
				case "BonusUseCounts":
					bonusUseCountNode = item;

					foreach (XmlNode itemNode in item.ChildNodes) {
						BonusType type = Bonus.GetType(itemNode.Name);

						if (type != BonusType.None) {
							_bonusUseCounts.Add(type, int.Parse(itemNode.InnerText));
						}
					}

					break;
				case "BoosterUseCounts":
					boosterUseCountNode = item;

					foreach (XmlNode itemNode in item.ChildNodes) {
						BoosterType type = Booster.GetType(itemNode.Name);
						
						if (type != BoosterType.None) {
							_boosterUseCounts.Add(type, int.Parse(itemNode.InnerText));
						}
					}
					
					break;
			}
		}
	}

	public int BonusUseCount (BonusType bonusType) {
		return _bonusUseCounts.ContainsKey(bonusType) ? _bonusUseCounts[bonusType] : 0;
	}

	/// <summary>
	/// Counts in memory only; SetStatisticsData(bool) writes the counts out.
	/// </summary>
	public void BonusUsed (BonusType bonusType) {
		if (_bonusUseCounts.ContainsKey(bonusType)) {
			_bonusUseCounts[bonusType]++;
		} else {
			_bonusUseCounts[bonusType] = 1;
		}
	}

	public int BoosterUseCount(BoosterType boosterType) {
		return _boosterUseCounts.ContainsKey(boosterType) ? _boosterUseCounts[boosterType] : 0;
	}
	
	public void BoosterUsed(BoosterType boosterType) {
		if (_boosterUseCounts.ContainsKey(boosterType)) {
			_boosterUseCounts[boosterType]++;
		} else {
			_boosterUseCounts[boosterType] = 1;
		}
	}

	/// <summary>
	/// Creates any missing statistics elements, then writes each in-memory count as a child named
	/// by the enum's ToString. Those names must stay readable by Bonus.GetType and Booster.GetType
	/// on the next load.
	/// </summary>
	public void SetStatisticsData (bool save = true) {
		if (statisticsNode == null) {
			statisticsNode = xmlDoc.CreateNode(XmlNodeType.Element, "Statistics", string.Empty);
			rootNode.AppendChild(statisticsNode);
		}

		if (bonusUseCountNode == null) {
			bonusUseCountNode = xmlDoc.CreateNode(XmlNodeType.Element, "BonusUseCounts", string.Empty);
			statisticsNode.AppendChild(bonusUseCountNode);
		}

		if (boosterUseCountNode == null) {
			boosterUseCountNode = xmlDoc.CreateNode(XmlNodeType.Element, "BoosterUseCounts", string.Empty);
			statisticsNode.AppendChild(boosterUseCountNode);
		}

		foreach (KeyValuePair<BonusType, int> item in _bonusUseCounts) {
			ChangeNodeValue(bonusUseCountNode, item.Key.ToString(), item.Value);
		}

		foreach (KeyValuePair<BoosterType, int> item in _boosterUseCounts) {
			ChangeNodeValue(boosterUseCountNode, item.Key.ToString(), item.Value);
		}

		if (save) {
			Save();
		}
	}

	/// <summary>
	/// The overloads differ only in how the value becomes text: ints and longs by ToString, bools
	/// as "1" or "0".
	/// </summary>
	private XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, string value) {
		XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
		
		node.InnerText = value;
		parentNode.AppendChild(node);
		
		return node;
	}

	private XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, int value) {
		XmlNode node = xmlDoc.CreateNode (XmlNodeType.Element, nodeName, string.Empty);
		
		node.InnerText = value.ToString();
		parentNode.AppendChild (node);
		
		return node;
	}
	
	private XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, long value) {
		XmlNode node = xmlDoc.CreateNode (XmlNodeType.Element, nodeName, string.Empty);

		node.InnerText = value.ToString();
		parentNode.AppendChild (node);
		
		return node;
	}
	
	private XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, bool value) {
		XmlNode node = xmlDoc.CreateNode (XmlNodeType.Element, nodeName, string.Empty);
		
		node.InnerText = value? "1" : "0";
		parentNode.AppendChild (node);
		
		return node;
	}
	
	/// <summary>
	/// Returns the first direct child with that name, or null. Deeper descendants are not searched.
	/// </summary>
	private XmlNode FindNode(XmlNode parentNode, string nodeName) {
		foreach (XmlNode item in parentNode) {
			if (item.Name == nodeName) {
				return item;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Sets the first child with that name, adding it if missing, so writes never add a second
	/// element with an existing name.
	/// </summary>
	private void ChangeNodeValue(XmlNode parentNode, string nodeName, string value) {
		XmlNode node = FindNode(parentNode, nodeName);
		
		if (node != null) {
			node.InnerText = value;
		} else {
			AppendValueToParent(parentNode, nodeName, value);
		}
	}
	
	private void ChangeNodeValue(XmlNode parentNode, string nodeName, int value) {
		XmlNode node = FindNode(parentNode, nodeName);
		
		if (node != null) {
			node.InnerText = value.ToString();
		} else {
			AppendValueToParent(parentNode, nodeName, value);
		}
	}
	
	private void ChangeNodeValue(XmlNode parentNode, string nodeName, long value) {
		XmlNode node = FindNode(parentNode, nodeName);
		
		if (node != null) {
			node.InnerText = value.ToString();
		} else {
			AppendValueToParent(parentNode, nodeName, value);
		}
	}
	
	private void ChangeNodeValue(XmlNode parentNode, string nodeName, bool value) {
		XmlNode node = FindNode(parentNode, nodeName);
		
		if (node != null) {
			node.InnerText = value? "1" : "0";
		} else {
			AppendValueToParent(parentNode, nodeName, value);
		}
	}
	
	/// <summary>
	/// Returns false for a missing or empty file, or for XML that fails to parse; the constructor
	/// then builds a fresh save. XmlResolver is set to null so no external resources are resolved
	/// while parsing. UpdateUserDataBySaveVersion rewrites older layouts before the readers run.
	/// Each known top-level element goes to its reader; unknown ones are ignored, and missing ones
	/// leave their node fields null.
	/// </summary>
	private bool Load (string playerId) {
		string rawUserData = UserDataIO.LoadFile(GetFilename(playerId));
		
		if (string.IsNullOrEmpty(rawUserData)) {
			return false;
		}
		
		xmlDoc = new XmlDocument ();
		xmlDoc.XmlResolver = null;

		try {	
			xmlDoc.LoadXml(rawUserData);
		} catch(Exception e) {	
			Debug.Log("User Data XML Parse Error: " + e);
			return false;
		}
		
		rootNode = xmlDoc.DocumentElement;

		UpdateUserDataBySaveVersion(rootNode);
		
		foreach (XmlNode item in rootNode.ChildNodes) {
			string nodeName = item.Name;
			switch (nodeName) {
			case "Player":
				SetPlayer(item);
				break;
			case "Resources":
				SetResources(item);
				break;
			case "PlayerStatus":
				SetPlayerStatus(item);
				break;
			case "InGameItems":
				SetInGameItems(item);
				break;
			case "VGoods":
				SetVGoods(item);
				break;
			case "UnlockedBoosters":
				SetBoosterStatus(item);
				break;
			case "UnlockedPreBoosters":
				SetPreBoosterStatus(item);
				break;
			case "UnlockedBonuses":
				SetBonusStatus(item);
				break;
			case "Roadblocks":
				SetRoadblocks(item);
				break;
			case "CompletedTutorials":
				SetTutorials(item);
				break;
			case "LevelsStatus":
				SetLevelsStatus(item);
				break;
			case "LevelsProgress":
				SetLevelsProgress (item);
				break;
			case "Rewards":
				SetRewardsStatus(item);
				break;
			case "Segments":
				SetSegments(item);
				break;
			case "Purchases":
				SetPurchases(item);
				break;
			case "SpecialEvents":
				SetSpecialEvents(item);
				break;
			case "SpecialOffers":
				SetSpecialOffers(item);
				break;
			case "Analytics":
				SetAnalytics(item);
				break;
			case "Statistics":
				SetStatisticsData(item);
				break;
			}
		}
        
        return true;
	}

	/// <summary>
	/// Writes the whole document to the file named after the current _playerId and reports the
	/// result through UserDataSaved or UserDataSaveFailed. Before a document exists it does
	/// nothing.
	/// </summary>
	public void Save () {
		if (xmlDoc == null) {
			return;
		}
		
		bool isSuccess = UserDataIO.SaveFile(xmlDoc.OuterXml, GetFilename(_playerId), false);

		if (isSuccess) {
			EventManager.UserDataSaved();
		} else {
			EventManager.UserDataSaveFailed();
		}
	}
	
	/// <summary>
	/// Example: player id abc is stored as UserData_abc.
	/// </summary>
	private string GetFilename(string playerId) {
		return "UserData_" + playerId;
	}

	/// <summary>
	/// Migration is keyed on the LastPlayedVersion stored in the file, not on the bundle version,
	/// and saves without it are left unchanged. Versions up to and including 1.1.6 are converted.
	/// </summary>
	private void UpdateUserDataBySaveVersion(XmlNode rootNode) {
		XmlNode playerNode = FindNode(rootNode, "Player");

		if (playerNode == null) {
			return;
		}

		XmlNode lastPlayedVersionNode = FindNode(playerNode, "LastPlayedVersion");

		if (lastPlayedVersionNode == null) {
			return;
		}

		Version tmpVersion = new Version(lastPlayedVersionNode.InnerText);

		if (tmpVersion <= new Version("1.1.6")) {
			UpdateUserDataVersion1_1_6(rootNode);
		}

	}

	/// <summary>
	/// Converts layouts in which LastFinishedLevels, IsCurrentLevelJustUnlocked and the two
	/// analytics fail maps were single array strings. Each becomes one child per array index, named
	/// after the LevelMode with that value. Example: a text that Utils.ConvertToIntArray turns into
	/// 4 and 2 becomes two children, named after LevelMode values 0 and 1, holding 4 and 2.
	/// </summary>
	private void UpdateUserDataVersion1_1_6(XmlNode rootNode) {
		XmlNode levelsStatusNode = FindNode(rootNode, "LevelsStatus");
		
		if (levelsStatusNode != null) {
			XmlNode tmpNodeLastFinishedLevel = FindNode(levelsStatusNode, "LastFinishedLevels");
			if (tmpNodeLastFinishedLevel != null) {
				int[] lastFinishedLevel = Utils.ConvertToIntArray(tmpNodeLastFinishedLevel.InnerText);
				if (lastFinishedLevel != null) {
					tmpNodeLastFinishedLevel.RemoveAll();
					
					for (int i = 0; i < lastFinishedLevel.Length; i++) {
						AppendValueToParent(tmpNodeLastFinishedLevel, ((LevelMode)i).ToString(), lastFinishedLevel[i]);
					}
				}
			}
			
			XmlNode tmpNodeIsCurrentLevelJustUnlocked = FindNode(levelsStatusNode, "IsCurrentLevelJustUnlocked");
			if (tmpNodeIsCurrentLevelJustUnlocked != null) {
				bool[] isCurrentLevelJustUnlocked = Utils.ConvertToBoolArray(tmpNodeIsCurrentLevelJustUnlocked.InnerText);
				if (isCurrentLevelJustUnlocked != null) {
					tmpNodeIsCurrentLevelJustUnlocked.RemoveAll();
					
					for (int i = 0; i < isCurrentLevelJustUnlocked.Length; i++) {
						AppendValueToParent(tmpNodeIsCurrentLevelJustUnlocked, ((LevelMode)i).ToString(), isCurrentLevelJustUnlocked[i]);
					}
				}
			}
		}

		XmlNode analyticsNode = FindNode(rootNode, "Analytics");
		
		if (analyticsNode != null) {
			XmlNode tmpNodeFailCountBeforeFinishLevel = FindNode(analyticsNode, "FailCountBeforeFinishLevel");
			
			if (tmpNodeFailCountBeforeFinishLevel != null) {
				int[] failCountBeforeFinishLevel = Utils.ConvertToIntArray(tmpNodeFailCountBeforeFinishLevel.InnerText);
				
				if (failCountBeforeFinishLevel != null) {
					tmpNodeFailCountBeforeFinishLevel.RemoveAll();
					
					for (int i = 0; i < failCountBeforeFinishLevel.Length; i++) {
						AppendValueToParent(tmpNodeFailCountBeforeFinishLevel, ((LevelMode)i).ToString(), failCountBeforeFinishLevel[i]);
					}
				}
			}
			
			XmlNode tmpNodeLevelNumberForFailCountBeforeFinishLevel = FindNode(analyticsNode, "LevelNumberForFailCountBeforeFinishLevel");
			
			if (tmpNodeLevelNumberForFailCountBeforeFinishLevel != null) {
				int[] levelNumberForFailCountBeforeFinishLevel = Utils.ConvertToIntArray(tmpNodeLevelNumberForFailCountBeforeFinishLevel.InnerText);
				
				if (levelNumberForFailCountBeforeFinishLevel != null) {
					tmpNodeLevelNumberForFailCountBeforeFinishLevel.RemoveAll();
					
					for (int i = 0; i < levelNumberForFailCountBeforeFinishLevel.Length; i++) {
						AppendValueToParent(tmpNodeLevelNumberForFailCountBeforeFinishLevel, ((LevelMode)i).ToString(), levelNumberForFailCountBeforeFinishLevel[i]);
					}
				}
			}
		}
	}

	/// <summary>
	/// A change to the extra energy slot item recomputes the energy maximum without saving; a
	/// change to the energy item re-syncs its refill timer.
	/// </summary>
	private void OnInGameItemChanged(InGameItem item) {
        string key = item.settings.key;

        if (key == InGameItemKeys.GetExtraEnergySlotKey()) {
            UpdateEnergyExtraSlotCount(item.count, false);
        } else if (key == InGameItemKeys.GetEnergyKey()) {
            UpdateEnergyTimer();
        }
    }

	/// <summary>
	/// When game settings change, reattaches settings to every item, adds any new items and
	/// re-initialises energy.
	/// </summary>
	private void OnGameSettingsChanged() {
        UpdateInGameItems(dataManager.inGameItemSettings);
		InitEnergy();
    }
	
}
