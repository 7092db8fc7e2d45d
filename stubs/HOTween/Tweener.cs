// Stands in for HOTween's Tweener: fields and properties of one target eased from start to end values.
using System.Collections.Generic;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween
{
	public class Tweener : ABSTweenComponent
	{
		sealed class Prop
		{
			internal PlugMember member;
			internal object start, end;
		}

		internal readonly object target;
		readonly float oneLoop;
		readonly EaseType easeType;
		readonly bool isFrom;
		readonly List<Prop> props = new List<Prop>();

		internal Tweener(object target, float duration, TweenParms parms, bool isFrom)
		{
			this.target = target;
			oneLoop = duration;
			easeType = parms.easeType;
			this.isFrom = isFrom;
			parms.InitTween(this);
			foreach (KeyValuePair<string, object> p in parms.props)
			{
				PlugMember member = PlugMember.Find(target, p.Key);
				if (member == null)
					continue;
				Prop prop = new Prop { member = member, end = member.Convert(p.Value) };
				if (isFrom)
				{
					// A From tween shows the given value at once and eases back to the current one.
					prop.start = prop.end;
					prop.end = member.Get(target);
					member.Set(target, prop.start);
				}
				props.Add(prop);
			}
		}

		internal bool hasProps { get { return props.Count > 0; } }

		internal override float duration { get { return oneLoop; } }

		internal bool targetDestroyed
		{
			get
			{
				UnityEngine.Object o = target as UnityEngine.Object;
				return !ReferenceEquals(o, null) && o == null;
			}
		}

		internal override void Startup()
		{
			if (isFrom)
				return;
			foreach (Prop prop in props)
				prop.start = prop.member.Get(target);
		}

		internal override void Render(float t)
		{
			if (targetDestroyed)
			{
				killed = true;
				return;
			}
			float f = Core.Ease.Apply(easeType, oneLoop > 0f ? t / oneLoop : 1f);
			foreach (Prop prop in props)
				prop.member.Set(target, PlugValue.Lerp(prop.start, prop.end, f));
		}
	}
}
