// Stands in for the GameSparks SDK's GSTypedRequest: builds a request's data and sends it through GS, calling back with the typed response.
using System;
using System.Collections.Generic;

namespace GameSparks.Core
{
	public abstract class GSTypedRequest<TSelf, TResponse> where TResponse : GSTypedResponse
	{
		protected GSRequestData request = new GSRequestData();
		bool durable;

		protected GSTypedRequest(string @class)
		{
			request.AddString("@class", @class);
		}

		protected abstract GSTypedResponse BuildResponse(GSObject response);

		public IDictionary<string, object> JSONData
		{
			get { return request.BaseData; }
		}

		public string JSONString
		{
			get { return request.JSON; }
		}

		public TSelf SetDurable(bool durable)
		{
			this.durable = durable;
			return (TSelf)(object)this;
		}

		public TSelf SetScriptData(GSRequestData scriptData)
		{
			return Set("scriptData", scriptData);
		}

		// Each named setter writes one key of the request and returns the request.
		protected TSelf Set(string key, object value)
		{
			request.Set(key, value);
			return (TSelf)(object)this;
		}

		// The one callback hears both the success and the error answer.
		public void Send(Action<TResponse> callback)
		{
			Send(callback, callback);
		}

		public void Send(Action<TResponse> success, Action<TResponse> error)
		{
			GS.Send(request.JSON, request.GetString("@class"), durable, answer =>
			{
				TResponse response = (TResponse)BuildResponse(new GSObject(answer.BaseData));
				Action<TResponse> callback = response.HasErrors ? error : success;
				if (callback != null)
				{
					callback(response);
				}
			});
		}
	}
}
