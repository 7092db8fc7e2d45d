// Stands in for Facebook.Unity.FB (the Facebook SDK for Unity): sign-in, Graph queries and dialogs answered from a local user file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
	// The signed-in user comes from the JSON file named by the setting FACEBOOK_USER:
	// {"id", "token", profile fields ("name", "email", "gender", "age_range": {"min","max"}, ...),
	//  "picture": url, "friends": [{"id","name","picture"}], "apprequests": [{"id", ...}]}.
	// With no setting or no file, a login is cancelled.
	// As the SDK keeps its access token on the device, a login is kept in the save folder (FacebookAccessToken.json)
	// and is back at the next FB.Init (the user's data from the user file while it holds that id); a log out deletes it.
	public static class FB
	{
		const string UserFileSetting = "FACEBOOK_USER";

		static string TokenPath
		{
			get { return Path.Combine(UnityEngine.Application.persistentDataPath, "FacebookAccessToken.json"); }
		}

		// The user file the setting names, or null where there is none.
		static string UserFilePath()
		{
			string path = Environment.GetEnvironmentVariable(UserFileSetting);
			return !string.IsNullOrEmpty(path) && File.Exists(path) ? path : null;
		}

		static Dictionary<string, object> user;
		static int sentRequests;

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return user != null; }
		}

		// The platform answers a frame later, through the SDK's own object.
		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
		{
			UnityEngine.GameObject sdk = new UnityEngine.GameObject("UnityFacebookSDKPlugin");
			UnityEngine.Object.DontDestroyOnLoad(sdk);
			sdk.AddComponent<SdkObject>().onInitComplete = onInitComplete;
		}

		class SdkObject : UnityEngine.MonoBehaviour
		{
			internal InitDelegate onInitComplete;

			void Update()
			{
				Initialised(onInitComplete);
				Destroy(gameObject);
			}
		}

		static void Initialised(InitDelegate onInitComplete)
		{
			IsInitialized = true;
			Dictionary<string, object> saved = File.Exists(TokenPath) ? Json.Deserialize(File.ReadAllText(TokenPath)) as Dictionary<string, object> : null;
			if (saved != null)
			{
				string id = saved.GetValueOrDefault("user_id") as string;
				string path = UserFilePath();
				user = path != null ? Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object> : null;
				if (user == null || user.GetValueOrDefault("id") as string != id)
				{
					user = new Dictionary<string, object> { { "id", id } };
				}
				AccessToken.CurrentAccessToken = new AccessToken(id, saved.GetValueOrDefault("access_token") as string);
			}
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			Result result;
			string path = UserFilePath();
			if (path == null)
			{
				result = Result.Canceled();
			}
			else
			{
				Dictionary<string, object> loaded = Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object>;
				string id = loaded != null ? loaded.GetValueOrDefault("id") as string : null;
				if (string.IsNullOrEmpty(id))
				{
					result = Result.Failed("The Facebook user file has no \"id\": " + path);
				}
				else
				{
					user = loaded;
					string token = loaded.GetValueOrDefault("token") as string ?? string.Empty;
					AccessToken.CurrentAccessToken = new AccessToken(id, token);
					result = Result.Data(new Dictionary<string, object> { { "user_id", id }, { "access_token", token } });
					File.WriteAllText(TokenPath, result.RawResult);
				}
			}
			if (callback != null)
			{
				callback(result);
			}
		}

		public static void LogOut()
		{
			user = null;
			AccessToken.CurrentAccessToken = null;
			File.Delete(TokenPath);
		}

		// GET /me?fields=a,b  /me/<list>  /<id>/picture?...;  DELETE /?ids=a,b (app requests)
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			Result result = user == null ? Result.Failed("Not logged in") : Query(query, method);
			if (callback != null)
			{
				callback(result);
			}
		}

		static Result Query(string query, HttpMethod method)
		{
			int mark = query.IndexOf('?');
			string path = mark < 0 ? query : query.Substring(0, mark);
			Dictionary<string, string> args = new Dictionary<string, string>();
			if (mark >= 0)
			{
				foreach (string pair in query.Substring(mark + 1).Split('&'))
				{
					string[] parts = pair.Split(new[] { '=' }, 2);
					args[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
				}
			}
			string[] segments = path.Trim('/').Split('/');
			string me = AccessToken.CurrentAccessToken.UserId;

			if (method == HttpMethod.DELETE && path.Trim('/').Length == 0 && args.ContainsKey("ids"))
			{
				return DeleteRequests(args["ids"].Split(','));
			}
			if (method != HttpMethod.GET)
			{
				return Result.Failed("Unsupported query: " + method + " " + query);
			}
			if (segments.Length == 1 && (segments[0] == "me" || segments[0] == me))
			{
				string fields = args.GetValueOrDefault("fields") ?? "name";
				Dictionary<string, object> data = new Dictionary<string, object> { { "id", me } };
				foreach (string field in fields.Split(','))
				{
					if (user.ContainsKey(field) && field != "token")
					{
						data[field] = user[field];
					}
				}
				return Result.Data(data);
			}
			if (segments.Length == 2 && segments[0] == "me" && user.GetValueOrDefault(segments[1]) is List<object> list)
			{
				return Result.Data(new Dictionary<string, object> { { "data", new List<object>(list) } });
			}
			if (segments.Length == 2 && segments[1] == "picture")
			{
				Dictionary<string, object> person = segments[0] == "me" || segments[0] == me ? user : FindFriend(segments[0]);
				string url = person != null ? person.GetValueOrDefault("picture") as string : null;
				if (url == null)
				{
					return Result.Failed("No picture for " + segments[0]);
				}
				return Result.Data(new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", url } } } });
			}
			return Result.Failed("Unsupported query: " + method + " " + query);
		}

		static Dictionary<string, object> FindFriend(string id)
		{
			List<object> friends = user.GetValueOrDefault("friends") as List<object>;
			if (friends == null)
			{
				return null;
			}
			return friends.OfType<Dictionary<string, object>>().FirstOrDefault(f => f.GetValueOrDefault("id") as string == id);
		}

		static Result DeleteRequests(string[] ids)
		{
			List<object> requests = user.GetValueOrDefault("apprequests") as List<object> ?? new List<object>();
			Dictionary<string, object> data = new Dictionary<string, object>();
			foreach (string id in ids)
			{
				int index = requests.FindIndex(r => r is Dictionary<string, object> d && d.GetValueOrDefault("id") as string == id);
				if (index < 0)
				{
					return Result.Failed("Unknown app request: " + id);
				}
				requests.RemoveAt(index);
				data[id] = true;
			}
			return Result.Data(data);
		}

		// A dialog is answered as sent: a new request id and the recipients.
		public static void AppRequest(string message, string[] to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			AnswerRequest(to, callback);
		}

		public static void AppRequest(string message, OGActionType? actionType, string objectId, string[] to, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			AnswerRequest(to, callback);
		}

		static void AnswerRequest(string[] to, FacebookDelegate<IAppRequestResult> callback)
		{
			sentRequests++;
			Dictionary<string, object> answer = new Dictionary<string, object>
			{
				{ "request", sentRequests.ToString() },
				{ "to", new List<object>(to ?? new string[0]) }
			};
			if (callback != null)
			{
				callback(Result.Data(answer));
			}
		}

		public static void ActivateApp()
		{
			UnityEngine.Debug.Log("FB.ActivateApp");
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			UnityEngine.Debug.Log("FB.LogAppEvent " + logEvent + " " + valueToSum + " " + Json.Serialize(parameters));
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
			UnityEngine.Debug.Log("FB.LogPurchase " + logPurchase + " " + currency + " " + Json.Serialize(parameters));
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
			{
				UnityEngine.Debug.Log("FB.Mobile.AppInvite " + appLinkUrl + " " + previewImageUrl);
				if (callback != null)
				{
					callback(Result.Data(new Dictionary<string, object> { { "didComplete", true } }));
				}
			}
		}
	}
}
