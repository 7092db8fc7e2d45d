/*
 * Builds the log event sent when a level is started for the first time. Setters write one key each
 * into the inherited request and return this, and replies come back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_LevelStarted : GSTypedRequest<LogEventRequest_LevelStarted, LogEventResponse>
	{
		public LogEventRequest_LevelStarted() : base("LogEventRequest")
		{
			request.AddString("eventKey", "LevelStarted");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	The data version of the config
		/// </summary>
		
		public LogEventRequest_LevelStarted Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}
															/// <summary>
		/// 	The level data version
		/// </summary>
		
		public LogEventRequest_LevelStarted Set_LevelsVersion( string value )
		{
			request.AddString("LevelsVersion", value);
			return this;
		}
															/// <summary>
		/// 	The level set id of the game mode
		/// </summary>
		
		public LogEventRequest_LevelStarted Set_Mode( string value )
		{
			request.AddString("Mode", value);
			return this;
		}
															/// <summary>
		/// 	The level number
		/// </summary>
		
		public LogEventRequest_LevelStarted Set_LevelNumber( long value )
		{
			request.AddNumber("LevelNumber", value);
			return this;
		}
						}
}
