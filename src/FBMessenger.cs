/*
 * Sends Facebook app requests and logs each one to GameSparks, and works through received messages
 * one batch at a time. SendMessage creates a MessageSender, which shows the Facebook request
 * dialog and, if the player sends it, reports the send to GameSparks before calling back once.
 * ProcessMessages groups incoming messages into SingleTypeMessageResponders by type and
 * roadBlockId, queues them, and runs only one responder at a time. A responder dismisses each of
 * its messages on the server and collects the senders' Facebook ids. Then it either finishes, for
 * received gifts, or sends one reply to all those senders, for requests. Progress and results are
 * reported through static GSEventManager events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

public class FBMessenger
{
	/// <summary>
	/// Created on first access through Instance and shared from then on.
	/// </summary>
	private static FBMessenger _shared = null;
    public static FBMessenger Instance
    {
        get
        {
            if (_shared == null)
            {
                _shared = new FBMessenger();
            }
            return _shared;
        }
    }

    /// <summary>
    /// Compared in StartForPlayer to tell whether a different player has started.
    /// </summary>
    private string currentPlayerId;

    // Used to determine if we already inflight some messages.
    private List<MessageSender> messageSenders = new List<MessageSender>(3);

    /// <summary>
    /// Responders waiting to run, in first-in, first-out order. The running responder is taken off
    /// this list and held in currentResponder, so new messages can never join a batch that is
    /// already processing.
    /// </summary>
    private List<SingleTypeMessageResponder> responderQueue = new List<SingleTypeMessageResponder>();
    private SingleTypeMessageResponder currentResponder;

    /// <summary>
    /// Only a change of player clears the queue. Calling again with the same id keeps pending
    /// batches, and a responder that is already running is not stopped either way.
    /// </summary>
    public void StartForPlayer(string playerId)
    {
        if (playerId != currentPlayerId)
        {
            currentPlayerId = playerId;

            // New player, get rid of all ongoing responder requests 
            responderQueue.Clear();
        }
    }
	
    // Invites friends, even those who don't have the game yet!
    public static void AppInviteButtonPressed()
    {
		if (FB.IsInitialized)
        {
			string appLinkUrl = "https://fb.me/YOUR_APP_LINK_ID";

			// No preview image is passed, and the result callback does nothing, so no send events
			// are raised for this path.
			FB.Mobile.AppInvite(new Uri(appLinkUrl), null, ResultBase => {});
		}
    }
    
    /// <summary>
    /// Only runs once the Facebook SDK is initialized. Exceptions from the SDK call are logged and
    /// not rethrown.
    /// </summary>
    public static void AppEventActivateApp()
    {
        if (FB.IsInitialized)
        {
			try
            {
				FB.ActivateApp();
			}
            catch (Exception e)
            {
				Debug.LogError("FB.ActivateApp error: " + e.Message);
			}
		}
    }

    // Invites friends, even those who don't have the game yet!
    public void SendAppInvite(ISMessages.Message message)
    {
        List<object> filters = new List<object>(0);
        // The "app_non_users" filter limits the Facebook friend picker to friends who do not have
        // the app yet.
        filters.Add("app_non_users");

        List<string> excludedIds = new List<string>();

        string titleString = message.PromptTitle();
        FB.AppRequest(message.MessageText(), excludedIds.ToArray(), filters, null, null, ISMessages.Message.AppInviteDataString, titleString, FBRequestSentCallback);
    }

    /// <summary>
    /// An empty or null Error means the dialog completed. It then counts as a success unless the
    /// user cancelled it.
    /// </summary>
    private void FBRequestSentCallback(IResult response)
    {
        if (string.IsNullOrEmpty(response.Error))
        {
            if (!response.Cancelled)
            {
                GSEventManager.MessageSendSuccess();
            }
            else
            {
                GSEventManager.MessageSendCancel();
            }
        }
        else
        {
            GSEventManager.MessageSendFail();
        }
    }

    /// <summary>
    /// Returns without raising any event when there is no Facebook login, so listeners get neither
    /// a success nor a failure.
    /// </summary>
    public void SendMessage(ISMessages.Message message, List<string> facebookIds)
    {
        if (!GSManager.Instance.IsFacebookLoggedIn())
        {
            return;
        }

        MessageSender newSender = new MessageSender();
        messageSenders.Add(newSender);

        // The result is ignored here. Success and failure both remove the sender from
        // messageSenders, which happens at most once because MessageSender clears its callback
        // after the first call.
        newSender.SendMessage(message, facebookIds, delegate(bool result)
        {
            MessageSenderFinished(newSender);
        });
    }

    private void MessageSenderFinished(MessageSender messageSender)
    {
        messageSenders.Remove(messageSender);
    }

    /// <summary>
    /// Every message is added with waitForMoreMessages true, so the whole list is grouped before
    /// any responder starts. For example, three LifeRequests plus one RoadBlockRequest end up in
    /// two queued responders instead of each starting alone.
    /// </summary>
    public void ProcessMessages(List<ISMessages.Message> messages)
    {
        if (messages != null && messages.Count > 0)
        {
            foreach (var message in messages)
            {
                ProcessMessage(message, true);
            }

            // This causes a temporary state where messageStartedProcessing == true, but haven't started responder yet. This makes sure we don't process it twice
            GSEventManager.MessageStatusUpdated();

            // Start processing messages if we have not already started processing some.
            if (currentResponder == null)
            {
                StartNextResponder();
            }
        }
    }

    /// <summary>
    /// Starts the oldest queued responder. Its finish callback later calls back into this method,
    /// so queued batches run one after another.
    /// </summary>
    private void StartNextResponder()
    {
        // Only start new responder if we aren't already running one and we have responders waiting for us in the queue
        if (currentResponder == null && responderQueue.Count > 0)
        {
            // Get responder from top of queue and remove it from the queue
            currentResponder = responderQueue[0];
            responderQueue.RemoveAt(0);

            currentResponder.Process(ResponderFinished);
        }
    }

    /// <summary>
    /// Callbacks from a responder that is no longer current are ignored. A responder can report
    /// finishing from more than one path, and this check keeps a second report from clearing a
    /// newer responder or starting another one.
    /// </summary>
    private void ResponderFinished(SingleTypeMessageResponder responder)
    {
        // Make sure the finished responder actually is the one we are currently blocking for
        if (responder == currentResponder)
        {
            currentResponder = null;
            StartNextResponder();
        }
    }

    /// <summary>
    /// Marks the message as started before it is queued, so status listeners do not hand it in
    /// again. It joins the first queued responder that accepts it, or else a new responder at the
    /// end of the queue. With waitForMoreMessages false, processing starts at once if nothing is
    /// running.
    /// </summary>
    private void ProcessMessage(ISMessages.Message message, bool waitForMoreMessages = false)
    {
        bool responderFound = false;
        message.messageStartedProcessing = true;

        foreach (var responder in responderQueue)
        {
            if (responder.AcceptsMessage(message))
            {
                responder.AddMessage(message);
                responderFound = true;
                break;
            }
        }

        if (!responderFound)
        {
            SingleTypeMessageResponder newResponder = new SingleTypeMessageResponder();
            responderQueue.Add(newResponder);
            newResponder.AddMessage(message);
        }

        // Do we need to react immediately, or can we wait for more messages of this type?
        if (!waitForMoreMessages && currentResponder == null)
        {
            StartNextResponder();
        }
    }

    /// <summary>
    /// One batch of up to 20 messages that share the type and roadBlockId of the first message
    /// added. Call AddMessage while the batch is queued and Process once when it runs. Process
    /// dismisses every message, then either finishes or sends one reply to all senders whose
    /// dismissal succeeded.
    /// </summary>
    private class SingleTypeMessageResponder
    {
        private List<ISMessages.Message> messages = new List<ISMessages.Message>();
        private ResponderFinishedCallback finishedCallback;

        // Cached values for easy access
        private ISMessages.MessageType messageType;
        private string additionalParameter;

        /// <summary>
        /// Counts the dismiss replies still outstanding. When it reaches zero, the batch moves on
        /// to its next step.
        /// </summary>
        private int deleteResponsesRequired;
        /// <summary>
        /// Facebook ids of the senders whose message was dismissed successfully. These are the
        /// recipients of the reply.
        /// </summary>
        private List<string> idsToSendTo = new List<string>();

        /// <summary>
        /// An empty responder accepts anything. Otherwise the message must match the first
        /// message's type and roadBlockId, and at most 20 messages fit. For example, a 21st
        /// matching LifeRequest is refused and ProcessMessage starts a new responder for it.
        /// </summary>
        public bool AcceptsMessage(ISMessages.Message message)
        {
            // Empty list accepts all
            if (messages.Count == 0)
            {
                return true;
            }

            // We've reached last possible receiver
            if (messages.Count >= 20)
            {
                return false;
            }

            ISMessages.Message previousMessage = messages[0];

            // Do our types match and additional parameter (for example roadblockid)
            if (previousMessage.type == message.type && previousMessage.roadBlockId == message.roadBlockId)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The first accepted message sets the cached type and parameter that decide how the whole
        /// batch is handled.
        /// </summary>
        public bool AddMessage(ISMessages.Message message)
        {
            if (AcceptsMessage(message))
            {
                if (messages.Count == 0)
                {
                    messageType = message.type;
                    additionalParameter = message.roadBlockId;
                }

                messages.Add(message);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The counter is set to the full count before any request goes out, so replies, which can
        /// arrive in any order, each count down from the same total.
        /// </summary>
        public void Process(ResponderFinishedCallback callback)
        {
            finishedCallback = callback;

            deleteResponsesRequired = messages.Count;

            foreach (ISMessages.Message message in messages)
            {
                DeleteRequest delRequest = new DeleteRequest();
                delRequest.DeleteMessage(message, MessageDeleteCallback);
            }
        }

        private void SendActualRequest()
        {
            // AppInvite and the enum's default value send nothing and finish straight away with
            // success.
            if (messageType == ISMessages.MessageType.AppInvite || messageType == default(ISMessages.MessageType))
            {
                // Handled separately through AppInviteButtonPressed
                MessageSendSequenceComplete(true);
            }
            else if (messageType == ISMessages.MessageType.LifeRequest)
            {
                // A single LifeSent message is addressed to every collected sender, so the whole
                // batch produces one Facebook request.
                ISMessages.Message returnMessageTemplate = new ISMessages.Message(ISMessages.MessageType.LifeSent);

                MessageSender messageSender = new MessageSender();
                messageSender.SendMessage(returnMessageTemplate, idsToSendTo, delegate(bool result)
                {
                    MessageSendSequenceComplete(result);
                });
            }
            else if (messageType == ISMessages.MessageType.RoadBlockRequest)
            {
                // The roadBlockId cached from the first message goes into the reply, so every
                // sender in the batch is answered for the same roadblock.
                ISMessages.Message returnMessageTemplate = new ISMessages.Message(ISMessages.MessageType.RoadBlockSent, additionalParameter);

                MessageSender messageSender = new MessageSender();
                messageSender.SendMessage(returnMessageTemplate, idsToSendTo, delegate(bool result)
                {
                    MessageSendSequenceComplete(result);
                });
            }
        }

        /// <summary>
        /// On failure every message in the batch is marked cancelled and not started, and listeners
        /// are told. The finish callback runs in either case, so the next responder can start.
        /// </summary>
        private void MessageSendSequenceComplete(bool success)
        {
            if (!success)
            {
                // Cancel return messages 
                foreach (ISMessages.Message message in messages)
                {
                    message.messageCancelled = true;
                    message.messageStartedProcessing = false;
                }

                GSEventManager.MessageStatusUpdated();
            }

            if (finishedCallback != null)
            {
                finishedCallback(this);
            }
        }

        #region Nested types

        private delegate void DeleteMessageCallback(ISMessages.Message message, bool success);

        /// <summary>
        /// Runs once per dismissed message. On success, the sender's id is saved and the message is
        /// marked complete. LifeSent and RoadBlockSent gifts are finalized here because they need
        /// no reply. On failure, the message is marked not started so a later ProcessMessages can
        /// pick it up again. When the last reply is in, gift batches finish, and request batches
        /// send their reply.
        /// </summary>
        private void MessageDeleteCallback(ISMessages.Message message, bool success)
        {
            deleteResponsesRequired--;

            if (message != null)
            {
                if (success)
                {
                    // Gives us access to the persons FB id
                    idsToSendTo.Add(message.fromFacebookId);
                    message.messageCompletedProcessing = true;

                    // Immediately finalize return messages
                    if (messageType == ISMessages.MessageType.LifeSent || messageType == ISMessages.MessageType.RoadBlockSent)
                    {
                        GSEventManager.FinishProcessingMessage(message);
                    }
                }
                else
                {
                    // To get it processed again
                    message.messageStartedProcessing = false;
                }

                GSEventManager.MessageStatusUpdated();
            }

            if (deleteResponsesRequired == 0)
            {
                if (messageType == ISMessages.MessageType.LifeSent || messageType == ISMessages.MessageType.RoadBlockSent)
                {
                    if (finishedCallback != null)
                    {
                        finishedCallback(this);
                    }
                }
                else
                {
                    SendActualRequest();
                }
            }
        }

        /// <summary>
        /// One instance per message. It keeps the message so that the server reply, which carries
        /// no message, can be reported with the message it belongs to.
        /// </summary>
        private class DeleteRequest
        {
            private ISMessages.Message messageToDelete;
            private DeleteMessageCallback finalCallback;

            public void DeleteMessage(ISMessages.Message message, DeleteMessageCallback callback)
            {
                messageToDelete = message;
                finalCallback = callback;

                DismissMessageRequest request = new DismissMessageRequest();
                request.SetMessageId(message.messageId);
                request.Send(delegate(DismissMessageResponse CustomResponse)
                {
                    MessageDeleteCallback(CustomResponse);
                });
            }

            private void MessageDeleteCallback(DismissMessageResponse response)
            {
                // Any error in the response counts as a failed dismissal.
                if (response.HasErrors)
                {
                    finalCallback(messageToDelete, false);
                }
                else
                {
                    finalCallback(messageToDelete, true);
                }
            }
        }

        public delegate void ResponderFinishedCallback(SingleTypeMessageResponder responder);

        #endregion
    }

    /// <summary>
    /// Runs one send sequence: the Facebook request dialog, then, if sent, a GameSparks log event.
    /// It reports the outcome through the callback once.
    /// </summary>
    private class MessageSender
    {
        private ISMessages.Message message;
        private List<string> facebookIds;
        private Action<bool> messageSequenceComplete;

        public void SendMessage(ISMessages.Message aMessage, List<string> someFacebookIds, Action<bool> messageSequenceCompleteCallback)
        {
            message = aMessage;
            facebookIds = someFacebookIds;
            messageSequenceComplete = messageSequenceCompleteCallback;

            string gamesparksMessage = string.Empty;

            // Messages with an Open Graph object id use the action-type overload of FB.AppRequest.
            // Others use the plain overload with no filters or excluded ids. Both pass an empty
            // data string.
            if (!string.IsNullOrEmpty(message.OGObjectId))
            {
                FB.AppRequest(message.MessageText(), message.OGActionType, message.OGObjectId, facebookIds.ToArray(), gamesparksMessage, message.PromptTitle(), FBRequestSentCallback);
            }
            else
            { 
                string titleString = message.PromptTitle();
                FB.AppRequest(message.MessageText(), facebookIds.ToArray(), null, null, null, gamesparksMessage, titleString, FBRequestSentCallback);
            }
        }

        private void FBRequestSentCallback(IResult response)
        {
            if (string.IsNullOrEmpty(response.Error))
            {
                if (response.Cancelled)
                {
                    GSEventManager.MessageSendCancel();

                    MessageSequenceComplete(false);
                }
                else
                {
                    // Runs only after Facebook reports a send that was not cancelled. It logs the
                    // message type, its data and the recipients converted to GameSparks ids.
                    LogEventRequest_SendMessage request = new LogEventRequest_SendMessage();
                    request.Set_Type(message.GSTypeCode());
                    request.Set_DataToAttach(message.GetData());

                    SocialManager socialManager = SocialManager.Instance;

                    List<string> friendsList = socialManager.ConvertFacebookIdsToGSIds(facebookIds);

                    GSRequestData data = new GSRequestData();
                    data.AddStringList("toList", friendsList);
                    request.Set_FriendIds(data);

                    request.Send(delegate(LogEventResponse gsResponse)
                    {
                        MessageSendComplete(gsResponse);
                    });
                }
            }
            else
            {
                GSEventManager.MessageSendFail();
                MessageSequenceComplete(false);
            }
        }

        private void MessageSendComplete(LogEventResponse response)
        {
            if (response.HasErrors)
            {
                GSEventManager.MessageSendFail();

                MessageSequenceComplete(false);
            }
            else
            {
                GSEventManager.MessageSendSuccess();

                MessageSequenceComplete(true);
            }
        }

        /// <summary>
        /// The callback is cleared after its first call, so later failure or success paths cannot
        /// report the sequence twice.
        /// </summary>
        private void MessageSequenceComplete(bool success)
        {
            if (messageSequenceComplete != null)
            {
                messageSequenceComplete(success);
                messageSequenceComplete = null;
            }
        }
    }
}
