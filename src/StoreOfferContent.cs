using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store's offers tab: the offer packs on show (a hidden pack only while its special offer
/// runs), each bought by in-app purchase.
/// </summary>
public class StoreOfferContent : StoreSubContent
{
	[Header("Prefabs")]
	public GameObject itemPrefab;

	[Header("Sprites")]
	public Sprite offerSprite;

	private DataManager dataManager;
	private GSManager gsManager;

	private List<StoreOfferItem> offerItems = new List<StoreOfferItem>();
	private StoreOfferPack packToPurchase;
	private string currentPurchaseReceipt;

	private void Awake()
	{
		dataManager = DataManager.Instance;
		gsManager = GSManager.Instance;
	}

	public override bool Init(StoreContent aStoreContent, string aRefererInfo)
	{
		base.Init(aStoreContent, aRefererInfo);

		foreach (StoreOfferItem item in offerItems)
		{
			Destroy(item.gameObject);
		}
		offerItems.Clear();

		float posY = 3.1f;
		foreach (StoreOfferPack pack in GetVisiblePacks())
		{
			StoreOfferItem item = Instantiate(itemPrefab).GetComponent<StoreOfferItem>();
			item.transform.parent = transform;
			item.transform.localPosition = new Vector3(0f, posY, -0.1f);
			item.Init(pack, GetPackName(pack), OnOfferItemPressed);
			offerItems.Add(item);
			posY -= 2.9f;
		}

		return offerItems.Count > 0;
	}

	private List<StoreOfferPack> GetVisiblePacks()
	{
		List<StoreOfferPack> visiblePacks = new List<StoreOfferPack>();
		StoreOfferManager storeOfferManager = dataManager.storeOfferManager;
		StoreOfferPack[] packs = storeOfferManager.offerPacks;

		if (packs == null)
		{
			return visiblePacks;
		}

		List<SpecialOfferData> offers = storeOfferManager.GetSpecialOffers(false);
		bool hasInfiniteEnergy = dataManager.userData.hasInfiniteEnergy;

		foreach (StoreOfferPack pack in packs)
		{
			bool hidden = pack.hidden;
			SpecialOfferData offer = offers != null ? offers.Find(x => x.id == pack.id) : null;

			if (offer != null)
			{
				hidden = offer.status != SpecialOfferData.SpecialOfferStatus.Running;
			}

			if (hasInfiniteEnergy && pack.GetVGood(StoreOfferPack.VGoodType.INFINITE_ENERGY).count > 0)
			{
				hidden = true;
			}

			if (!hidden)
			{
				visiblePacks.Add(pack);
			}
		}

		return visiblePacks;
	}

	private string GetPackName(StoreOfferPack pack)
	{
		if (pack.GetVGood(StoreOfferPack.VGoodType.INFINITE_ENERGY).count > 0)
		{
			return I2.Loc.LocalizationManager.GetTermTranslation("PACKS/INFINITE_ENERGY");
		}

		return pack.id;
	}

	private void OnOfferItemPressed(string packId)
	{
		StoreOfferPack pack = dataManager.storeOfferManager.GetOfferPack(packId);

		if (pack != null && Unibiller.Initialised && gsManager.CanMakeIAP())
		{
			packToPurchase = pack;
			gsManager.MakeIAP(pack.id);
			LogEvent("TryingToPurchase", pack.id);
			_storeContent.OnTransactionButtonPressed(pack.id);
		}
	}

	private void PurchaseCompleted(bool successfully)
	{
		Popup infoPopup = PopupManager.CreateItemBuyInfoPopup();
		ItemBuyInfoPopupContent content = (ItemBuyInfoPopupContent)infoPopup.content;
		content.AddItem(GetPackName(packToPurchase), offerSprite, new IconBadgeSettings(successfully ? IconBadgeType.Ok : IconBadgeType.Failed), successfully);
		infoPopup.Show(true);
	}

	// In-app purchase results

	private void OnIAPReceiptReceived(DLPurchase purchase)
	{
		if (packToPurchase != null)
		{
			currentPurchaseReceipt = purchase.receipt;
		}
	}

	private void OnIAPPurchaseSucceed(DLPurchase purchase)
	{
		if (packToPurchase == null || purchase.receipt != currentPurchaseReceipt)
		{
			return;
		}

		PurchaseCompleted(true);
		LogEvent("PurchaseCompleted", packToPurchase.id);
		_storeContent.OnTransactionButtonCompleted(packToPurchase.id);

		packToPurchase = null;
		currentPurchaseReceipt = null;
	}

	private void OnIAPPurchaseFailed(DLPurchase purchase)
	{
		if (packToPurchase == null || purchase.receipt != currentPurchaseReceipt)
		{
			return;
		}

		PurchaseCompleted(false);
		LogEvent("PurchaseFailed", packToPurchase.id);

		packToPurchase = null;
		currentPurchaseReceipt = null;
	}

	// StoreSubContent

	public override void OnButtonStatusChanged(bool enabled)
	{
		foreach (StoreOfferItem item in offerItems)
		{
			item.SetInputEnabled(enabled);
		}
	}

	public override void OnContentClosed()
	{
		LogEvent("Close");
	}

	public override void OnCloseButtonPressed()
	{
		LogEvent("Close");
	}

	private void LogEvent(string eventName, string itemName = null)
	{
		string eventNameFormat = "Purchase:OfferStore:";
		if (!string.IsNullOrEmpty(itemName))
		{
			eventNameFormat += itemName + ":";
		}
		AnalyticsManager.LogEvent(eventNameFormat + eventName + ":" + refererInfo);
	}

	private void OnEnable()
	{
		GSEventManager.OnIAPReceiptReceived += OnIAPReceiptReceived;
		GSEventManager.OnIAPValidationSuccess += OnIAPPurchaseSucceed;
		GSEventManager.OnIAPValidationFail += OnIAPPurchaseFailed;
	}

	private void OnDisable()
	{
		GSEventManager.OnIAPReceiptReceived -= OnIAPReceiptReceived;
		GSEventManager.OnIAPValidationSuccess -= OnIAPPurchaseSucceed;
		GSEventManager.OnIAPValidationFail -= OnIAPPurchaseFailed;
	}
}
