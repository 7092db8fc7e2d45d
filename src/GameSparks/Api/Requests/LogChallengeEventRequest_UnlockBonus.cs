/*
 * Builds the challenge form of the UnlockBonus event. It carries the data version and bonus name
 * plus an optional challenge instance id. Setters each write one key and return this, and replies
 * are wrapped as LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_UnlockBonus : GSTypedRequest<LogChallengeEventRequest_UnlockBonus, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UnlockBonus() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UnlockBonus");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_UnlockBonus SetChallengeInstanceId(string challengeInstanceId)
		{
			// The challenge id is an extra key that leaves the bonus attributes unchanged.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
															/// <summary>
		/// 	Version the config was taken 
		/// </summary>
		
		public LogChallengeEventRequest_UnlockBonus Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}
															/// <summary>
		/// 	the booster id that was unlocked
		/// </summary>
		
		public LogChallengeEventRequest_UnlockBonus Set_BonusName( string value )
		{
			request.AddString("BonusName", value);
			return this;
		}
						}
}
