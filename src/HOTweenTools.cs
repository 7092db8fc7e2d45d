/*
 * Delayed calls on HOTween's clock: an empty sequence of the given length whose OnComplete makes
 * the call, so the delay runs on the same time as the tweens around it.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;

public static class HOTweenTools
{
	public delegate void InvokeCallback1(object arg);

	public static void Invoke(TweenDelegate.TweenCallback callback, float delay)
	{
		Sequence sequence = new Sequence(new SequenceParms().OnComplete(callback));
		sequence.AppendInterval(delay);
		sequence.Play();
	}

	public static void Invoke1(InvokeCallback1 callback, object arg, float delay)
	{
		Invoke(() => callback(arg), delay);
	}
}
