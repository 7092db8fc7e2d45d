/*
 * Builds a challenge-scoped log event for the ScoreV2Test event, carrying a per-level score
 * breakdown. The constructor fixes the request type and the event key. The caller adds the
 * challenge instance id and any score attributes through chained setters. The SDK base class then
 * sends the request and hands the raw reply to BuildResponse. Every setter writes one named key
 * into the request object inherited from GSTypedRequest and returns the same instance. Attributes
 * that are never set are left out of the payload.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	/// <summary>
	/// The generic arguments name this class and LogChallengeEventResponse, so chained setters keep
	/// returning this builder and reply callbacks receive the challenge response type.
	/// </summary>
	public class LogChallengeEventRequest_ScoreV2Test : GSTypedRequest<LogChallengeEventRequest_ScoreV2Test, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_ScoreV2Test() : base("LogChallengeEventRequest")
		{
			// The event key is written before any setter can run, so every instance targets
			// ScoreV2Test no matter which attributes are added later.
			request.AddString("eventKey", "ScoreV2Test");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Casts the raw reply to GSData and wraps it, so callers read typed
			// LogChallengeEventResponse properties instead of raw keys.
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_ScoreV2Test SetChallengeInstanceId(string challengeInstanceId)
		{
			// Ties the event to one challenge instance; this setter carries no score meaning and
			// has the same form on every challenge builder here.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
															/// <summary>
		/// 	Slice score
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV2Test Set_SliceScore( long value )
		{
			// Scores go in as long numbers through AddNumber. The key strings are what the service
			// receives, so renaming a key changes the payload, not just the method.
			request.AddNumber("SliceScore", value);
			return this;
		}
															/// <summary>
		/// 	Score for the extra slice
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV2Test Set_ComboExtraSliceScore( long value )
		{
			request.AddNumber("ComboExtraSliceScore", value);
			return this;
		}
															/// <summary>
		/// 	Score for the catch bonus
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV2Test Set_BonusCatchScore( long value )
		{
			request.AddNumber("BonusCatchScore", value);
			return this;
		}
															/// <summary>
		/// 	The game mode
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV2Test Set_Mode( string value )
		{
			request.AddString("Mode", value);
			return this;
		}
															/// <summary>
		/// 	Actual level number
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV2Test Set_LevelNumber( long value )
		{
			request.AddNumber("LevelNumber", value);
			return this;
		}
															/// <summary>
		/// 	(move score + used score)/score
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV2Test Set_ExtraPercentageScore( long value )
		{
			request.AddNumber("ExtraPercentageScore", value);
			return this;
		}
															/// <summary>
		/// 	Extra points for less moves
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV2Test Set_ExtraMoveScore( long value )
		{
			request.AddNumber("ExtraMoveScore", value);
			return this;
		}
															/// <summary>
		/// 	the old score by calculating the old way
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV2Test Set_OldScore( long value )
		{
			request.AddNumber("OldScore", value);
			return this;
		}
															/// <summary>
		/// 	a breakdown of the score
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV2Test Set_OldScoreBreakdown( GSData value )
		{
			// The breakdown is written as a nested object with AddObject, so its inner keys and
			// values are whatever the caller put into the GSData.
			request.AddObject("OldScoreBreakdown", value);
			return this;
		}
															/// <summary>
		/// 	biggest combo in the level
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV2Test Set_MaxCombo( long value )
		{
			request.AddNumber("MaxCombo", value);
			return this;
		}
															/// <summary>
		/// 	The base score for the combos
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV2Test Set_ComboBaseScore( long value )
		{
			request.AddNumber("ComboBaseScore", value);
			return this;
		}
															/// <summary>
		/// 	the total
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV2Test Set_TotalScore( long value )
		{
			request.AddNumber("TotalScore", value);
			return this;
		}
															/// <summary>
		/// 	old total stars
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV2Test Set_OldStars( long value )
		{
			request.AddNumber("OldStars", value);
			return this;
		}
						}
}
