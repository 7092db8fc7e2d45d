/*
 * Builds a plain log event for unlocking a road block. It sends three strings: the levels data
 * version, the road block id and the unlock reason. Each setter writes one key into the inherited
 * request and returns the same instance, and replies come back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_UnlockRoadBlock : GSTypedRequest<LogEventRequest_UnlockRoadBlock, LogEventResponse>
	{
		public LogEventRequest_UnlockRoadBlock() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UnlockRoadBlock");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	The version of the levels
		/// </summary>
		
		public LogEventRequest_UnlockRoadBlock Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}
															/// <summary>
		/// 	Level part of the name for the road block
		/// </summary>
		
		public LogEventRequest_UnlockRoadBlock Set_RoadBlockID( string value )
		{
			// The id is a string, so any level-derived naming is built by the caller before this
			// call.
			request.AddString("RoadBlockID", value);
			return this;
		}
															/// <summary>
		/// 	AdReward, BoughtFromNeighbors, BoughtFromAviators, Pay, or Boosted
		/// </summary>
		
		public LogEventRequest_UnlockRoadBlock Set_UnlockReason( string value )
		{
			// The reason is sent exactly as given; the listed values are not checked here.
			request.AddString("UnlockReason", value);
			return this;
		}
						}
}
