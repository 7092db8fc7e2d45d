// The PopupController of the Menu and Game scenes: a popup shell prefab per PopupType (with
// Popup), the leaderboard under some popups, and each popup's content prefab under the name
// PopupManager asks for, with its buttons named as the content checks them and the arrays it
// indexes. The Game scene passes its GameController for the contents that keep one.
using System.Collections.Generic;
using UnityEngine;

static class Popups
{
	public static PopupController Build(Component parent, GameController gameController)
	{
		PopupController controller = Make.Add<PopupController>("PopupController", parent);
		controller.smallPopupPrefab = Shell(controller, PopupType.Small);
		controller.midPopupPrefab = Shell(controller, PopupType.Medium);
		controller.bigPopupPrefab = Shell(controller, PopupType.Big);
		controller.transparentPopupPrefab = Shell(controller, PopupType.Transparent);
		controller.fullscreenPopupPrefab = Shell(controller, PopupType.FullScreen);
		controller.leaderboardPopupPrefab = Leaderboard();
		controller.popups = new List<PopupControllerItem>
		{
			Item("Booster Buy", PopupType.Medium, BuyIcon(New<BoosterBuyPopupContent>("purchaseButton=Purchase", "standardButton=Purchase_Complete"), "icon")),
			Item("Booster Unlock", PopupType.Medium, BuyIcon(New<BoosterUnlockPopupContent>("buttonCollect=Collect"), "icon")),
			Item("Energy Buy", PopupType.Medium, EnergyBuy(New<EnergyBuyPopupContent>("refillButton=EnergyPurchase"))),
			Item("Energy Buy Big", PopupType.Big, EnergyBuyBig()),
			Item("Item Buy Info", PopupType.Small, ItemBuyInfo()),
			Item("Level Start", PopupType.Big, LevelStart()),
			Item("Level Boss", PopupType.Big, Content<BossBoosterPopupContent>("boosterButton1=BoosterPurchase0", "boosterButton2=BoosterPurchase1", "boosterButton3=BoosterPurchase2")),
			Item("Level Complete", PopupType.Big, LevelComplete()),
			Item("Level Mode Req", PopupType.Medium, Content<LevelModeReqContent>("buttonOk=Ok")),
			Item("Level Mode Unlocked", PopupType.Medium, Content<LevelModeUnlockedContent>("buttonOk=Ok")),
			Item("Error", PopupType.Small, Content<ErrorPopupContent>()),
			Item("Messages", PopupType.Big, Messages()),
			Item("Friend List", PopupType.Big, FriendList()),
			Item("Roadblock", PopupType.Big, Roadblock()),
			Item("Settings", PopupType.Big, Settings()),
			Item("App Update", PopupType.Medium, AppUpdate()),
			Item("Facebook Connect", PopupType.Medium, Content<FacebookConnectContent>()),
			Item("Text Info", PopupType.Small, Content<TextInfoPopupContent>("button=Ok")),
			Item("User Data Save Failed", PopupType.Small, Content<UserDataSaveFailedPopupContent>("button=Ok")),
			Item("Friend Invite", PopupType.Medium, Content<FriendInviteContent>("inviteButton=Invite", "collectButton=Collect")),
			Item("Reward Collect", PopupType.Medium, BuyIcon(New<FriendInviteRewardContent>("buttonCollect=Collect"), "rewardIcon")),
			Item("About", PopupType.Big, About()),
			Item("News", PopupType.Big, Content<NewsContent>()),
			Item("Collect Reward", PopupType.Medium, BuyIcon(New<CollectRewardContent>("buttonCollect=Collect"), "rewardIcon")),
			Item("Store", PopupType.FullScreen, Store()),
		};
		if (gameController != null)
		{
			controller.popups.Add(Item("Extra Slash Buy", PopupType.Medium, Helper<ExtraSlashBuyContent>(gameController)));
			controller.popups.Add(Item("Save Me", PopupType.Medium, Helper<SaveMeContent>(gameController, "rewardVideoButton=PlayRewardedVideo")));
			controller.popups.Add(Item("Boss Booster Helper", PopupType.Medium, Content<BossBoosterHelperPopupContent>("btnCancel=Cancel", "buttonBooster_1=BoosterPurchase1", "buttonBooster_2=BoosterPurchase2")));
			controller.popups.Add(Item("Pause", PopupType.Medium, Content<PausePopupContent>()));
			controller.popups.Add(Item("Quit Level", PopupType.Medium, Content<QuitLevelPopupContent>()));
		}
		return controller;
	}

	static PopupControllerItem Item(string name, PopupType type, GameObject content)
	{
		return new PopupControllerItem { name = name, type = type, content = content };
	}

	static GameObject Shell(PopupController controller, PopupType type)
	{
		Popup popup = Make.Add<Popup>("Popup " + type);
		popup.type = type;
		popup.controller = controller;
		popup.background = Make.Sprite("Background", popup).gameObject;
		popup.popupContainer = Make.Obj("Container", popup).transform;
		popup.popupBg = Make.Sprite("Popup Bg", popup.popupContainer).transform;
		popup.contentContainer = Make.Obj("Content", popup.popupContainer);
		popup.title = Make.Add<PopupTitle>("Title", popup.popupContainer);
		popup.title.bgLeft = Make.Sprite("Title Left", popup.title).transform;
		popup.title.bgMid = Make.Sprite("Title Mid", popup.title).transform;
		popup.title.bgRight = Make.Sprite("Title Right", popup.title).transform;
		Make.Buttons(popup, "buttonClose=Close");
		popup.buttonClose.transform.SetParent(popup.popupContainer, false);
		return Make.Prefab(popup);
	}

	static GameObject Leaderboard()
	{
		LeaderboardPopup leaderboard = Make.Add<LeaderboardPopup>("Leaderboard");
		Make.Buttons(leaderboard, "btnFacebook=Facebook");
		leaderboard.leaderboardItemPrefab = Make.Prefab(Make.Add<LeaderboardItem>("Leaderboard Item"));
		leaderboard.scroller = Scroller(leaderboard);
		return Make.Prefab(leaderboard);
	}

	// A scroller with its mask (a sprite, whose bounds it reads) and the content it moves.
	static Scroller Scroller(Component owner)
	{
		Scroller scroller = Make.Add<Scroller>("Scroller", owner);
		scroller.mask = Make.Sprite("Mask", scroller).transform;
		scroller.content = Make.Obj("Scroll Content", scroller).transform;
		return scroller;
	}

	// The store: its coins tab (a hard coin pack is bought with "BuyCoins", a soft one with "Purchase") and offers tab.
	static GameObject Store()
	{
		StoreContent store = New<StoreContent>("coinsTabButton=Coins", "offersTabButton=Offers");
		store.coinContent = Make.Add<StoreCoinContent>("Coins Tab", store);
		StoreCoinItem coinItem = Make.Add<StoreCoinItem>("Coin Item");
		Make.Buttons(coinItem, "purchaseButton=Purchase", "standardButton=BuyCoins");
		store.coinContent.itemPrefab = Make.Prefab(coinItem);
		store.offerContent = Make.Add<StoreOfferContent>("Offers Tab", store);
		StoreOfferItem offerItem = Make.Add<StoreOfferItem>("Offer Item");
		Make.Buttons(offerItem, "buyButton=Buy");
		store.offerContent.itemPrefab = Make.Prefab(offerItem);
		return Make.Prefab(store);
	}

	static GameObject About()
	{
		AboutContent content = New<AboutContent>();
		content.scroller = Scroller(content);
		return Make.Prefab(content);
	}

	static GameObject Messages()
	{
		MessagesContent content = New<MessagesContent>("btnAcceptAll=AcceptAll");
		content.scroller = Scroller(content);
		content.scrollContent = content.scroller.content;
		content.messageItemPrefab = Make.PrefabOf<MessagesContentItem>("Message Item");
		return Make.Prefab(content);
	}

	static GameObject FriendList()
	{
		FriendListContent content = New<FriendListContent>("btnSend=Send", "btnSelect=SelectAll");
		content.scroller = Scroller(content);
		content.scrollContent = content.scroller.content;
		content.friendItemPrefab = Make.PrefabOf<FriendListContentItem>("Friend Item");
		return Make.Prefab(content);
	}

	// A content prefab: T at the root and its buttons, "field=Name".
	static T New<T>(params string[] buttons) where T : PopupContent
	{
		T content = Make.Add<T>(typeof(T).Name);
		Make.Buttons(content, buttons);
		return content;
	}

	static GameObject Content<T>(params string[] buttons) where T : PopupContent
	{
		return Make.Prefab(New<T>(buttons));
	}

	static GameObject Helper<T>(GameController gameController, params string[] buttons) where T : GameHelperContent
	{
		T content = New<T>(buttons);
		Make.Buttons(content, "purchaseButton=Purchase", "skipButton=Skip");
		content.gameController = gameController;
		content.percentShowcase = Make.Add<TargetPercentShowcase>("Percent Showcase", content);
		content.percentShowcase.ribbon = Make.Sprite("Ribbon", content.percentShowcase).transform;
		// the target and glow bars are meshes the showcase builds
		content.percentShowcase.targetBar = Make.Add<MeshFilter>("Target Bar", content.percentShowcase).gameObject;
		content.percentShowcase.glowBar = Make.Add<MeshFilter>("Glow Bar", content.percentShowcase).gameObject;
		content.percentShowcase.glowBar.AddComponent<MeshRenderer>();
		return Make.Prefab(content);
	}

	static GameObject EnergyBuyBig()
	{
		EnergyBuyBigPopupContent content = New<EnergyBuyBigPopupContent>("refillButton=EnergyPurchase", "refillOffButton=EnergyPurchaseOff",
			"friendButton=RequestEnergy", "friendOffButton=RequestEnergyOff", "watchButton=Watch", "watchOffButton=WatchOff", "infiniteButton=InfiniteEnergy");
		// the infinite energy offer's row, shown only while such an offer runs
		content.infiniteEnergyContainer = Make.Obj("Infinite Energy", content).transform;
		content.infiniteLabel = Make.Add<TMPro.TextMeshPro>("infiniteLabel", content.infiniteEnergyContainer);
		content.infiniteButton.transform.SetParent(content.infiniteEnergyContainer, false);
		return EnergyBuy(content);
	}

	static GameObject EnergyBuy(EnergyBuyBasePopupContent content)
	{
		content.energyIcon = Make.Sprite("Energy Icon", content).gameObject;
		content.purchaseAnimPrefab = Make.Prefab(Make.Sprite("Energy Purchase Anim"));
		Make.Animator(content, new[] { Make.Clip("EnergyPurchased", 1f, (0.5f, "UpdateEnergyCountLabel")), Make.Clip("EnergyCountChanged", 0.5f, (0.25f, "UpdateEnergyCountLabel")) });
		return Make.Prefab(content);
	}

	// The Cancel button is hidden: the content shows it for a recommended update only.
	static GameObject AppUpdate()
	{
		AppUpdatePopupContent content = New<AppUpdatePopupContent>("updateButton=Update", "cancelButton=Cancel");
		content.cancelButton.gameObject.SetActive(false);
		return Make.Prefab(content);
	}

	static GameObject ItemBuyInfo()
	{
		ItemBuyInfoPopupContent content = New<ItemBuyInfoPopupContent>("continueButton=Continue");
		return BuyIcon(content, "icon");
	}

	// The content's item icon, whose badge is a sprite.
	static GameObject BuyIcon(PopupContent content, string field)
	{
		ItemBuyPopupIcon icon = Make.Add<ItemBuyPopupIcon>(field, content);
		icon.badge = Make.Sprite("badge", icon).gameObject;
		Make.Set(content, field, icon);
		return Make.Prefab(content);
	}

	static GameObject LevelStart()
	{
		LevelStartPopupContent content = New<LevelStartPopupContent>("btnPlay=Play");
		Make.Children(content, "stars", 3);
		foreach (GameObject star in content.stars)
			star.SetActive(false);
		Make.Children(content, "starContainers", 3);
		content.reqItemPrefab = Make.Prefab(Make.Add<LevelStartReqItem>("Req Item"));
		content.reqTextPrefab = Make.Prefab(Make.Add<TMPro.TextMeshPro>("Req Text"));
		content.boosterBtnPrefab = Make.Prefab(Make.Button<PreBoosterButton>("PreBooster", null));
		return Make.Prefab(content);
	}

	static GameObject LevelComplete()
	{
		LevelCompletePopupContent content = New<LevelCompletePopupContent>("btnRestart=Restart", "btnNext=Next");
		Make.Children(content, "stars", 3);
		Make.Children(content, "starBgs", 3);
		Make.Children(content, "starParticles", 3);
		Make.Children(content, "soundStars", 3);
		content.coinRewardIcon = Make.Sprite("Coin Icon", content).transform;
		content.coinRewardIconClone = Make.Sprite("Coin Icon Clone", content).transform;
		content.energyRewardIcon = Make.Sprite("Energy Icon", content).transform;
		content.energyRewardIconClone = Make.Sprite("Energy Icon Clone", content).transform;
		return Make.Prefab(content);
	}

	static GameObject Roadblock()
	{
		RoadblockContent content = New<RoadblockContent>("purchaseButton=Purchase", "purchaseOffButton=PurchaseOff", "purchaseUnlockedButton=Unlock",
			"friendsAskButton=AskFriends", "friendsAskOffButton=AskFriendsOff", "friendsUnlockedButton=Unlocked");
		content.purchaseOffButton.gameObject.SetActive(false);
		Make.Children(content, "avatars", 3);
		content.starIcon = Make.Sprite("Star Icon", content).transform;
		return Make.Prefab(content);
	}

	static GameObject Settings()
	{
		SettingsPopupContent content = New<SettingsPopupContent>("buttonSound=Sound", "buttonMusic=Music", "buttonQuality=Quality",
			"buttonBatterySaveMode=BatterySave", "buttonLangugage=Language", "buttonAchievements=Achievements", "buttonRestore=Restore",
			"buttonInfo=Info", "buttonContact=Contact", "buttonNotification=Notifications", "buttonAbout=About", "buttonFacebook=Facebook", "buttonBack=Back");
		// the main page and the info page (Back returns), each button in the container the code hides or moves
		content.mainSettigns = Make.Obj("Main Settings", content);
		content.infoSettings = Make.Obj("Info Settings", content);
		foreach (string pair in new[] { "sound=buttonSound", "music=buttonMusic", "quality=buttonQuality", "batterySave=buttonBatterySaveMode",
			"language=buttonLangugage", "achievement=buttonAchievements", "restore=buttonRestore", "info=buttonInfo",
			"contact=buttonContact", "notification=buttonNotification", "about=buttonAbout" })
		{
			string[] names = pair.Split('=');
			bool info = names[0] == "contact" || names[0] == "notification" || names[0] == "about";
			Transform container = Make.Obj(names[0] + "ButtonContainer", (info ? content.infoSettings : content.mainSettigns).transform).transform;
			Make.Set(content, names[0] + "ButtonContainer", container);
			((Component)typeof(SettingsPopupContent).GetField(names[1]).GetValue(content)).transform.SetParent(container, false);
		}
		content.buttonBack.transform.SetParent(content.infoSettings.transform, false);
		content.buttonQuality.items = new List<string> { "Low", "Medium", "High" };
		content.buttonLangugage.items = new List<string> { "en", "ar" };
		return Make.Prefab(content);
	}
}
