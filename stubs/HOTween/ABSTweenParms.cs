// Stands in for HOTween's ABSTweenParms: what TweenParms and SequenceParms share.
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public abstract class ABSTweenParms
	{
		internal int intId = -1;
		internal UpdateType updateType = UpdateType.TimeScaleIndependentUpdate;
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal Callback onStart, onUpdate, onComplete;

		internal void InitTween(ABSTweenComponent tween)
		{
			tween.intId = intId;
			tween.updateType = updateType;
			tween.delay = delay;
			tween.loops = loops;
			tween.loopType = loopType;
			tween.onStart = onStart;
			tween.onUpdate = onUpdate;
			tween.onComplete = onComplete;
		}
	}
}
