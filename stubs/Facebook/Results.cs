// Stands in for the result types, delegates and enums of the Facebook SDK for Unity (Facebook.Unity).
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		DELETE
	}

	public enum OGActionType
	{
		SEND,
		ASKFOR
	}

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
	}

	public interface IGraphResult : IResult
	{
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IAppRequestResult : IResult
	{
	}

	public interface IAppInviteResult : IResult
	{
	}

	// One answer of the stand-in: data (a Dictionary<string, object>), an error, or a cancel.
	class Result : IGraphResult, ILoginResult, IAppRequestResult, IAppInviteResult
	{
		public string Error { get; private set; }
		public bool Cancelled { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }

		public static Result Data(Dictionary<string, object> data)
		{
			return new Result { ResultDictionary = data, RawResult = Json.Serialize(data) };
		}

		public static Result Failed(string error)
		{
			return new Result { Error = error, RawResult = string.Empty };
		}

		public static Result Canceled()
		{
			Dictionary<string, object> data = new Dictionary<string, object> { { "cancelled", true } };
			return new Result { Cancelled = true, ResultDictionary = data, RawResult = Json.Serialize(data) };
		}
	}
}
