// Stands in for HOTween's ABSTweenComponent: the timeline (delay, loops, callbacks) of a tween or sequence.
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public abstract class ABSTweenComponent
	{
		internal int intId = -1;
		internal UpdateType updateType;
		internal float delay;
		internal int loops = 1;          // -1 loops for ever
		internal LoopType loopType;
		internal Callback onStart, onUpdate, onComplete;
		internal bool paused, killed;
		internal Sequence owner;         // set when the tween plays inside a sequence

		internal float position;         // time since the start, delay included
		bool started, completeFired;

		internal abstract float duration { get; }   // one loop

		internal float fullDuration
		{
			get { return loops < 0 ? float.PositiveInfinity : delay + duration * System.Math.Max(loops, 1); }
		}

		internal bool isComplete { get { return completeFired; } }

		public void Kill()
		{
			HOTween.KillTween(this);
		}

		// Captures what the tween starts from, at its first frame after the delay.
		internal virtual void Startup() { }

		// Shows the tween at time t (0..duration) within one loop.
		internal abstract void Render(float t);

		internal void Step(float dt)
		{
			GoTo(position + dt);
		}

		internal void GoTo(float pos)
		{
			if (killed || (started && pos == position))
				return;
			position = pos;
			if (pos < delay)
			{
				if (started)
					Render(0f);
				completeFired = false;
				return;
			}
			if (!started)
			{
				started = true;
				Startup();
				Fire(onStart);
				if (killed)
					return;
			}
			float t = pos - delay;
			bool done = loops >= 0 && t >= duration * System.Math.Max(loops, 1);
			int loop;
			float local;
			if (done)
			{
				loop = System.Math.Max(loops, 1) - 1;
				local = duration;
			}
			else if (duration > 0f)
			{
				loop = (int)(t / duration);
				local = t - loop * duration;
			}
			else
			{
				loop = 0;
				local = 0f;
			}
			if (loopType == LoopType.Yoyo && loop % 2 == 1)
				local = duration - local;
			Render(local);
			if (killed)
				return;
			Fire(onUpdate);
			if (!done)
				completeFired = false;
			else if (!completeFired && !killed)
			{
				completeFired = true;
				Fire(onComplete);
			}
		}

		internal void Fire(Callback cb)
		{
			if (cb != null)
				cb.Invoke();
		}
	}
}
