/*
 * Builds the challenge form of the SendMessage event. It adds a challenge instance id to the same
 * Type, DataToAttach and FriendIds keys, and replies come back as LogChallengeEventResponse. The
 * constructor fixes the request type and event key, and setters chain by returning this.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SendMessage : GSTypedRequest<LogChallengeEventRequest_SendMessage, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SendMessage() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SendMessage");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_SendMessage SetChallengeInstanceId(string challengeInstanceId)
		{
			// Written as a plain string key, so calling it is optional and does not affect the
			// other attributes.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
															/// <summary>
		/// 	Type of the message
		/// </summary>
		
		public LogChallengeEventRequest_SendMessage Set_Type( string value )
		{
			request.AddString("Type", value);
			return this;
		}
															/// <summary>
		/// 	Any data to attach to the message
		/// </summary>
		
		public LogChallengeEventRequest_SendMessage Set_DataToAttach( GSData value )
		{
			request.AddObject("DataToAttach", value);
			return this;
		}
															/// <summary>
		/// 	Array of friendIds (string) to send the message to
		/// </summary>
		
		public LogChallengeEventRequest_SendMessage Set_FriendIds( GSData value )
		{
			// The recipients are passed as a GSData through AddObject, so the caller builds that
			// structure before calling this setter.
			request.AddObject("FriendIds", value);
			return this;
		}
						}
}
