using UnityEngine;

/// <summary>
/// A tab of the store (coins, offers). It reports its purchases to the store through
/// OnPurchaseComplete / OnPurchaseFailed with the info popup it shows.
/// </summary>
public class StoreSubContent : MonoBehaviour
{
	public delegate void PurchaseResult(Popup infoPopup);

	public PurchaseResult OnPurchaseComplete;
	public PurchaseResult OnPurchaseFailed;

	protected StoreContent _storeContent;
	protected string refererInfo;

	/// <summary>
	/// Fills the tab; false when it has nothing to show.
	/// </summary>
	public virtual bool Init(StoreContent aStoreContent, string aRefererInfo)
	{
		_storeContent = aStoreContent;
		refererInfo = aRefererInfo;
		return true;
	}

	public virtual void OnButtonStatusChanged(bool enabled)
	{
	}

	/// <summary>
	/// Called when the store closes by itself (its purchase is done).
	/// </summary>
	public virtual void OnContentClosed()
	{
	}

	/// <summary>
	/// Called when the player closes the store.
	/// </summary>
	public virtual void OnCloseButtonPressed()
	{
	}
}
