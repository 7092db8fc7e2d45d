using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Buttons, popups and the store, in small scenes built here with the game's own components.
[Collection("Engine")]
public class UiTests
{
	public class UpReceiver : MonoBehaviour
	{
		public int ups;

		void On_ButtonUp(Button button)
		{
			ups++;
		}
	}

	// The scene file leaves a button's receiver empty (the button sends upwards); the fill's empty child goes.
	static void ClearReceivers(GameObject root)
	{
		foreach (Button button in root.GetComponentsInChildren<Button>(true))
		{
			UnityEngine.Object.DestroyImmediate(button.receiverGameObject);
			button.receiverGameObject = null;
		}
	}

	static void Load(string scene, Action build)
	{
		EngineHost.RegisterScene(scene, () =>
		{
			build();
			foreach (GameObject root in EngineHost.RootObjects())
			{
				EngineHost.Fill(root);
				ClearReceivers(root);
			}
		});
		if (EngineHost.ActiveScene == "")
		{
			EngineHost.Start(scene);
		}
		else
		{
			SceneManager.LoadScene(scene);
			EngineHost.Frame();
		}
	}

	// The main camera (100 pixels a unit, the screen's centre at the origin) and EasyTouch.
	static void CameraAndTouch()
	{
		Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
		camera.tag = "MainCamera";
		camera.orthographic = true;
		camera.orthographicSize = Screen.height * 0.005f;
		camera.transform.position = new Vector3(0f, 0f, -10f);
		new GameObject("EasyTouch").AddComponent<EasyTouch>();
		EasyTouch.forcedPickedObject = null;
	}

	static void Touch(float fromX, float fromY, float toX, float toY)
	{
		EngineHost.TouchBegin(fromX, fromY);
		EngineHost.Frame();
		if (fromX != toX || fromY != toY)
		{
			EngineHost.TouchMove(toX, toY);
			EngineHost.Frame();
		}
		EngineHost.TouchEnd(toX, toY);
		EngineHost.Frame();
		EngineHost.Frame();
	}

	static void Tap(Button button)
	{
		EasyTouch.forcedPickedObject = button.gameObject;
		Touch(0f, 0f, 0f, 0f);
		EasyTouch.forcedPickedObject = null;
	}

	[Fact]
	public void ButtonSendsItsUpMessageOnlyWhenReleasedOnIt()
	{
		UpReceiver receiver = null;
		Load("UiButton", () =>
		{
			CameraAndTouch();
			receiver = new GameObject("Receiver").AddComponent<UpReceiver>();
			GameObject button = new GameObject("Ok");
			button.transform.SetParent(receiver.transform, false);
			button.AddComponent<BoxCollider2D>();
			button.AddComponent<StandardButton>();
		});
		float x = Screen.width * 0.5f, y = Screen.height * 0.5f;

		Touch(x, y, x, y);
		Assert.Equal(1, receiver.ups);

		Touch(x, y, x + 300f, y);
		Assert.Equal(1, receiver.ups);
	}

	static SpriteRenderer Sprite(string name, Transform parent)
	{
		SpriteRenderer renderer = new GameObject(name).AddComponent<SpriteRenderer>();
		renderer.transform.SetParent(parent, false);
		renderer.sprite = new Sprite { name = name };
		return renderer;
	}

	static GameObject Prefab(Component root)
	{
		EngineHost.MakePrefab(root.gameObject);
		ClearReceivers(root.gameObject);
		return root.gameObject;
	}

	// A popup shell as the popup prefabs are made: background, container, title, close button.
	static GameObject Shell(PopupController controller, PopupType type)
	{
		Popup popup = new GameObject("Popup " + type).AddComponent<Popup>();
		popup.type = type;
		popup.controller = controller;
		popup.background = Sprite("Background", popup.transform).gameObject;
		popup.popupContainer = new GameObject("Container").transform;
		popup.popupContainer.SetParent(popup.transform, false);
		popup.popupBg = Sprite("Popup Bg", popup.popupContainer).transform;
		popup.contentContainer = new GameObject("Content");
		popup.contentContainer.transform.SetParent(popup.popupContainer, false);
		popup.title = new GameObject("Title").AddComponent<PopupTitle>();
		popup.title.transform.SetParent(popup.popupContainer, false);
		popup.title.bgLeft = Sprite("Left", popup.title.transform).transform;
		popup.title.bgMid = Sprite("Mid", popup.title.transform).transform;
		popup.title.bgRight = Sprite("Right", popup.title.transform).transform;
		popup.buttonClose = Sprite("Close", popup.popupContainer).gameObject.AddComponent<Button>();
		return Prefab(popup);
	}

	static PopupControllerItem Item(string name, PopupType type, GameObject content)
	{
		return new PopupControllerItem { name = name, type = type, content = content };
	}

	static GameObject ItemBuyInfo()
	{
		ItemBuyInfoPopupContent content = new GameObject("Item Buy Info").AddComponent<ItemBuyInfoPopupContent>();
		content.icon = new GameObject("Icon").AddComponent<ItemBuyPopupIcon>();
		content.icon.transform.SetParent(content.transform, false);
		content.icon.badge = Sprite("Badge", content.icon.transform).gameObject;
		return Prefab(content);
	}

	static GameObject Store()
	{
		StoreContent store = new GameObject("Store").AddComponent<StoreContent>();
		store.coinContent = new GameObject("Coins").AddComponent<StoreCoinContent>();
		store.coinContent.transform.SetParent(store.transform, false);
		store.coinContent.itemPrefab = Prefab(new GameObject("Coin Item").AddComponent<StoreCoinItem>());
		store.offerContent = new GameObject("Offers").AddComponent<StoreOfferContent>();
		store.offerContent.transform.SetParent(store.transform, false);
		store.offerContent.itemPrefab = Prefab(new GameObject("Offer Item").AddComponent<StoreOfferItem>());
		return Prefab(store);
	}

	static void BuildPopups()
	{
		CameraAndTouch();
		new GameObject("Main Timer").AddComponent<MainTimer>();
		PopupController controller = new GameObject("PopupController").AddComponent<PopupController>();
		controller.smallPopupPrefab = Shell(controller, PopupType.Small);
		controller.fullscreenPopupPrefab = Shell(controller, PopupType.FullScreen);
		controller.popups = new List<PopupControllerItem>
		{
			Item("Error", PopupType.Small, Prefab(new GameObject("Error").AddComponent<ErrorPopupContent>())),
			Item("Text Info", PopupType.Small, Prefab(new GameObject("Text Info").AddComponent<TextInfoPopupContent>())),
			Item("Item Buy Info", PopupType.Small, ItemBuyInfo()),
			Item("Store", PopupType.FullScreen, Store()),
		};
	}

	[Fact]
	public void PopupOverAnotherDisablesTheLowerOnesButtonsAndBackClosesTheTopOne()
	{
		Load("UiPopups", BuildPopups);
		Popup lower = PopupManager.CreateError();
		lower.Show(false, false);
		Popup upper = PopupManager.CreateError();
		upper.Show(false, false);

		Assert.False(((ErrorPopupContent)lower.content).button.isActive);
		Assert.False(lower.buttonClose.isActive);
		Assert.True(((ErrorPopupContent)upper.content).button.isActive);

		EventManager.PhysicalBackButtonPressed();
		EngineHost.RunSeconds(1f);

		Assert.True(upper == null);
		Assert.True(lower != null);
		Assert.True(((ErrorPopupContent)lower.content).button.isActive);
	}

	static GSManager StartedServices()
	{
		DataManager dataManager = DataManager.Instance;
		if (GSManager.Instance == null)
		{
			GameObject services = new GameObject("GSManager");
			UnityEngine.Object.DontDestroyOnLoad(services);
			services.AddComponent<GSManager>();
		}
		GSManager.Instance.Init(dataManager.userData);
		EngineHost.Frame();
		return GSManager.Instance;
	}

	// Taps the soft coin pack's button and returns what the server was sent in the next seconds.
	static string BuySoftCoinPack(StoreContent store, string packId)
	{
		StoreCoinItem item = Array.Find(store.coinContent.gameObject.GetComponentsInChildren<StoreCoinItem>(true), x => x.id == packId);
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try
		{
			Tap(item.purchaseButton);
			EngineHost.RunSeconds(5f);
		}
		finally
		{
			Console.SetOut(console);
		}
		return printed.ToString();
	}

	[Fact]
	public void StoreBuysSoftCoinsWithHardCoinsOnlyWhenTheBalanceCoversTheCost()
	{
		Load("UiStore", BuildPopups);
		StartedServices();
		DataManager dataManager = DataManager.Instance;
		StoreCoinPack pack = Array.Find(dataManager.coinPacks, x => x.coinType == CoinType.Soft);
		Popup storePopup = PopupManager.CreateStorePopup("Test", StoreContent.TAB_COINS);
		storePopup.Show(false, false);
		EngineHost.Frame();
		StoreContent store = (StoreContent)storePopup.content;

		dataManager.hardCoin = pack.cost - 1;
		string sent = BuySoftCoinPack(store, pack.id);

		Assert.DoesNotContain("BuySoftCoinsH", sent);
		TextInfoPopupContent[] notEnoughCoins = UnityEngine.Object.FindObjectsOfType<TextInfoPopupContent>();
		Assert.Single(notEnoughCoins);
		notEnoughCoins[0].popup.Close();
		EngineHost.RunSeconds(1f);

		dataManager.hardCoin = pack.cost;
		sent = BuySoftCoinPack(store, pack.id);

		Assert.Contains("BuySoftCoinsH", sent);
		Assert.Contains("\"HCost\":" + pack.cost, sent);
	}
}
