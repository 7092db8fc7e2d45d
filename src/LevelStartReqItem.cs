/*
 * Shows one requirement as an icon and label, and reports its combined world width, from the
 * icon's left edge to the text's right edge, for row layout.
 */
using UnityEngine;

public class LevelStartReqItem : MonoBehaviour
{
	public SpriteRenderer icon;
	public TMPro.TextMeshPro label;

	public void Init (Sprite iconSprite, string text)
	{
		icon.sprite = iconSprite;
		label.text = text;
	}

	public Vector3 GetSize ()
	{
		Vector3 iconSize = icon.bounds.size;
		float textWidth = Ixtefen.Utils.GetTextWidth (label, true);

		return new Vector3 (label.transform.position.x + textWidth * 0.5f - (icon.transform.position.x - iconSize.x * 0.5f), iconSize.y, 1f);
	}
}
