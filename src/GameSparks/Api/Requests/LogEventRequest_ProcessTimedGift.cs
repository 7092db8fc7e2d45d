/*
 * Builds the log event for a status change of a timed gift. Setters write one key each into the
 * inherited request and return this, and replies come back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_ProcessTimedGift : GSTypedRequest<LogEventRequest_ProcessTimedGift, LogEventResponse>
	{
		public LogEventRequest_ProcessTimedGift() : base("LogEventRequest")
		{
			request.AddString("eventKey", "ProcessTimedGift");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	The prefix of the gift code
		/// </summary>
		
		public LogEventRequest_ProcessTimedGift Set_GiftCodePrefix( string value )
		{
			request.AddString("GiftCodePrefix", value);
			return this;
		}
															/// <summary>
		/// 	The parameter of the gift code
		/// </summary>
		
		public LogEventRequest_ProcessTimedGift Set_GiftCodeParameter( long value )
		{
			request.AddNumber("GiftCodeParameter", value);
			return this;
		}
															/// <summary>
		/// 	The new status of the gift
		/// </summary>
		
		public LogEventRequest_ProcessTimedGift Set_Status( string value )
		{
			request.AddString("Status", value);
			return this;
		}
															/// <summary>
		/// 	The time stamp of the gift
		/// </summary>
		
		public LogEventRequest_ProcessTimedGift Set_ExpireTimeStamp( long value )
		{
			request.AddNumber("ExpireTimeStamp", value);
			return this;
		}
						}
}
