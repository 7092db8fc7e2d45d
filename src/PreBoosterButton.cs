using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pre-booster slot of the Level Start popup: the booster's icon and a badge with its stock
/// (a "+" or the soft-coin sign when there is none). BoosterType.None is an empty slot.
/// </summary>
public class PreBoosterButton : Button
{
	private BoosterType _boosterType = BoosterType.None;
	private int _count = -1;

	[Header("Pre Booster Button")]
	public SpriteRenderer iconRenderer;
	public BoosterButtonBadge badge;
	public List<BoosterButtonSprite> sprites = new List<BoosterButtonSprite>();

	public BoosterType boosterType
	{
		get { return _boosterType; }
	}

	public int count
	{
		get { return _count; }
		set { SetCount(value); }
	}

	public void SetBoosterType(BoosterType type)
	{
		_boosterType = type;

		foreach (BoosterButtonSprite item in sprites)
		{
			if (item.boosterType == type)
			{
				iconRenderer.sprite = item.activeSprite;
			}
		}

		if (type == BoosterType.None)
		{
			badge.Hide();
		}
		else
		{
			badge.Reset();
		}
	}

	public void SetCount(int aCount)
	{
		if (aCount == _count)
		{
			return;
		}

		_count = aCount;
		badge.number = aCount;
	}

	public void UseSoftCoin(bool use)
	{
		badge.UseSoftCoin(use);
	}
}
