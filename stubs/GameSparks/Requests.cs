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
			request.AddString("userName", value);
			return this;
		}

		public AuthenticationRequest SetPassword(string value)
		{
			request.AddString("password", value);
			return this;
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
			request.AddString("userName", value);
			return this;
		}

		public RegistrationRequest SetPassword(string value)
		{
			request.AddString("password", value);
			return this;
		}

		public RegistrationRequest SetDisplayName(string value)
		{
			request.AddString("displayName", value);
			return this;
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
			request.AddString("accessToken", value);
			return this;
		}

		public FacebookConnectRequest SetSyncDisplayName(bool value)
		{
			request.AddBoolean("syncDisplayName", value);
			return this;
		}

		public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool value)
		{
			request.AddBoolean("doNotLinkToCurrentPlayer", value);
			return this;
		}

		public FacebookConnectRequest SetSwitchIfPossible(bool value)
		{
			request.AddBoolean("switchIfPossible", value);
			return this;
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
			request.AddString("signedData", value);
			return this;
		}

		public GooglePlayBuyGoodsRequest SetSignature(string value)
		{
			request.AddString("signature", value);
			return this;
		}

		public GooglePlayBuyGoodsRequest SetUniqueTransactionByPlayer(bool value)
		{
			request.AddBoolean("uniqueTransactionByPlayer", value);
			return this;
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
			request.AddString("receipt", value);
			return this;
		}

		public IOSBuyGoodsRequest SetSandbox(bool value)
		{
			request.AddBoolean("sandbox", value);
			return this;
		}

		public IOSBuyGoodsRequest SetUniqueTransactionByPlayer(bool value)
		{
			request.AddBoolean("uniqueTransactionByPlayer", value);
			return this;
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
			request.AddString("pushId", value);
			return this;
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
			request.AddString("messageId", value);
			return this;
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
			request.AddString("leaderboardShortCode", value);
			return this;
		}

		public SocialLeaderboardDataRequest SetSocial(bool value)
		{
			request.AddBoolean("social", value);
			return this;
		}

		public SocialLeaderboardDataRequest SetDontErrorOnNotSocial(bool value)
		{
			request.AddBoolean("dontErrorOnNotSocial", value);
			return this;
		}

		public SocialLeaderboardDataRequest SetEntryCount(long value)
		{
			request.AddNumber("entryCount", value);
			return this;
		}
	}
}
