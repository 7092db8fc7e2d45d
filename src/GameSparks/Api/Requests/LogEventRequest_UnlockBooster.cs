/*
 * Builds a plain log event for a booster unlock, with the config data version, the booster name
 * and the amount added. String keys use AddString and the amount uses AddNumber, and replies come
 * back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_UnlockBooster : GSTypedRequest<LogEventRequest_UnlockBooster, LogEventResponse>
	{
		public LogEventRequest_UnlockBooster() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UnlockBooster");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	The data version of the config
		/// </summary>
		
		public LogEventRequest_UnlockBooster Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}
															/// <summary>
		/// 	The name of the booster
		/// </summary>
		
		public LogEventRequest_UnlockBooster Set_BName( string value )
		{
			request.AddString("BName", value);
			return this;
		}
															/// <summary>
		/// 	The amount being added to what you had
		/// </summary>
		
		public LogEventRequest_UnlockBooster Set_BAmount( long value )
		{
			// Sent as a long delta, not a new total, as the doc comment describes; nothing here
			// checks its sign.
			request.AddNumber("BAmount", value);
			return this;
		}
						}
}
