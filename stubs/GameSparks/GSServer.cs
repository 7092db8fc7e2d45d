// Stands in for the GameSparks server (not rebuilt): answers each request with what the answers file holds for its event key or class;
// a leaderboard request, with its short code and the entries the file holds for that board, else none.
using System;
using System.Collections.Generic;
using System.IO;

namespace GameSparks.Core
{
	public static class GSServer
	{
		// Switch the server away (false) and back; GS.Available follows it.
		public static bool Available = true;

		// The answers file: env GAMESPARKS_ANSWERS, else the default file beside the build.
		static string AnswersPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAMESPARKS_ANSWERS");
				return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "GameSparks", "server-answers.json") : path;
			}
		}

		internal static string Answer(string requestJson)
		{
			GSData request = new GSData((IDictionary<string, object>)GSJson.From(requestJson));
			string @class = request.GetString("@class");
			string eventKey = request.GetString("eventKey");

			Dictionary<string, object> attributes = new Dictionary<string, object>(request.BaseData);
			attributes.Remove("@class");
			attributes.Remove("eventKey");
			Console.WriteLine("[server] " + @class + (eventKey != null ? " " + eventKey : "") + " " + GSJson.To(attributes));

			bool isEvent = @class == "LogEventRequest" || @class == "LogChallengeEventRequest";
			Dictionary<string, object> answer = null;
			string path = AnswersPath;
			if (File.Exists(path))
			{
				Dictionary<string, object> answers = GSJson.From(File.ReadAllText(path)) as Dictionary<string, object>;
				object found;
				if (answers != null && answers.TryGetValue(isEvent ? eventKey ?? "" : @class, out found))
				{
					answer = found as Dictionary<string, object>;
				}
			}
			// A leaderboard is answered as the server does: with its short code and the entries the file gives for that
			// board under the request's class ({"SocialLeaderboardDataRequest": {"<short code>": [entries]}}), else none.
			string board = request.GetString("leaderboardShortCode");
			if (board != null)
			{
				answer = new Dictionary<string, object> { { "leaderboardShortCode", board }, { "data", answer?.GetValueOrDefault(board) as List<object> ?? new List<object>() } };
			}
			if (answer == null)
			{
				answer = new Dictionary<string, object> { { "scriptData", new Dictionary<string, object>() } };
			}
			if (!answer.ContainsKey("@class"))
			{
				answer["@class"] = "." + ResponseClass(@class);
			}
			return GSJson.To(answer);
		}

		static string ResponseClass(string requestClass)
		{
			switch (requestClass)
			{
				case "FacebookConnectRequest": return "AuthenticationResponse";
				case "GooglePlayBuyGoodsRequest":
				case "IOSBuyGoodsRequest": return "BuyVirtualGoodResponse";
				case "SocialLeaderboardDataRequest": return "LeaderboardDataResponse";
				default: return (requestClass ?? "").Replace("Request", "Response");
			}
		}
	}
}
