// Stands in for the GameSparks SDK's built-in response classes that the game reads.
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class LogEventResponse : GSTypedResponse
	{
		public LogEventResponse(GSData data) : base(data)
		{
		}
	}

	public class LogChallengeEventResponse : GSTypedResponse
	{
		public LogChallengeEventResponse(GSData data) : base(data)
		{
		}
	}

	public class AuthenticationResponse : GSTypedResponse
	{
		public AuthenticationResponse(GSData data) : base(data)
		{
		}
	}

	public class RegistrationResponse : GSTypedResponse
	{
		public RegistrationResponse(GSData data) : base(data)
		{
		}
	}

	public class BuyVirtualGoodResponse : GSTypedResponse
	{
		public BuyVirtualGoodResponse(GSData data) : base(data)
		{
		}
	}

	public class PushRegistrationResponse : GSTypedResponse
	{
		public PushRegistrationResponse(GSData data) : base(data)
		{
		}
	}

	public class ListMessageResponse : GSTypedResponse
	{
		public ListMessageResponse(GSData data) : base(data)
		{
		}
	}

	public class DismissMessageResponse : GSTypedResponse
	{
		public DismissMessageResponse(GSData data) : base(data)
		{
		}
	}

	public class ListGameFriendsResponse : GSTypedResponse
	{
		public ListGameFriendsResponse(GSData data) : base(data)
		{
		}

		public GSEnumerable<_Player> Friends
		{
			get { return new GSEnumerable<_Player>(response.GetObjectList("friends"), data => new _Player(data)); }
		}

		public class _Player : GSTypedResponse
		{
			public _Player(GSData data) : base(data)
			{
			}

			public string Id
			{
				get { return response.GetString("id"); }
			}

			public string DisplayName
			{
				get { return response.GetString("displayName"); }
			}

			public GSData ExternalIds
			{
				get { return response.GetGSData("externalIds"); }
			}

			public bool? Online
			{
				get { return response.GetBoolean("online"); }
			}
		}
	}

	public class LeaderboardDataResponse : GSTypedResponse
	{
		public LeaderboardDataResponse(GSData data) : base(data)
		{
		}

		public string LeaderboardShortCode
		{
			get { return response.GetString("leaderboardShortCode"); }
		}

		public GSEnumerable<_LeaderboardData> Data
		{
			get { return new GSEnumerable<_LeaderboardData>(response.GetObjectList("data"), data => new _LeaderboardData(data)); }
		}

		public class _LeaderboardData : GSTypedResponse
		{
			public _LeaderboardData(GSData data) : base(data)
			{
			}

			public string UserId
			{
				get { return response.GetString("userId"); }
			}

			public string UserName
			{
				get { return response.GetString("userName"); }
			}

			public long? Rank
			{
				get { return response.GetNumber("rank"); }
			}

			public GSData ExternalIds
			{
				get { return response.GetGSData("externalIds"); }
			}
		}
	}

	public class AroundMeLeaderboardResponse : GSTypedResponse
	{
		public AroundMeLeaderboardResponse(GSData data) : base(data)
		{
		}
	}
}
