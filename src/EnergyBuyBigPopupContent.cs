/*
 * Larger energy popup that builds on the base refill purchase with rows to ask friends for energy,
 * watch a rewarded video for one energy, and open the store's offers tab when a visible offer pack
 * contains infinite energy. Init localizes the labels and then runs the base Init. The
 * UpdateContent override lets the base draw the counter, then switches each row between its live
 * and "off" button, based on infinite energy, the count against the auto-fill cap, ad availability
 * and Facebook status, and finally repositions the rows. Background updates are turned off, so
 * energy changes that arrive while the popup is in any state other than Visible or Invisible wait
 * for OnEnterScreen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TMPro;

public class EnergyBuyBigPopupContent : EnergyBuyBasePopupContent
{
	[Header("Linked Objects")]
	public TextMeshPro						refillLabel;
	public TextMeshPro						friendLabel;
	public TextMeshPro						watchLabel;
	public TextMeshPro						infiniteLabel;
	
	[Space(5.0f)]
	public StandardButton					refillOffButton;
	public StandardButton					friendButton;
	public StandardButton					friendOffButton;
	public StandardButton					watchButton;
	public StandardButton					watchOffButton;
	public StandardButton					infiniteButton;
	
	[Space(5.0f)]
	public Transform						refillEnergyContainer;
	public Transform						requestEnergyContainer;
	public Transform						watchContainer;
	public Transform						infiniteEnergyContainer;




	
	// Private Methods

	protected override void Awake()
	{
		base.Awake();
		
		// Must come after base.Awake; it makes OnInGameItemChanged defer refreshes outside the
		// Visible and Invisible states.
		updateInBackground = false;
	}

	public void Init(string aRefererInfo, bool useSpecialOffer = false)
	{
		refillLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/FULL_CHARGE");
		friendLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/REQUEST_ENERGY");
		watchLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/FREE_ENERGY");
		friendButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/ASK"));
		watchButton.SetText(I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/WATCH"));
		
		// Passes false for out-of-energy, so purchase analytics use "Refill", and "Energy" as the
		// name for video analytics.
		Init(I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/TITLE"), useSpecialOffer, false, aRefererInfo, "Energy");
	}

	/// <summary>
	/// With a cap of 5, a count of 4 enables refill, while a count of 5 shows the off button with
	/// the upper-cased "full" text. Infinite energy always shows the off button.
	/// </summary>
	protected override void UpdateContent(bool withAnimation)
	{
		base.UpdateContent(withAnimation);
		
		if (hasInfiniteEnergy)
		{
			descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/INFINITE_ENERGY");
			SetRefillButtonEnabled(false, I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/FULL").ToUpper());	
		}
		else
		{
			if (energyCount < maxAutoFillEnergyCount)
			{
				descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/REFILL_ENERGY_NOW");
				SetRefillButtonEnabled(true);
			}
			else
			{
				descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_IS_FULL");
				SetRefillButtonEnabled(false, I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/FULL").ToUpper());
			}
		}
		
		UpdateWatchButton();
		UpdateAskFriendButton();
		UpdateInfiniteEnergyButton();
		
		UpdateButtonsPosition();
	}

	/// <summary>
	/// Exactly one of the live and off buttons is visible; the off text is set only when the off
	/// button is shown.
	/// </summary>
	protected void SetRefillButtonEnabled(bool enabled, string offButtonText = null)
	{
		refillButton.gameObject.SetActive(enabled);
		refillOffButton.gameObject.SetActive(!enabled);
			
		if (!enabled)
		{
			refillOffButton.SetText(offButtonText);
		}
	}
	
	/// <summary>
	/// After a purchase through the coin store, the info popup lists the energy and then returns to
	/// this popup.
	/// </summary>
	protected override void EnergyPurchasedViaCoinPopup(StoreContent coinPopup, Popup infoPopup)
	{
		SetEnergyPurchaseInfoPopup(infoPopup);
		
		infoPopup.SetNextPopup(popup, true);
	}
	
	
	/// <summary>
	/// Opens the friend list when logged in to Facebook, and the connect popup otherwise. The
	/// target and this popup are chained to each other so that closing the target returns here.
	/// </summary>
	void ShowFriendPopup()
	{
		Popup targetPopup = null;
		
		if (gsManager.IsFacebookLoggedIn())
		{
			targetPopup	= PopupManager.CreateFriendList(FriendListContent.ActionType.RequestEnergy);
		}
		else
		{
			targetPopup = PopupManager.CreateFacebookConnect("RequestEnergy");
		}
		
		targetPopup.SetNextPopup(popup, true);
		popup.SetNextPopup(targetPopup, true);
		popup.Close(false, true);
	}

	void SetFriendButtonEnabled(bool enabled, string offButtonText = null)
	{
		friendButton.gameObject.SetActive(enabled);
		friendOffButton.gameObject.SetActive(!enabled);

		if (!enabled)
		{
			friendOffButton.SetText(offButtonText);
		}
	}

	/// <summary>
	/// Disabled while full or infinite. Otherwise it is enabled if the user is logged in or a login
	/// is possible, and shows the "not available" text if neither holds.
	/// </summary>
	void UpdateAskFriendButton()
	{
		if (hasInfiniteEnergy || energyCount >= maxAutoFillEnergyCount)
		{	// User has Energy or Infinite Energy
			SetFriendButtonEnabled(false, I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/FULL").ToUpper());
		}
		else
		{	// Can be asked energy from friend
			if (gsManager.IsFacebookLoggedIn() || gsManager.IsFacebookLoginPossible())
			{
				SetFriendButtonEnabled(true);
			}
			else
			{
				SetFriendButtonEnabled(false, I2.Loc.LocalizationManager.GetTermTranslation("GENERAL/NA"));
			}
		}
	}

	
	/// <summary>
	/// A pack's own hidden flag is overridden by matching special-offer data, which counts as
	/// visible only while Running. The row is shown when the user lacks infinite energy and any
	/// visible pack carries at least one infinite-energy good; the search stops at the first such
	/// pack.
	/// </summary>
	void UpdateInfiniteEnergyButton()
	{
		DataManager			dataManager			= DataManager.Instance;
		UserData			userData				= dataManager.userData;
		StoreOfferManager	storeOfferManager	= dataManager.storeOfferManager;
		
		StoreOfferPack[]			offers			= storeOfferManager.offerPacks;
		List<SpecialOfferData> 		tempOffers		= storeOfferManager.GetSpecialOffers(false);
		
		bool isActive = false;
		
		if (userData.hasInfiniteEnergy == false)
		{
			int offersCount = offers.Length;
			for (int i=0; i<offersCount; ++i)
			{
				StoreOfferPack pack = offers[i];
				bool	hidden = pack.hidden;
				
				SpecialOfferData tempOffer = null;
				if (tempOffers != null)
				{
					tempOffer = tempOffers.Find(x => x.id == pack.id);
					
					if (tempOffer != null)
					{
						hidden = tempOffer.status != SpecialOfferData.SpecialOfferStatus.Running;
					}
				}
				
				if (hidden == false)
				{
					// Special Offer Tab ///////////////////////////////////////
					if (pack.GetVGood(StoreOfferPack.VGoodType.INFINITE_ENERGY).count > 0)
					{	// This Pack has Infinite Energy
						isActive = true;
						break;
					}
				}
			}
		}
		
		if (isActive)
		{
			infiniteEnergyContainer.gameObject.SetActive(true);
			
			infiniteLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("PACKS/INFINITE_ENERGY");
			infiniteButton.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/BUY");
		}
		else
		{
			infiniteEnergyContainer.gameObject.SetActive(false);
		}
	}

	void ShowStoreOfferPopup()
	{
		// Opens the store on its offers tab, chained after this popup, and closes this popup.
		Popup targetPopup = PopupManager.CreateStorePopup("EnergyPopup", StoreContent.TAB_OFFERS);
		popup.SetNextPopup(targetPopup, true);
		popup.Close(true, false);
	}



	
	/// <summary>
	/// Shows the off button with "full" when energy is infinite or at the cap, with "soon" when no
	/// video is available, and the live watch button otherwise.
	/// </summary>
	void UpdateWatchButton()
	{
		if (!hasInfiniteEnergy && energyCount < maxAutoFillEnergyCount)
		{
			if (!IsAvailableEnergyRefillVideo())
			{
				SetWatchButtonDisabled(I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/SOON").ToUpper());
			}
			else
			{
				SetWatchButtonEnabled();
			}
		}
		else
		{
			SetWatchButtonDisabled(I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/FULL").ToUpper());
		}
	}
	
	void SetWatchButtonEnabled()
	{
		watchButton.gameObject.SetActive(true);
		watchOffButton.gameObject.SetActive(false);
	}
	
	void SetWatchButtonDisabled(string offText)
	{
		watchButton.gameObject.SetActive(false);
		watchOffButton.gameObject.SetActive(true);
		watchOffButton.SetText(offText);
	}
	
	
	
	
	void LogEnergySlotEvent(string eventName)
	{
		AnalyticsManager.LogEvent("Purchase:EnergySlot:" + eventName + ":" + refererInfo);
	}





	
	// GSManager Callbacks
	
	void OnFacebookStatusChange(bool status)
	{
		UpdateAskFriendButton();
	}





	
	
	// Override
	protected override void OnRewardedVideoStatusChanged(bool ready)
	{
		base.OnRewardedVideoStatusChanged(ready);
		
		UpdateWatchButton();
	}

	protected override void OnUserHasInfiniteEnergy()
	{
		base.OnUserHasInfiniteEnergy();
		
		UpdateContent(false);
	}

	/// <summary>
	/// This private method is separate from the base class's handler of the same name, so both stay
	/// subscribed. The base one sets infinite energy, and this one redraws the content.
	/// </summary>
	void OnVGoodsChanged(string[] vGoods)
	{
		UpdateContent(false);
	}

	void OnGameSettingsChanged()
	{
		UpdateContent(false);
	}





	// PopupContent Callbacks
	
	protected override void On_ButtonUp(Button button)
	{
		base.On_ButtonUp(button);
		
		string buttonName = button.buttonName;
		if (buttonName == "Watch")
		{
			ShowEnergyRefillVideo();
		}
		else if (buttonName == "RequestEnergy")
		{
			ShowFriendPopup();
		}
		else if (buttonName == "InfiniteEnergy")
		{
			ShowStoreOfferPopup();
		}
	}
	
	/// <summary>
	/// Chooses between two fixed layouts, depending on whether the infinite-energy row is active.
	/// It must run after UpdateInfiniteEnergyButton has set that row's state.
	/// </summary>
	void UpdateButtonsPosition()
	{
		if (infiniteEnergyContainer.gameObject.activeSelf)
		{
			refillEnergyContainer.localPosition = 	new Vector3(0f, -0.515f, -0.1f);
			requestEnergyContainer.localPosition = 	new Vector3(0f, -1.434f, -0.1f);
			watchContainer.localPosition = 			new Vector3(0f, -2.370f, -0.1f);
		}
		else
		{
			refillEnergyContainer.localPosition = 	new Vector3(0f, -0.840f, -0.1f);
			requestEnergyContainer.localPosition = 	new Vector3(0f, -1.840f, -0.1f);
			watchContainer.localPosition = 			new Vector3(0f, -2.830f, -0.1f);
		}
	}





	
	/// <summary>
	/// Adds the redraw handlers for virtual goods and game settings, and the Facebook status
	/// handlers that refresh the ask-friend button.
	/// </summary>
	protected override void SubscribeEvents()
	{
		base.SubscribeEvents();
		
		EventManager.OnVGoodsChanged		+= OnVGoodsChanged;
		EventManager.OnGameSettingsChanged	+= OnGameSettingsChanged;
		
		GSEventManager.OnFacebookAuthChange 				+= OnFacebookStatusChange;
		GSEventManager.OnFacebookLoginPossibleChanged		+= OnFacebookStatusChange;
	}
	protected override void UnsubscribeEvents()
	{
		base.UnsubscribeEvents();
		
		EventManager.OnVGoodsChanged		-= OnVGoodsChanged;
		EventManager.OnGameSettingsChanged	-= OnGameSettingsChanged;
		
		GSEventManager.OnFacebookAuthChange 			-= OnFacebookStatusChange;
		GSEventManager.OnFacebookLoginPossibleChanged	-= OnFacebookStatusChange;
	}
}
