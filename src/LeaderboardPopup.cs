/*
 * Shows the scores for one level of the current level set and mode, or a Facebook login button in
 * their place. Init records which leaderboard to show, and UpdateContent picks one of three states
 * from the Facebook login status; it runs again whenever GSEventManager reports a Facebook change.
 * Showing the leaderboard lays out cached scores as items in the scroller, or starts a download
 * and waits for the update or failure event for this level. The popup closes if no scores arrive.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardPopup : BottomPopup
{
	private const float itemSpace = 0.45f;
	private const float contentOffset = 0.4f;

	private GSManager gsManager;
	private SocialManager socialManager;

	private int _level;
	private string _levelSetName;
	private LevelMode _levelMode;
	/// <summary>
	/// Guards ShowLeaderboard and HideLeaderboard against repeat calls, and SetLeaderboard refuses
	/// to fill items while it is false.
	/// </summary>
	private bool isLeaderboardVisible;
	private bool _autoDownload = true;

	[Header("Linked Objects")]
	public FacebookButton btnFacebook;
	
	public Scroller scroller;
	public LoaderAnimation loader;
	
	[Header("Prefabs")]
	public GameObject leaderboardItemPrefab;

	private List<LeaderboardItem> items = new List<LeaderboardItem>();

	#region Unity
	protected override void Awake () {
		base.Awake();

		gsManager = GSManager.Instance;
		socialManager = SocialManager.Instance;
		scroller.gameObject.SetActive(false);

		btnFacebook.SetAsConnectButton();
	}
	#endregion

	#region Content
	/// <summary>
	/// With autoDownload false, a missing cached leaderboard leaves the list empty instead of
	/// requesting a download.
	/// </summary>
	public void Init (int levelNumber, bool autoDownload = true) {
		DataManager dataManager = DataManager.Instance;

		_levelSetName = dataManager.currentLevelSetName;
		_levelMode	  = dataManager.currentLevelMode;
		_level = levelNumber;
		_autoDownload = autoDownload;

		UpdateContent();
	}

	/// <summary>
	/// Logged in shows the scores and hides the button. Logged out but able to log in shows only
	/// the button. Otherwise neither is shown.
	/// </summary>
	private void UpdateContent () {
		if (gsManager.IsFacebookLoggedIn()) {
			ShowLeaderboard();
			btnFacebook.gameObject.SetActive(false);
		} else if (gsManager.IsFacebookLoginPossible()) {
			HideLeaderboard();
			btnFacebook.gameObject.SetActive(true);
		} else {
            HideLeaderboard();
            btnFacebook.gameObject.SetActive(false);
		}
	}

	private void ShowLeaderboard () {
        if(isLeaderboardVisible) {
            return;
        }

        // Set before SetLeaderboard runs, because that method returns false while the flag is off.
        isLeaderboardVisible = true;

		scroller.SetScrollCamera(Camera.main);
		scroller.gameObject.SetActive(true);
		bool isLeaderboardAvailable = SetLeaderboard();

		if (!isLeaderboardAvailable && _autoDownload) {
			DownloadLeaderboard();
		}
	}

	private void HideLeaderboard () {
        if(!isLeaderboardVisible) {
            return;
        }

        isLeaderboardVisible = false;

		scroller.gameObject.SetActive(false);
		ClearItems();
	}

	/// <summary>
	/// The loader stays up until OnLeaderboardUpdated or OnLeaderboardUpdateFailed receives this
	/// level set id and level number.
	/// </summary>
	private void DownloadLeaderboard () {
		ShowLoader();
		socialManager.DownloadLevelLeaderboard(Level.GetLevelSetId(_levelSetName, _levelMode), _level);
	}

	private bool SetLeaderboard () {
		SocialManager.LevelLeaderboard leaderboard = socialManager.LevelLeaderBoardForKeyAndLevel(Level.GetLevelSetId(_levelSetName, _levelMode), _level);
		if(leaderboard != null) {
			return SetLeaderboard(leaderboard);
		}

		return false;
	}

	/// <summary>
	/// Rebuilds every item in order, placing each at the running x position. Example: two items 1.0
	/// and 1.2 wide go to x 0.4 and 1.85, and contentSize becomes 2.2 + 0.45 + 0.8 = 3.45. An empty
	/// score list returns false and keeps the existing items.
	/// </summary>
	private bool SetLeaderboard (SocialManager.LevelLeaderboard leaderboard) {
		if(leaderboard == null || !isLeaderboardVisible) {
            return false;
        }

		int count = leaderboard.scores.Count;
		if(count == 0) {
            return false;
        }

		ClearItems();

		float size = 0;
		float currentPos = contentOffset;
		for (int i = 0; i < count; i++) {
			Transform trans = Instantiate(leaderboardItemPrefab).transform;
			trans.parent = scroller.content;

			LeaderboardItem item = trans.GetComponent<LeaderboardItem>();
			item.Init(leaderboard.scores[i], scroller);
			item.position = new Vector3(currentPos, 0f, 0f);
			items.Add(item);

			float itemSize = item.size.x;
			currentPos += itemSize + itemSpace;
			size += itemSize;
		}

		scroller.contentSize = size + itemSpace * (count - 1) + 0.8f;

		return true;
	}

	private void ClearItems () {
		for (int i = 0; i < items.Count; i++) {
			Destroy(items[i].gameObject);
		}

		items.Clear();
	}
	#endregion

	#region Interaction
	/// <summary>
	/// Only a button named "Facebook" acts, asking GSManager to start the Facebook login.
	/// </summary>
	private void On_ButtonUp (Button button){
		if(button.buttonName == "Facebook") {
			gsManager.UserPressedFacebookLogInButton();
		}
	}

	protected override void OnButtonStatusChanged(bool status) {
		base.OnButtonStatusChanged(status);

		btnFacebook.isActive = status;
		scroller.inputEnabled = status;
	}
	#endregion

	#region Event
	private void OnFacebookStatusChange (bool status) {
		UpdateContent();
	}
	#endregion
	
	#region Loader
	private void ShowLoader () {
		loader.Show(0);
	}

	private void HideLoader (bool withAnimation = true) {
		loader.Hide(withAnimation);
	}
	#endregion

	#region Leaderboard	
	private void OnLeaderboardUpdated (string levelSetId, int levelNumber) {
		// The event is raised for any level, so only a match on both level set id and level number
		// is handled. If the leaderboard still yields no items, including when it is hidden, the
		// popup closes.
		if (levelSetId == Level.GetLevelSetId(_levelSetName, _levelMode) && _level == levelNumber) {
			HideLoader(false);

			bool isLeaderboardAvailable = SetLeaderboard();

			if (!isLeaderboardAvailable) {
				Close (true, true, 0.5f);
			}
		}
	}

	private void OnLeaderboardUpdateFailed (string levelSetId, int levelNumber) {
		if(levelSetId == Level.GetLevelSetId(_levelSetName, _levelMode) && _level == levelNumber) {
			HideLoader();
            Close(true, true, 0.5f);
        }
	}
	#endregion	

	#region Events
	/// <summary>
	/// Both Facebook events lead to UpdateContent, and UnregisterEvents removes every handler added
	/// here.
	/// </summary>
	protected override void RegisterEvents () {
		base.RegisterEvents();

		GSEventManager.OnFacebookAuthChange += OnFacebookStatusChange;
		GSEventManager.OnFacebookLoginPossibleChanged += OnFacebookStatusChange;
		GSEventManager.OnLeaderboardUpdated += OnLeaderboardUpdated;
		GSEventManager.OnLeaderboardUpdateFailed += OnLeaderboardUpdateFailed;
	}

	protected override void UnregisterEvents () {
		base.UnregisterEvents();

		GSEventManager.OnFacebookAuthChange -= OnFacebookStatusChange;
		GSEventManager.OnFacebookLoginPossibleChanged -= OnFacebookStatusChange;
		GSEventManager.OnLeaderboardUpdated -= OnLeaderboardUpdated;
		GSEventManager.OnLeaderboardUpdateFailed -= OnLeaderboardUpdateFailed;
	}
	#endregion
}
