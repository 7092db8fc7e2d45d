/*
 * Builds the log event that asks the server for the player's progress; it has no attribute
 * setters. Setters write one key each into the inherited request and return this, and replies come
 * back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_GetGameProgress : GSTypedRequest<LogEventRequest_GetGameProgress, LogEventResponse>
	{
		public LogEventRequest_GetGameProgress() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GetGameProgress");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
						}
}
