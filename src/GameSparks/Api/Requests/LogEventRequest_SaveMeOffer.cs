/*
 * Builds the log event that records a Save Me offer shown and what the player chose. Setters write
 * one key each into the inherited request and return this, and replies come back as
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SaveMeOffer : GSTypedRequest<LogEventRequest_SaveMeOffer, LogEventResponse>
	{
		public LogEventRequest_SaveMeOffer() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SaveMeOffer");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	show or result
		/// </summary>
		
		public LogEventRequest_SaveMeOffer Set_OfferShowOrResult( string value )
		{
			request.AddString("OfferShowOrResult", value);
			return this;
		}
															/// <summary>
		/// 	What caused the offer
		/// </summary>
		
		public LogEventRequest_SaveMeOffer Set_OfferReason( string value )
		{
			request.AddString("OfferReason", value);
			return this;
		}
															/// <summary>
		/// 	The percentage of the shape left
		/// </summary>
		
		public LogEventRequest_SaveMeOffer Set_PercentageLeft( long value )
		{
			request.AddNumber("PercentageLeft", value);
			return this;
		}
															/// <summary>
		/// 	1 if the player had enough coins, else 0
		/// </summary>
		
		public LogEventRequest_SaveMeOffer Set_HasEnoughCoin( long value )
		{
			request.AddNumber("HasEnoughCoin", value);
			return this;
		}
															/// <summary>
		/// 	The hard coin cost
		/// </summary>
		
		public LogEventRequest_SaveMeOffer Set_HCost( long value )
		{
			request.AddNumber("HCost", value);
			return this;
		}
															/// <summary>
		/// 	1 if a video was offered, else 0
		/// </summary>
		
		public LogEventRequest_SaveMeOffer Set_AdOption( long value )
		{
			request.AddNumber("AdOption", value);
			return this;
		}
															/// <summary>
		/// 	The number of fails on this level
		/// </summary>
		
		public LogEventRequest_SaveMeOffer Set_NumFails( long value )
		{
			request.AddNumber("NumFails", value);
			return this;
		}
															/// <summary>
		/// 	The seconds played
		/// </summary>
		
		public LogEventRequest_SaveMeOffer Set_PlayTime( long value )
		{
			request.AddNumber("PlayTime", value);
			return this;
		}
															/// <summary>
		/// 	The game mode
		/// </summary>
		
		public LogEventRequest_SaveMeOffer Set_LevelMode( string value )
		{
			request.AddString("LevelMode", value);
			return this;
		}
															/// <summary>
		/// 	The level number
		/// </summary>
		
		public LogEventRequest_SaveMeOffer Set_LevelNumber( long value )
		{
			request.AddNumber("LevelNumber", value);
			return this;
		}
															/// <summary>
		/// 	What the player chose
		/// </summary>
		
		public LogEventRequest_SaveMeOffer Set_Result( string value )
		{
			request.AddString("Result", value);
			return this;
		}
						}
}
