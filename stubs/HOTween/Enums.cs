// Stands in for HOTween's enums EaseType, LoopType and UpdateType (Holoville.HOTween).
namespace Holoville.HOTween
{
	// EaseOutQuad is the ease of a tween that names none.
	public enum EaseType { Linear, EaseOutQuad, EaseInSine, EaseOutSine, EaseInOutSine, EaseOutExpo, EaseInBack, EaseOutBack, EaseOutBounce }

	public enum LoopType { Restart, Yoyo }

	// Update advances on scaled time; the default advances on unscaled time, so tweens go on at timeScale 0.
	public enum UpdateType { TimeScaleIndependentUpdate, Update }
}
