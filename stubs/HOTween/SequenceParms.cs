// Stands in for HOTween's SequenceParms: the chained settings of a sequence.
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class SequenceParms : ABSTweenParms
	{
		public SequenceParms IntId(int id) { intId = id; return this; }

		public SequenceParms UpdateType(UpdateType type) { updateType = type; return this; }

		public SequenceParms OnComplete(TweenDelegate.TweenCallback cb) { onComplete = new Callback(cb); return this; }

		public SequenceParms OnComplete(TweenDelegate.TweenCallbackWParms cb, params object[] parms) { onComplete = new Callback(cb, parms); return this; }
	}
}
