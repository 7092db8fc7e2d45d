/*
 * Defines one message class per server script message kind, each built from a GSData payload and
 * handed to its own static listener. Each class's static constructor registers a factory under a
 * dot-prefixed key in GSMessage.handlers, so incoming data tagged with that key can be turned into
 * the matching class. NotifyListeners then forwards the instance to whatever delegate the game has
 * assigned. Registration happens only once the type is first touched, for example when its
 * Listener is assigned.
 */
using System;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
	public class ScriptMessage_GameUpdateNotification : ScriptMessage
	{
		/// <summary>
		/// One delegate is shared by every instance of this message kind; assigning with = replaces
		/// any earlier handler, while += chains several.
		/// </summary>
		public static Action<ScriptMessage_GameUpdateNotification> Listener;

		public ScriptMessage_GameUpdateNotification(GSData data) : base(data){			
		}

		/// <summary>
		/// Runs at most once, before the first instance is created or a static member such as
		/// Listener is accessed, so the handler entry for this kind exists only from that point on.
		/// </summary>
		static ScriptMessage_GameUpdateNotification(){
			GSMessage.handlers.Add (".ScriptMessage_GameUpdateNotification", Create);
		}

		/// <summary>
		/// This is the factory stored in the handler table; it wraps the payload without reading or
		/// checking any of its fields.
		/// </summary>
		static ScriptMessage_GameUpdateNotification Create(GSData data){
			ScriptMessage_GameUpdateNotification message = new ScriptMessage_GameUpdateNotification(data);
			return message;
		}

		public override void NotifyListeners(){
			// With no listener assigned, the message is silently dropped rather than raising a
			// NullReferenceException.
			if(Listener != null){
				Listener(this);
			}
		}
	}


	/// <summary>
	/// Same pattern as above; its key is the class name with a leading dot, so renaming the class
	/// without changing the key keeps the old key registered.
	/// </summary>
	public class ScriptMessage_LifeRequestMessage : ScriptMessage
	{
		public static Action<ScriptMessage_LifeRequestMessage> Listener;

		public ScriptMessage_LifeRequestMessage(GSData data) : base(data){			
		}

		static ScriptMessage_LifeRequestMessage(){
			GSMessage.handlers.Add (".ScriptMessage_LifeRequestMessage", Create);
		}

		static ScriptMessage_LifeRequestMessage Create(GSData data){
			ScriptMessage_LifeRequestMessage message = new ScriptMessage_LifeRequestMessage(data);
			return message;
		}

		public override void NotifyListeners(){
			if(Listener != null){
				Listener(this);
			}
		}
	}


	public class ScriptMessage_LifeSentMessage : ScriptMessage
	{
		public static Action<ScriptMessage_LifeSentMessage> Listener;

		public ScriptMessage_LifeSentMessage(GSData data) : base(data){			
		}

		static ScriptMessage_LifeSentMessage(){
			GSMessage.handlers.Add (".ScriptMessage_LifeSentMessage", Create);
		}

		static ScriptMessage_LifeSentMessage Create(GSData data){
			ScriptMessage_LifeSentMessage message = new ScriptMessage_LifeSentMessage(data);
			return message;
		}

		public override void NotifyListeners(){
			if(Listener != null){
				Listener(this);
			}
		}
	}


	public class ScriptMessage_RamadanEventNotification : ScriptMessage
	{
		public static Action<ScriptMessage_RamadanEventNotification> Listener;

		public ScriptMessage_RamadanEventNotification(GSData data) : base(data){			
		}

		static ScriptMessage_RamadanEventNotification(){
			GSMessage.handlers.Add (".ScriptMessage_RamadanEventNotification", Create);
		}

		static ScriptMessage_RamadanEventNotification Create(GSData data){
			ScriptMessage_RamadanEventNotification message = new ScriptMessage_RamadanEventNotification(data);
			return message;
		}

		public override void NotifyListeners(){
			if(Listener != null){
				Listener(this);
			}
		}
	}


	public class ScriptMessage_RoadPassRequestMessage : ScriptMessage
	{
		public static Action<ScriptMessage_RoadPassRequestMessage> Listener;

		public ScriptMessage_RoadPassRequestMessage(GSData data) : base(data){			
		}

		static ScriptMessage_RoadPassRequestMessage(){
			GSMessage.handlers.Add (".ScriptMessage_RoadPassRequestMessage", Create);
		}

		static ScriptMessage_RoadPassRequestMessage Create(GSData data){
			ScriptMessage_RoadPassRequestMessage message = new ScriptMessage_RoadPassRequestMessage(data);
			return message;
		}

		public override void NotifyListeners(){
			if(Listener != null){
				Listener(this);
			}
		}
	}


	public class ScriptMessage_RoadPassSentMessage : ScriptMessage
	{
		public static Action<ScriptMessage_RoadPassSentMessage> Listener;

		public ScriptMessage_RoadPassSentMessage(GSData data) : base(data){			
		}

		static ScriptMessage_RoadPassSentMessage(){
			GSMessage.handlers.Add (".ScriptMessage_RoadPassSentMessage", Create);
		}

		static ScriptMessage_RoadPassSentMessage Create(GSData data){
			ScriptMessage_RoadPassSentMessage message = new ScriptMessage_RoadPassSentMessage(data);
			return message;
		}

		public override void NotifyListeners(){
			if(Listener != null){
				Listener(this);
			}
		}
	}


	/// <summary>
	/// Like the others, this kind has its own independent Listener, so a handler set on one kind
	/// never receives messages of another.
	/// </summary>
	public class ScriptMessage_WeeklyEventNotification : ScriptMessage
	{
		public static Action<ScriptMessage_WeeklyEventNotification> Listener;

		public ScriptMessage_WeeklyEventNotification(GSData data) : base(data){			
		}

		static ScriptMessage_WeeklyEventNotification(){
			GSMessage.handlers.Add (".ScriptMessage_WeeklyEventNotification", Create);
		}

		static ScriptMessage_WeeklyEventNotification Create(GSData data){
			ScriptMessage_WeeklyEventNotification message = new ScriptMessage_WeeklyEventNotification(data);
			return message;
		}

		public override void NotifyListeners(){
			if(Listener != null){
				Listener(this);
			}
		}
	}


}
