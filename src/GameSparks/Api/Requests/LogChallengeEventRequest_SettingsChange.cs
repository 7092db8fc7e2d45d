/*
 * Builds the challenge form of the SettingsChange event. It carries an optional challenge instance
 * id and the language code, and replies come back as LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SettingsChange : GSTypedRequest<LogChallengeEventRequest_SettingsChange, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SettingsChange() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SettingsChange");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_SettingsChange SetChallengeInstanceId(string challengeInstanceId)
		{
			// Each setter returns this, so the id and language can be chained in either order.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
															/// <summary>
		/// 	The new language selected.
		/// </summary>
		
		public LogChallengeEventRequest_SettingsChange Set_LanguageCode( string value )
		{
			request.AddString("LanguageCode", value);
			return this;
		}
						}
}
