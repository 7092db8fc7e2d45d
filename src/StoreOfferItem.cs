using UnityEngine;
using TMPro;

/// <summary>
/// One offer pack of the store's offers tab: its name and a button with its store price.
/// </summary>
public class StoreOfferItem : MonoBehaviour
{
	public delegate void OnStoreOfferItemPressed(string id);

	[Header("Linked Objects")]
	public TextMeshPro nameLabel;
	public StandardButton buyButton;

	private string _id;
	private OnStoreOfferItemPressed _onPressed;

	public void Init(StoreOfferPack pack, string packName, OnStoreOfferItemPressed onPressed)
	{
		_id = pack.id;
		_onPressed = onPressed;
		nameLabel.text = packName;
		UpdatePrice();
	}

	private void UpdatePrice()
	{
		if (Unibiller.Initialised)
		{
			buyButton.SetPrice(Unibiller.GetPurchasableItemById(_id));
		}
		else
		{
			buyButton.text = I2.Loc.LocalizationManager.GetTermTranslation("GENERAL/NA");
		}
	}

	public void SetInputEnabled(bool enabled)
	{
		buyButton.isActive = enabled;
	}

	private void On_ButtonUp(Button button)
	{
		if (_onPressed != null)
		{
			_onPressed(_id);
		}
	}

	private void OnBillerReady(UnibillState state)
	{
		UpdatePrice();
	}

	private void OnEnable()
	{
		Unibiller.onBillerReady += OnBillerReady;
	}

	private void OnDisable()
	{
		Unibiller.onBillerReady -= OnBillerReady;
	}
}
