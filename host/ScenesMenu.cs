// The "Menu" scene: MenuController with the main menu, the map menu (the main map with a point per
// level and the roadblocks) and the dashboard; the popups, the assets, sounds, music and news.
using System.Collections.Generic;
using UnityEngine;

static class ScenesMenu
{
	public static void Build()
	{
		Camera camera = Make.MainCamera();
		camera.gameObject.AddComponent<CC_GradientRamp>();
		Make.Add<EasyTouch>("EasyTouch");
		AssetManager assets = Assets.Build(null, null);
		Popups.Build(null, null);
		Sounds.Build(null, false);
		Make.Add<NewsManager>("NewsManager");

		MenuController menu = Make.Add<MenuController>("MenuController");
		WaitIndicator wait = Make.Add<WaitIndicator>("Wait Indicator");
		wait.background = Make.Sprite("Background", wait).transform;
		menu.waitIndicatorPrefab = Make.Prefab(wait);
		menu.dashboard = Dashboard(menu);
		menu.mainMenu = MainMenu(menu);
		menu.mapMenu = MapMenu(menu, assets);
		Make.Done();
	}

	static MainMenu MainMenu(MenuController menu)
	{
		MainMenu main = Make.Add<MainMenu>("MainMenu", menu);
		Make.Buttons(main, "btnPlay=Play", "btnFacebook=Facebook", "btnSettings=Settings", "btnGooglePlay=GooglePlay");
		main.bigRock = Make.Sprite("Big Rock", main).transform;
		return main;
	}

	static MapMenu MapMenu(MenuController menu, AssetManager assets)
	{
		MapMenu mapMenu = Make.Add<MapMenu>("MapMenu", menu);
		mapMenu.menuController = menu;
		mapMenu.assetManager = assets;
		mapMenu.dashboard = menu.dashboard;
		Make.Buttons(mapMenu, "btnSettings=Settings", "btnInvite=FriendInvite", "btnSpecialOffer=StoreOfferPack");
		Make.Button<StandardButton>("Home", mapMenu);
		mapMenu.mainMap = Map(mapMenu);

		EventMap eventMap = Make.Add<EventMap>("Event Map");
		Make.Set(eventMap, "mapPointPrefab", Point(null, 0));
		GameObject chest = Make.Prefab(Make.Button<MapChest>("Chest", null));
		Make.Set(eventMap, "mapChestPrefab", chest);
		eventMap.timedChestPrefab = mapMenu.mainMap.timedChestPrefab = chest;
		mapMenu.eventMapPrefab = Make.Prefab(eventMap);

		LevelModeButtonController modes = Make.Add<LevelModeButtonController>("Level Mode Buttons", mapMenu);
		LevelModeButton modeButton = Make.Add<LevelModeButton>("Level Mode Button");
		Make.Buttons(modeButton, "button=LevelMode");
		modeButton.lockIcon = Make.Sprite("lockIcon", modeButton).gameObject;
		modes.levelModeButtonPrefab = Make.Prefab(modeButton);
		mapMenu.levelModeButtonCtrl = modes;

		MapPlayerInfo playerInfo = Make.Add<MapPlayerInfo>("Player Info", mapMenu);
		Make.Buttons(playerInfo, "avatarButton=Avatar");
		playerInfo.avatarButton.useSpecificalMethod = true;
		playerInfo.avatarButton.upMethodName = "OnAvatarButtonUp";
		mapMenu.playerInfo = playerInfo;
		return mapMenu;
	}

	// The main map: three pieces, a point per level of the level data going up, the roadblocks after their levels.
	static Map Map(MapMenu mapMenu)
	{
		Map map = Make.Add<Map>("Map", mapMenu);
		for (int i = 1; i <= 3; i++)
			map.mapPieceItems.Add(new MapPieceItem(Make.Prefab(Make.Sprite("Map Piece")), "Map_" + i));
		map.pointContainer = Make.Obj("Points", map).transform;
		for (int level = 1; level <= miraTo.Config.totalLevel; level++)
			Point(map.pointContainer, level);
		foreach (KeyValuePair<string, int> roadblock in global::Roadblock.unlockLevels)
		{
			MapRoadblock block = Make.Button<MapRoadblock>(roadblock.Key, map);
			block.roadblockId = roadblock.Key;
			block.levelStarContainer = Make.Obj("Stars", block).transform;
			block.levelStarIcon = Make.Sprite("Star Icon", block.levelStarContainer).transform;
			block.levelStarLabel = Make.Add<TMPro.TextMeshPro>("levelStarLabel", block.levelStarContainer);
			block.transform.localPosition = new Vector3(0f, PointY(roadblock.Value) + 0.8f, 0f);
		}
		// A chest after each level of the level data's <levelReward>s (LevelRewardN stands after level N).
		foreach (int level in new[] { 5, 10 })
		{
			MapChest chest = Make.Button<MapChest>("Chest", map.pointContainer);
			chest.Init(map, "LevelReward" + level, level);
			chest.transform.localPosition = new Vector3(level % 2 == 0 ? 1.8f : -0.2f, PointY(level), 0f);
		}
		return map;
	}

	// A level point named "Level N" (a prefab when it has no parent).
	static GameObject Point(Transform container, int level)
	{
		MapPoint point = Make.Button<MapPoint>("Level " + level, container);
		Make.Set(point, "_level", level);
		Make.Children(point, "stars", 3);
		foreach (GameObject star in point.stars)
			star.SetActive(false);
		point.bossHeadRenderer.gameObject.SetActive(false);
		point.transform.localPosition = new Vector3(level % 2 == 0 ? 1f : -1f, PointY(level), 0f);
		return container == null ? Make.Prefab(point) : point.gameObject;
	}

	static float PointY(int level)
	{
		return -3f + (level - 1) * 1.6f;
	}

	static Dashboard Dashboard(MenuController menu)
	{
		Dashboard dashboard = Make.Add<Dashboard>("Dashboard", menu);
		dashboard.board = Make.Obj("Board", dashboard);
		dashboard.energyCell = Cell(dashboard, "Energy");
		dashboard.softCoinCell = Cell(dashboard, "Soft Coin");
		dashboard.hardCoinCell = Cell(dashboard, "Hard Coin");
		Make.Buttons(dashboard, "storeButton=Store");
		dashboard.storeButton.transform.SetParent(dashboard.board.transform, false);
		dashboard.storeButton.useSpecificalMethod = true;
		dashboard.storeButton.upMethodName = "OnButtonPressed";
		dashboard.energyTimer = Make.Add<DashboardTimer>("energyTimer", dashboard);
		dashboard.energyTimer.flexLabel = Make.Add<FlexableLabel>("flexLabel", dashboard.energyTimer);
		dashboard.energyTimer.board = dashboard.energyTimer.flexLabel.gameObject;
		return dashboard;
	}

	static DashboardCell Cell(Dashboard dashboard, string name)
	{
		DashboardCell cell = Make.Add<DashboardCell>(name, dashboard.board.transform);
		cell.cellName = name;
		Make.Buttons(cell, "button=Plus");
		return cell;
	}
}
