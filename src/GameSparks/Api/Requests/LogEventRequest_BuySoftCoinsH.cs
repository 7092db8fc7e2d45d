/*
 * Builds the log event that exchanges hard coins for soft coins. Setters write one key each into
 * the inherited request and return this, and replies come back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_BuySoftCoinsH : GSTypedRequest<LogEventRequest_BuySoftCoinsH, LogEventResponse>
	{
		public LogEventRequest_BuySoftCoinsH() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BuySoftCoinsH");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	The data version of the config
		/// </summary>
		
		public LogEventRequest_BuySoftCoinsH Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}
															/// <summary>
		/// 	The name of the exchange package
		/// </summary>
		
		public LogEventRequest_BuySoftCoinsH Set_ExchangePackageName( string value )
		{
			request.AddString("ExchangePackageName", value);
			return this;
		}
															/// <summary>
		/// 	The hard coin cost
		/// </summary>
		
		public LogEventRequest_BuySoftCoinsH Set_HCost( long value )
		{
			request.AddNumber("HCost", value);
			return this;
		}
															/// <summary>
		/// 	The soft coins gained
		/// </summary>
		
		public LogEventRequest_BuySoftCoinsH Set_SGain( long value )
		{
			request.AddNumber("SGain", value);
			return this;
		}
						}
}
