/*
 * Builds the log event that asks for the asset URLs of special events; the server answers with
 * scriptData.specialEvents. Setters write one key each into the inherited request and return this,
 * and replies come back as LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_GetEventAssetURLs : GSTypedRequest<LogEventRequest_GetEventAssetURLs, LogEventResponse>
	{
		public LogEventRequest_GetEventAssetURLs() : base("LogEventRequest")
		{
			request.AddString("eventKey", "GetEventAssetURLs");
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
															/// <summary>
		/// 	The platform of the device
		/// </summary>
		
		public LogEventRequest_GetEventAssetURLs Set_Platform( string value )
		{
			request.AddString("Platform", value);
			return this;
		}
															/// <summary>
		/// 	The build number of the app
		/// </summary>
		
		public LogEventRequest_GetEventAssetURLs Set_BuildNumber( long value )
		{
			request.AddNumber("BuildNumber", value);
			return this;
		}
															/// <summary>
		/// 	The special events asked for, each with its current version
		/// </summary>
		
		public LogEventRequest_GetEventAssetURLs Set_RequestedEvents( GSData value )
		{
			request.AddObject("RequestedEvents", value);
			return this;
		}
						}
}
