/*
 * Builds the challenge form of the UpdateEnergyStatus event. It carries the energy value plus an
 * optional challenge instance id, and replies are wrapped as LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_UpdateEnergyStatus : GSTypedRequest<LogChallengeEventRequest_UpdateEnergyStatus, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UpdateEnergyStatus() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "UpdateEnergyStatus");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_UpdateEnergyStatus SetChallengeInstanceId(string challengeInstanceId)
		{
			// Only adds the id key; the energy attribute is set separately.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
															/// <summary>
		/// 	Amount of energy the person has, -1 = energy bad. NOTE manual unlock doesn't add just the current amount, so + unlock -current energy. as -9 unlock 10
		/// </summary>
		
		public LogChallengeEventRequest_UpdateEnergyStatus Set_EnergyStatus( long value )
		{
			// Any adjustment after an unlock must be worked out by the caller, since the long is
			// written unchanged.
			request.AddNumber("EnergyStatus", value);
			return this;
		}
						}
}
