/*
 * Builds the challenge form of the SpecialOfferStarted event. It adds an optional challenge
 * instance id to the offer name and end timestamp. The constructor fixes the request type and
 * event key, and replies are wrapped as LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SpecialOfferStarted : GSTypedRequest<LogChallengeEventRequest_SpecialOfferStarted, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SpecialOfferStarted() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SpecialOfferStarted");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_SpecialOfferStarted SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
															/// <summary>
		/// 	the name of the offer
		/// </summary>
		
		public LogChallengeEventRequest_SpecialOfferStarted Set_Name( string value )
		{
			request.AddString("Name", value);
			return this;
		}
															/// <summary>
		/// 	The millisecond time stamp at which the offer ends
		/// </summary>
		
		public LogChallengeEventRequest_SpecialOfferStarted Set_EndTS( long value )
		{
			// The end time is passed as given, so the caller must supply milliseconds, not
			// seconds.
			request.AddNumber("EndTS", value);
			return this;
		}
						}
}
