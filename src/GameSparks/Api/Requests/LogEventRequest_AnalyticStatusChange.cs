/*
 * Builds the log event that records whether the player has energy. Setters write one key each into
 * the inherited request and return this, and replies come back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_AnalyticStatusChange : GSTypedRequest<LogEventRequest_AnalyticStatusChange, LogEventResponse>
	{
		public LogEventRequest_AnalyticStatusChange() : base("LogEventRequest")
		{
			request.AddString("eventKey", "AnalyticStatusChange");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	1 if the player has energy, else 0
		/// </summary>
		
		public LogEventRequest_AnalyticStatusChange Set_EnergyStatus( long value )
		{
			request.AddNumber("EnergyStatus", value);
			return this;
		}
						}
}
