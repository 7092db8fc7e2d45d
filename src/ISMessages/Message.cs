/*
 * A message between players: a life or a roadblock pass sent, a life or a pass asked for, or an
 * app invite. Sending builds it from a type (and the roadblock id for passes); the inbox builds it
 * from the data attached when it was sent (GetData), and SocialManager fills in who sent it.
 * The flags follow its processing in FBMessenger.
 */
using System;
using GameSparks.Core;
using I2.Loc;
using Facebook.Unity;

namespace ISMessages
{
	public class Message
	{
		const string TypeKey = "type";
		const string RoadBlockIdKey = "roadBlockId";

		public static readonly string AppInviteDataString = MessageType.AppInvite.ToString();

		public MessageType type;
		public string roadBlockId;

		public string messageId;
		public string fromFacebookId;
		public string fromPlayerId;
		public string displayName;

		public bool messageStartedProcessing;
		public bool messageCompletedProcessing;
		public bool messageCancelled;

		public Message(MessageType type, string roadBlockId = null)
		{
			this.type = type;
			this.roadBlockId = roadBlockId;
		}

		public Message(GSData data)
		{
			MessageType parsedType;
			string typeCode = data.GetString(TypeKey);
			if (typeCode != null && Enum.TryParse(typeCode, out parsedType) && Enum.IsDefined(typeof(MessageType), parsedType))
			{
				type = parsedType;
			}
			roadBlockId = data.GetString(RoadBlockIdKey);
		}

		// The Open Graph objects (a life, a pass) are set up in the Facebook app; the game knows
		// no object id, so its requests go out as plain app requests.
		public string OGObjectId
		{
			get
			{
				return null;
			}
		}

		public OGActionType? OGActionType
		{
			get
			{
				switch (type)
				{
				case MessageType.LifeSent:
				case MessageType.RoadBlockSent:
					return Facebook.Unity.OGActionType.SEND;
				case MessageType.LifeRequest:
				case MessageType.RoadBlockRequest:
					return Facebook.Unity.OGActionType.ASKFOR;
				default:
					return null;
				}
			}
		}

		public string GSTypeCode()
		{
			return type.ToString();
		}

		public GSData GetData()
		{
			GSRequestData data = new GSRequestData();
			data.AddString(TypeKey, GSTypeCode());
			if (roadBlockId != null)
			{
				data.AddString(RoadBlockIdKey, roadBlockId);
			}
			return data;
		}

		public string MessageText()
		{
			return LocalizationManager.GetTermTranslation("MESSAGES/" + TermName() + "_TEXT");
		}

		public string PromptTitle()
		{
			return LocalizationManager.GetTermTranslation("MESSAGES/" + TermName() + "_TITLE");
		}

		string TermName()
		{
			switch (type)
			{
			case MessageType.AppInvite:
				return "APP_INVITE";
			case MessageType.LifeRequest:
				return "LIFE_REQUEST";
			case MessageType.LifeSent:
				return "LIFE_SENT";
			case MessageType.RoadBlockRequest:
				return "ROADBLOCK_REQUEST";
			case MessageType.RoadBlockSent:
				return "ROADBLOCK_SENT";
			default:
				return "UNKNOWN";
			}
		}
	}
}
