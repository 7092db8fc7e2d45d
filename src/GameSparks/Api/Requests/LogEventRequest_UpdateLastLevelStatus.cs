/*
 * Builds a plain log event recording where a player stands in a game mode. It carries the mode,
 * level number, failure count and the levels data version. Setters each write one key into the
 * inherited request and return this, and replies come back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_UpdateLastLevelStatus : GSTypedRequest<LogEventRequest_UpdateLastLevelStatus, LogEventResponse>
	{
		public LogEventRequest_UpdateLastLevelStatus() : base("LogEventRequest")
		{
			request.AddString("eventKey", "UpdateLastLevelStatus");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	game mode they are at casual-to end you need a record
		/// </summary>
		
		public LogEventRequest_UpdateLastLevelStatus Set_Mode( string value )
		{
			// Mode is a free string; this builder enforces no set of modes.
			request.AddString("Mode", value);
			return this;
		}
															/// <summary>
		/// 	The level number they are at for thatmode
		/// </summary>
		
		public LogEventRequest_UpdateLastLevelStatus Set_LevelNumber( long value )
		{
			request.AddNumber("LevelNumber", value);
			return this;
		}
															/// <summary>
		/// 	The number of times they have failed to get 5/5 stars
		/// </summary>
		
		public LogEventRequest_UpdateLastLevelStatus Set_NumFails( long value )
		{
			// A long count sent as given; nothing here resets or increments it.
			request.AddNumber("NumFails", value);
			return this;
		}
															/// <summary>
		/// 	The level data version for their exact  current level 
		/// </summary>
		
		public LogEventRequest_UpdateLastLevelStatus Set_LevelsVersion( string value )
		{
			// Sent as a string, matching the DataVersion keys on the unlock events, with no
			// parsing applied.
			request.AddString("LevelsVersion", value);
			return this;
		}
						}
}
