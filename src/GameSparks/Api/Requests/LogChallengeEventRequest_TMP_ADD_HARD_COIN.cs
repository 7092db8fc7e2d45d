/*
 * Builds the challenge form of the TMP_ADD_HARD_COIN event. It carries the coin amount, the test
 * string and an optional challenge instance id. The constructor fixes the request type and event
 * key, and replies are wrapped as LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_TMP_ADD_HARD_COIN : GSTypedRequest<LogChallengeEventRequest_TMP_ADD_HARD_COIN, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_TMP_ADD_HARD_COIN() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "TMP_ADD_HARD_COIN");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_TMP_ADD_HARD_COIN SetChallengeInstanceId(string challengeInstanceId)
		{
			// Written as its own key, independent of HGain and Test.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
															/// <summary>
		/// 	coins to add
		/// </summary>
		
		public LogChallengeEventRequest_TMP_ADD_HARD_COIN Set_HGain( long value )
		{
			// The long amount goes in unchanged through AddNumber.
			request.AddNumber("HGain", value);
			return this;
		}
															/// <summary>
		/// 	this never gets defined so when you modify the level, you have to change it ,,Pssst we can use it for feature testing too 
		/// </summary>
		
		public LogChallengeEventRequest_TMP_ADD_HARD_COIN Set_Test( string value )
		{
			request.AddString("Test", value);
			return this;
		}
						}
}
