using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The bar of the shape left in a bamboo level, with a ribbon at the target: the level is won once
/// the fill is back to the ribbon.
/// </summary>
public class BambooBar : SliceBar
{
	public Transform ribbon;

	public Vector3 ribbonPosition { get { return ribbon.position; } }

	public void SetTargetPercentage(float percentage)
	{
		ribbon.localPosition = GetRibbonLocalPosition(percentage);
	}

	public void ChangeTargetPercentageWithBooster(float percentage)
	{
		HOTween.To(ribbon, 0.5f, new TweenParms().Prop("localPosition", GetRibbonLocalPosition(percentage)).Ease(EaseType.EaseOutBack));
	}

	private Vector3 GetRibbonLocalPosition(float percentage)
	{
		return new Vector3(-_size.x * 0.5f + _size.x * percentage, ribbon.localPosition.y, ribbon.localPosition.z);
	}
}
