/*
 * Builds a plain log event for the ScoreV3Test event, with no challenge instance id, carrying the
 * score parts of a finished level. The caller chains setters, each of which writes one key into
 * the inherited request object and returns the same instance, so the calls may come in any order.
 * The SDK base class routes the reply through BuildResponse as a LogEventResponse. Compared with
 * the ScoreV2Test builder, this one drops the old-score fields and adds LastSliceScore and
 * SuggestedStars.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_ScoreV3Test : GSTypedRequest<LogEventRequest_ScoreV3Test, LogEventResponse>
	{
		public LogEventRequest_ScoreV3Test() : base("LogEventRequest")
		{
			// A fixed event key set at construction means one builder class maps to exactly one
			// event.
			request.AddString("eventKey", "ScoreV3Test");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Casts the raw reply to GSData and wraps it in the plain LogEventResponse.
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	Points for slicing
		/// </summary>
		
		public LogEventRequest_ScoreV3Test Set_SliceScore( long value )
		{
			request.AddNumber("SliceScore", value);
			return this;
		}
															/// <summary>
		/// 	Points for the additionnal slice
		/// </summary>
		
		public LogEventRequest_ScoreV3Test Set_ComboExtraSliceScore( long value )
		{
			request.AddNumber("ComboExtraSliceScore", value);
			return this;
		}
															/// <summary>
		/// 	Points for a bonus catch
		/// </summary>
		
		public LogEventRequest_ScoreV3Test Set_BonusCatchScore( long value )
		{
			request.AddNumber("BonusCatchScore", value);
			return this;
		}
															/// <summary>
		/// 	The score of the last slice
		/// </summary>
		
		public LogEventRequest_ScoreV3Test Set_LastSliceScore( long value )
		{
			request.AddNumber("LastSliceScore", value);
			return this;
		}
															/// <summary>
		/// 	points for making it in less moves
		/// </summary>
		
		public LogEventRequest_ScoreV3Test Set_ExtraMoveScore( long value )
		{
			request.AddNumber("ExtraMoveScore", value);
			return this;
		}
															/// <summary>
		/// 	The base score for a combo
		/// </summary>
		
		public LogEventRequest_ScoreV3Test Set_ComboBaseScore( long value )
		{
			request.AddNumber("ComboBaseScore", value);
			return this;
		}
															/// <summary>
		/// 	Total score for the level
		/// </summary>
		
		public LogEventRequest_ScoreV3Test Set_TotalScore( long value )
		{
			request.AddNumber("TotalScore", value);
			return this;
		}
															/// <summary>
		/// 	The game mode
		/// </summary>
		
		public LogEventRequest_ScoreV3Test Set_Mode( string value )
		{
			// Mode is the only string attribute of this event; every other field goes through
			// AddNumber as a long.
			request.AddString("Mode", value);
			return this;
		}
															/// <summary>
		/// 	Level number
		/// </summary>
		
		public LogEventRequest_ScoreV3Test Set_LevelNumber( long value )
		{
			request.AddNumber("LevelNumber", value);
			return this;
		}
															/// <summary>
		/// 	What kind of stars makes sense based on where the person fininshed
		/// </summary>
		
		public LogEventRequest_ScoreV3Test Set_SuggestedStars( long value )
		{
			// Stars are sent as a whole number, so a fractional rating cannot be expressed through
			// this setter.
			request.AddNumber("SuggestedStars", value);
			return this;
		}
						}
}
