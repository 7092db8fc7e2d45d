using UnityEngine;
using Xunit;

public class EngineValueTests
{
	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-4f, "expected " + expected + ", got " + actual);
	}

	[Fact]
	public void EulerTurnsZThenXThenYAndReadsBack()
	{
		Near(Vector3.up, Quaternion.Euler(0f, 0f, 90f) * Vector3.right);
		Near(Vector3.right, Quaternion.Euler(0f, 90f, 0f) * Vector3.forward);
		// z first, then x: right -> up -> forward
		Near(Vector3.forward, Quaternion.Euler(90f, 0f, 90f) * Vector3.right);
		Near(new Vector3(30f, 45f, 300f), Quaternion.Euler(30f, 45f, -60f).eulerAngles);
	}

	[Fact]
	public void PlaneThroughThreePointsFacesByWinding()
	{
		Plane p = new Plane(new Vector3(0f, 0f, 5f), new Vector3(0.5f, 0.5f, 7f), new Vector3(1f, 1f, 5f));
		Assert.True(p.GetSide(new Vector3(0f, 1f, 5f)) != p.GetSide(new Vector3(1f, 0f, 5f)));
		Assert.True(Mathf.Abs(p.GetDistanceToPoint(new Vector3(2f, 2f, 0f))) < 1e-5f);
		Assert.True(p.GetSide(new Vector3(0f, 1f, 5f)));
	}

	[Fact]
	public void BoundsEncapsulateGrowsToContainPoints()
	{
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		b.Encapsulate(new Vector3(2f, -1f, 0f));
		b.Encapsulate(new Vector3(-2f, 3f, 1f));
		Near(new Vector3(0f, 1f, 0.5f), b.center);
		Near(new Vector3(4f, 4f, 1f), b.size);
		Assert.True(b.Contains(new Vector3(1f, 2f, 0.5f)));
		Assert.False(b.Contains(new Vector3(1f, 3.5f, 0.5f)));
	}

	[Fact]
	public void RandomIntRangeExcludesMax()
	{
		Random.InitState(7);
		for (int i = 0; i < 1000; i++)
		{
			int v = Random.Range(0, 3);
			Assert.InRange(v, 0, 2);
		}
		Assert.Equal(5, Random.Range(5, 5));
	}
}
