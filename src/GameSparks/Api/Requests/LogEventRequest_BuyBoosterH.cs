/*
 * Builds the log event that buys boosters with hard coins. Setters write one key each into the
 * inherited request and return this, and replies come back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_BuyBoosterH : GSTypedRequest<LogEventRequest_BuyBoosterH, LogEventResponse>
	{
		public LogEventRequest_BuyBoosterH() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BuyBoosterH");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	The data version of the config
		/// </summary>
		
		public LogEventRequest_BuyBoosterH Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}
															/// <summary>
		/// 	The name of the booster
		/// </summary>
		
		public LogEventRequest_BuyBoosterH Set_BName( string value )
		{
			request.AddString("BName", value);
			return this;
		}
															/// <summary>
		/// 	The amount of boosters
		/// </summary>
		
		public LogEventRequest_BuyBoosterH Set_BAmount( long value )
		{
			request.AddNumber("BAmount", value);
			return this;
		}
															/// <summary>
		/// 	The hard coin cost
		/// </summary>
		
		public LogEventRequest_BuyBoosterH Set_HCost( long value )
		{
			request.AddNumber("HCost", value);
			return this;
		}
						}
}
