/*
 * Builds the challenge form of the StoreClosed event. It carries the same transaction, duration
 * and open-reason keys plus an optional challenge instance id. The constructor fixes the request
 * type and event key, and BuildResponse wraps the reply as LogChallengeEventResponse. Unset
 * attributes are simply absent from the request.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_StoreClosed : GSTypedRequest<LogChallengeEventRequest_StoreClosed, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_StoreClosed() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "StoreClosed");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_StoreClosed SetChallengeInstanceId(string challengeInstanceId)
		{
			// Adds only the challenge id key; the store attributes are unaffected.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
															/// <summary>
		/// 	All the attempts of purchases
		/// </summary>
		
		public LogChallengeEventRequest_StoreClosed Set_TransactionAttempts( GSData value )
		{
			request.AddObject("TransactionAttempts", value);
			return this;
		}
															/// <summary>
		/// 	succesfull transactions
		/// </summary>
		
		public LogChallengeEventRequest_StoreClosed Set_TransactionsCompleted( GSData value )
		{
			// Completed transactions are a separate nested object from the attempts, so each must
			// be built and set on its own.
			request.AddObject("TransactionsCompleted", value);
			return this;
		}
															/// <summary>
		/// 	in seconds
		/// </summary>
		
		public LogChallengeEventRequest_StoreClosed Set_Duration( long value )
		{
			// A long count of seconds written through AddNumber.
			request.AddNumber("Duration", value);
			return this;
		}
															/// <summary>
		/// 	What caused the store to be opened, USERREQUEST, ENERGY, MOVES, or ROADBLOCKS
		/// </summary>
		
		public LogChallengeEventRequest_StoreClosed Set_OpenReason( string value )
		{
			request.AddString("OpenReason", value);
			return this;
		}
						}
}
