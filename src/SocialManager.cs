/*
 * Manages the logged-in player's social state: GameSparks friends, basic Facebook profile data,
 * inbox messages and social leaderboards per level. Init subscribes to handshake and Facebook auth
 * events. Once GameSparks is fully ready and Facebook is logged in for a player id not yet
 * started, StartForPlayer clears the session state and starts the friend, message and optional
 * profile loads. Results come back through async callbacks that fill the dictionaries and raise
 * GSEventManager notifications. The isLoading flags keep a second request of the same kind from
 * starting while one is in flight.
 */
using UnityEngine;
using System;
using GameSparks.Api.Messages;
using GameSparks.Core;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Facebook.Unity;
using Ixtefen;

public class SocialManager {

	// Make thread safe singleton
	private static SocialManager _instance = null;
	/// <summary>
	/// Guards only the creation of the instance in Instance.
	/// </summary>
	private static readonly object padlock = new object();

	public static SocialManager Instance {
		get {
			lock (padlock) {
				if (_instance == null) {
					_instance = new SocialManager();
				}
				return _instance;
			}
		}
	}
	
	/// <summary>
	/// Looks each id up in the friend map. Unknown ids and profiles without a playerId are skipped,
	/// so the result can be shorter than the input; it keeps the input order.
	/// </summary>
	public List<string> ConvertFacebookIdsToGSIds(List<string> facebookIds) {
		List<string> gsIds = new List<string>(3);
		FriendProfile profile = null;
		foreach (string fbId in facebookIds) {
			profile = null;
			if (_profilesByFacebookId.ContainsKey(fbId)) {
				profile = _profilesByFacebookId[fbId];
				if (!string.IsNullOrEmpty(profile.playerId))
					gsIds.Add(profile.playerId);
			}
		}
		return gsIds;
	}
	
	/// <summary>
	/// Set by ShouldLoadBasicUserData; StartForPlayer checks it to decide whether to fetch profile
	/// data.
	/// </summary>
	private bool shouldLoadBasicInfo = false;
	private bool isLoadingBasicInfo = false;
	
	public class BasicFBData {
		public string email;
		public string gender;
		/// <summary>
		/// Filled only when the "age_range" result has "min" or "max", so either can stay null.
		/// </summary>
		public long? minAge;
		public long? maxAge;
	}

	private BasicFBData _basicFBData;
	public BasicFBData basicFBData {
		get {
			return _basicFBData;
		}
	}

	
	/// <summary>
	/// Player id whose session state is loaded. It is null before the first start, and
	/// ValidForPlayer returns it.
	/// </summary>
	private string didStartForPlayer = null;
	
	public class FriendProfile {
		public string playerId;
		public string facebookId;
		public string displayName;
		public bool isOnline;

		/// <summary>
		/// Integer values per key from the friend's "hcl" script data. HCLForKey returns 0 for a
		/// key it does not have.
		/// </summary>
		private Dictionary<string, int> hcl = new Dictionary<string, int>(2);
		public int HCLForKey(string key) {
			if (hcl.ContainsKey(key))
				return hcl[key];
			else return 0;
		}
		/// <summary>
		/// Keys whose value is not an int are skipped, and values loaded earlier for other keys
		/// stay.
		/// </summary>
		public void LoadHCLs(GSData data) {
			if (data != null) {
				var dict = data.BaseData;
				foreach(string key in dict.Keys) {
					int? value = data.GetInt(key);
					if (value != null)
						hcl[key] = (int) value;
				}
			}
		}
	}
	
	private bool isLoadingFriends = false;
	private bool didLoadFriends = false;
	/// <summary>
	/// Rebuilt by UpdateFriendsList. Friends without a Facebook id appear only in profilesByGSId.
	/// </summary>
	private Dictionary<string, FriendProfile> _profilesByFacebookId = new Dictionary<string, FriendProfile>(0);
	public Dictionary<string, FriendProfile> profilesByFacebookId {
		get {
			return _profilesByFacebookId;
		}
	}

	private Dictionary<string, FriendProfile> _profilesByGSId = new Dictionary<string, FriendProfile>(0);
	public Dictionary<string, FriendProfile> profilesByGSId {
		get {
			return _profilesByGSId;
		}
	}
	

	private List<FriendProfile> _friendProfiles = new List<FriendProfile>(0);
	public List<FriendProfile> friendProfiles {
		get {
			return _friendProfiles;
		}
	}
	
	public class ScoreEntry {
		public string playerId;
		public string displayName;
		public string facebookId;
		public long score;
		public long? rank;
	}
	public class LevelLeaderboard {
		public int level = -1;
		public List<ScoreEntry> scores = new List<ScoreEntry>(1);
	}
	
	/// <summary>
	/// The outer key is the mode segment of a leaderboard short code, and the inner key is the
	/// level number.
	/// </summary>
	private Dictionary<string, Dictionary<int, LevelLeaderboard>> levelLeaderBoards = new Dictionary<string, Dictionary<int, LevelLeaderboard>>(2);
	
	/// <summary>
	/// Returns null until a download for that key and level has succeeded.
	/// </summary>
	public LevelLeaderboard LevelLeaderBoardForKeyAndLevel(string key, int levelNumber) {
		var boards = LevelLeaderBoardsForKey(key);
		if (boards != null && boards.ContainsKey(levelNumber))
			return boards[levelNumber];
		return null;
	}
	
	private Dictionary<int, LevelLeaderboard> LevelLeaderBoardsForKey(string key) {
		if (levelLeaderBoards.ContainsKey(key))
			return levelLeaderBoards[key];
		return null;
	}

	/// <summary>
	/// Filled only from the GameSparks inbox. messagesByMessageId keeps repeated loads from adding
	/// the same message twice.
	/// </summary>
	public List<ISMessages.Message> messages = new List<ISMessages.Message>(0);
	public Dictionary<string, ISMessages.Message> messagesByMessageId = new Dictionary<string, ISMessages.Message>();
	
	private bool isLoadingMessages = false;
	/// <summary>
	/// GMT seconds at which the last GameSparks message load finished; it is 0 after a reset.
	/// </summary>
	private long _messagesLastUpdateTime = 0;
	public long messagesLastUpdateTime {
		get {
			return _messagesLastUpdateTime;
		}
	}
	
	/// <summary>
	/// Clears friend maps, leaderboards and messages, and resets the load flags so the next player
	/// starts fresh.
	/// </summary>
	private void ResetSessionState() {
		isLoadingFriends = false;
		didLoadFriends = false;
		_profilesByFacebookId.Clear();
		_profilesByGSId.Clear();
		levelLeaderBoards.Clear();
		
		messages.Clear();
		messagesByMessageId.Clear();
		isLoadingMessages = false;
		_messagesLastUpdateTime = 0;
	}
	
	public string ValidForPlayer {
		get {
			return didStartForPlayer;
		}
	}

	/// <summary>
	/// Each call adds another pair of handlers.
	/// </summary>
	public void Init() {
		GSEventManager.OnHandShakeCompleted += OnHandShakeCompleted;
		GSEventManager.OnFacebookAuthChange += OnFacebookAuthChange;
	}
	
	/// <summary>
	/// Only a successful handshake triggers a start check; a failure is ignored.
	/// </summary>
	private void OnHandShakeCompleted(bool status) {
		if (status) {
			CheckStartForPlayer();
		}
	}
	
	private void OnFacebookAuthChange(bool status) {
		if (status) {
			CheckStartForPlayer();
		}
	}

	// called when authentication status changes
	private void CheckStartForPlayer() {
		// All four conditions must hold. A repeat event for the already-started player id does
		// nothing, so repeated handshakes do not reload the data.
		string userPlayerId = GSManager.Instance.userData.playerId;
		if (userPlayerId != null && userPlayerId != didStartForPlayer && GSManager.Instance.IsFacebookLoggedIn() && GSManager.Instance.IsGSCompletelyReady()) 
			StartForPlayer(userPlayerId);
	}
	
	// starts for player. This resets all session state
	private void StartForPlayer(string startPlayerId) {
		if (didStartForPlayer == startPlayerId) {
			Debug.LogError("SocialManager starting again for same playerId");
			return;
		}
		if (string.IsNullOrEmpty(startPlayerId)) {
			Debug.LogError("SocialManager attempting to start for null or empty startPlayerId");
			return;
		}
		// The state is cleared before didStartForPlayer is set and the loads begin, so the new
		// player's results land in empty collections.
		ResetSessionState();
		FBMessenger.Instance.StartForPlayer(startPlayerId);
		isLoadingFriends = false;
		didLoadFriends = false;
		didStartForPlayer = startPlayerId;
		LoadFriends();
		LoadMessages();
		// Profile data is fetched here only if ShouldLoadBasicUserData was called before the
		// start; a later call fetches it right away.
		if (shouldLoadBasicInfo)
			LoadBasicUserData();
	}
	
	// call this during initialization if we want to load basic fb user data
	public void ShouldLoadBasicUserData() {
		this.shouldLoadBasicInfo = true;
		// if SocialManager has already started for a player, start facebook data load right away
		if (!string.IsNullOrEmpty(didStartForPlayer))
			LoadBasicUserData();
	}
	
	private void LoadBasicUserData() {
		// Skips the request while an earlier one is still waiting for its callback.
		if (isLoadingBasicInfo) return;
		try {
			isLoadingBasicInfo = true;
			// Asks the Graph API for only the email, gender and age_range fields of the current
			// user.
			FB.API("/me?fields=email,gender,age_range", HttpMethod.GET, FBBasicDataLoadedCallback);
		} catch (Exception ex) {
			Debug.LogException(ex);   
		}
	}
	
	/// <summary>
	/// Builds a new BasicFBData on each success. BasicFBInfoUpdated fires only when the result
	/// dictionary is non-null. The loading flag is cleared after the try block, even if parsing
	/// throws, so a later load can start.
	/// </summary>
	private void FBBasicDataLoadedCallback(IResult result) {
		try {
			if (string.IsNullOrEmpty(result.Error)) {
				_basicFBData = new BasicFBData();

				Dictionary<string, object> dict = (Dictionary<string, object>)(result.ResultDictionary);
				if (dict != null) {
					object genderData;
					if (dict.TryGetValue("gender", out genderData)) {
						_basicFBData.gender = (string) genderData;
					} 
					object emailData;
					if (dict.TryGetValue("email", out emailData)) {
						_basicFBData.email = (string) emailData;
					} 
					object ageRangeData;
					if (dict.TryGetValue("age_range", out ageRangeData)) {
						// age_range is a nested dictionary whose min and max keys are each
						// optional.
						Dictionary<string, object> ageRangeDictionary = (Dictionary<string, object>) ageRangeData;
						object minData; 
						if (ageRangeDictionary.TryGetValue("min", out minData)) {
							_basicFBData.minAge = (long?) minData;
						}
						object maxData;
						if (ageRangeDictionary.TryGetValue("max", out maxData)) {
							_basicFBData.maxAge = (long?) maxData;
						}
					}
					GSEventManager.BasicFBInfoUpdated(_basicFBData);

				}
			} else {
				Debug.Log(result.Error);
			}
		} catch (Exception ex) {
			Debug.LogException(ex);
		}
		isLoadingBasicInfo = false;
	}
	
	/// <summary>
	/// Sends two requests. Facebook app requests are fetched only so they can be deleted, and the
	/// GameSparks message list fills messages. isLoadingMessages is cleared only by the GameSparks
	/// callback.
	/// </summary>
	public void LoadMessages() {
		if (isLoadingMessages || !GSManager.Instance.IsFacebookLoggedIn()) return;
		isLoadingMessages = true;
		try {
			// load from facebook inbox
			FB.API("/me/apprequests", HttpMethod.GET, FBMessagesLoadedCallback);
		} catch (Exception ex) {
			Debug.LogException(ex);   
		}
		// also try to load from game sparks inbox
		ListMessageRequest listMessagesRequest = new ListMessageRequest();
        listMessagesRequest.Send((response) => {
			GSMessagesLoadedCallback(response);
		});
	}
	
	/// <summary>
	/// Skips message ids it has already seen, so repeated loads append only new messages. A message
	/// is kept only if it has a sender Facebook id and a known type. The timestamp and
	/// MessagesUpdated are updated even when the response has errors.
	/// </summary>
	private void GSMessagesLoadedCallback(GameSparks.Api.Responses.ListMessageResponse response) {
		GSData baseData = response.BaseData;
		List<GSData> messageData = baseData.GetGSDataList("messageList");
		if (!response.HasErrors && messageData != null) {
			try {
				foreach (GSData currentMessageData in messageData) {
					string messageId = currentMessageData.GetString("messageId");
					if (messagesByMessageId.ContainsKey(messageId)) continue;
					GSData newMessageData = currentMessageData.GetGSData("data");
					if (newMessageData != null) {
						ISMessages.Message newMessage = new ISMessages.Message(newMessageData);
						string fromFBId = newMessageData.GetString("fromFBId");
						string displayName = newMessageData.GetString("name");
						newMessage.fromFacebookId = fromFBId;
						newMessage.displayName = displayName;
						newMessage.fromPlayerId = currentMessageData.GetString("playerId");
						newMessage.messageId = messageId;
						if (newMessage.fromFacebookId != null && newMessage.type != ISMessages.MessageType.Unknown) {
							messages.Add(newMessage); 
							messagesByMessageId[messageId] = newMessage;
						}
					}
				}
			} catch (Exception ex) {
				Debug.LogWarning("GSMessagesLoadedCallbackException: " + ex.Message);
			}
		}
		_messagesLastUpdateTime = Utils.GetGMTInSeconds();
		GSEventManager.MessagesUpdated();
		isLoadingMessages = false;
	}
	
	/// <summary>
	/// Stores nothing. It collects every request id and deletes them all in one batch call, for
	/// example ids 11 and 12 give "/?ids=11,12". No call is made when there are none.
	/// </summary>
	private void FBMessagesLoadedCallback(IResult response) {
		try {
			Dictionary<string, object> responseData = (Dictionary<string, object>)(response.ResultDictionary);
			object messageData;
			if (responseData != null && responseData.TryGetValue("data", out messageData)) {
				List<object> messageList = (List<object>)messageData;

				string deleteRequestURL = "/?ids=";
				int count = 0;
				foreach (object messageEntry in messageList) {
					Dictionary<string, object> entry = (Dictionary<string, object>)messageEntry;
					if (!entry.ContainsKey("id")) continue;
					string requestId = (string) entry["id"];
					if (!string.IsNullOrEmpty(requestId)) {
						// The first id goes in without a leading comma.
						if (count == 0) deleteRequestURL += requestId;
						else deleteRequestURL += "," + requestId;
						++count;
					}
				}
				if (count > 0)
					FB.API(deleteRequestURL, HttpMethod.DELETE, FBDeleteResponse);
			}
		} catch (Exception ex) {
			Debug.LogWarning("FBMessagesLoadedCallbackException: " + ex.Message);
		}
	}
	
	private void FBDeleteResponse(IResult response) {
		if (!string.IsNullOrEmpty(response.Error))
			Debug.LogWarning("FBDeleteError: " + response.Error);
	}

	/// <summary>
	/// Runs once per started player. On an error response, isLoadingFriends is cleared but
	/// didLoadFriends stays false.
	/// </summary>
	private void LoadFriends() {
		if (isLoadingFriends || didLoadFriends) return;
		isLoadingFriends = true;
		ListGameFriendsRequest request = new ListGameFriendsRequest();
		request.Send(delegate(GameSparks.Api.Responses.ListGameFriendsResponse response) { 
					if (!response.HasErrors) UpdateFriendsList(response);
					isLoadingFriends = false;
				});
	}
	
	/// <summary>
	/// Skips friends with a null id and the current player. Profiles are built into a temporary
	/// list first, so a friend whose parsing throws is left out. The remaining profiles are then
	/// indexed by GameSparks id and, when present, by Facebook id.
	/// </summary>
	private void UpdateFriendsList(ListGameFriendsResponse response) {
		_profilesByGSId.Clear();
		_profilesByFacebookId.Clear();
		_friendProfiles.Clear();
		string userPlayerId = GSManager.Instance.userData.playerId;
		List<FriendProfile> profiles = new List<FriendProfile>(1);
		foreach(ListGameFriendsResponse._Player friend in response.Friends) {
			if (friend.Id != null && friend.Id != userPlayerId) {
				try {
					FriendProfile p = new FriendProfile();
					GSData scriptData = friend.ScriptData;
					if (scriptData != null) {
						GSData hclData = scriptData.GetGSData("hcl");
						p.LoadHCLs(hclData); // the predetermined initial highest completed level
					}
					GSData externalIdsData = friend.ExternalIds;
					if (externalIdsData != null) {
						p.facebookId = externalIdsData.GetString("FB");
					}
					p.playerId = friend.Id;
					p.displayName = friend.DisplayName;
					bool? online = friend.Online;
					if (online != null)	p.isOnline = (bool) online;
					else p.isOnline = false;
					profiles.Add(p);
				} catch (Exception ex) {
					Debug.LogException(ex);
				}
			} 
		}
		foreach(FriendProfile p in profiles) {
			_friendProfiles.Add(p);
			if (p.playerId != null) _profilesByGSId[p.playerId] = p;
			if (p.facebookId != null) _profilesByFacebookId[p.facebookId] = p; 
		}
		didLoadFriends = true;
		GSEventManager.FriendsListUpdated();
	}
	
	/// <summary>
	/// Expects the short code built by DownloadLevelLeaderboard. For example,
	/// "LevelProgress.LevelNumber.12.Mode.Casual" splits into 5 parts, giving level 12 and key
	/// "Casual". A key containing a dot gives more parts and is rejected. Returns false on errors
	/// or a bad code, and the caller then reports a failure.
	/// </summary>
	private bool HandleLeaderBoardDataResponse(LeaderboardDataResponse response) {
		if (response == null || response.HasErrors) return false;
		string leaderboardShortCode = response.LeaderboardShortCode;
		string[] components = leaderboardShortCode.Split('.');
		if (components.Length != 5) return false;
		int level;
		bool validLevel = Int32.TryParse(components[2], out level);
		if (validLevel == false) return false;
		string leaderboardKey = components[4];
		if (string.IsNullOrEmpty(leaderboardKey)) return false;

		try {
			LevelLeaderboard board = new LevelLeaderboard();
			board.level = level;
			foreach(LeaderboardDataResponse._LeaderboardData record in response.Data) {
				ScoreEntry score = new ScoreEntry();
				score.playerId = record.UserId;
				score.displayName = record.UserName;
				long? scoreData = record.BaseData.GetLong("Score");
				if (scoreData != null) score.score = (long) scoreData;
				score.facebookId = null;
				GSData externalIds = record.ExternalIds;
				if (externalIds != null) {
					score.facebookId = externalIds.GetString("FB");
				}
				score.rank = record.Rank;
				// An entry with no Facebook id, an empty name or a guest placeholder name takes
				// its Facebook id and name from the matching friend profile, when that friend is
				// known.
				if (score.facebookId == null || 
				    string.IsNullOrEmpty(score.displayName) || 
				    score.displayName == "guest" || 
				    score.displayName == "guest_name") {
					if (profilesByGSId != null && score.playerId != null && profilesByGSId.ContainsKey(score.playerId)) {
						FriendProfile profile = profilesByGSId[score.playerId];
						score.facebookId = profile.facebookId;
						score.displayName = profile.displayName;
					}
				}
				board.scores.Add(score); 
			}
			var boards = LevelLeaderBoardsForKey(leaderboardKey);
			if (boards == null) {
				boards = new Dictionary<int, LevelLeaderboard>(2);
				levelLeaderBoards[leaderboardKey] = boards;
			}
			// Replaces any earlier board for this key and level.
			boards[level] = board;
			GSEventManager.LeaderboardUpdated(leaderboardKey, level);
			return true;
		} catch (Exception ex) {
			Debug.LogException(ex);
			// On an exception, the stored board for this level is removed, so
			// LevelLeaderBoardForKeyAndLevel returns null rather than an older board.
			if (!string.IsNullOrEmpty(leaderboardKey)) {
				if (levelLeaderBoards.ContainsKey(leaderboardKey) && 
				    levelLeaderBoards[leaderboardKey] != null &&
				    levelLeaderBoards[leaderboardKey].ContainsKey(level))
					levelLeaderBoards[leaderboardKey].Remove(level);
			}
		}
		return false;

	}

	/// <summary>
	/// Returns null right away. The board arrives later: success raises LeaderboardUpdated and it
	/// can then be read with LevelLeaderBoardForKeyAndLevel, while failure raises
	/// LeaderboardUpdateFailed. Up to 15 social entries are requested.
	/// </summary>
	public LevelLeaderboard DownloadLevelLeaderboard(string key, int level) {
		GameSparks.Api.Requests.SocialLeaderboardDataRequest dataRequest = new GameSparks.Api.Requests.SocialLeaderboardDataRequest();
		dataRequest.SetLeaderboardShortCode("LevelProgress.LevelNumber." + level + ".Mode." + key);
		dataRequest.SetSocial(true);
		dataRequest.SetDontErrorOnNotSocial(true);
		dataRequest.SetEntryCount(15);
		dataRequest.Send(delegate(GameSparks.Api.Responses.LeaderboardDataResponse response) {
			if (!HandleLeaderBoardDataResponse(response)) {
				GSEventManager.LeaderboardUpdateFailed(key, level);
			}
		});
		return null;
	}
}
