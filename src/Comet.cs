using UnityEngine;

/// <summary>
/// The comet star: a head with child stars behind it; each child counts as an explodable star.
/// </summary>
public class Comet : Star
{
	[SerializeField]
	protected int _childCount = 3;

	public int childCount { get { return _childCount; } }

	protected override void Awake()
	{
		base.Awake();
		_type = StarType.Comet;
	}
}
