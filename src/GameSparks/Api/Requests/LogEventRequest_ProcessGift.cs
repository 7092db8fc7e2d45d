/*
 * Builds the log event for a collected gift, with the coins, goods and other actions it gave.
 * Setters write one key each into the inherited request and return this, and replies come back as
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_ProcessGift : GSTypedRequest<LogEventRequest_ProcessGift, LogEventResponse>
	{
		public LogEventRequest_ProcessGift() : base("LogEventRequest")
		{
			request.AddString("eventKey", "ProcessGift");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	The prefix of the gift code
		/// </summary>
		
		public LogEventRequest_ProcessGift Set_GiftCodePrefix( string value )
		{
			request.AddString("GiftCodePrefix", value);
			return this;
		}
															/// <summary>
		/// 	The parameter of the gift code
		/// </summary>
		
		public LogEventRequest_ProcessGift Set_GiftCodeParameter( long value )
		{
			request.AddNumber("GiftCodeParameter", value);
			return this;
		}
															/// <summary>
		/// 	The hard coins gained
		/// </summary>
		
		public LogEventRequest_ProcessGift Set_HGain( long value )
		{
			request.AddNumber("HGain", value);
			return this;
		}
															/// <summary>
		/// 	The soft coins gained
		/// </summary>
		
		public LogEventRequest_ProcessGift Set_SGain( long value )
		{
			request.AddNumber("SGain", value);
			return this;
		}
															/// <summary>
		/// 	The virtual goods given, by name
		/// </summary>
		
		public LogEventRequest_ProcessGift Set_Goods( GSData value )
		{
			request.AddObject("Goods", value);
			return this;
		}
															/// <summary>
		/// 	Other actions of the gift, by name
		/// </summary>
		
		public LogEventRequest_ProcessGift Set_OtherActions( GSData value )
		{
			request.AddObject("OtherActions", value);
			return this;
		}
						}
}
