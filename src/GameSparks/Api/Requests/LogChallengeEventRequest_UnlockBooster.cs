/*
 * Builds the challenge form of the UnlockBooster event. It carries the same version, name and
 * amount keys plus an optional challenge instance id. The constructor fixes the request type and
 * event key, and BuildResponse wraps the reply as LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_UnlockBooster : GSTypedRequest<LogChallengeEventRequest_UnlockBooster, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UnlockBooster() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UnlockBooster");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_UnlockBooster SetChallengeInstanceId(string challengeInstanceId)
		{
			// Adds only the challenge id; omitting it leaves the booster attributes intact.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
															/// <summary>
		/// 	The data version of the config
		/// </summary>
		
		public LogChallengeEventRequest_UnlockBooster Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}
															/// <summary>
		/// 	The name of the booster
		/// </summary>
		
		public LogChallengeEventRequest_UnlockBooster Set_BName( string value )
		{
			request.AddString("BName", value);
			return this;
		}
															/// <summary>
		/// 	The amount being added to what you had
		/// </summary>
		
		public LogChallengeEventRequest_UnlockBooster Set_BAmount( long value )
		{
			// The delta goes in through AddNumber as a long, unchanged.
			request.AddNumber("BAmount", value);
			return this;
		}
						}
}
