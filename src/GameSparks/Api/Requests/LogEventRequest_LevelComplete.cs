/*
 * Builds the log event sent when a level is won, with the stars, score and soft coins gained.
 * Setters write one key each into the inherited request and return this, and replies come back as
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_LevelComplete : GSTypedRequest<LogEventRequest_LevelComplete, LogEventResponse>
	{
		public LogEventRequest_LevelComplete() : base("LogEventRequest")
		{
			request.AddString("eventKey", "LevelComplete");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	The data version of the config
		/// </summary>
		
		public LogEventRequest_LevelComplete Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}
															/// <summary>
		/// 	The level set id of the game mode
		/// </summary>
		
		public LogEventRequest_LevelComplete Set_Mode( string value )
		{
			request.AddString("Mode", value);
			return this;
		}
															/// <summary>
		/// 	The level number
		/// </summary>
		
		public LogEventRequest_LevelComplete Set_LevelNumber( long value )
		{
			request.AddNumber("LevelNumber", value);
			return this;
		}
															/// <summary>
		/// 	The stars earned
		/// </summary>
		
		public LogEventRequest_LevelComplete Set_Stars( long value )
		{
			request.AddNumber("Stars", value);
			return this;
		}
															/// <summary>
		/// 	The score
		/// </summary>
		
		public LogEventRequest_LevelComplete Set_Score( long value )
		{
			request.AddNumber("Score", value);
			return this;
		}
															/// <summary>
		/// 	The soft coins gained
		/// </summary>
		
		public LogEventRequest_LevelComplete Set_SGain( long value )
		{
			request.AddNumber("SGain", value);
			return this;
		}
															/// <summary>
		/// 	The number of fails before this win
		/// </summary>
		
		public LogEventRequest_LevelComplete Set_FailsBeforeWin( long value )
		{
			request.AddNumber("FailsBeforeWin", value);
			return this;
		}
						}
}
