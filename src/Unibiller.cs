/*
 * The store shim the store screens ask about prices: it follows GSManager's Unity IAP store,
 * which GSManager initialises, and tells when it is ready (SUCCESS) or failed (FAIL).
 */
using System;
using UnityEngine.Purchasing;

public static class Unibiller
{
	public static event Action<UnibillState> onBillerReady;

	static bool listening;

	public static bool Initialised { get; private set; }

	public static void Init()
	{
		if (listening)
		{
			return;
		}
		listening = true;
		GSEventManager.OnStoreReady += OnStoreReady;
		GSEventManager.OnStoreInitFailed += OnStoreInitFailed;
	}

	public static PurchasableItem GetPurchasableItemById(string id)
	{
		Product product = GSManager.Instance.GetProductWithId(id);
		return product != null ? new PurchasableItem(product) : null;
	}

	static void OnStoreReady()
	{
		Initialised = true;
		BillerReady(UnibillState.SUCCESS);
	}

	static void OnStoreInitFailed()
	{
		Initialised = false;
		BillerReady(UnibillState.FAIL);
	}

	static void BillerReady(UnibillState state)
	{
		if (onBillerReady != null)
		{
			onBillerReady(state);
		}
	}
}
