/*
 * Builds the log event that buys energy slots with hard coins. Setters write one key each into the
 * inherited request and return this, and replies come back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_BuyEnergySlotH : GSTypedRequest<LogEventRequest_BuyEnergySlotH, LogEventResponse>
	{
		public LogEventRequest_BuyEnergySlotH() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BuyEnergySlotH");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	The data version of the config
		/// </summary>
		
		public LogEventRequest_BuyEnergySlotH Set_DataVersion( string value )
		{
			request.AddString("DataVersion", value);
			return this;
		}
															/// <summary>
		/// 	The number of energy slots bought
		/// </summary>
		
		public LogEventRequest_BuyEnergySlotH Set_NumSlots( long value )
		{
			request.AddNumber("NumSlots", value);
			return this;
		}
															/// <summary>
		/// 	The hard coin cost
		/// </summary>
		
		public LogEventRequest_BuyEnergySlotH Set_HCost( long value )
		{
			request.AddNumber("HCost", value);
			return this;
		}
						}
}
