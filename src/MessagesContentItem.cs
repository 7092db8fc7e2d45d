/*
 * One inbox message in the Messages popup: the sender's avatar and name, what the message is, and
 * an Accept button while it waits. Accepting hands the message to the content, which processes
 * it; the item follows the message's processing flags (Ready, Processing, Completed) and tells the
 * content when they change.
 */
using UnityEngine;
using TMPro;

public class MessagesContentItem : ScrollerItem
{
	public enum MessageItemStatus
	{
		None,
		Ready,
		Processing,
		Completed
	}

	private const float itemHeight = 0.87f;

	private ISMessages.Message message;
	private MessagesContent messagesContent;
	private MessageItemStatus _status = MessageItemStatus.None;
	private bool _isActive = true;

	[Header("Linked Objects")]
	public PlayerAvatar avatar;
	public TextMeshPro nameLabel;
	public TextMeshPro textLabel;
	public StandardButton btnAccept;
	public GameObject doneIcon;

	public MessageItemStatus status
	{
		get { return _status; }
	}

	public bool isActive
	{
		get { return _isActive; }
		set
		{
			_isActive = value;
			btnAccept.isActive = value;
		}
	}

	public void Init(ISMessages.Message aMessage, MessagesContent content, Scroller scroller)
	{
		Init(new Vector2(0f, itemHeight), scroller);

		message = aMessage;
		messagesContent = content;

		avatar.Init(message.fromFacebookId, 57, 57);
		nameLabel.text = Ixtefen.StringUtils.TrimPlayerName(message.displayName, 20);
		textLabel.text = message.MessageText();
		btnAccept.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/ACCEPT");

		UpdateStatus(false);
	}

	// Reads the message's flags; a change is shown and reported to the content when it animates.
	public void UpdateStatus(bool notify)
	{
		MessageItemStatus newStatus;
		if (message.messageCompletedProcessing)
			newStatus = MessageItemStatus.Completed;
		else if (message.messageStartedProcessing)
			newStatus = MessageItemStatus.Processing;
		else
			newStatus = MessageItemStatus.Ready;

		if (newStatus == _status)
			return;

		_status = newStatus;

		btnAccept.gameObject.SetActive(_status == MessageItemStatus.Ready);
		doneIcon.SetActive(_status == MessageItemStatus.Completed);

		if (notify && messagesContent != null)
			messagesContent.OnMessageStatusChanged(message);
	}

	private void On_ButtonUp(Button button)
	{
		if (_status == MessageItemStatus.Ready)
		{
			messagesContent.OnMessageAccepted(message);
			UpdateStatus(true);
		}
	}

	private void OnMessageStatusUpdated()
	{
		if (message != null)
			UpdateStatus(true);
	}

	protected override void SubscribeEvent()
	{
		base.SubscribeEvent();
		GSEventManager.OnMessageStatusUpdated += OnMessageStatusUpdated;
	}

	protected override void UnsubscribeEvent()
	{
		base.UnsubscribeEvent();
		GSEventManager.OnMessageStatusUpdated -= OnMessageStatusUpdated;
	}
}
