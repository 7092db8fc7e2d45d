/*
 * Builds the log event for boosters bought with soft coins. Setters write one key each into the
 * inherited request and return this, and replies come back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_BuyBoosterS : GSTypedRequest<LogEventRequest_BuyBoosterS, LogEventResponse>
	{
		public LogEventRequest_BuyBoosterS() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BuyBoosterS");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	The data version of the config
		/// </summary>
		
		public LogEventRequest_BuyBoosterS Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}
															/// <summary>
		/// 	The name of the booster
		/// </summary>
		
		public LogEventRequest_BuyBoosterS Set_BName( string value )
		{
			request.AddString("BName", value);
			return this;
		}
															/// <summary>
		/// 	The amount of boosters
		/// </summary>
		
		public LogEventRequest_BuyBoosterS Set_BAmount( long value )
		{
			request.AddNumber("BAmount", value);
			return this;
		}
															/// <summary>
		/// 	The soft coin cost
		/// </summary>
		
		public LogEventRequest_BuyBoosterS Set_SCost( long value )
		{
			request.AddNumber("SCost", value);
			return this;
		}
						}
}
