/*
 * Lists the player's friends from SocialManager as checkable rows in a scroller and sends one
 * message to the checked ones through FBMessenger. The message type is picked by ActionType. Init
 * must be called first: it fills the labels and icon, builds the rows and sets the select button.
 * Each row reports its toggles back, and a running count of checked rows decides whether the
 * select button reads Select All or Select None. Sending locks input until a GSEventManager event
 * either closes the popup on success or unlocks it on failure or cancel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// FriendListContent is used in the following scenarios
// 1. Send energy to friends (Energy popup)
// 2. Request energy from friends (Energy popup)
// 3. Request bypass from friends (Roadblock popup)
public class FriendListContent : PopupContent
{
	// UI settings
	const float itemSpace = 0.1f;
	const float contentOffset = 0.25f;

	// Action type
	public enum ActionType
	{
		SendEnergy,
		RequestEnergy,
		RequestPass
	}

	// Instance variable
	ActionType actionType;
	/// <summary>
	/// When set, Send turns this into the message payload.
	/// </summary>
	string roadblockId;
	FriendListContentItem[] friendItems;
	/// <summary>
	/// Running count of checked rows. InitFriends, SelectAll and OnFriendListItemStatusChanged keep
	/// it in step instead of recounting the rows.
	/// </summary>
	int selectedFriendCount;
	int friendCount;
	/// <summary>
	/// Optional suffix that LogEvent appends to every analytics tag.
	/// </summary>
	string refererInfo;

	// Linked objects
	[Header("Linked Objects")]
	public TMPro.TextMeshPro labelTitle;
	public TMPro.TextMeshPro labelDesc;
	public SpriteRenderer iconRenderer;
	public Scroller scroller;
	public Transform scrollContent;
	public StandardButton btnSend;
	public StandardButton btnSelect;

	// Prefabs
	[Header("Prefabs")]
	public FriendListContentItem friendItemPrefab;

	// Icons
	[Header("Sprites")]
	public Sprite energyIconSprite;
	public Sprite passIconSprite;

	void Awake()
	{
		// Setup scroller
		scroller.SetScrollCamera(Camera.main);
	}

	// Get actual action type
	public void Init(ActionType anActionType, string aRoadblockId = null, string aRefererInfo = null)
	{
		actionType = anActionType;
		roadblockId = aRoadblockId;
		refererInfo = aRefererInfo;

		string title = null;
		string desc = null;
		string detail = null;
		Sprite iconSprite = null;

		if (actionType == ActionType.SendEnergy)
		{
			title = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/TITLE");
			desc = I2.Loc.LocalizationManager.GetTermTranslation("MESSAGES/GIFT_ENERGY");
			detail = I2.Loc.LocalizationManager.GetTermTranslation("MESSAGES/SEND_ENERGY_FREE");
			iconSprite = energyIconSprite;
		}
		else if (actionType == ActionType.RequestEnergy)
		{
			title = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/TITLE");
			desc = I2.Loc.LocalizationManager.GetTermTranslation("MESSAGES/REQUEST_HELP");
			detail = I2.Loc.LocalizationManager.GetTermTranslation("MESSAGES/ASK_ENERGY_FREE");
			iconSprite = energyIconSprite;
		}
		else if (actionType == ActionType.RequestPass)
		{
			title = I2.Loc.LocalizationManager.GetTermTranslation("ROADBLOCK/NAME");
			desc = I2.Loc.LocalizationManager.GetTermTranslation("MESSAGES/REQUEST_PASS");
			detail = I2.Loc.LocalizationManager.GetTermTranslation("MESSAGES/ASK_PASS_FREE");
			iconSprite = passIconSprite;
		}

		popup.SetTitleText(title);
		labelTitle.text = desc;
		labelDesc.text = detail;
		iconRenderer.sprite = iconSprite;

		// init
		btnSend.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/SEND");

		InitFriends(false);
		UpdateButtons();
		LogEvent("Open");
	}

	void InitFriends(bool allItemsSelected = false)
	{
		ClearItems();

		// Init friends list scroller
		List<SocialManager.FriendProfile> friendProfile = SocialManager.Instance.friendProfiles;
		float distance = 0;

		// A null profile list counts as zero friends. In that case friendItems stays null after
		// ClearItems, which Send, SelectAll and SetInputEnabled check for.
		friendCount = friendProfile == null ? 0 : friendProfile.Count;

		if (friendCount > 0)
		{
			friendItems = new FriendListContentItem[friendCount];
			// Rows stack downward from -contentOffset. Each row is centred half its height below
			// the running edge, then the edge drops by its height plus itemSpace. With rows 0.87
			// high, the first centre is at -0.685 and the second at -1.655.
			float localPosition = -contentOffset;

			for (int i = 0; i < friendCount; i++)
			{
				Transform t = ((FriendListContentItem)Instantiate(friendItemPrefab)).transform;
				t.parent = scrollContent;

				FriendListContentItem friendItem = t.GetComponent<FriendListContentItem>();
				friendItem.Init(friendProfile[i].facebookId, friendProfile[i].displayName, allItemsSelected, this, scroller);

				// left and right size are the same
				float size = friendItem.size.y;
				friendItem.position = new Vector3(0, localPosition - size * 0.5f, 0);

				localPosition -= size + itemSpace;
				distance += size;

				friendItems[i] = friendItem;
			}
		}

		// Total height is the summed row heights, plus the gaps between rows, plus 0.5. Three 0.87
		// rows give 2.61 + 0.2 + 0.5 = 3.31; no friends gives 0.4.
		scroller.contentSize = distance + (itemSpace * (friendCount - 1)) + 0.5f;

		// The count matches the checked state that was passed to every new row.
		if (friendCount > 0 && allItemsSelected)
			selectedFriendCount = friendCount;
		else
			selectedFriendCount = 0;
	}

	void ClearItems()
	{
		if (friendItems == null) return;

		foreach (FriendListContentItem item in friendItems)
		{
			// Rows are destroyed before the array is dropped, so a rebuild does not leave old rows
			// under scrollContent.
			Destroy(item.gameObject);
		}

		friendItems = null;
	}

	public void OnFriendListItemStatusChanged(FriendListContentItem item)
	{
		// Captured before the count changes. It is true when every row was checked, so unchecking
		// one must switch the button back to Select All.
		bool shouldUpdateButton = friendCount > 0 && selectedFriendCount == friendItems.Length;
		selectedFriendCount += item.isChecked ? 1 : -1;

		// The label is only refreshed when the selection enters or leaves the all-checked state.
		// For example, with 4 friends, going from 3 to 4 or from 4 to 3 updates it, but going from
		// 2 to 3 does not.
		if (shouldUpdateButton || selectedFriendCount == friendCount)
			UpdateButtons();
	}

	// Send
	void Send()
	{
		// Nothing is sent when no row is checked or no rows exist.
		if (selectedFriendCount <= 0 || friendItems == null) return;

		ISMessages.MessageType msgType = ISMessages.MessageType.Unknown;

		if (actionType == ActionType.SendEnergy)
			msgType = ISMessages.MessageType.LifeSent;
		else if (actionType == ActionType.RequestEnergy)
			msgType = ISMessages.MessageType.LifeRequest;
		else if (actionType == ActionType.RequestPass)
			msgType = ISMessages.MessageType.RoadBlockRequest;

		List<string> friendIds = new List<string>(selectedFriendCount);

		foreach (FriendListContentItem item in friendItems)
		{
			if (item.isChecked)
				friendIds.Add(item.facebookId);
		}

		string msg = null;
		// If Init received a roadblock id, the payload is that id prefixed for the current level
		// mode; otherwise the payload is null.
		if (roadblockId != null)
			msg = Roadblock.GetRoadblockIdWithPrefix(DataManager.Instance.currentLevelMode, roadblockId);

		FBMessenger.Instance.SendMessage(new ISMessages.Message(msgType, msg), friendIds);

		// block interactions till Game get respond from Facebook
		SetInputEnabled(false);
		LogEvent("Send");
	}

	void SelectAll(bool isChecked)
	{
		if (friendItems == null || friendItems.Length == 0) return;

		foreach (FriendListContentItem item in friendItems)
		{
			item.isChecked = isChecked;
		}

		// The count is set directly because the rows' isChecked setter does not call back into
		// this class.
		selectedFriendCount = isChecked ? friendItems.Length : 0;
		UpdateButtons();
	}

	void On_ButtonUp(Button button)
	{
		string buttonName = button.buttonName;

		// btnSelect has its name swapped between SelectAll and SelectNone by UpdateButtons, so
		// that one button toggles both ways.
		if (buttonName == "Send")
			Send();
		else if (buttonName == "SelectAll")
			SelectAll(true);
		else if (buttonName == "SelectNone")
			SelectAll(false);
	}

	// Event handlers
	public override void OnButtonStatusChanged(bool enabled)
	{
		// The popup's enable state is forwarded so that the rows and the scroller lock together
		// with the buttons.
		SetInputEnabled(enabled);
	}

	void SetInputEnabled(bool enabled)
	{
		btnSend.isActive = btnSelect.isActive = enabled;

		scroller.inputEnabled = enabled;

		if (friendItems != null)
		{
			foreach (FriendListContentItem item in friendItems)
			{
				item.isActive = enabled;
			}
		}
	}

	void UpdateButtons()
	{
		// Zero friends with zero selected also counts as all selected, so the button then reads
		// Select None.
		if (selectedFriendCount == friendCount)
		{
			btnSelect.text = I2.Loc.LocalizationManager.GetTermTranslation("MESSAGES/SELECT_NONE");
			btnSelect.buttonName = "SelectNone";
		}
		else
		{
			btnSelect.text = I2.Loc.LocalizationManager.GetTermTranslation("MESSAGES/SELECT_ALL");
			btnSelect.buttonName = "SelectAll";
		}
	}

	public override void OnCloseButtonPressed()
	{
		base.OnCloseButtonPressed();
		LogEvent("Close");
	}

	void LogEvent(string eventName)
	{
		// For example, a RequestEnergy popup opened with referer "Map" logs
		// "Social:RequestEnergy:Open:Map".
		string tag = "Social:" + actionType.ToString() + ":" + eventName;

		if (refererInfo != null)
			tag += ":" + refererInfo;

		AnalyticsManager.LogEvent(tag);
	}

	void OnFriendsListUpdated()
	{
		// Rebuilds every row with none checked, which discards the previous selection.
		InitFriends();
	}

	void OnMessageSendSuccess()
	{
		popup.Close(true, true);
	}

	void OnMessageSendFail()
	{
		// Input comes back so the player can retry or change the selection.
		SetInputEnabled(true);
	}

	void OnMessageSendCancel()
	{
		SetInputEnabled(true);
	}

	void OnEnable()
	{
		// Handlers are subscribed while the object is enabled. UnsubscribeEvent runs on both
		// disable and destroy, and removing a handler that is already gone does nothing.
		GSEventManager.OnFriendsListUpdated += OnFriendsListUpdated;
		GSEventManager.OnMessageSendSuccess += OnMessageSendSuccess;
		GSEventManager.OnMessageSendFail += OnMessageSendFail;
		GSEventManager.OnMessageSendCancel += OnMessageSendCancel;
	}

	void OnDisable()
	{
		UnsubscribeEvent();
	}

	void OnDestroy()
	{
		UnsubscribeEvent();
	}

	void UnsubscribeEvent()
	{
		GSEventManager.OnFriendsListUpdated -= OnFriendsListUpdated;
		GSEventManager.OnMessageSendSuccess -= OnMessageSendSuccess;
		GSEventManager.OnMessageSendFail -= OnMessageSendFail;
		GSEventManager.OnMessageSendCancel -= OnMessageSendCancel;
	}
}
