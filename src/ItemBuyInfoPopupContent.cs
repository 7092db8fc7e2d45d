/*
 * Shows a queue of purchase results one page at a time. Callers add entries with AddItem, and the
 * first entry is shown as the popup is about to enter the screen. Each Continue press advances to
 * the next entry and closes the popup after the last. Each page sets the popup title, the icon
 * with its badge through ItemBuyPopupIcon, and a description. IconBadgeSettings carries the badge
 * kind and count, which ItemBuyPopupIcon turns into a numbered badge, a coin count label, an ok or
 * failed mark, or nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class ItemBuyInfoPopupContent : PopupContent
{
	class ItemBuyInfoItem
	{
		public string title;
		public Sprite sprite;
		public IconBadgeSettings badgeSettings;
		public string description;
		/// <summary>
		/// Starts as true, but the constructor always overwrites it.
		/// </summary>
		public bool successfully = true;

		public ItemBuyInfoItem(string popupTitle,
								Sprite itemSprite,
								IconBadgeSettings iconBadgeSettings,
								bool purchasedSuccessfully,
								string purchaseDescription = null)
		{
			title = popupTitle;
			sprite = itemSprite;
			badgeSettings = iconBadgeSettings;
			successfully = purchasedSuccessfully;
			description = purchaseDescription;
		}
	}

	// show result one by one
	int index;

	// description of purchased items
	[Header("Linked Objects")]
	public TextMeshPro descLabel;
	public ItemBuyPopupIcon icon;
	public StandardButton continueButton;
	List<ItemBuyInfoItem> items = new List<ItemBuyInfoItem>();

	void Start()
	{
		continueButton.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/OK");
	}

	// Add items purchase result
	public void AddItem(string title,
						Sprite iconSprite,
						IconBadgeSettings badgeSettings,
						bool purchasedSuccessfully,
						string purchaseDescription = null)
	{
		items.Add(new ItemBuyInfoItem(title, iconSprite, badgeSettings, purchasedSuccessfully, purchaseDescription));
	}

	// show all purchased items
	void ShowItem(int number)
	{
		ItemBuyInfoItem item = items[number];

		popup.SetTitleText(item.title);
		icon.SetIcon(item.sprite);
		icon.SetBadge(item.badgeSettings);

		// A non-empty custom description wins. Otherwise a localized complete or failed text is
		// chosen from the success flag.
		if (item.description != null && item.description != string.Empty)
		{
			SetDescription(item.description);
		}
		else
		{
			if (item.successfully)
				SetDescription(I2.Loc.LocalizationManager.GetTermTranslation("STORE/PURCHASE_COMPLETE"));
			else
				SetDescription(I2.Loc.LocalizationManager.GetTermTranslation("STORE/PURCHASE_FAILED"));
		}
	}

	void SetDescription(string text)
	{
		descLabel.text = text;
	}

	// Event handlers
	public virtual void On_ButtonUp(Button button)
	{
		if (button.buttonName == "Continue")
		{
			index++;

			// With three items, two presses move index to 1 and then 2, and the third press closes
			// the popup.
			if (index < items.Count)
				ShowItem(index);
			else
				popup.Close(true, true);
		}
	}

	public override void OnButtonStatusChanged(bool enabled)
	{
		continueButton.isActive = enabled;
	}

	public override void OnWillEnterScreen()
	{
		base.OnWillEnterScreen();

		// Resets to the first page each time the popup enters, so at least one item must have been
		// added before then.
		index = 0;
		ShowItem(0);
	}
}

// Badge shown on the purchased item icon
public struct IconBadgeSettings
{
	public IconBadgeType type;
	public int number;

	public IconBadgeSettings(IconBadgeType type, int number = 1)
	{
		this.type = type;
		this.number = number;
	}
}

public class ItemBuyPopupIcon : MonoBehaviour
{
	SpriteRenderer badgeRenderer;

	// Linked objects
	[Header("Linked Objects")]
	public SpriteRenderer iconSpriteRenderer;
	public GameObject badge;
	public TextMeshPro badgeLabel;
	public TextMeshPro coinCountLabel;

	// Badge sprites
	[Header("Sprites")]
	public Sprite numberBadgeSprite;
	public Sprite okBadgeSprite;
	public Sprite failedBadgeSprite;

	void Awake()
	{
		badgeRenderer = badge.GetComponent<SpriteRenderer>();
	}

	// Show icon sprite
	public void SetIcon(Sprite iconSprite)
	{
		iconSpriteRenderer.sprite = iconSprite;
	}

	// Show badge icon
	public void SetBadge(IconBadgeSettings settings)
	{
		IconBadgeType type = settings.type;

		if (type == IconBadgeType.None)
		{
			badge.SetActive(false);
			coinCountLabel.gameObject.SetActive(false);
		}
		else if (type == IconBadgeType.ItemCount)
		{
			// number of sprites
			if (settings.number > 1)
			{
				badge.SetActive(true);
				badgeRenderer.sprite = numberBadgeSprite;
				badgeLabel.gameObject.SetActive(true);
				badgeLabel.text = "x" + settings.number;
				coinCountLabel.gameObject.SetActive(false);
				// Fits the count text within 0.52 units of width.
				Ixtefen.Utils.FitTextToWidth(badgeLabel, 0.52f);
			}
			else
			{
				badge.SetActive(false);
				coinCountLabel.gameObject.SetActive(false);
			}
		}
		else if (type == IconBadgeType.CoinCount)
		{
			// Coin counts use a separate label and no badge sprite; for example, number 500 shows
			// "x500".
			if (settings.number > 1)
			{
				badge.SetActive(false);
				coinCountLabel.gameObject.SetActive(true);
				coinCountLabel.text = "x" + settings.number;
			}
			else
			{
				badge.SetActive(false);
				coinCountLabel.gameObject.SetActive(false);
			}
		}
		else
		{
			// Any other type shows the badge without a number. Ok gets the ok sprite, and every
			// remaining type gets the failed sprite.
			badge.SetActive(true);
			badgeLabel.gameObject.SetActive(false);
			coinCountLabel.gameObject.SetActive(false);

			if (type == IconBadgeType.Ok)
			{
				badgeRenderer.sprite = okBadgeSprite;
			}
			else
			{
				badgeRenderer.sprite = failedBadgeSprite;
			}
		}
	}
}
