/*
 * Loads reward definitions from XML, turns them into concrete rewards and credits them to the
 * player. Plain rewards and routines live in flat lists, while level and timed level rewards are
 * stored per level set name. Timed rewards carry a status in DataManager.userData.
 * UpdateTimedLevelRewards and CheckExpiredTimedLevelRewards move that status between NotSetted,
 * Running, Unlocked and Expired, and CollectReward sets it to Collected. Each status change and
 * each collection is reported to GSManager under a prefix and number split from the reward id.
 * Facebook login and friend list events, subscribed in the constructor, drive the two Facebook
 * rewards.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Ixtefen;

/// <summary>
/// One reward definition or one concrete reward. In a concrete reward built by RewardManager,
/// isVGoodsRandom is false and vGoods holds only the chosen goods.
/// </summary>
public class RewardData
{
	public string id;
	public int hardCoin;
	public int softCoin;
	public Dictionary<string, int> vGoods;
	public bool isVGoodsRandom;

	public RewardData (string id, int hardCoin, int softCoin, Dictionary<string, int> vGoods, bool randomVGoods = false)
	{
		this.id = id;
		this.hardCoin = hardCoin;
		this.softCoin = softCoin;
		this.vGoods = vGoods;
		this.isVGoodsRandom = randomVGoods;
	}

	/// <summary>
	/// Reads child elements hardCoin, softCoin and vGoods, and ignores any others. Coins left out
	/// stay 0, and int.Parse throws on text that is not a number.
	/// </summary>
	public RewardData (string id, XmlNodeList nodeList)
	{
		this.id = id;
		foreach (XmlNode node in nodeList) {
			string nodeName = node.Name;
			if (nodeName == "hardCoin") {
				hardCoin = int.Parse (node.InnerText);
			} else if (nodeName == "softCoin") {
				softCoin = int.Parse (node.InnerText);
			} else if (nodeName == "vGoods") {
				XmlNode attrNode = node.Attributes.GetNamedItem ("random");
				if (attrNode != null) {
					// Only the exact string "true" switches on random mode.
					isVGoodsRandom = attrNode.Value == "true";
				}
				
				string vGoodsString = node.InnerText;
				if (!string.IsNullOrEmpty (vGoodsString)) {
					// The text is a flat list of alternating key and count, so "a,2,b,3" gives
					// {a:2, b:3}. With an odd count the last key has no count and is dropped. With
					// fewer than two parts vGoods stays null. A repeated key makes Dictionary.Add
					// throw.
					string[] components = vGoodsString.Split (new char[] {','});
					int vGoodsCount = components.Length;
					if (vGoodsCount >= 2) {
						vGoods = new Dictionary<string, int> (vGoodsCount / 2);
						for (int i = 0; i + 1 < vGoodsCount; i += 2) {
							vGoods.Add (components [i], int.Parse (components [i + 1]));
						}
					}
				}
			}
		}
	}
}

/// <summary>
/// level is the level the reward is tied to, and triggerLevel is the finished level that starts
/// tracking it. duration is added to a start time from Utils.GetGMTInSeconds, so it uses the same
/// seconds scale.
/// </summary>
public class TimedRewardData : RewardData
{
	public int level;
	public LevelMode levelMode;
	public int triggerLevel;
	public long duration;

	public TimedRewardData (string id, int level, LevelMode levelMode, int triggerLevel, long duration, int hardCoin, int softCoin, Dictionary<string, int> vGoods, bool randomVGoods = false)
		:base ( id, hardCoin, softCoin, vGoods, randomVGoods)
	{
		this.level = level;
		this.levelMode = levelMode;
		this.triggerLevel = triggerLevel;
		this.duration = duration;
	}
	
	public TimedRewardData (string id, int level, LevelMode levelMode, int triggerLevel, long duration, XmlNodeList nodeList)
		:base (id, nodeList)
	{
		this.level = level;
		this.levelMode = levelMode;
		this.triggerLevel = triggerLevel;
		this.duration = duration;
	}
}

public class TimedRewardStatusData
{
	public enum TimedRewardStatus
	{
		NotSetted,
		Running,
		Expired,
		Unlocked,
		Collected
	}

	public string id;
	public long startTime;
	public TimedRewardStatus status;
	
	public TimedRewardStatusData (string id, long startTime, TimedRewardStatus status)
	{
		this.id = id;
		this.startTime = startTime;
		this.status = status;
	}

	/// <summary>
	/// Any name that is not an exact enum name, including null, quietly becomes NotSetted.
	/// </summary>
	public static TimedRewardStatus GetRewardStatus (string type)
	{
		TimedRewardStatus status = TimedRewardStatus.NotSetted;
		try {
			status = (TimedRewardStatus)Enum.Parse (typeof(TimedRewardStatus), type);
		} catch (Exception) {
		}
		return status;
	}
}

public class RewardManager
{
	public static readonly string facebookConnectRewardsKey = "facebook_connect";
	public static readonly string facebookFriendsRewardsKey = "facebook_friends";

	private DataManager dataManager;

	private List<RewardData> rewards;
	private Dictionary<string, List<RewardData>> levelRewards;
	private Dictionary<string, List<TimedRewardData>> timedLevelRewards;
	private List<RewardData> routines;
	
	//Settings
	private int _levelRewardPopupSlashCountForSlashTheBox;
	private int _levelRewardPopupSlashCountForHelperButton;
	private int _levelRewardPopupTouchCountForHelperButton;
	private int _levelRewardPopupHelperButtonShowCountForPermenant;

	private int _friendCountToUnlockFriendReward;

	public int levelRewardPopupSlashCountForSlashTheBox {
		get { return _levelRewardPopupSlashCountForSlashTheBox; }
	}

	public int levelRewardPopupSlashCountForHelperButton {
		get { return _levelRewardPopupSlashCountForHelperButton; }
	}

	public int levelRewardPopupTouchCountForHelperButton {
		get { return _levelRewardPopupTouchCountForHelperButton; }
	}

	public int levelRewardPopupHelperButtonShowCountForPermenant {
		get { return _levelRewardPopupHelperButtonShowCountForPermenant; }
	}

	public int friendCountToUnlockFriendReward {
		get { return _friendCountToUnlockFriendReward; }
	}

	/// <summary>
	/// Static events keep a reference to this instance through these handlers.
	/// </summary>
	public RewardManager (DataManager dataManager)
	{
		this.dataManager = dataManager;
		GSEventManager.OnFriendsListUpdated += OnFriendListUpdated;
		GSEventManager.OnFacebookAuthChange += OnFacebookStatusChange;
	}
	
	/// <summary>
	/// The rewards and routines lists are rebuilt on each call. The settings fields are only
	/// overwritten when their element is present, so missing ones keep earlier values, or 0 on the
	/// first load. A reward node without an id attribute throws, because GetNamedItem returns null.
	/// </summary>
	public void SetRewards (XmlNodeList rewardsNode)
	{
		//Reset
		this.rewards = new List<RewardData> ();
		this.routines = new List<RewardData> ();
		
		foreach (XmlNode node in rewardsNode) {
			string nodeName = node.Name;
			if (nodeName == "rewards") {
				foreach (XmlNode rewardNode in node.ChildNodes) {
					rewards.Add (new RewardData (rewardNode.Attributes.GetNamedItem ("id").Value, rewardNode.ChildNodes));
				}
			} else if (nodeName == "routines") {
				foreach (XmlNode routineNode in node.ChildNodes) {
					string routineId = routineNode.Attributes.GetNamedItem ("id").Value;
					routines.Add (new RewardData (routineId, routineNode.ChildNodes));
				}
			} else if (nodeName == "settings") {
				foreach (XmlNode settings in node.ChildNodes) {
					string settingsName = settings.Name;
					if (settingsName == "levelRewards") {
						foreach (XmlNode setting in settings.ChildNodes) {
							string settingName = setting.Name;
							if (settingName == "slashCountForSlashTheBox") {
								_levelRewardPopupSlashCountForSlashTheBox = int.Parse (setting.InnerText);
							} else if (settingName == "slashCountForHelperButton") {
								_levelRewardPopupSlashCountForHelperButton = int.Parse (setting.InnerText);
							} else if (settingName == "touchCountWithoutSlashForHelperButton") {
								_levelRewardPopupTouchCountForHelperButton = int.Parse (setting.InnerText);
							} else if (settingName == "helperButtonShowCountForPermenant") {
								_levelRewardPopupHelperButtonShowCountForPermenant = int.Parse (setting.InnerText);
							}
						}
					} else if (settingsName == "facebookFriends") {
						foreach (XmlNode setting in settings.ChildNodes) {
							string settingName = setting.Name;
							if (settingName == "friendCountToUnlock") {
								_friendCountToUnlockFriendReward = int.Parse (setting.InnerText);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Replaces the whole list for this level set. Empty or missing input returns early and leaves
	/// any earlier list for the set in place.
	/// </summary>
	public void SetLevelRewards (string levelSetName, XmlNodeList rewardsNode)
	{
		if (string.IsNullOrEmpty (levelSetName) || rewardsNode == null || rewardsNode.Count == 0) {
			return;
		}

		if (levelRewards == null) {
			levelRewards = new Dictionary<string, List<RewardData>> ();
		}

		List<RewardData> rewardsList = new List<RewardData> ();
		foreach (XmlNode rewardNode in rewardsNode) {
			string rewardId = rewardNode.Attributes.GetNamedItem ("id").Value;
			rewardsList.Add (new RewardData (rewardId, rewardNode.ChildNodes));
		}
		levelRewards [levelSetName] = rewardsList;
	}

	public void RemoveLevelRewards (string levelSetName)
	{
		if (levelRewards != null && levelRewards.ContainsKey (levelSetName)) {
			levelRewards.Remove (levelSetName);
		}
	}

	/// <summary>
	/// Each node needs id, level, triggerLevel, levelMode and dur attributes. Any levelMode other
	/// than "Casual" counts as Ninja.
	/// </summary>
	public void SetTimedLevelRewards (string levelSetName, XmlNodeList rewardsNode)
	{
		if (string.IsNullOrEmpty (levelSetName) || rewardsNode == null || rewardsNode.Count == 0) {
			return;
		}

		if (timedLevelRewards == null) {
			timedLevelRewards = new Dictionary<string, List<TimedRewardData>> ();
		}

		List<TimedRewardData> rewardsList = new List<TimedRewardData> ();
		foreach (XmlNode rewardNode in rewardsNode) {
			string rewardId = rewardNode.Attributes.GetNamedItem ("id").Value;
			int level = int.Parse (rewardNode.Attributes.GetNamedItem ("level").Value);
			int triggerLevel = int.Parse (rewardNode.Attributes.GetNamedItem ("triggerLevel").Value);
			LevelMode levelMode = rewardNode.Attributes.GetNamedItem ("levelMode").Value == "Casual" ? LevelMode.Casual : LevelMode.Ninja;
			long duration = long.Parse (rewardNode.Attributes.GetNamedItem ("dur").Value);
			rewardsList.Add (new TimedRewardData (rewardId, level, levelMode, triggerLevel, duration, rewardNode.ChildNodes));
		}
		timedLevelRewards [levelSetName] = rewardsList;
	}
	
	public void RemoveTimedLevelRewards (string levelSetName)
	{
		if (timedLevelRewards != null && timedLevelRewards.ContainsKey (levelSetName)) {
			timedLevelRewards.Remove (levelSetName);
		}
	}

	/// <summary>
	/// Both level numbers must be positive. Running timers are expired first, so statuses are
	/// judged against current time. For each still-collectable reward of this set and mode: a
	/// reward at or below the unlocked level becomes Unlocked if it sits exactly at it and already
	/// has a status, or Expired if the player has gone past it. A reward still ahead and already
	/// triggered gets its first status. Writes use save false, and user data is saved once at the
	/// end.
	/// </summary>
	public void UpdateTimedLevelRewards (string levelSetName, LevelMode levelMode, int lastFinishedLevel, int unlockedLevel, int totalLevelCount)
	{
		if (timedLevelRewards == null) {
			return;
		}
		
		if (!string.IsNullOrEmpty (levelSetName) && timedLevelRewards.ContainsKey (levelSetName) && lastFinishedLevel > 0 && unlockedLevel > 0) {
			CheckExpiredTimedLevelRewards ();

			bool dataUpdated = false;
			foreach (TimedRewardData rawData in timedLevelRewards[levelSetName]) {
				string rewardId = rawData.id;
				
				if (rawData.levelMode == levelMode && IsTimedRewardAvailableForCollect (rewardId)) {
					int rewardLevel = rawData.level;
					int triggerLevel = rawData.triggerLevel;
					if (rewardLevel <= unlockedLevel) {
						//Unlocked
						TimedRewardStatusData.TimedRewardStatus status = TimedRewardStatusData.TimedRewardStatus.NotSetted;
						bool statusChanged = false;

						// A reward at the unlocked level with no stored status is left alone here;
						// only tracked rewards become Unlocked.
						if (rewardLevel == unlockedLevel) {
							TimedRewardStatusData data = GetTimedRewardStatus (rewardId);
							if (data != null && data.status != TimedRewardStatusData.TimedRewardStatus.Unlocked) {
								status = TimedRewardStatusData.TimedRewardStatus.Unlocked;
								statusChanged = true;
							}
						} else {
							// Example: reward level 5 with unlocked level 8 means the player
							// passed it without collecting, so it expires.
							status = TimedRewardStatusData.TimedRewardStatus.Expired;
							statusChanged = true;
						}

						if (statusChanged) {
							ChangeTimedRewardStatus (rewardId, status, false);
							dataUpdated = true;
						}

					} else if (rewardLevel <= totalLevelCount && rewardLevel > unlockedLevel && triggerLevel <= lastFinishedLevel && GetTimedRewardStatus (rewardId) == null) {
						//Add ignore if the reward id is already in the database
						TimedRewardStatusData.TimedRewardStatus status;
						long startTime = 0;
						// Example: reward level 10, trigger 5. Finishing level 5 records NotSetted
						// with start 0. A reward first seen when level 6 is finished starts
						// Running now. Once any status exists, this branch skips the reward.
						if (rawData.triggerLevel == lastFinishedLevel) {
							status = TimedRewardStatusData.TimedRewardStatus.NotSetted;
						} else {
							status = TimedRewardStatusData.TimedRewardStatus.Running;
							startTime = Utils.GetGMTInSeconds ();
						}
						AddTimedRewardStatus (rewardId, status, startTime, false);
						dataUpdated = true;
					}
				}
			}

			if (dataUpdated) {
				dataManager.userData.Save ();
			}
		}
	}
	
	/// <summary>
	/// A reward with no status record counts as available. It is unavailable once collected in user
	/// data or once its status is Collected or Expired.
	/// </summary>
	private bool IsTimedRewardAvailableForCollect (string rewardId)
	{
		if (IsRewardCollected (rewardId)) {
			return false;
		} else {
			TimedRewardStatusData data = GetTimedRewardStatus (rewardId);
			if (data != null) {
				TimedRewardStatusData.TimedRewardStatus status = data.status;
				
				if (status == TimedRewardStatusData.TimedRewardStatus.Collected || status == TimedRewardStatusData.TimedRewardStatus.Expired) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Scans every stored timed status. Statuses whose id matches no loaded timed reward, for
	/// example after RemoveTimedLevelRewards, are purged. Running ones past their duration become
	/// Expired with their start time kept. Nothing happens while no timed rewards are loaded at
	/// all.
	/// </summary>
	private void CheckExpiredTimedLevelRewards ()
	{
		long now = Utils.GetGMTInSeconds ();
		
		UserData userData = dataManager.userData;
		List <string> invalidIds = null;
		List <TimedRewardStatusData> statusData = userData.timedRewardsStatus;
		if (statusData != null && timedLevelRewards != null) {
			bool dataUpdated = false;
			
			for (int i = 0; i < statusData.Count; ++i) {
				TimedRewardStatusData status = statusData [i];
				TimedRewardData rawData = FindRawTimedLevelRewardData (status.id);
				
				if (rawData == null) {
					// Ids are collected here and removed only after the indexed scan of the status
					// list has finished.
					if (invalidIds == null) {
						invalidIds = new List<string> ();
					}
					invalidIds.Add (status.id);
					dataUpdated = true;
					continue;
				}

				if (status.status == TimedRewardStatusData.TimedRewardStatus.Running) {
					// Example: start 1000, duration 3600, now 4700; 4600 is less than 4700, so the
					// reward expires.
					if (status.startTime + rawData.duration < now) {
						ChangeTimedRewardStatus (status.id, TimedRewardStatusData.TimedRewardStatus.Expired, status.startTime, false);
						dataUpdated = true;
					}
				}
			}

			//Remove invalid statuses
			if (invalidIds != null) {
				foreach (string id in invalidIds) {
					dataManager.userData.RemoveTimedLevelRewardStatus (id, false);
				}
			}

			if (dataUpdated) {
				userData.Save ();
			}
		}
	}

	private TimedRewardStatusData GetTimedRewardStatus (string rewardId)
	{
		return dataManager.userData.GetTimedRewardStatus (rewardId);
	}

	/// <summary>
	/// Reading this runs the expiry check first, which can change and save user data.
	/// </summary>
	public List<TimedRewardStatusData> timedRewardsStatus {
		get {
			CheckExpiredTimedLevelRewards ();
			return dataManager.userData.timedRewardsStatus; 
		}
	}

	public void AddTimedRewardStatus (string rewardId, TimedRewardStatusData.TimedRewardStatus status, long startTime, bool save = true)
	{
		dataManager.userData.AddTimedRewardStatus (rewardId, status, startTime, save);

		SendTimedRewardStatusToGameSpark (rewardId, status, startTime);
	}

	public void ChangeTimedRewardStatus (string rewardId, TimedRewardStatusData.TimedRewardStatus status, bool save = true)
	{
		//NOTE: GameSpark report tool don't want Tresshold time to be updated at this case
		//		so having the same time will fix that
		TimedRewardStatusData data = dataManager.userData.GetTimedRewardStatus (rewardId);
		// A reward with no stored status reports a start time of 0.
		long startTime = data != null ? data.startTime : 0;

		ChangeTimedRewardStatus (rewardId, status, startTime, save);
	}

	public void ChangeTimedRewardStatus (string rewardId, TimedRewardStatusData.TimedRewardStatus status, long startTime, bool save = true)
	{
		dataManager.userData.ChangeTimedRewardStatus (rewardId, status, startTime, save);

		SendTimedRewardStatusToGameSpark (rewardId, status, startTime);
	}

	private void SendTimedRewardStatusToGameSpark (string rewardId, TimedRewardStatusData.TimedRewardStatus status, long startTime)
	{
		string prefix;
		int parameter;
		GetRewardPrefixAndParamater (rewardId, out prefix, out parameter);
		GSManager.Instance.ProcessTimedGiftStatus (prefix, parameter, status.ToString (), startTime);
	}

	private bool isVGoodValid (string key)
	{
		return key == InGameItemKeys.GetEnergyKey () || Booster.GetType (key) != BoosterType.None;
	}

	/// <summary>
	/// Walks the list built by SetRewards, so SetRewards must run first; a null list throws in the
	/// loop.
	/// </summary>
	public RewardData FindRawRewardData (string id)
	{
		foreach (RewardData rawData in rewards) {
			if (rawData.id == id) {
				return rawData;
			}
		}
		return null;
	}
	
	public RewardData FindRawLevelRewardData (string rewardId)
	{
		if (levelRewards != null) {
			foreach (List <RewardData> levelRawData in levelRewards.Values) {
				foreach (RewardData rawData in levelRawData) {
					if (rawData.id == rewardId) {
						return rawData;
					}
				}
			}
		}
		return null;
	}

	public TimedRewardData FindRawTimedLevelRewardData (string levelSetName, string rewardId)
	{
		if (timedLevelRewards != null && timedLevelRewards.ContainsKey (levelSetName)) {
			List <TimedRewardData> levelRawData = timedLevelRewards [levelSetName];
			foreach (TimedRewardData rawData in levelRawData) {
				if (rawData.id == rewardId) {
					return rawData;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Searches every level set and returns the first id match in dictionary enumeration order.
	/// </summary>
	public TimedRewardData FindRawTimedLevelRewardData (string rewardId)
	{
		if (timedLevelRewards != null) {
			foreach (List <TimedRewardData> levelRawData in timedLevelRewards.Values) {
				foreach (TimedRewardData rawData in levelRawData) {
					if (rawData.id == rewardId) {
						return rawData;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Splits trailing digits off the id. For "level12" the scan stops at 'l', index 4, giving
	/// prefix "level" and parameter 12. "bonus" has no digits, so it gives itself and 0. An
	/// all-digit id, or a null or empty one, gives null and 0. A digit run too long for int makes
	/// int.Parse throw.
	/// </summary>
	public static void GetRewardPrefixAndParamater (string id, out string prefix, out int parameter)
	{
		if (!string.IsNullOrEmpty (id)) {
			int lastIdx;
			int length = id.Length;
			
			for (lastIdx = length - 1; lastIdx >= 0; lastIdx--) {
				int value;
				if (!int.TryParse (id.Substring (lastIdx, 1), out value)) {
					break;
				}
			}
			
			if (lastIdx >= length - 1) {
				//Not having parameter
				prefix = id;
				parameter = 0;
			} else if (lastIdx < 0) {
				prefix = null;
				parameter = 0;
			} else {
				prefix = id.Substring (0, lastIdx + 1);
				parameter = int.Parse (id.Substring (lastIdx + 1, id.Length - lastIdx - 1));
			}
		} else {
			prefix = null;
			parameter = 0;
		}
	}
	
	/// <summary>
	/// Builds the goods a player would actually get from one definition. It returns false for null
	/// input, or when coins are zero and no goods are picked. vGoods can come back empty rather
	/// than null when the definition had goods but none qualified.
	/// </summary>
	private bool GetRewardGoods (RewardData rawData, out int hardCoin, out int softCoin, out Dictionary <string, int> vGoods)
	{
		//Reset
		hardCoin = 0;
		softCoin = 0;
		vGoods = null;
		
		if (rawData == null) {
			return false;
		}

		Dictionary <string, int> rawVGoods = rawData.vGoods;
		if (rawVGoods != null && rawVGoods.Count > 0) {
			vGoods = new Dictionary<string, int> (rawVGoods.Count);
			if (rawData.isVGoodsRandom) {
				List<string> vGoodsList = new List<string> ();
				// "AllBoosters" widens the pool to every BoosterType except None, and its value
				// becomes the count of whichever booster is picked. Example: {AllBoosters:2}
				// yields one weighted booster key with count 2.
				if (rawVGoods.ContainsKey("AllBoosters")) {
					Array typeArray = Enum.GetValues (typeof(BoosterType));
					foreach (BoosterType boosterType in typeArray) {
						if (boosterType != BoosterType.None) {
							vGoodsList.Add (InGameItemKeys.GetBoosterKey (boosterType));
						}
					}
				} else {
					foreach (KeyValuePair<string, int> kvp in rawVGoods) {
						string key = kvp.Key;
						if (isVGoodValid (key)) {
							vGoodsList.Add (key);
						}
					}
				}

				if (vGoodsList.Count > 0) {
					string userNeededVGood = GetRandomGoodsForUser (vGoodsList);
	
					if (!string.IsNullOrEmpty (userNeededVGood)) {
						// A key picked from the definition's own keys is sure to be in rawVGoods,
						// because candidates came from it.
						int count = rawVGoods.ContainsKey ("AllBoosters") ? rawVGoods ["AllBoosters"] : rawVGoods [userNeededVGood];
						vGoods.Add (userNeededVGood, count);
					}
				}
			} else {
				// In fixed mode every valid key is copied with its count, and unknown keys are
				// dropped.
				foreach (KeyValuePair<string, int> kvp in rawVGoods) {
					string key = kvp.Key;
					if (isVGoodValid (key)) {
						vGoods.Add (key, kvp.Value);
					}
				}
			}
		}
		hardCoin = rawData.hardCoin;
		softCoin = rawData.softCoin;

		if (hardCoin > 0 || softCoin > 0 || (vGoods != null && vGoods.Count > 0)) {
			return true;
		}

		return false;
	}
	
	public RewardData GetReward (string rewardId)
	{
		RewardData rawData = FindRawRewardData (rewardId);
		if (rawData != null) {
			return CreateRewardDataFromRawData (rawData);
		}
		return null;
	}
	
	public RewardData GetLevelReward (string rewardId)
	{
		RewardData raData = FindRawLevelRewardData (rewardId);
		if (raData != null) {
			return CreateRewardDataFromRawData (raData);
		}
		return null;
	}
	
	public RewardData GetTimedLevelReward (string rewardId)
	{
		RewardData raData = FindRawTimedLevelRewardData (rewardId);
		if (raData != null) {
			return CreateRewardDataFromRawData (raData);
		}
		return null;
	}

	/// <summary>
	/// Random choices are made on every call, so two calls can give different goods. The result has
	/// random mode off, so the choice is fixed from then on.
	/// </summary>
	private RewardData CreateRewardDataFromRawData (RewardData rawData)
	{
		int hardCoin;
		int softCoin;
		Dictionary<string, int> vGoods;
		bool dataAvailable = GetRewardGoods (rawData, out hardCoin, out softCoin, out vGoods);
		return dataAvailable ? new RewardData (rawData.id, hardCoin, softCoin, vGoods, false) : null;
	}

	/// <summary>
	/// Rejects null, already collected ids and ids whose prefix is null. Currency and items are
	/// written with save false, and user data is saved once after the reward is marked collected.
	/// Goods with a count of 0 or less, or with no matching item, are skipped; only energy is sent
	/// to analytics among goods. GSManager gets the same coin and goods figures.
	/// </summary>
	public bool CollectReward (RewardData rewardData, string reasonInfo)
	{
		if (rewardData == null) {
			return false;
		}

		string rewardId = rewardData.id;

		UserData userData = dataManager.userData;
		if (userData.IsRewardCollected (rewardId))
			return false;

		string prefix;
		int parameter;
		GetRewardPrefixAndParamater (rewardId, out prefix, out parameter);

		if (prefix == null) {
			return false;
		}
		
		int hardCoin = rewardData.hardCoin;
		int softCoin = rewardData.softCoin;
		Dictionary <string, int> vGoods = rewardData.vGoods;
		
		if (hardCoin > 0) {
			dataManager.SetHardCoin (dataManager.hardCoin + hardCoin, false);
			
			AnalyticsManager.GainResource (AnalyticsManager.ResourceCurrency.HardCoin, 
			                               hardCoin, 
			                               AnalyticsManager.ResourceItemType.Gift, 
			                               reasonInfo);
		}
		
		if (softCoin > 0) {
			dataManager.SetSoftCoin (dataManager.softCoin + softCoin, false);
			
			AnalyticsManager.GainResource (AnalyticsManager.ResourceCurrency.SoftCoin, 
			                               softCoin, 
			                               AnalyticsManager.ResourceItemType.Gift, 
			                               reasonInfo);
		}
		
		if (vGoods != null) {
			foreach (KeyValuePair<string, int> kvp in vGoods) {
				string key = kvp.Key;
				int count = kvp.Value;
				if (count > 0) {
					InGameItem item = dataManager.GetInGameItem (key);
					
					if (item != null) {
						dataManager.ChangeInGameItemCount (item, item.count + count, false);
						
						if (key == InGameItemKeys.GetEnergyKey ()) {
							AnalyticsManager.GainResource (AnalyticsManager.ResourceCurrency.Energy, 
							                               count, 
							                               AnalyticsManager.ResourceItemType.Gift, 
							                               reasonInfo);
						}
					}
				}
			}
		}
		
		//Clear Timed Reward status if it is a timed reward
		TimedRewardData timedRewardData = FindRawTimedLevelRewardData (rewardId);
		if (timedRewardData != null) {
			ChangeTimedRewardStatus (rewardId, TimedRewardStatusData.TimedRewardStatus.Collected, false);
		}

		userData.CollectReward (rewardId, false, false);
		userData.Save ();
		
		GSManager.Instance.ProcessGift (prefix, parameter, hardCoin, softCoin, vGoods, null);

		return true;
	}
	
	public int levelRewardPopupHelperButtonShowCount {
		get { return dataManager.userData.levelRewardPopupHelperButtonShowCount; }
	}
	
	public bool SetLevelRewardPopupHelperButtonShowCount (int count, bool save = true)
	{
		return dataManager.userData.SetLevelRewardPopupHelperButtonShowCount (count, save);
	}
	
	public bool IsRewardCollected (string rewardId)
	{
		return dataManager.userData.IsRewardCollected (rewardId);
	}
	
	/// <summary>
	/// The flag argument is not read; login state comes from GSManager. A missing reward definition
	/// gives null, which CollectReward refuses.
	/// </summary>
	private void OnFacebookStatusChange (bool status)
	{
		if (GSManager.Instance.IsFacebookLoggedIn () && !IsRewardCollected (facebookConnectRewardsKey)) {
			RewardData reward = GetReward (facebookConnectRewardsKey);
			CollectReward (reward, "Facebook Connect");
		}
	}
	
	/// <summary>
	/// Adds every new friend id in one pass while the stored count is below the threshold. Example:
	/// threshold 3, 2 stored and 4 new friends gives 6 stored. Once the threshold is reached, later
	/// updates change nothing.
	/// </summary>
	private void OnFriendListUpdated ()
	{
		UserData userData = dataManager.userData;
		if (userData != null) {
			List<SocialManager.FriendProfile> friendProfiles = SocialManager.Instance.friendProfiles;
			if (friendProfiles != null && friendProfiles.Count > 0) {
				List <string> friendIds = userData.friendIdsForFriendReward;
				if (friendIds.Count < _friendCountToUnlockFriendReward) {
					bool dataUpdated = false;
					foreach (SocialManager.FriendProfile profile in friendProfiles) {
						string facebookId = profile.facebookId;
						
						if (!friendIds.Contains (facebookId)) {
							friendIds.Add (facebookId);
							dataUpdated = true;
						}
					}
	
					if (dataUpdated) {
						userData.UpdateFriendIdsForFriendReward (friendIds, true);
						
						EventManager.FriendListForFriendRewardUpdated ();
					}
				}
			}
		}
	}
	
	public bool FacebookFriendRewardUnlockedButNotCollected ()
	{
		// Until settings load a friendCountToUnlock value, the threshold is 0, so any uncollected
		// friend reward counts as unlocked.
		return !IsRewardCollected (facebookFriendsRewardsKey) && dataManager.userData.friendIdsForFriendReward.Count >= _friendCountToUnlockFriendReward;
	}
	
	/// <summary>
	/// Weights favour goods the player lacks. Energy gets 25, but only while below its max amount.
	/// An unlocked booster with an item gets 100 minus 10 per owned unit, floored at 1, so 3 owned
	/// gives 70 and 12 owned gives 1. Goods with no weight cannot be picked. This reads
	/// DataManager.Instance rather than the injected field.
	/// </summary>
	private string GetRandomGoodsForUser (List <string> vGoods)
	{
		DataManager dataManager = DataManager.Instance;
		
		Dictionary <string, int> weights = new Dictionary<string, int> (5);//STATIC COUNT
		foreach (string goodsKey in vGoods) {
			if (goodsKey == InGameItemKeys.GetEnergyKey ()) {
				//Energy
				InGameItem energyItem = dataManager.energyItem;
				//Limit energy gift to the energy max amount
				if (energyItem.count < energyItem.settings.maxAmount) {
					weights.Add (goodsKey, 25);
				}
			} else {
				BoosterType type = Booster.GetType (goodsKey);
				if (type != BoosterType.None) {
					//Boosters
					if (dataManager.IsBoosterUnlocked (type)) {
						InGameItem boosterItem = dataManager.GetInGameItem (goodsKey);
						
						if (boosterItem != null) {
							weights.Add (goodsKey, Mathf.Max (100 - boosterItem.count * 10, 1));
						}
					}
				}
			}
		}

		return GetRandomGoodsByWeight (weights);
	}

	private string GetRandomGoodsByWeight (Dictionary <string, int>weights)
	{
		if (weights == null || weights.Count == 0) {
			return null;
		}
		
		//Find the total weight
		int totalWeight = 0;
		foreach (int weight in weights.Values) {
			totalWeight += weight;
		}

		// Range with ints excludes the upper bound, so the roll is from 0 to total minus 1.
		// Example: a 70 and b 25 give a total of 95; a roll of 80 passes a at 70 and lands on b at
		// 95. Order follows dictionary enumeration.
		int random = UnityEngine.Random.Range (0, totalWeight);
		int currentWeight = 0;
		foreach (KeyValuePair<string, int> kvp in weights) {
			currentWeight += kvp.Value;
			if (currentWeight > random) {
				return kvp.Key;
			}
		}
		//Should never reach here
		return null;
	}
}
