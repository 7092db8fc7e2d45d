// Stands in for the GameSparks SDK's GS entry: availability, authentication and the durable and plain request queues.
using System;
using System.Collections.Generic;

namespace GameSparks.Core
{
	public static class GS
	{
		class Pending
		{
			public string json;
			public string @class;
			public bool durable;
			public Action<GSData> answer;
			public int frame;
		}

		const string TimeoutAnswer = "{\"@class\":\"ClientError\",\"error\":{\"error\":\"timeout\"}}";

		static readonly List<Pending> queue = new List<Pending>();
		static bool started;
		static bool raisedAvailable;
		static int frame;

		public static Action<bool> GameSparksAvailable;

		public static bool Available
		{
			get { return started && GSServer.Available; }
		}

		public static bool Authenticated { get; private set; }

		public static int DurableQueueCount
		{
			get { return queue.FindAll(p => p.durable).Count; }
		}

		public static int RequestQueueCount
		{
			get { return queue.FindAll(p => !p.durable).Count; }
		}

		internal static void Send(string json, string @class, bool durable, Action<GSData> answer)
		{
			queue.Add(new Pending { json = json, @class = @class, durable = durable, answer = answer, frame = frame });
		}

		internal static void Start()
		{
			started = true;
			RaiseAvailability();
		}

		// Called each frame: answers what was sent before this frame. While the server is away,
		// durable requests wait and the others time out.
		internal static void Update()
		{
			RaiseAvailability();
			bool available = Available;
			List<Pending> due = queue.FindAll(p => p.frame < frame && (available || !p.durable));
			frame++;
			foreach (Pending pending in due)
			{
				queue.Remove(pending);
				string answerJson = available ? GSServer.Answer(pending.json) : TimeoutAnswer;
				GSData answer = new GSData((IDictionary<string, object>)GSJson.From(answerJson));
				if (available && !answer.ContainsKey("error") && IsAuthentication(pending.@class))
				{
					Authenticated = true;
				}
				pending.answer(answer);
			}
		}

		static bool IsAuthentication(string @class)
		{
			return @class == "AuthenticationRequest" || @class == "RegistrationRequest" || @class == "FacebookConnectRequest";
		}

		static void RaiseAvailability()
		{
			bool available = Available;
			if (available != raisedAvailable)
			{
				raisedAvailable = available;
				if (GameSparksAvailable != null)
				{
					GameSparksAvailable(available);
				}
			}
		}
	}
}
