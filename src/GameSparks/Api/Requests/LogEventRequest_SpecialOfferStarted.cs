/*
 * Builds a plain log event announcing that a special offer has started, with its name and the time
 * it ends. Replies come back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SpecialOfferStarted : GSTypedRequest<LogEventRequest_SpecialOfferStarted, LogEventResponse>
	{
		public LogEventRequest_SpecialOfferStarted() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SpecialOfferStarted");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	the name of the offer
		/// </summary>
		
		public LogEventRequest_SpecialOfferStarted Set_Name( string value )
		{
			request.AddString("Name", value);
			return this;
		}
															/// <summary>
		/// 	The millisecond time stamp at which the offer ends
		/// </summary>
		
		public LogEventRequest_SpecialOfferStarted Set_EndTS( long value )
		{
			// A long is needed here because millisecond timestamps exceed the range of a 32-bit
			// int; the value is sent unchanged through AddNumber.
			request.AddNumber("EndTS", value);
			return this;
		}
						}
}
