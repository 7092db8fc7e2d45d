using UnityEngine;
using TMPro;

/// <summary>
/// A button with a text label and a background that shows its type.
/// </summary>
public class StandardButton : Button
{
	public enum ButtonType
	{
		Green,
		Orange,
		Gray
	}

	[Header("Standard Button")]
	public TextMeshPro label;
	public SpriteRenderer bgRenderer;
	// background sprite of each ButtonType, in the enum's order
	public Sprite[] typeSprites;

	public string text
	{
		get { return label.text; }
		set { SetText(value); }
	}

	public void SetText(string aText)
	{
		label.text = aText;
	}

	public void SetButtonType(ButtonType type)
	{
		int index = (int)type;

		if (typeSprites != null && index < typeSprites.Length)
		{
			bgRenderer.sprite = typeSprites[index];
		}
	}

	/// <summary>
	/// Shows the store's price of an in-app purchase.
	/// </summary>
	public void SetPrice(PurchasableItem item)
	{
		Ixtefen.Utils.SetPriceString(item, label);
	}
}
