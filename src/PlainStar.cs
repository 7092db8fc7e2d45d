using UnityEngine;

/// <summary>
/// A star whose kind needs no behaviour of its own (standard, fast, big, ghost, saw, the child
/// stars...): its prefab tells its type, speed and size.
/// </summary>
public class PlainStar : Star
{
	public StarType starType = StarType.Standard;

	protected override void Awake()
	{
		base.Awake();
		_type = starType;
	}
}
