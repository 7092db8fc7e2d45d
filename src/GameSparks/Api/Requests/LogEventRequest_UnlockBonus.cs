/*
 * Builds a plain log event recording that a bonus was unlocked, with the config data version and
 * the bonus name as strings. Replies come back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_UnlockBonus : GSTypedRequest<LogEventRequest_UnlockBonus, LogEventResponse>
	{
		public LogEventRequest_UnlockBonus() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UnlockBonus");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	Version the config was taken 
		/// </summary>
		
		public LogEventRequest_UnlockBonus Set_DataVersion( string value )
		{
			// The version is a string, so it is sent as given with no numeric parsing.
			request.AddString("DataVersion", value);
			return this;
		}
															/// <summary>
		/// 	the booster id that was unlocked
		/// </summary>
		
		public LogEventRequest_UnlockBonus Set_BonusName( string value )
		{
			request.AddString("BonusName", value);
			return this;
		}
						}
}
