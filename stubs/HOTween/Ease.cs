// Stands in for HOTween's easing equations, one per EaseType the game names.
using System;

namespace Holoville.HOTween.Core
{
	internal static class Ease
	{
		const double BackS = 1.70158;

		// t runs 0..1; the result is the share of the way from start to end (Back overshoots it).
		internal static float Apply(EaseType ease, float t)
		{
			double x = t;
			switch (ease)
			{
				case EaseType.EaseOutQuad: return (float)(-x * (x - 2));
				case EaseType.EaseInSine: return (float)(1 - Math.Cos(x * Math.PI / 2));
				case EaseType.EaseOutSine: return (float)Math.Sin(x * Math.PI / 2);
				case EaseType.EaseInOutSine: return (float)(-0.5 * (Math.Cos(Math.PI * x) - 1));
				case EaseType.EaseOutExpo: return x >= 1 ? 1f : (float)(1 - Math.Pow(2, -10 * x));
				case EaseType.EaseInBack: return (float)(x * x * ((BackS + 1) * x - BackS));
				case EaseType.EaseOutBack: x -= 1; return (float)(x * x * ((BackS + 1) * x + BackS) + 1);
				case EaseType.EaseOutBounce: return (float)BounceOut(x);
				default: return t;
			}
		}

		static double BounceOut(double x)
		{
			if (x < 1 / 2.75) return 7.5625 * x * x;
			if (x < 2 / 2.75) { x -= 1.5 / 2.75; return 7.5625 * x * x + 0.75; }
			if (x < 2.5 / 2.75) { x -= 2.25 / 2.75; return 7.5625 * x * x + 0.9375; }
			x -= 2.625 / 2.75;
			return 7.5625 * x * x + 0.984375;
		}
	}
}
