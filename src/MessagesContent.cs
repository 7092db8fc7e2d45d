/*
 * Lists incoming social messages in a scrolling popup and lets the user accept them one at a time
 * or all at once. Awake reloads messages when the last load is more than 10 seconds old, Init sets
 * the texts and builds the list, and each messages-updated event rebuilds it. Items and this class
 * share each message's processing flags: the list skips completed messages, acceptance skips
 * started or completed ones, and status changes decide whether the Accept All button shows.
 * Showing and hiding that button is guarded by a visibility flag and a single tween sequence,
 * which is killed before a new one starts.
 */
using System.Collections.Generic;

using UnityEngine;

using I2.Loc;

using Holoville.HOTween;
using Holoville.HOTween.Core;

using Ixtefen;

/// <summary>
/// Messages popup content.
/// </summary>
public class MessagesContent : PopupContent
{
	/// <summary>
	/// itemSpace is the vertical gap between items; contentOffset is the gap from the top of the
	/// scroll content to the first item.
	/// </summary>
	private const float itemSpace = 0.1f;
	private const float contentOffset = 0.25f;
	
	private FBMessenger fbMessenger;
	private SocialManager socialManager;
	private List<ISMessages.Message> messages;
	/// <summary>
	/// Holds the running show or hide sequence, or null; it is cleared when the sequence finishes
	/// or is killed.
	/// </summary>
	private Sequence acceptAllButtonSeq;

	private List<MessagesContentItem> messageItems = new List<MessagesContentItem> ();
	
	/// <summary>
	/// Remembered so that items created while input is disabled start out inactive.
	/// </summary>
	private bool isInputEnabled = true;
	/// <summary>
	/// Starts true, so during Init the first Show call changes nothing and the first Hide call
	/// deactivates the button.
	/// </summary>
	private bool isAcceptAllButtonVisible = true;

	// Linked Objects
	[Header("Linked Objects")]
	public TMPro.TextMeshPro labelTitle;
	public TMPro.TextMeshPro labelDesc;
	public Scroller scroller;
	public Transform scrollContent;
	public StandardButton btnAcceptAll;

	// Prefabs
	[Header("Prefabs")]
	public MessagesContentItem messageItemPrefab;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake ()
	{
		fbMessenger = FBMessenger.Instance;
		socialManager = SocialManager.Instance;

		// Update messages
		if ((Utils.GetGMTInSeconds () - socialManager.messagesLastUpdateTime) > 10) {
			socialManager.LoadMessages ();
		}

		scroller.SetScrollCamera (Camera.main);
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init ()
	{
		popup.SetTitleText (LocalizationManager.GetTermTranslation ("MESSAGES/TITLE"));
		labelTitle.text = LocalizationManager.GetTermTranslation ("MESSAGES/TITLE_2");
		btnAcceptAll.text = LocalizationManager.GetTermTranslation ("BUTTON/ACCEPT_ALL");
		
		UpdateContent (false);

		LogEvent ("Open");
	}

	/// <summary>
	/// Updates the content.
	/// </summary>
	private void UpdateContent (bool withAnimation = true)
	{
		// Rebuilds from scratch: the old item objects are destroyed before new ones are made.
		this.ClearMessageItems ();

		int itemCount = 0;
		float contentSize = 0f;

		this.messages = socialManager.messages;

		// Set Items
		if (this.messages != null && this.messages.Count > 0) {
			// Items stack downward, each centered half its height below yPos. With heights 1.0 and
			// 1.2, item 0 is centered at -0.75, yPos drops to -1.35, and item 1 is centered at
			// -1.95.
			float yPos = -contentOffset;

			for (int i = 0; i < this.messages.Count; i++) {
				ISMessages.Message message = this.messages [i];

				// Completed messages get no item, while started but unfinished ones are still
				// shown.
				if (!message.messageCompletedProcessing) {
					Transform item = ((MessagesContentItem) Instantiate (messageItemPrefab)).transform;
					item.parent = scrollContent;
					
					MessagesContentItem itemScr = item.GetComponent<MessagesContentItem> ();
					itemScr.Init (message, this, scroller);

					float height = itemScr.size.y;

					itemScr.position = new Vector3 (0f, yPos - height * 0.5f, 0f);
					yPos -= height + itemSpace;
					contentSize += height;
					
					if (!this.isInputEnabled) {
						itemScr.isActive = false;
					}

					this.messageItems.Add (itemScr);

					itemCount++;
				}
			}
		}

		// Set Texts
		if (itemCount > 1) {
			this.labelDesc.text = string.Format (LocalizationManager.GetTermTranslation ("MESSAGES/X_NEW_MESSAGES"), itemCount);
		} else if (itemCount == 1) {
			this.labelDesc.text = string.Format (LocalizationManager.GetTermTranslation ("MESSAGES/X_NEW_MESSAGE"), itemCount);
		} else {
			this.labelDesc.text = LocalizationManager.GetTermTranslation ("MESSAGES/NO_MESSAGE");
		}

		// Set ContentSize
		this.scroller.contentSize = contentSize + itemSpace * (itemCount - 1) + 0.5f;
		
		// Check if there is a pending item
		this.CheckMessagesStatus (withAnimation);
	}

	/// <summary>
	/// Clears the message items.
	/// </summary>
	private void ClearMessageItems ()
	{
		if (this.messageItems.Count == 0) {
			return;
		}

		foreach (MessagesContentItem item in this.messageItems) {
			Destroy (item.gameObject);
		}

		this.messageItems.Clear ();
	}

	/// <summary>
	/// Accepts all messages.
	/// </summary>
	private void AcceptAllMessages ()
	{
		if (this.messages == null || this.messages.Count == 0) {
			return;
		}

		List<ISMessages.Message> messageListToAccept = new List<ISMessages.Message> ();

		for (int i = 0; i < this.messages.Count; i++) {
			ISMessages.Message message = this.messages [i];

			// Only messages neither started nor completed are sent, all in one ProcessMessages
			// call, and the call is skipped when none qualify.
			if (!message.messageStartedProcessing && !message.messageCompletedProcessing) {
				messageListToAccept.Add (message);
			}
		}

		if (messageListToAccept.Count > 0) {
			this.fbMessenger.ProcessMessages (messageListToAccept);
		}

		// Items still in Ready status are then asked to update their status, passing false.
		foreach (MessagesContentItem item in this.messageItems) {
			if (item.status == MessagesContentItem.MessageItemStatus.Ready) {
				item.UpdateStatus (false);
			}
		}

		this.LogEvent ("AcceptAll");
	}

	/// <summary>
	/// Checks the message status.
	/// </summary>
	/// <param name="withAnimation">If set to <c>true</c> with animation.</param>
	private void CheckMessagesStatus (bool withAnimation = true)
	{
		// The button shows while at least one item is Ready and hides otherwise.
		bool hasAnyMessageToPick = false;

		if (this.messageItems != null && this.messageItems.Count > 0) {
			foreach (MessagesContentItem item in this.messageItems) {
				if (item.status == MessagesContentItem.MessageItemStatus.Ready) {
					hasAnyMessageToPick = true;
					break;
				}
			}
		}

		if (hasAnyMessageToPick) {
			this.ShowAcceptAllButton (withAnimation);
		} else {
			this.HideAcceptAllButton (withAnimation);
		}
	}

	/// <summary>
	/// On message accepted.
	/// </summary>
	public void OnMessageAccepted (ISMessages.Message message)
	{
		// Messages already started or completed are ignored, so a message in progress is not sent
		// again from here.
		if ((message.messageStartedProcessing) || message.messageCompletedProcessing) {
			return;
		}

		List<ISMessages.Message> messageListToAccept = new List<ISMessages.Message> (1);
		messageListToAccept.Add (message);
		
		this.fbMessenger.ProcessMessages (messageListToAccept);
	}

	/// <summary>
	/// On message status changed.
	/// </summary>
	/// <param name="message">Message.</param>
	public void OnMessageStatusChanged (ISMessages.Message message)
	{
		// Rechecks the Accept All button's visibility, with animation, after any message status
		// change.
		this.CheckMessagesStatus ();
	}

	private void On_ButtonUp (Button button)
	{
		if (button.buttonName == "AcceptAll") {
			this.AcceptAllMessages ();
		}
	}

	#region Accept All Button Animations

	/// <summary>
	/// Show AcceptAll button.
	/// </summary>
	/// <param name="withAnimation">If set to <c>true</c> with animation.</param>
	private void ShowAcceptAllButton (bool withAnimation = true)
	{
		if (this.isAcceptAllButtonVisible) {
			return;
		}

		this.isAcceptAllButtonVisible = true;

		this.btnAcceptAll.isActive = true;
		this.btnAcceptAll.gameObject.SetActive (true);

		// Any running show or hide sequence is killed first, so two sequences never drive the
		// scale at once.
		if (this.acceptAllButtonSeq != null) {
			HOTween.Kill (this.acceptAllButtonSeq);
			this.acceptAllButtonSeq = null;
		}

		Transform btnTransform = this.btnAcceptAll.transform;
		
		// An animated show scales 0 to 1.2 to 1 over 0.5 s. Without animation the scale is reset
		// to 1, because an earlier hide can leave it at 0.
		if (withAnimation) {
			btnTransform.localScale = Vector3.zero;

			Tweener scaleUpTweener = HOTween.To (btnTransform, 0.25f, new TweenParms ().Prop ("localScale", new Vector3 (1.2f, 1.2f, 1f)).Ease (EaseType.Linear));
			Tweener scaleBackTweener = HOTween.To (btnTransform, 0.25f, new TweenParms ().Prop ("localScale", Vector3.one).Ease (EaseType.Linear));

			this.acceptAllButtonSeq = new Sequence (new SequenceParms ().OnComplete (OnAcceptAllButtonShowAnimDidFinish));

			this.acceptAllButtonSeq.Append (scaleUpTweener);
			this.acceptAllButtonSeq.Append (scaleBackTweener);

			this.acceptAllButtonSeq.Play ();
		} else {
			btnTransform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Raises the show button animation did finish event.
	/// </summary>
	private void OnAcceptAllButtonShowAnimDidFinish ()
	{
		this.acceptAllButtonSeq = null;
	}

	/// <summary>
	/// Hide AcceptAll button.
	/// </summary>
	/// <param name="withAnimation">If set to <c>true</c> with animation.</param>
	private void HideAcceptAllButton (bool withAnimation = true)
	{
		if (!this.isAcceptAllButtonVisible) {
			return;
		}

		this.isAcceptAllButtonVisible = false;

		if (this.acceptAllButtonSeq != null) {
			HOTween.Kill (this.acceptAllButtonSeq);
			this.acceptAllButtonSeq = null;
		}
		
		if (withAnimation) {
			// Input is turned off at once, but the object stays active until the 0.5 s shrink (to
			// 1.2, then 0) ends in OnAcceptAllButtonHideAnimDidFinish.
			this.btnAcceptAll.isActive = false;

			Transform btnTransform = this.btnAcceptAll.transform;
			
			Tweener scaleUpTweener = HOTween.To (btnTransform, 0.25f, new TweenParms ().Prop ("localScale", new Vector3 (1.2f, 1.2f, 1f)).Ease (EaseType.Linear));
			Tweener scaleBackTweener = HOTween.To (btnTransform, 0.25f, new TweenParms ().Prop ("localScale", Vector3.zero).Ease (EaseType.Linear));
			
			this.acceptAllButtonSeq = new Sequence (new SequenceParms ().OnComplete (OnAcceptAllButtonHideAnimDidFinish));
			
			this.acceptAllButtonSeq.Append (scaleUpTweener);
			this.acceptAllButtonSeq.Append (scaleBackTweener);
			
			this.acceptAllButtonSeq.Play ();
		} else {
			this.btnAcceptAll.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Raises the hide button animation did finish event.
	/// </summary>
	private void OnAcceptAllButtonHideAnimDidFinish ()
	{
		this.acceptAllButtonSeq = null;
		this.btnAcceptAll.gameObject.SetActive (false);
	}

	#endregion

	/// <summary>
	/// Logs UI events.
	/// </summary>
	/// <param name="eventName">Event name.</param>
	private void LogEvent (string eventName)
	{
		AnalyticsManager.LogEvent ("Social:Messages:" + eventName);
	}

	/// <summary>
	/// Raises the button status changed event.
	/// </summary>
	/// <param name="enabled">If set to <c>true</c> enabled.</param>
	public override void OnButtonStatusChanged (bool enabled)
	{
		this.isInputEnabled = enabled;
		this.btnAcceptAll.isActive = enabled;
		this.scroller.inputEnabled = enabled;

		foreach (MessagesContentItem item in this.messageItems) {
			item.isActive = enabled;
		}
	}

	/// <summary>
	/// Raises the close button pressed event.
	/// </summary>
	public override void OnCloseButtonPressed ()
	{
		base.OnCloseButtonPressed ();
		
		this.LogEvent ("Close");
	}

	private void OnMessagesUpdated ()
	{
		// Rebuilds with animation, unlike the unanimated first build done by Init.
		UpdateContent ();
	}

	private void OnEnable () {
		// Subscribed while enabled, so the list rebuilds whenever messages are reloaded.
		GSEventManager.OnMessagesUpdated += OnMessagesUpdated;
	}
	
	private void OnDisable () {
		UnsubscribeEvent ();
	}

	private void OnDestroy () {
		UnsubscribeEvent ();
	}

	private void UnsubscribeEvent () {
		GSEventManager.OnMessagesUpdated -= OnMessagesUpdated;
	}
}
