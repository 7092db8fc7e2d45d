// Stands in for HOTween's stored callbacks: a plain call, a call with parameters, or a SendMessage.
using UnityEngine;

namespace Holoville.HOTween.Core
{
	internal sealed class Callback
	{
		readonly TweenDelegate.TweenCallback plain;
		readonly TweenDelegate.TweenCallbackWParms withParms;
		readonly object[] parms;
		readonly GameObject receiver;
		readonly string method;
		readonly object value;

		internal Callback(TweenDelegate.TweenCallback plain) { this.plain = plain; }

		internal Callback(TweenDelegate.TweenCallbackWParms withParms, object[] parms)
		{
			this.withParms = withParms;
			this.parms = parms;
		}

		internal Callback(GameObject receiver, string method, object value)
		{
			this.receiver = receiver;
			this.method = method;
			this.value = value;
		}

		internal void Invoke()
		{
			if (plain != null) plain();
			else if (withParms != null) withParms(new TweenEvent(parms));
			else if (receiver != null && value != null) receiver.SendMessage(method, value);
			else if (receiver != null) receiver.SendMessage(method);
		}
	}
}
