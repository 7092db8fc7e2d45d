// Stands in for HOTween's TweenParms: the chained settings of one tween.
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public class TweenParms : ABSTweenParms
	{
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal EaseType easeType = EaseType.EaseOutQuad;

		public TweenParms Prop(string name, object endValue)
		{
			props.Add(new KeyValuePair<string, object>(name, endValue));
			return this;
		}

		public TweenParms Ease(EaseType ease) { easeType = ease; return this; }

		public TweenParms Delay(float seconds) { delay = seconds; return this; }

		public TweenParms Loops(int count, LoopType type)
		{
			loops = count;
			loopType = type;
			return this;
		}

		public TweenParms IntId(int id) { intId = id; return this; }

		public TweenParms UpdateType(UpdateType type) { updateType = type; return this; }

		public TweenParms OnStart(TweenDelegate.TweenCallback cb) { onStart = new Callback(cb); return this; }

		public TweenParms OnStart(TweenDelegate.TweenCallbackWParms cb, params object[] parms) { onStart = new Callback(cb, parms); return this; }

		public TweenParms OnUpdate(TweenDelegate.TweenCallback cb) { onUpdate = new Callback(cb); return this; }

		public TweenParms OnUpdate(TweenDelegate.TweenCallbackWParms cb, params object[] parms) { onUpdate = new Callback(cb, parms); return this; }

		public TweenParms OnComplete(TweenDelegate.TweenCallback cb) { onComplete = new Callback(cb); return this; }

		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms cb, params object[] parms) { onComplete = new Callback(cb, parms); return this; }

		// Sends methodName (with value, when there is one) to the receiver's components on completion.
		public TweenParms OnComplete(GameObject receiver, string methodName, object value = null)
		{
			onComplete = new Callback(receiver, methodName, value);
			return this;
		}
	}
}
