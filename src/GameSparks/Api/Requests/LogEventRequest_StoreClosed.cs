/*
 * Builds a plain log event sent when the store closes. It summarises the visit with attempted and
 * completed transactions, the time spent, and what opened the store. Setters write one key each
 * into the inherited request and return the same instance, and replies come back as
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_StoreClosed : GSTypedRequest<LogEventRequest_StoreClosed, LogEventResponse>
	{
		public LogEventRequest_StoreClosed() : base("LogEventRequest")
		{
			request.AddString("eventKey", "StoreClosed");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	All the attempts of purchases
		/// </summary>
		
		public LogEventRequest_StoreClosed Set_TransactionAttempts( GSData value )
		{
			// Transaction lists go in as nested GSData objects, so their inner structure comes
			// from the caller.
			request.AddObject("TransactionAttempts", value);
			return this;
		}
															/// <summary>
		/// 	succesfull transactions
		/// </summary>
		
		public LogEventRequest_StoreClosed Set_TransactionsCompleted( GSData value )
		{
			request.AddObject("TransactionsCompleted", value);
			return this;
		}
															/// <summary>
		/// 	in seconds
		/// </summary>
		
		public LogEventRequest_StoreClosed Set_Duration( long value )
		{
			// Sent as a whole number of seconds, so any fraction of a second must be dropped by
			// the caller before this call.
			request.AddNumber("Duration", value);
			return this;
		}
															/// <summary>
		/// 	What caused the store to be opened, USERREQUEST, ENERGY, MOVES, or ROADBLOCKS
		/// </summary>
		
		public LogEventRequest_StoreClosed Set_OpenReason( string value )
		{
			// Free-form string; the listed reasons are not enforced here.
			request.AddString("OpenReason", value);
			return this;
		}
						}
}
