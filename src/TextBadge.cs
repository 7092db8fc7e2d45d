/*
 * Sets a badge's label text and, optionally, its label colour, badge colour and uniform x/y scale,
 * keeping z scale at 1.
 */
using UnityEngine;

using TMPro;

public class TextBadge : MonoBehaviour {

	[Header("Linked Objects")]
	public TextMeshPro	label;
	public SpriteRenderer	badgeRenderer;
    public void Init(string text)
    {
		label.text = text;
	}
	
	public void Init(string text, float scale, Color badgeColor, Color labelColor) 
	{
		label.text = text;
		label.faceColor = labelColor;
		badgeRenderer.color = badgeColor;
		transform.localScale = new Vector3 (scale, scale, 1f);
	}
}
