using Holoville.HOTween;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TweenTests
{
	class Target
	{
		public float speed = 1f;
		public Vector3 position;
		public int completions;
		public void Done() { completions++; }
	}

	static void EnsureEngine()
	{
		if (EngineHost.ActiveScene == "")
		{
			EngineHost.RegisterScene("TweenTests", () => { });
			EngineHost.Start("TweenTests");
		}
	}

	// The game tweens its own speed (and so Time.timeScale) down to 0: tweens run on unscaled time
	// unless they ask for UpdateType.Update, which stands still while the time scale is 0.
	[Fact]
	public void TweenRunsOnUnscaledTimeUnlessUpdateTypeUpdate()
	{
		EnsureEngine();
		Target free = new Target(), scaled = new Target();
		Time.timeScale = 0f;
		try
		{
			HOTween.To(free, 0.5f, new TweenParms().Prop("speed", 0).OnComplete(free.Done));
			HOTween.To(scaled, 0.5f, new TweenParms().Prop("speed", 0f).UpdateType(UpdateType.Update));
			EngineHost.Frame();
			Assert.InRange(free.speed, 0.01f, 0.99f);
			EngineHost.RunSeconds(1f);
		}
		finally
		{
			Time.timeScale = 1f;
		}
		Assert.Equal(0f, free.speed);
		Assert.Equal(1, free.completions);
		Assert.Equal(1f, scaled.speed);
	}

	[Fact]
	public void SequencePlaysTweensInTurnAndCompletesOnce()
	{
		EnsureEngine();
		Target t = new Target();
		Tweener right = HOTween.To(t, 0.25f, new TweenParms().Prop("position", new Vector3(1f, 0f, 0f)).Ease(EaseType.Linear));
		Tweener up = HOTween.To(t, 0.25f, new TweenParms().Prop("position", new Vector3(1f, 1f, 0f)).Ease(EaseType.Linear));
		Sequence seq = new Sequence(new SequenceParms().OnComplete(t.Done));
		seq.Append(right);
		seq.AppendInterval(0.25f);
		seq.Append(up);
		EngineHost.RunSeconds(0.1f);
		Assert.Equal(Vector3.zero, t.position);
		seq.Play();
		EngineHost.RunSeconds(0.4f);
		Assert.Equal(new Vector3(1f, 0f, 0f), t.position);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(new Vector3(1f, 1f, 0f), t.position);
		Assert.Equal(1, t.completions);
	}
}
