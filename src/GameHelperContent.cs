using System;
using System.Collections;
using UnityEngine;
using TMPro;

// This object is the popup shown when player spend money to buy life or pass
// This object can use as help window and display the percentage of passed game data
public class GameHelperContent : PopupContent
{
	// Purchase status
	enum PurchaseStatus
	{
		Purchased,
		WaitingForServer,
		NotEnoughCoin,
		Error
	}

	// Shared objects
	// reference from Game
	// Use gameController for save current percentage or data
	[NonSerialized]
	public GameController gameController;
	protected DataManager dataManager;
	GSManager gsManager;

	protected InGameItem inGameItem;
	protected InGameItemCost inGameItemCost;

	protected bool useSpecialCost;
	string textOnSkipButton;
	protected string itemKey;

	// part 1 of condition that user can dismiss by this popup
	// part 2 is popup manager is idle
	bool forceUserToPurchase;

	// Flag
	bool isWaitingCoinPurchase;

	// Some purchased actions need to interact with CoinStoreContent
	// Popup object could be removed from scene, so using Popup object directly would be NULL
	StoreContent coinBuyPopup;
	Popup coinBuyInfoPopup;

	// Sprite
	[Header("Sprites")]
	public Sprite bambooSprite;
	public Sprite energySprite;

	// Linked objects
	[Header("Linked Objects")]
	public TextMeshPro titleLabel;
	public TargetPercentShowcase percentShowcase;
	public PurchaseButton purchaseButton;
	public StandardButton skipButton;
	public TextMeshPro skipLabel;

	// state variables
	bool touchDown;
	bool buttonDown;
	bool interactionEnabled = true;

	protected virtual void Awake()
	{
		dataManager = DataManager.Instance;
		gsManager = GSManager.Instance;
	}

	protected void Init(GameController gameCtrl, string title, string purchaseButtonText, string skipButtonText, string inGameItemKey, bool useSpecialOffer = false)
	{
		gameController = gameCtrl;
		itemKey = inGameItemKey;
		useSpecialCost = useSpecialOffer;
		textOnSkipButton = skipButtonText;

		// Get in-game item and its cost
		inGameItem = dataManager.GetInGameItem(inGameItemKey);
		inGameItemCost = useSpecialOffer ? inGameItem.settings.specialCost : inGameItem.settings.cost;

		forceUserToPurchase = dataManager.basicSettings.forceUserToPurchase;

		// Init value from caller
		if (inGameItem == null)
			Debug.LogError("In Game Item has not set!");

		titleLabel.text = title;

		if (gameCtrl.gameMode == GameMode.Standard)
			percentShowcase.InitBambooBar(gameCtrl.shapePercent, gameCtrl.targetPercent);
		else
			percentShowcase.InitHitPointBar(gameCtrl.leftPercent);

		purchaseButton.SetPrice(inGameItemCost);
		purchaseButton.SetText(purchaseButtonText);

		// hide both skip button and label first
		skipButton.gameObject.SetActive(false);

		if (!forceUserToPurchase)
		{
			// wait a while before show skip button
			ShowSkipButton(dataManager.basicSettings.skipButtonAppearTimeInSeconds);
		}

		skipLabel.gameObject.SetActive(false);

		// background alpha has set to 0.5 in popup object
		popup.backgroundAlpha = 0.5f;

		LogEvent("Open");
	}

	void Dismissed()
	{
		OnItemPurchaseDismissed();
		popup.Close(true, true);
	}

	protected void SetInterractions(bool enabled)
	{
		interactionEnabled = enabled;
		SetButtonsEnabled(enabled);
	}

	// Pop up could be not switch after interactions set to normal(back from short dialog)
	// add a wrapper function to set button enabled to false when interactionEnabled is false
	protected virtual void SetButtonsEnabled(bool enabled)
	{
		purchaseButton.isActive = enabled;
		skipButton.isActive = enabled;
	}

	protected void ClosePopup()
	{
		popup.Close(true, true);
	}

	IEnumerator ClosePopup(float delay)
	{
		yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));
		ClosePopup();
	}

	// -------------------------------
	// Purchase controls
	// -------------------------------

	void OnPurchaseButtonPressed()
	{
		SetInterractions(false);

		PurchaseStatus status = PurchaseItem();

		if (status == PurchaseStatus.NotEnoughCoin)
		{
			PurchaseViaCoinPopup();
		}

		LogEvent("Select");
	}

	PurchaseStatus PurchaseItem()
	{
		if (inGameItemCost.coinType == CoinType.Hard)
		{
			if (inGameItemCost.cost <= dataManager.hardCoin)
			{
				// enough coin
				bool shouldWaitForResult = false;

				if (itemKey == InGameItemKeys.GetSaveMeKey())
				{
					shouldWaitForResult = gsManager.BuySaveMeWithHardCoins(inGameItemCost.cost, OnPurchaseSucceed, OnPurchaseFailed);
				}
				else if (itemKey == InGameItemKeys.GetBoosterKey(BoosterType.ExtraSlash))
				{
					shouldWaitForResult = gsManager.BuyExtraSlashWithHardCoins(inGameItemCost.cost, OnPurchaseSucceed, OnPurchaseFailed);
				}

				// CB will never trigger, UI should disable input and distract user
				if (!shouldWaitForResult)
				{
					OnPurchaseError();
				}

				return shouldWaitForResult ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
			}
			else
			{
				// not enough coin
				return PurchaseStatus.NotEnoughCoin;
			}
		}
		else
		{
			Debug.LogWarning("User trying purchase Game Helper via Soft Coin!");
			return PurchaseStatus.Error;
		}
	}

	void PurchaseViaCoinPopup()
	{
		// cache result
		Popup popup = PopupManager.CreateStorePopup(itemKey, StoreContent.TAB_COINS);
		coinBuyPopup = (StoreContent)popup.content;
		popup.Show(true, true);
		isWaitingCoinPurchase = true;
	}

	void OnPurchaseSucceed(GSManager.HTResult result)
	{
		OnItemSuccesfulyPurchased();

		if (!isWaitingCoinPurchase)
		{
			StartCoroutine(ClosePopup(0.3f));
		}
		else
		{
			if (coinBuyPopup != null)
			{
				coinBuyInfoPopup.SetCloseCallBack(gameObject, "ClosePopup");
				coinBuyPopup.ItemPurchaseSuccessfuly();
			}
		}

		ClearPurchaseStatus();
		LogEvent("PurchaseComplete");
	}

	void OnPurchaseFailed(GSManager.HTResult result)
	{
		SetInterractions(true);

		if (!isWaitingCoinPurchase)
		{
			ShowErrorPopup();
		}
		else
		{
			if (coinBuyPopup != null)
			{
				if (coinBuyInfoPopup != null)
					coinBuyInfoPopup.SetNextPopup(popup, true);

				coinBuyPopup.ItemPurchaseFailed();
			}
		}

		ClearPurchaseStatus();
		LogEvent("PurchaseFail");
	}

	void OnPurchaseError()
	{
		SetInterractions(true);

		if (!isWaitingCoinPurchase)
		{
			ShowErrorPopup();
		}
		else
		{
			if (coinBuyPopup)
				coinBuyPopup.ItemPurchaseFailed();

			if (coinBuyInfoPopup)
				coinBuyInfoPopup.SetNextPopup(popup, true);
		}

		ClearPurchaseStatus();
		LogEvent("PurchaseError");
	}

	void ClearPurchaseStatus()
	{
		isWaitingCoinPurchase = false;
		coinBuyPopup = null;
		coinBuyInfoPopup = null;
	}

	void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup)
	{
		coinBuyInfoPopup = infoPopup;
		PurchaseItem();
	}

	void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup)
	{
		SetInterractions(true);
	}

	void OnCoinPurchaseCanceled(Popup coinPopup)
	{
		SetInterractions(true);
	}

	void LogEvent(string eventName)
	{
		AnalyticsManager.LogEvent("Purchase:" + itemKey + ":" + eventName);
	}

	// ----------------------
	// Event Handlers
	// ----------------------
	public override void OnButtonStatusChanged(bool enabled)
	{
		// Ignore button state from popup object if interactions disabled
		if (interactionEnabled)
			SetButtonsEnabled(enabled);
	}

	public override void OnCloseButtonPressed()
	{
		base.OnCloseButtonPressed();
		LogEvent("Close");
	}

	public override void OnPhysicalBackButtonPressed()
	{
		Dismissed();
	}

	protected virtual void OnItemSuccesfulyPurchased()
	{

	}

	protected virtual void OnItemPurchaseDismissed()
	{

	}

	void ShowErrorPopup()
	{
		Popup popup = PopupManager.CreateError();
		popup.Show(true, true);
	}

	public override void OnEnterScreen()
	{
		base.OnEnterScreen();

		if (forceUserToPurchase)
		{
			skipLabel.gameObject.SetActive(true);
			skipLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("GAME_HELPER/SKIP");
		}
	}

	public override void OnWillExitScreen()
	{
		base.OnWillExitScreen();
		skipLabel.gameObject.SetActive(false);
	}

	// detect any press interactions from screen
	// close by event can be override by CanUserDismissByTouch
	void On_TouchDown(Gesture gesture)
	{
		if (touchDown || buttonDown || !interactionEnabled || !forceUserToPurchase) return;

		touchDown = true;

		// check is pressed area should be close this popup
		GameObject obj = gesture.GetCurrentPickedObject();

		if (obj == null || CanUserDismissByTouch(obj))
			Dismissed();
	}

	void On_TouchUp(Gesture gesture)
	{
		// make sure not dismiss after press release
		touchDown = false;
	}

	// Button interaction
	protected virtual void On_ButtonDown(Button button)
	{
		buttonDown = true;
	}

	protected virtual void On_ButtonUp(Button button)
	{
		buttonDown = false;

		string buttonName = button.buttonName;

		if (buttonName == "Purchase")
			OnPurchaseButtonPressed();
		else if (buttonName == "Skip")
			Dismissed();
	}

	protected virtual bool CanUserDismissByTouch(GameObject gameObject)
	{
		// do nothing if user pressed purchase item button and skip button
		return gameObject != purchaseButton.gameObject && gameObject != skipButton.gameObject;
	}

	// show skip button after more than seconds
	void ShowSkipButton(float delay)
	{
		StartCoroutine(_ShowSkipButton(delay));
	}

	IEnumerator _ShowSkipButton(float delay)
	{
		yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));

		skipButton.gameObject.SetActive(true);
		skipButton.SetText(textOnSkipButton);

		Transform skipTrans = skipButton.transform;
		Vector3 pos = skipTrans.localPosition;
		pos.y = -4.85f;
		skipTrans.localPosition = pos;
		Holoville.HOTween.HOTween.From(skipButton.transform, 0.15f, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.zero).Ease(Holoville.HOTween.EaseType.EaseOutSine));
	}

	// Register events
	void OnEnable()
	{
		StoreContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
		StoreContent.OnPurchaseFailed += OnCoinPurchaseFailed;
		StoreContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;

		EasyTouch.On_TouchDown += On_TouchDown;
		EasyTouch.On_TouchUp += On_TouchUp;
	}

	void OnDisable()
	{
		UnsubscribeEvent();
	}

	void OnDestroy()
	{
		UnsubscribeEvent();
	}

	void UnsubscribeEvent()
	{
		StoreContent.OnPurchaseCompleted -= OnCoinPurchaseCompleted;
		StoreContent.OnPurchaseFailed -= OnCoinPurchaseFailed;
		StoreContent.OnPurchaseCanceled -= OnCoinPurchaseCanceled;

		EasyTouch.On_TouchDown -= On_TouchDown;
		EasyTouch.On_TouchUp -= On_TouchUp;
	}
}
