/*
 * Builds the challenge form of the StoreOpened event. It carries the reason string plus an
 * optional challenge instance id, and replies are wrapped as LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_StoreOpened : GSTypedRequest<LogChallengeEventRequest_StoreOpened, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_StoreOpened() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "StoreOpened");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_StoreOpened SetChallengeInstanceId(string challengeInstanceId)
		{
			// Setters return this, so the id and reason chain in any order.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
															/// <summary>
		/// 	There are three options, USER WANTED, ENERGY, MOVES, or ROADBLOCKS
		/// </summary>
		
		public LogChallengeEventRequest_StoreOpened Set_Reason( string value )
		{
			request.AddString("Reason", value);
			return this;
		}
						}
}
