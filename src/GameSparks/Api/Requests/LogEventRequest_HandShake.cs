/*
 * Builds the log event that starts a session: the client versions, device, player, language and
 * time are sent, and the server answers with the server data, session data and handshake data.
 * Setters write one key each into the inherited request and return this, and replies come back as
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_HandShake : GSTypedRequest<LogEventRequest_HandShake, LogEventResponse>
	{
		public LogEventRequest_HandShake() : base("LogEventRequest")
		{
			request.AddString("eventKey", "HandShake");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	The region of the player
		/// </summary>
		
		public LogEventRequest_HandShake Set_Region( string value )
		{
			request.AddString("Region", value);
			return this;
		}
															/// <summary>
		/// 	The platform of the device
		/// </summary>
		
		public LogEventRequest_HandShake Set_Platform( string value )
		{
			request.AddString("Platform", value);
			return this;
		}
															/// <summary>
		/// 	The data version the client has
		/// </summary>
		
		public LogEventRequest_HandShake Set_CurrentDataVersionInt( long value )
		{
			request.AddNumber("CurrentDataVersionInt", value);
			return this;
		}
															/// <summary>
		/// 	The settings version the client has
		/// </summary>
		
		public LogEventRequest_HandShake Set_SettingsVersionInt( long value )
		{
			request.AddNumber("SettingsVersionInt", value);
			return this;
		}
															/// <summary>
		/// 	The levels version the client has
		/// </summary>
		
		public LogEventRequest_HandShake Set_LevelsVersionInt( long value )
		{
			request.AddNumber("LevelsVersionInt", value);
			return this;
		}
															/// <summary>
		/// 	The version of the app
		/// </summary>
		
		public LogEventRequest_HandShake Set_AppVersion( string value )
		{
			request.AddString("AppVersion", value);
			return this;
		}
															/// <summary>
		/// 	The build number of the app
		/// </summary>
		
		public LogEventRequest_HandShake Set_BuildNumber( long value )
		{
			request.AddNumber("BuildNumber", value);
			return this;
		}
															/// <summary>
		/// 	The id, model and type of the device
		/// </summary>
		
		public LogEventRequest_HandShake Set_DeviceData( GSData value )
		{
			request.AddObject("DeviceData", value);
			return this;
		}
															/// <summary>
		/// 	The player id the client knows
		/// </summary>
		
		public LogEventRequest_HandShake Set_PlayerId( string value )
		{
			request.AddString("PlayerId", value);
			return this;
		}
															/// <summary>
		/// 	The language the client uses
		/// </summary>
		
		public LogEventRequest_HandShake Set_LanguageCode( string value )
		{
			request.AddString("LanguageCode", value);
			return this;
		}
															/// <summary>
		/// 	1 for a test build, else 0
		/// </summary>
		
		public LogEventRequest_HandShake Set_TestUser( long value )
		{
			request.AddNumber("TestUser", value);
			return this;
		}
															/// <summary>
		/// 	The id of the last news the player saw
		/// </summary>
		
		public LogEventRequest_HandShake Set_LastSeenNewsId( long value )
		{
			request.AddNumber("LastSeenNewsId", value);
			return this;
		}
															/// <summary>
		/// 	The time zone and local time of the device
		/// </summary>
		
		public LogEventRequest_HandShake Set_TimeInfo( GSData value )
		{
			request.AddObject("TimeInfo", value);
			return this;
		}
						}
}
