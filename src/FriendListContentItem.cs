using UnityEngine;

public class FriendListContentItem : ScrollerItem
{
	// Instance variables
	string _facebookId;
	FriendListContent friendListContent;

	bool _isActive;

	// Linked objects
	[Header("Linked Objects")]
	public Checkbox checkbox;
	public PlayerAvatar avatar;
	public TextMesh label;

	// Returns the current facebook Id
	public string facebookId
	{
		get { return _facebookId; }
	}

	// Returns the check box is checked or not
	public bool isChecked
	{
		get { return checkbox.isChecked; }
		set { checkbox.isChecked = value; }
	}

	// Active
	public bool isActive
	{
		get { return _isActive; }
		set
		{
			if (_isActive != value)
			{
				_isActive = value;
				checkbox.isActive = value;
			}
		}
	}

	// Initialize friend list content data
	public void Init(string facebookId, string displayName, bool isChecked, FriendListContent content, Scroller scroller)
	{
		// left and right size are the same
		Init(new Vector2(0, 0.87f), scroller);
		_facebookId = facebookId;
		checkbox.isChecked = isChecked;
		friendListContent = content;
		avatar.Init(facebookId, 57, 57);
		label.text = Ixtefen.StringUtils.TrimPlayerName(displayName, 20);
	}

	// Buttons
	void On_ButtonUp(Button button)
	{
		if (friendListContent)
			friendListContent.OnFriendListItemStatusChanged(this);
	}

	// Event Handlers
	protected override void OnVisible()
	{
		base.OnVisible();
		checkbox.gameObject.SetActive(true);
	}

	protected override void OnInvisible()
	{
		base.OnInvisible();
		checkbox.gameObject.SetActive(false);
	}

	protected override void OnScrollStart(Scroller scroller)
	{
		base.OnScrollStart(scroller);
		checkbox.isActive = false;
	}

	protected override void OnScrollStop(Scroller scroller)
	{
		base.OnScrollStop(scroller);
		checkbox.isActive = true;
	}
}
