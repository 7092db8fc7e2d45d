// Stands in for HOTween's Sequence: tweens and intervals played one after another.
using System.Collections.Generic;

namespace Holoville.HOTween
{
	public class Sequence : ABSTweenComponent
	{
		sealed class Item
		{
			internal float start;
			internal Tweener tween;
		}

		readonly List<Item> items = new List<Item>();
		float length;

		public Sequence() : this(new SequenceParms()) { }

		// A new sequence waits for Play.
		public Sequence(SequenceParms parms)
		{
			parms.InitTween(this);
			paused = true;
			HOTween.Add(this);
		}

		public new int loops
		{
			get { return base.loops; }
			set { base.loops = value; }
		}

		public new LoopType loopType
		{
			get { return base.loopType; }
			set { base.loopType = value; }
		}

		internal override float duration { get { return length; } }

		// The tween leaves the running list and plays at the sequence's current end.
		public void Append(Tweener tween)
		{
			HOTween.Remove(tween);
			tween.owner = this;
			items.Add(new Item { start = length, tween = tween });
			length += tween.fullDuration;
		}

		public void AppendInterval(float seconds)
		{
			length += seconds;
		}

		public void Play()
		{
			paused = false;
		}

		internal void KillItems(object target)
		{
			foreach (Item item in items)
				if (target == null || ReferenceEquals(item.tween.target, target))
					item.tween.killed = true;
		}

		// Tweens not reached yet go back to their start (latest first), then those reached go to their time.
		internal override void Render(float t)
		{
			for (int i = items.Count - 1; i >= 0; i--)
				if (items[i].start > t && items[i].tween.position > 0f)
					items[i].tween.GoTo(0f);
			foreach (Item item in items)
				if (item.start <= t)
					item.tween.GoTo(System.Math.Min(t - item.start, item.tween.fullDuration));
		}
	}
}
