// Stands in for the GameSparks SDK's built-in request classes that the game sends.
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
	public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
	{
		public AuthenticationRequest() : base("AuthenticationRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AuthenticationResponse(response);
		}

		public AuthenticationRequest SetUserName(string value)
		{
			return Set("userName", value);
		}

		public AuthenticationRequest SetPassword(string value)
		{
			return Set("password", value);
		}
	}

	public class RegistrationRequest : GSTypedRequest<RegistrationRequest, RegistrationResponse>
	{
		public RegistrationRequest() : base("RegistrationRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new RegistrationResponse(response);
		}

		public RegistrationRequest SetUserName(string value)
		{
			return Set("userName", value);
		}

		public RegistrationRequest SetPassword(string value)
		{
			return Set("password", value);
		}

		public RegistrationRequest SetDisplayName(string value)
		{
			return Set("displayName", value);
		}
	}

	public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
	{
		public FacebookConnectRequest() : base("FacebookConnectRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AuthenticationResponse(response);
		}

		public FacebookConnectRequest SetAccessToken(string value)
		{
			return Set("accessToken", value);
		}

		public FacebookConnectRequest SetSyncDisplayName(bool value)
		{
			return Set("syncDisplayName", value);
		}

		public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool value)
		{
			return Set("doNotLinkToCurrentPlayer", value);
		}

		public FacebookConnectRequest SetSwitchIfPossible(bool value)
		{
			return Set("switchIfPossible", value);
		}
	}

	public class GooglePlayBuyGoodsRequest : GSTypedRequest<GooglePlayBuyGoodsRequest, BuyVirtualGoodResponse>
	{
		public GooglePlayBuyGoodsRequest() : base("GooglePlayBuyGoodsRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new BuyVirtualGoodResponse(response);
		}

		public GooglePlayBuyGoodsRequest SetSignedData(string value)
		{
			return Set("signedData", value);
		}

		public GooglePlayBuyGoodsRequest SetSignature(string value)
		{
			return Set("signature", value);
		}

		public GooglePlayBuyGoodsRequest SetUniqueTransactionByPlayer(bool value)
		{
			return Set("uniqueTransactionByPlayer", value);
		}
	}

	public class IOSBuyGoodsRequest : GSTypedRequest<IOSBuyGoodsRequest, BuyVirtualGoodResponse>
	{
		public IOSBuyGoodsRequest() : base("IOSBuyGoodsRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new BuyVirtualGoodResponse(response);
		}

		public IOSBuyGoodsRequest SetReceipt(string value)
		{
			return Set("receipt", value);
		}

		public IOSBuyGoodsRequest SetSandbox(bool value)
		{
			return Set("sandbox", value);
		}

		public IOSBuyGoodsRequest SetUniqueTransactionByPlayer(bool value)
		{
			return Set("uniqueTransactionByPlayer", value);
		}
	}

	public class PushRegistrationRequest : GSTypedRequest<PushRegistrationRequest, PushRegistrationResponse>
	{
		public PushRegistrationRequest() : base("PushRegistrationRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new PushRegistrationResponse(response);
		}

		public PushRegistrationRequest SetPushId(string value)
		{
			return Set("pushId", value);
		}
	}

	public class ListMessageRequest : GSTypedRequest<ListMessageRequest, ListMessageResponse>
	{
		public ListMessageRequest() : base("ListMessageRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new ListMessageResponse(response);
		}
	}

	public class DismissMessageRequest : GSTypedRequest<DismissMessageRequest, DismissMessageResponse>
	{
		public DismissMessageRequest() : base("DismissMessageRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new DismissMessageResponse(response);
		}

		public DismissMessageRequest SetMessageId(string value)
		{
			return Set("messageId", value);
		}
	}

	public class ListGameFriendsRequest : GSTypedRequest<ListGameFriendsRequest, ListGameFriendsResponse>
	{
		public ListGameFriendsRequest() : base("ListGameFriendsRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new ListGameFriendsResponse(response);
		}
	}

	public class SocialLeaderboardDataRequest : GSTypedRequest<SocialLeaderboardDataRequest, LeaderboardDataResponse>
	{
		public SocialLeaderboardDataRequest() : base("SocialLeaderboardDataRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LeaderboardDataResponse(response);
		}

		public SocialLeaderboardDataRequest SetLeaderboardShortCode(string value)
		{
			return Set("leaderboardShortCode", value);
		}

		public SocialLeaderboardDataRequest SetSocial(bool value)
		{
			return Set("social", value);
		}

		public SocialLeaderboardDataRequest SetDontErrorOnNotSocial(bool value)
		{
			return Set("dontErrorOnNotSocial", value);
		}

		public SocialLeaderboardDataRequest SetEntryCount(long value)
		{
			return Set("entryCount", value);
		}
	}
}
