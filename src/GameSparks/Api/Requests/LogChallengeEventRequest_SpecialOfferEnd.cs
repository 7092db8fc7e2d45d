/*
 * Builds the challenge form of the SpecialOfferEnd event. It carries the offer name and result
 * plus an optional challenge instance id, and replies come back as LogChallengeEventResponse.
 * Setters write single keys and return this for chaining.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SpecialOfferEnd : GSTypedRequest<LogChallengeEventRequest_SpecialOfferEnd, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SpecialOfferEnd() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SpecialOfferEnd");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_SpecialOfferEnd SetChallengeInstanceId(string challengeInstanceId)
		{
			// The id is a separate key, so adding it does not change the Name or Result
			// attributes.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
															/// <summary>
		/// 	the name of the offer
		/// </summary>
		
		public LogChallengeEventRequest_SpecialOfferEnd Set_Name( string value )
		{
			request.AddString("Name", value);
			return this;
		}
															/// <summary>
		/// 	BOUGHT, CLAIMED, or  FAILEDTOPURCHASE
		/// </summary>
		
		public LogChallengeEventRequest_SpecialOfferEnd Set_Result( string value )
		{
			// Sent verbatim with no validation of the value.
			request.AddString("Result", value);
			return this;
		}
						}
}
