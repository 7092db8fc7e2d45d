/*
 * Builds a plain log event under the TMP_ADD_HARD_COIN key, carrying a coin amount and a free test
 * string. Setters chain by returning this, and replies come back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_TMP_ADD_HARD_COIN : GSTypedRequest<LogEventRequest_TMP_ADD_HARD_COIN, LogEventResponse>
	{
		public LogEventRequest_TMP_ADD_HARD_COIN() : base("LogEventRequest")
		{
			request.AddString("eventKey", "TMP_ADD_HARD_COIN");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	coins to add
		/// </summary>
		
		public LogEventRequest_TMP_ADD_HARD_COIN Set_HGain( long value )
		{
			// The amount is a long sent unchanged; nothing here limits its sign or size.
			request.AddNumber("HGain", value);
			return this;
		}
															/// <summary>
		/// 	this never gets defined so when you modify the level, you have to change it ,,Pssst we can use it for feature testing too 
		/// </summary>
		
		public LogEventRequest_TMP_ADD_HARD_COIN Set_Test( string value )
		{
			request.AddString("Test", value);
			return this;
		}
						}
}
