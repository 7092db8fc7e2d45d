/*
 * Base popup content for refilling energy: it shows the energy count against its maximum, a
 * countdown while energy is refilling by timer, and a refill button priced at the normal or
 * special hard-coin cost. Awake caches the managers and the energy item, and subclasses then call
 * Init, which reads the count, sets the price and syncs the timer and the label. A purchase goes
 * to the server with success and failure callbacks. When coins are short, a coin store popup opens
 * instead, and the energy purchase is retried once coins are bought; isWaitingCoinPurchase,
 * coinBuyPopup and coinBuyInfoPopup track that route until ClearPurchaseStatus resets them. Event
 * handlers added in OnEnable keep the view current as energy, timers, user or virtual goods
 * change.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class EnergyBuyBasePopupContent : PopupContent
{	
	protected DataManager	dataManager;
	protected GSManager		gsManager;
	protected AdManager		adManager;

	protected InGameItem			energy;
	protected InGameItemSettings	energySettings;

	protected int		energyCount = -1;
	protected int 		maxEnergyCount = -1;
	protected int 		maxAutoFillEnergyCount = -1;
	/// <summary>
	/// Last values drawn on the label. Starting at -1 means the first UpdateContent sees a
	/// difference from any non-negative count and draws the label.
	/// </summary>
	private	  int 		oldEnergyCount = -1;
	private   int		oldMaxEnergyCount = -1;

	protected InGameItemCost		energyCost;
	protected InGameItemTimer		energyTimer;
	protected bool					useSpecialCost;
	protected bool					hasInfiniteEnergy;
	CoinType						energyCurrency = CoinType.Hard; //prefered currency

	protected bool		isTimerRunning;
	/// <summary>
	/// When true, energy changes refresh the view whatever the popup status. When false, changes
	/// that arrive while the popup is in any other state are deferred until OnEnterScreen.
	/// </summary>
	protected bool		updateInBackground = true;

	[Header("Base - Linked Objects")]
	public GameObject 		energyIcon;			// Reference to the energy Icon
	public GameObject 		energyCountContainer;
	public TextMeshPro 		energyCountLabel;
	public TextMeshPro 		timeCounterLabel;	// Reference to the countDown Label
	public TextMeshPro 		descLabel;
	public PurchaseButton 	refillButton;
	public SpriteRenderer 	infinitySymbol;
	
	// Animations
	Animator				animator;
	/// <summary>
	/// Set when a purchase request is sent, so the next animated UpdateContent plays the purchase
	/// effect instead of the plain count-change trigger. It is cleared once that effect plays or
	/// the purchase fails.
	/// </summary>
	protected bool			willPlayPurchaseAnimation;
	protected bool			energyPurchased;
	/// <summary>
	/// Set when energy changed while updates were deferred; OnEnterScreen consumes it and runs
	/// UpdateAll.
	/// </summary>
	protected bool			willContentUpdateAfterEnterScreen;

	// Buy Coin
	protected bool			isWaitingCoinPurchase;
	/// <summary>
	/// Both are filled only along the coin-store route and are reset by ClearPurchaseStatus.
	/// </summary>
	protected StoreContent	coinBuyPopup;
	protected Popup			coinBuyInfoPopup;

	// others
	protected bool			outOfEnergy;
	protected string		refererInfo;
	protected string		popupNameForAnalytics;

	[Header("Base - Sprites")]
	public Sprite	energyIconSprite;
	
	[Header("Base - Prefabs")]
	public GameObject purchaseAnimPrefab;
	
	// Private & Protected Methods

	protected virtual void Awake()
	{
		dataManager     = DataManager.Instance;
		gsManager	   = GSManager.Instance;
		adManager	   = AdManager.Instance;

		energy			= dataManager.energyItem;
		energySettings	= energy.settings;
		// Infinite state is read here so the counter is already hidden before Init draws anything.
		hasInfiniteEnergy = dataManager.userData.hasInfiniteEnergy;
		if (hasInfiniteEnergy)
			SetEnergyAsInfinite();

		animator		= GetComponent<Animator>();

		// Localized template that SetTimerLabel formats with the minutes and the seconds as its
		// two arguments.
		timerText		= I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/MORE_IN_XX_YY");
	}

	/// <summary>
	/// The count is read before UpdateTimer and UpdateContent so both compare fresh values.
	/// UpdateContent(false) writes the label directly, without animation.
	/// </summary>
	protected void Init(string title, bool useSpecialOffer, bool anOutOfEnergy, string aRefererInfo, string aPopupNameForAnalytics)
	{
		outOfEnergy			= anOutOfEnergy;
		refererInfo			= aRefererInfo;
		popupNameForAnalytics	= aPopupNameForAnalytics;
		
		popup.SetTitleText(title);
		UpdateEnergyCount();
		
		useSpecialCost = useSpecialOffer;
		
		energyCost = useSpecialOffer ? energySettings.specialCost : energySettings.cost;
		refillButton.SetPrice(energyCost);

		UpdateTimer();
		UpdateContent(false);
	}

	#region ENERGY
	/// <summary>
	/// The countdown shows only when energy is not infinite, an energy timer exists and is running,
	/// and the count is below the auto-fill cap. For example, count 3 with cap 5 shows the
	/// countdown, while count 5 hides it.
	/// </summary>
	void UpdateTimer()
	{
		energyTimer = (InGameItemTimer)MainTimer.Instance.GetTimer(InGameItemKeys.GetEnergyKey());
		if (hasInfiniteEnergy || energyTimer == null)
		{
			StopTimer();
		}
		else
		{
			UpdateEnergyCount();
			if (energyTimer.isRunning && energyCount < maxAutoFillEnergyCount)
			{
				StartTimer();
			}
			else
			{
				StopTimer();
			}
		}
	}

	/// <summary>
	/// Loops until StopTimer stops it, refreshing the label about every 0.1 s through the helper.
	/// The hour is read but not displayed, so a remaining 1:05:09 shows 05 and 09.
	/// </summary>
	IEnumerator CheckTimer()
	{
		while (true)
		{
			int hour, min, sec;
			energyTimer.GetTime(out hour, out min, out sec);
			SetTimerLabel(min, sec);
			yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(0.1f));
		}
	}

	protected void UpdateEnergyCount()
	{
		energyCount = energy.count;
		maxEnergyCount = energySettings.maxAmount;
		maxAutoFillEnergyCount = energySettings.timeCost.maxAutoFillCount;
	}

	/// <summary>
	/// The guard prevents a second CheckTimer coroutine. It is started by name because Unity's
	/// StopCoroutine(string) only stops coroutines started that way.
	/// </summary>
	protected void StartTimer()
	{
		if (isTimerRunning)
			return;

		isTimerRunning = true;

		ShowTimerLabel();
		StartCoroutine ("CheckTimer"); 
	}
	protected void StopTimer()
	{
		if (!isTimerRunning)
			return;

		isTimerRunning = false;

		StopCoroutine ("CheckTimer");

		HideTimerLabel();
	}

	string	timerText;
	void SetTimerLabel(int min, int sec)
	{
		// D2 pads to two digits, so 7 minutes 5 seconds passes "07" and "05".
		timeCounterLabel.text = string.Format(timerText, min.ToString("D2"), sec.ToString("D2"));
	}


	protected virtual void ShowTimerLabel()
	{
		timeCounterLabel.gameObject.SetActive(true);
	}
	protected virtual void HideTimerLabel()
	{
		timeCounterLabel.gameObject.SetActive(false);
	}


	/// <summary>
	/// Acts only when the count or the maximum differs from what was last drawn, and does nothing
	/// at all while energy is infinite. The animated branch triggers the animator and does not
	/// write the label here; the old values are stored either way, so repeating a call with the
	/// same counts does nothing.
	/// </summary>
	protected virtual void UpdateContent(bool withAnimation)
	{
		if (!hasInfiniteEnergy)
		{
			if (energyCount != oldEnergyCount || maxEnergyCount != oldMaxEnergyCount)
			{
				if (withAnimation)
				{
					if (willPlayPurchaseAnimation)
						PlayPurchaseAnimation();
					else
						PlayEnergyCountChangeAnimation();
				}
				else
				{
					UpdateEnergyCountLabel();
				}
				
				oldEnergyCount = energyCount;
				oldMaxEnergyCount = maxEnergyCount;
			}
		}
	}
	void UpdateEnergyCountLabel()
	{
		// Draws for example "3/5", with the slash coloured by a TextMeshPro rich-text tag.
		energyCountLabel.text = energyCount + "<#ff9572>/</color>" + maxEnergyCount;
	}

	/// <summary>
	/// Order matters: counts are read first so that both the content and the timer decisions use
	/// them.
	/// </summary>
	protected void UpdateAll(bool withAnimation = true)
	{
		UpdateEnergyCount();
		UpdateContent(withAnimation);		
		UpdateTimer();
	}

	/// <summary>
	/// Centres the icon horizontally, shows the infinity symbol and hides the numeric counter.
	/// </summary>
	protected virtual void SetEnergyAsInfinite()
	{
		Vector3 position = energyIcon.transform.localPosition;
		position.x = 0;
		energyIcon.transform.localPosition = position;
		
		infinitySymbol.gameObject.SetActive(true);
		energyCountContainer.SetActive(false);
	}
	#endregion

	#region PURCHASE

	/// <summary>
	/// "Select" is logged on every press, whether the purchase was sent, redirected to the coin
	/// store or failed.
	/// </summary>
	void EnergyPurchaseButtonPressed()
	{
		PurchaseStatus purchaseStatus = PurchaseEnergy();

		if (purchaseStatus == PurchaseStatus.NotEnoughCoin)
		{
			PurchaseEnergyViaCoinPopup();
		}

		LogEnergyEvent("Select");
	}
	/// <summary>
	/// Returns WaitingForServer, NotEnoughCoin or Error; only hard-coin costs are accepted. The
	/// local balance is checked first: a cost of 10 against 9 coins returns NotEnoughCoin. The
	/// flags are set before the request so that the success callback animates. If the request
	/// cannot be sent, the error handler runs at once.
	/// </summary>
	protected PurchaseStatus PurchaseEnergy()
	{
		if (energyCost.coinType == CoinType.Hard)
		{
			if (energyCost.cost <= dataManager.hardCoin)
			{
				energyPurchased = true;
				willPlayPurchaseAnimation = true;
				
				bool result = gsManager.BuyEnergyRefillWithHardCoins(energyCost.cost, OnEnergyPurchaseSucceed, OnEnergyPurhcaseFailed);
				if (!result)
					OnEnergyPurhcaseError();

				return result ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
			}
			else
			{
				return PurchaseStatus.NotEnoughCoin;
			}
		}
		else
		{
			Debug.LogWarning("User trying purchase Energy by Soft Coin!");
			return PurchaseStatus.Error;
		}
	}

	/// <summary>
	/// Chains the store popup after this one and closes this popup. The waiting flag makes the
	/// later purchase callbacks report to the store popup instead of this one.
	/// </summary>
	void PurchaseEnergyViaCoinPopup()
	{		
		if (energyCost.coinType == CoinType.Hard)
		{
			Popup buyCoinPopup	= PopupManager.CreateStorePopup("BoosterPopup", StoreContent.TAB_COINS);
			coinBuyPopup		= (StoreContent)buyCoinPopup.content;

			//This will auto close the info popup after purchase
			popup.SetNextPopup(buyCoinPopup, true);
			popup.Close(false, false);

			isWaitingCoinPurchase = true;
		}
		else
		{
			Debug.LogWarning("User trying purchase Energy by Soft Coin!");
		}
	}

	/// <summary>
	/// Grants energyCost.itemCount energy through DataManager. The returned amount, when positive,
	/// is logged to analytics as hard or soft currency lost. The route check must run before
	/// ClearPurchaseStatus, which resets the flag and the popup references it relies on.
	/// </summary>
	void OnEnergyPurchaseSucceed(GSManager.HTResult result)
	{
		gsManager.EnergyRefillUsed();
		
		// Charge the new energy
		int refundAmount = dataManager.ChangeInGameItemCount(energy, energyCost.itemCount, true);
		
		if (!isWaitingCoinPurchase)
		{
			// Purchased on this popup
			EnergyPurchasedOnThisPopup();
		}
		else
		{
			// Purchased via "Get More Coin" popup
			EnergyPurchasedViaCoinPopup(coinBuyPopup, coinBuyInfoPopup);
			coinBuyPopup.ItemPurchaseSuccessfuly();
		}

		ClearPurchaseStatus();
		
		LogEnergyEvent("PurchaseComplete");

		// Analytics
		if (refundAmount > 0)
		{
			AnalyticsManager.ResourceCurrency currency = energyCost.coinType == CoinType.Hard ? 
											AnalyticsManager.ResourceCurrency.HardCoin : 
											AnalyticsManager.ResourceCurrency.SoftCoin;
		
			AnalyticsManager.LoseResource (
				currency,
				refundAmount,
				AnalyticsManager.ResourceItemType.Energy,
				"Refill");
		}
	}
	/// <summary>
	/// On the coin route, the info popup is chained back to this popup and the store popup is told
	/// that the purchase failed. Both pending flags are reset so that a later count change animates
	/// normally.
	/// </summary>
	void OnEnergyPurhcaseFailed(GSManager.HTResult result)
	{
		if (!isWaitingCoinPurchase)
		{
			ShowErrorPopup();
		}
		else
		{
			// Purchased via "Get More Coin" popup
			if (coinBuyPopup != null)
			{
				if (coinBuyInfoPopup != null)
				{
					coinBuyInfoPopup.SetNextPopup(popup, true);
				}

				coinBuyPopup.ItemPurchaseFailed();
			}
		}
		
		ClearPurchaseStatus();

		energyPurchased = false;
		willPlayPurchaseAnimation = false;

		LogEnergyEvent("PurchaseFail");
	}
	/// <summary>
	/// Handles the case where the request could not be sent at all. It mirrors the failure handler
	/// but is reached synchronously from PurchaseEnergy.
	/// </summary>
	void OnEnergyPurhcaseError()
	{
		if (!isWaitingCoinPurchase)
		{
			ShowErrorPopup();
		}
		else
		{
			// Purchased via "Get More Coin" popup
			if (coinBuyPopup)
				coinBuyPopup.ItemPurchaseFailed();
			
			if (coinBuyInfoPopup)
				coinBuyInfoPopup.SetNextPopup(popup, true);
		}
		
		ClearPurchaseStatus();

		energyPurchased = false;
		willPlayPurchaseAnimation = false;
		
		LogEnergyEvent("PurchaseError");
	}

	protected virtual void EnergyPurchasedOnThisPopup()
	{}
	
	protected virtual void EnergyPurchasedViaCoinPopup(StoreContent coinPopup, Popup infoPopup)
	{}

	/// <summary>
	/// Adds one energy entry with an item-count badge of 1 to the info popup. A null popup is
	/// ignored, and the content is cast to ItemBuyInfoPopupContent.
	/// </summary>
	protected void SetEnergyPurchaseInfoPopup(Popup infoPopup)
	{
		if (infoPopup == null)
			return;

		IconBadgeSettings badgeSettings = new IconBadgeSettings(IconBadgeType.ItemCount, 1);
		((ItemBuyInfoPopupContent)infoPopup.content).AddItem(I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/NAME"), energyIconSprite, badgeSettings, true);
	}

	protected virtual void ClearPurchaseStatus()
	{
		isWaitingCoinPurchase = false;
		coinBuyPopup = null;
		coinBuyInfoPopup = null;
	}

	//Callbacks from Coin Popup
	protected virtual void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup)
	{
		coinBuyInfoPopup = infoPopup;
		PurchaseEnergy();
	}
	protected virtual void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup)
	{}
	protected virtual void OnCoinPurchaseCanceled(Popup coinPopup)
	{
		ClearPurchaseStatus();
	}

	#endregion


	#region REFILL VIDEO
	/// <summary>
	/// Does nothing if no rewarded video is ready. Popup buttons are disabled while the video plays
	/// and re-enabled in the finish callback.
	/// </summary>
	protected void ShowEnergyRefillVideo()
	{
		if (!adManager.isRewardedVideoReady)
		{
			return;
		}
		
		popup.ChangeButtonStatus(false);
		
		adManager.ShowRewardedVideo(OnEnergyRefillVideoDidFinish);

		LogEnergyRewardVideoEvent("Start");
	}
	/// <summary>
	/// Buttons are re-enabled for every outcome, but energy is granted only when the video both
	/// finished and was fully watched.
	/// </summary>
	protected void OnEnergyRefillVideoDidFinish(AdManager.RewardedVideoStatus status, AdManager.RewardedVideoWatchStatus watchStatus)
	{
		popup.ChangeButtonStatus(true);
		
		if (status == AdManager.RewardedVideoStatus.Finished && 
		    watchStatus == AdManager.RewardedVideoWatchStatus.Complete)
		{
			// Rewarded Video watched fully.
			int refund = EnergyRefillVideoWatched();

			LogEnergyRewardVideoEvent("Complete");

			// Analytics
			if (refund > 0)
			{
				AnalyticsManager.GainResource (
					AnalyticsManager.ResourceCurrency.Energy,
					refund,
					AnalyticsManager.ResourceItemType.Reward,
					"VideoAd");
			}
		}
	}

	/// <summary>
	/// True only when a video is ready and today's watch count is below the configured maximum;
	/// with a maximum of 3 and 3 already watched, it returns false.
	/// </summary>
	protected bool IsAvailableEnergyRefillVideo()
	{
		return adManager.isRewardedVideoReady && 
				dataManager.userData.energyRefillVideoShowCount < dataManager.energySettings.refillVideoMaxWatchCount;
	}
	/// <summary>
	/// Sets the energy count to the current count plus one. The returned value is what the caller
	/// logs as the gain.
	/// </summary>
	protected int EnergyRefillVideoWatched()
	{
		int refund = dataManager.ChangeInGameItemCount(energy, energy.count+1, true);
		dataManager.userData.IncreaseEnergyRefillVideoShowCount();
		
		AchievementManager.ReportAchievement(Achievement.ENERGIZER);
		
		return refund;
	}

	#endregion

	protected void ShowErrorPopup()
	{
		Popup popup = PopupManager.CreateError();
		popup.Show();
	}

	/// <summary>
	/// Spawns the effect under this popup at the icon's position. Copying the icon's sorting layer
	/// and order makes the effect draw at the same depth as the icon.
	/// </summary>
	protected void PlayPurchaseAnimation()
	{
		if (purchaseAnimPrefab == null) 
			return;
		
		GameObject purchaseAnimObject = Object.Instantiate(purchaseAnimPrefab) as GameObject;
		
		purchaseAnimObject.transform.parent = transform;
		purchaseAnimObject.transform.position = energyIcon.transform.position;
		
		Renderer purchaseAnimRenderer = purchaseAnimObject.GetComponent<Renderer>();
		Renderer renderer             = energyIcon.GetComponent<Renderer>();
		
		purchaseAnimRenderer.sortingLayerID = renderer.sortingLayerID;
		purchaseAnimRenderer.sortingOrder = renderer.sortingOrder;
		
		animator.SetTrigger("EnergyPurchased");
		willPlayPurchaseAnimation = false;
	}
	protected void PlayEnergyCountChangeAnimation()
	{
		animator.SetTrigger("EnergyCountChanged");
	}
	
	
	
	// Events - PopupContent Callbacks
	protected virtual void On_ButtonUp(Button button)
	{
		// The base class handles only "EnergyPurchase"; subclasses add their own buttons after
		// calling this.
		if (button.buttonName == "EnergyPurchase")
		{
			EnergyPurchaseButtonPressed();
		}
	}

	protected void LogEnergyEvent(string eventName)
	{
		// Produces names such as "Purchase:Energy:Refill:Select:<referer>", or "OutOfEnergy" in
		// place of "Refill" when opened for lack of energy.
		AnalyticsManager.LogEvent("Purchase:Energy:" + (outOfEnergy ? "OutOfEnergy" : "Refill") + ":" + eventName + ":" + refererInfo);
	}
	protected void LogEnergyRewardVideoEvent(string eventName)
	{
		AnalyticsManager.LogEvent("Reward:" + popupNameForAnalytics + ":WatchVideo:" + eventName);
	}

	public override void OnEnterScreen()
	{
		base.OnEnterScreen();
		
		if (willContentUpdateAfterEnterScreen)
		{
			willContentUpdateAfterEnterScreen = false;
			UpdateAll();
		}
	}
	public override void OnButtonStatusChanged(bool enabled)
	{
		refillButton.isActive = enabled;
	}


	#region DataManager & GSManager Callbacks

	protected virtual void OnUserChanged(string playerId, UserData userData)
	{
		UpdateAll(false);
	}
	protected virtual void OnInGameItemChanged(InGameItem item)
	{
		if (item.settings.key == InGameItemKeys.GetEnergyKey())
		{
			// Refreshes at once when the status is Invisible or Visible, or when background
			// updates are allowed. Otherwise the refresh is deferred to OnEnterScreen.
			if (_status == PopupContentStatus.Invisible || _status == PopupContentStatus.Visible || updateInBackground)
			{
				UpdateAll();
			}
			else
			{
				willContentUpdateAfterEnterScreen = true;
			}
		}
	}
	void OnTimerStatusChanged(Timer timer, bool status)
	{
		if (timer.name == InGameItemKeys.GetEnergyKey())
		{
			UpdateTimer();
		}
	}

	protected virtual void OnRewardedVideoStatusChanged(bool ready)
	{}

	/// <summary>
	/// Only ever switches infinite energy on, the first time the infinite-energy key appears in the
	/// list.
	/// </summary>
	void OnVGoodsChanged(string[] vGoods)
	{
		if (vGoods != null)
		{
			foreach (string vGood in vGoods)
			{
				if (vGood == Energy.INFINITE_ENERGY_KEY)
				{
					hasInfiniteEnergy = true;
					OnUserHasInfiniteEnergy();
					break;
				}
			}
		}
	}
	
	protected virtual void OnUserHasInfiniteEnergy()
	{
		SetEnergyAsInfinite();
	}

	/// <summary>
	/// Subscriptions follow the component's enabled state. Removing handlers again in OnDestroy is
	/// harmless, because removing an absent C# event handler does nothing.
	/// </summary>
	void OnEnable()
	{
		UpdateTimer();
		SubscribeEvents();
	}
	void OnDisable()
	{
		StopTimer();
		UnsubscribeEvents();
	}
	void OnDestroy()
	{
		StopTimer();
		UnsubscribeEvents();
	}

	protected virtual void SubscribeEvents()
	{
		EventManager.OnUserChanged += OnUserChanged;
		EventManager.OnInGameItemChanged += OnInGameItemChanged;
		EventManager.OnTimerStatusChanged += OnTimerStatusChanged;
		EventManager.OnVGoodsChanged += OnVGoodsChanged;

		StoreContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
		StoreContent.OnPurchaseFailed += OnCoinPurchaseFailed;
		StoreContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;

		AdManager.OnRewardedVideoStatusChanged += OnRewardedVideoStatusChanged;
	}
	protected virtual void UnsubscribeEvents()
	{
		EventManager.OnUserChanged -= OnUserChanged;
		EventManager.OnInGameItemChanged -= OnInGameItemChanged;
		EventManager.OnTimerStatusChanged -= OnTimerStatusChanged;
		EventManager.OnVGoodsChanged -= OnVGoodsChanged;
		
		StoreContent.OnPurchaseCompleted -= OnCoinPurchaseCompleted;
		StoreContent.OnPurchaseFailed -= OnCoinPurchaseFailed;
		StoreContent.OnPurchaseCanceled -= OnCoinPurchaseCanceled;
		
		AdManager.OnRewardedVideoStatusChanged -= OnRewardedVideoStatusChanged;
	}

	#endregion

	protected enum PurchaseStatus
	{
		Purchased,
		WaitingForServer,
		NotEnoughCoin,
		Error
	}
}
