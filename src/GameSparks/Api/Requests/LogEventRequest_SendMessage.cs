/*
 * Builds a plain log event that asks the service to send a message, with a message type, attached
 * data and a list of recipient friend ids. Setters write keys into the inherited request and
 * return the same instance for chaining, and replies come back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SendMessage : GSTypedRequest<LogEventRequest_SendMessage, LogEventResponse>
	{
		public LogEventRequest_SendMessage() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SendMessage");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	Type of the message
		/// </summary>
		
		public LogEventRequest_SendMessage Set_Type( string value )
		{
			request.AddString("Type", value);
			return this;
		}
															/// <summary>
		/// 	Any data to attach to the message
		/// </summary>
		
		public LogEventRequest_SendMessage Set_DataToAttach( GSData value )
		{
			// The attachment goes in as a nested object, so its shape is defined entirely by the
			// caller's GSData.
			request.AddObject("DataToAttach", value);
			return this;
		}
															/// <summary>
		/// 	Array of friendIds (string) to send the message to
		/// </summary>
		
		public LogEventRequest_SendMessage Set_FriendIds( GSData value )
		{
			request.AddObject("FriendIds", value);
			return this;
		}
						}
}
