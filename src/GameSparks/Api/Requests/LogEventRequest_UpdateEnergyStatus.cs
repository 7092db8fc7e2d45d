/*
 * Builds a plain log event reporting the player's energy as a single long attribute. Replies come
 * back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_UpdateEnergyStatus : GSTypedRequest<LogEventRequest_UpdateEnergyStatus, LogEventResponse>
	{
		public LogEventRequest_UpdateEnergyStatus() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UpdateEnergyStatus");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	Amount of energy the person has, -1 = energy bad. NOTE manual unlock doesn't add just the current amount, so + unlock -current energy. as -9 unlock 10
		/// </summary>
		
		public LogEventRequest_UpdateEnergyStatus Set_EnergyStatus( long value )
		{
			// The value is sent as given, negatives included; nothing here clamps it or computes
			// it from an unlock.
			request.AddNumber("EnergyStatus", value);
			return this;
		}
						}
}
