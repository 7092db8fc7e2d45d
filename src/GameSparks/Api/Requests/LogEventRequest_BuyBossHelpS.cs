/*
 * Builds the log event for boss help bought with soft coins. Setters write one key each into the
 * inherited request and return this, and replies come back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_BuyBossHelpS : GSTypedRequest<LogEventRequest_BuyBossHelpS, LogEventResponse>
	{
		public LogEventRequest_BuyBossHelpS() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BuyBossHelpS");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	The data version of the config
		/// </summary>
		
		public LogEventRequest_BuyBossHelpS Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}
															/// <summary>
		/// 	The boss help level bought
		/// </summary>
		
		public LogEventRequest_BuyBossHelpS Set_HelpLevel( string value )
		{
			request.AddString("HelpLevel", value);
			return this;
		}
															/// <summary>
		/// 	The soft coin cost
		/// </summary>
		
		public LogEventRequest_BuyBossHelpS Set_SCost( long value )
		{
			request.AddNumber("SCost", value);
			return this;
		}
						}
}
