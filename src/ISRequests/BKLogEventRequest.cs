/*
 * A log event rebuilt from the data of another request: the JSONData of a generated
 * LogEventRequest_* or the JSON kept in the durable request queue file. Every key, the event key
 * and "@class" included, is copied into the request, so it sends the same event again. The
 * response action is kept beside it while it waits in the queue.
 */
using System;
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace ISRequests
{
	public class BKLogEventRequest : GSTypedRequest<BKLogEventRequest, LogEventResponse>
	{
		public Action<LogEventResponse> storedResponseAction;

		public BKLogEventRequest(IDictionary<string, object> data) : base("LogEventRequest")
		{
			// Nested objects read back from JSON become GSData, as in a request built by its setters.
			foreach (KeyValuePair<string, object> pair in new GSData(data).BaseData)
			{
				request.BaseData[pair.Key] = pair.Value;
			}
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
}
