/*
 * Builds the challenge form of the UnlockRoadBlock event. It carries the same three string
 * attributes plus an optional challenge instance id. The constructor fixes the request type and
 * event key, and BuildResponse wraps the reply as LogChallengeEventResponse. Attributes left unset
 * are omitted from the request.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_UnlockRoadBlock : GSTypedRequest<LogChallengeEventRequest_UnlockRoadBlock, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UnlockRoadBlock() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UnlockRoadBlock");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_UnlockRoadBlock SetChallengeInstanceId(string challengeInstanceId)
		{
			// A separate key, so the id can be set before or after the road block attributes.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
															/// <summary>
		/// 	The version of the levels
		/// </summary>
		
		public LogChallengeEventRequest_UnlockRoadBlock Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}
															/// <summary>
		/// 	Level part of the name for the road block
		/// </summary>
		
		public LogChallengeEventRequest_UnlockRoadBlock Set_RoadBlockID( string value )
		{
			// The road block id is sent as a plain string with no formatting applied here.
			request.AddString("RoadBlockID", value);
			return this;
		}
															/// <summary>
		/// 	AdReward, BoughtFromNeighbors, BoughtFromAviators, Pay, or Boosted
		/// </summary>
		
		public LogChallengeEventRequest_UnlockRoadBlock Set_UnlockReason( string value )
		{
			// Free-form reason string, passed through unchanged.
			request.AddString("UnlockReason", value);
			return this;
		}
						}
}
