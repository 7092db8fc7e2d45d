using UnityEngine;
using TMPro;

/// <summary>
/// A button that shows a price in coins (with the coin's icon) and an optional text.
/// </summary>
public class PurchaseButton : Button
{
	[Header("Purchase Button")]
	public TextMeshPro priceLabel;
	public TextMeshPro textLabel;
	public SpriteRenderer coinIcon;

	[Header("Sprites")]
	public Sprite softCoinSprite;
	public Sprite hardCoinSprite;

	public string text
	{
		set { SetText(value); }
	}

	public void SetPrice(InGameItemCost cost)
	{
		SetPrice(cost.cost, cost.coinType);
	}

	public void SetPrice(int price, CoinType coinType)
	{
		priceLabel.text = price.ToString();
		coinIcon.sprite = coinType == CoinType.Hard ? hardCoinSprite : softCoinSprite;
	}

	/// <summary>
	/// Shows the text beside the price; null or empty shows the price alone.
	/// </summary>
	public void SetText(string aText)
	{
		textLabel.gameObject.SetActive(!string.IsNullOrEmpty(aText));
		textLabel.text = aText;
	}

	public void SetPriceTextColor(Color color)
	{
		priceLabel.color = color;
	}
}
