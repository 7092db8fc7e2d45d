/*
 * Builds a plain log event that reports how a special offer ended, with the offer name and a
 * result string. Replies come back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SpecialOfferEnd : GSTypedRequest<LogEventRequest_SpecialOfferEnd, LogEventResponse>
	{
		public LogEventRequest_SpecialOfferEnd() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SpecialOfferEnd");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	the name of the offer
		/// </summary>
		
		public LogEventRequest_SpecialOfferEnd Set_Name( string value )
		{
			request.AddString("Name", value);
			return this;
		}
															/// <summary>
		/// 	BOUGHT, CLAIMED, or  FAILEDTOPURCHASE
		/// </summary>
		
		public LogEventRequest_SpecialOfferEnd Set_Result( string value )
		{
			// The result string is sent exactly as given; this builder does not check it against
			// the listed values.
			request.AddString("Result", value);
			return this;
		}
						}
}
