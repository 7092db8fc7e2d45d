/*
 * Builds the log event that buys a roadblock pass with hard coins. Setters write one key each into
 * the inherited request and return this, and replies come back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_BuyRoadBlockPassH : GSTypedRequest<LogEventRequest_BuyRoadBlockPassH, LogEventResponse>
	{
		public LogEventRequest_BuyRoadBlockPassH() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BuyRoadBlockPassH");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	The data version of the config
		/// </summary>
		
		public LogEventRequest_BuyRoadBlockPassH Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}
															/// <summary>
		/// 	The id of the roadblock passed
		/// </summary>
		
		public LogEventRequest_BuyRoadBlockPassH Set_RoadBlockID( string value )
		{
			request.AddString("RoadBlockID", value);
			return this;
		}
															/// <summary>
		/// 	The hard coin cost
		/// </summary>
		
		public LogEventRequest_BuyRoadBlockPassH Set_HCost( long value )
		{
			request.AddNumber("HCost", value);
			return this;
		}
						}
}
