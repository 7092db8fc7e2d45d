// Stands in for the GameSparks SDK's GSMessage and ScriptMessage: pushed server messages and their handler table.
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
	public abstract class GSMessage : GSTypedResponse
	{
		public static IDictionary<string, Func<GSData, GSMessage>> handlers = new Dictionary<string, Func<GSData, GSMessage>>();

		protected GSMessage(GSData data) : base(data)
		{
		}

		public abstract void NotifyListeners();
	}

	public class ScriptMessage : GSMessage
	{
		public ScriptMessage(GSData data) : base(data)
		{
		}

		public override void NotifyListeners()
		{
		}
	}
}
