/*
 * Builds the log event that buys a Save Me with hard coins. Setters write one key each into the
 * inherited request and return this, and replies come back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_BuySaveMeH : GSTypedRequest<LogEventRequest_BuySaveMeH, LogEventResponse>
	{
		public LogEventRequest_BuySaveMeH() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BuySaveMeH");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	The data version of the config
		/// </summary>
		
		public LogEventRequest_BuySaveMeH Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}
															/// <summary>
		/// 	The hard coin cost
		/// </summary>
		
		public LogEventRequest_BuySaveMeH Set_HCost( long value )
		{
			request.AddNumber("HCost", value);
			return this;
		}
						}
}
