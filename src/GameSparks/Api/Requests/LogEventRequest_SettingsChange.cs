/*
 * Builds a plain log event for a settings change whose only attribute is the selected language
 * code, sent as a string.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SettingsChange : GSTypedRequest<LogEventRequest_SettingsChange, LogEventResponse>
	{
		public LogEventRequest_SettingsChange() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SettingsChange");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	The new language selected.
		/// </summary>
		
		public LogEventRequest_SettingsChange Set_LanguageCode( string value )
		{
			request.AddString("LanguageCode", value);
			return this;
		}
						}
}
