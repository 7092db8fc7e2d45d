/*
 * Builds the challenge form of the ScoreV3Test event. It sends the same score attributes as the
 * plain builder, but under the LogChallengeEventRequest type and with an optional challenge
 * instance id. The constructor fixes the request type and event key. Chained setters add keys to
 * the inherited request object, and the SDK base class turns the reply into a
 * LogChallengeEventResponse through BuildResponse. Attribute names match the plain form key for
 * key, so the same data can be logged either way.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_ScoreV3Test : GSTypedRequest<LogChallengeEventRequest_ScoreV3Test, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_ScoreV3Test() : base("LogChallengeEventRequest")
		{
			// Set before any attribute, so the event key is present even if the caller sets
			// nothing else.
			request.AddString("eventKey", "ScoreV3Test");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Wraps the raw reply, cast to GSData, in the challenge response type.
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_ScoreV3Test SetChallengeInstanceId(string challengeInstanceId)
		{
			// The challenge id is just another string key on the request; leaving it unset sends
			// the event without one.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
															/// <summary>
		/// 	Points for slicing
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV3Test Set_SliceScore( long value )
		{
			// Each score part is its own long key; nothing here sums them or checks them against
			// TotalScore.
			request.AddNumber("SliceScore", value);
			return this;
		}
															/// <summary>
		/// 	Points for the additionnal slice
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV3Test Set_ComboExtraSliceScore( long value )
		{
			request.AddNumber("ComboExtraSliceScore", value);
			return this;
		}
															/// <summary>
		/// 	Points for a bonus catch
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV3Test Set_BonusCatchScore( long value )
		{
			request.AddNumber("BonusCatchScore", value);
			return this;
		}
															/// <summary>
		/// 	The score of the last slice
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV3Test Set_LastSliceScore( long value )
		{
			request.AddNumber("LastSliceScore", value);
			return this;
		}
															/// <summary>
		/// 	points for making it in less moves
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV3Test Set_ExtraMoveScore( long value )
		{
			request.AddNumber("ExtraMoveScore", value);
			return this;
		}
															/// <summary>
		/// 	The base score for a combo
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV3Test Set_ComboBaseScore( long value )
		{
			request.AddNumber("ComboBaseScore", value);
			return this;
		}
															/// <summary>
		/// 	Total score for the level
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV3Test Set_TotalScore( long value )
		{
			request.AddNumber("TotalScore", value);
			return this;
		}
															/// <summary>
		/// 	The game mode
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV3Test Set_Mode( string value )
		{
			// Mode travels as a free string; no set of allowed values is enforced in this builder.
			request.AddString("Mode", value);
			return this;
		}
															/// <summary>
		/// 	Level number
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV3Test Set_LevelNumber( long value )
		{
			request.AddNumber("LevelNumber", value);
			return this;
		}
															/// <summary>
		/// 	What kind of stars makes sense based on where the person fininshed
		/// </summary>
		
		public LogChallengeEventRequest_ScoreV3Test Set_SuggestedStars( long value )
		{
			request.AddNumber("SuggestedStars", value);
			return this;
		}
						}
}
