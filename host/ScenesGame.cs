// The "Game" scene: the orthographic camera (HUD) and the perspective camera (the shape), EasyTouch
// through both, GameController first (its Start runs before the controllers that copy its lists),
// the controllers it finds, the game board with its buttons, the HUD prefabs, popups, assets, sounds.
using System;
using System.Collections.Generic;
using UnityEngine;

static class ScenesGame
{
	const float BoardY = -5.75f;

	public static void Build()
	{
		Camera main = Make.MainCamera();
		main.gameObject.AddComponent<CameraFade>();
		Camera perspective = Make.Add<Camera>("Perspective Camera");
		perspective.tag = "PerspectiveCamera";
		perspective.fieldOfView = 60f;
		perspective.transform.position = new Vector3(0f, 0f, -11f);
		EasyTouch easyTouch = Make.Add<EasyTouch>("EasyTouch");
		easyTouch.touchCameras.Add(new ECamera { camera = main });
		easyTouch.touchCameras.Add(new ECamera { camera = perspective });

		GameController game = Make.Add<GameController>("GameController");
		game.controllerContainer = Make.Obj("Controllers").transform;
		game.fxContainer = Make.Obj("Fx").transform;
		game.hudContainer = Make.Obj("HUD").transform;
		game.bambooBarPrefab = Make.Prefab(Make.Add<BambooBar>("Bamboo Bar"));
		game.bossBarPrefab = Make.Prefab(Make.Add<SliceBar>("Boss Bar"));
		game.bossStagePrefab = Make.Prefab(Make.Obj("Boss Stage").transform);
		game.bambooSlashCounterPrefab = Make.Prefab(Make.Add<SlashCounter>("Slash Counter"));
		game.bossSlashCounterPrefab = Make.Prefab(Make.Add<SlashCounter>("Boss Slash Counter"));

		Transform controllers = game.controllerContainer;
		GameSoundManager sound = (GameSoundManager)Sounds.Build(controllers, true);
		AssetManager assets = Assets.Build(controllers, sound);
		PowerUpController powerUps = Make.Add<PowerUpController>("PowerUpController", controllers);
		powerUps.gameController = game;
		powerUps.powerSlashInfoPrefab = Make.Prefab(Make.Add<PowerSlashInfo>("Power Slash Info"));
		GameBoard board = Board(game);
		BoosterController boosters = Make.Add<BoosterController>("BoosterController", controllers);
		boosters.gameController = game;
		boosters.powerUpController = powerUps;
		boosters.gameBoard = board;
		board.boosterCtrl = boosters;
		BonusController bonuses = Make.Add<BonusController>("BonusController", controllers);
		bonuses.gameController = game;
		bonuses.powerUpController = powerUps;
		bonuses.assetManager = assets;
		TutorialManager tutorials = Make.Add<TutorialManager>("TutorialManager", controllers);
		tutorials.handPrefab = Assets.Hand();
		tutorials.maskPrefab = Make.Prefab(Make.Add<TutorialMask>("Tutorial Mask"));
		bonuses.tutorialManager = tutorials;
		SlashLineController slashLines = Make.Add<SlashLineController>("SlashLineController", controllers);
		slashLines.warningLinePrefab = Make.Prefab(Make.Sprite("Warning Line"));
		game.slashTrail = Make.Add<SlashTrail>("Slash Trail", game.fxContainer);
		game.slashParticles = Make.Add<ParticleSystem>("Slash Particles", game.fxContainer);
		Combo combo = Make.Add<Combo>("Combo", game.hudContainer);
		// the label shows its count as it appears or changes
		Make.Animator(combo, new[] { Make.Clip("Appear", 0.5f, (0.1f, "OnChangeCountNumber")), Make.Clip("Change Count", 0.3f, (0.15f, "OnChangeCountNumber")),
			Make.Clip("Disappear", 0.3f), Make.Clip("Reset", 0f) });
		StarBar starBar = Make.Add<StarBar>("Star Bar", game.hudContainer);
		Make.Children(starBar, "stars", 3);
		// An event level's background: a mesh that shows the level_bg texture of the event's asset bundle.
		Resources.RegisterPrefab("Bg/Game_Bg_Event", Make.Add<MeshRenderer>("Game_Bg_Event").gameObject);
		Popups.Build(null, game);
		Make.Done();
	}

	// The board at the bottom of the screen: Pause, the energy button and five booster buttons ([4]
	// the special one); the board lines them up across the screen.
	static GameBoard Board(GameController game)
	{
		GameBoard board = Make.Add<GameBoard>("GameBoard", game.hudContainer);
		board.boardBg = Make.Sprite("Board Bg", board);
		Make.Buttons(board, "pauseButton=Pause", "energyButton=Energy");
		board.pauseButton.transform.localPosition = new Vector3(0f, BoardY, 0f);
		board.energyButton.transform.localPosition = new Vector3(0f, BoardY, 0f);
		board.boardBg.transform.localPosition = new Vector3(0f, BoardY, 0f);
		game.energyButton = board.energyButton;
		// the badge shows the new count during its clip (and a lost energy flies off)
		Make.Animator(board.energyButton, new[] { Make.Clip("Win", 0.5f, (0.25f, "OnEnergyCountChanged")), Make.Clip("Lose", 0.5f, (0.25f, "OnEnergyLostAndCountChanged")) });
		board.energyButton.energyBarPrefab = Make.Prefab(Make.CircleMesh("Energy Bar"));
		board.energyButton.energyLoseCountPrefab = Make.Prefab(Make.Sprite("Energy Lose Count"));
		board.boosterButtons = new List<BoosterButton>();
		for (int i = 1; i <= 5; i++)
		{
			BoosterButton button = Make.Button<BoosterButton>("Booster " + i, board);
			button.transform.localPosition = new Vector3(0f, BoardY, 0f);
			button.gameBoard = board;
			button.useSpecificalMethod = true;
			button.downMethodName = "OnBoosterButtonDown";
			button.upMethodName = "OnBoosterButtonUp";
			button.icon = Make.Sprite("Icon", button).transform;
			button.progress = Make.CircleMesh("Progress", button);
			button.unlockAnimPrefab = Make.Prefab(Make.Sprite("Booster Unlock Anim"));
			foreach (BoosterType type in Enum.GetValues(typeof(BoosterType)))
				button.sprites.Add(new miraTo.BoosterButtonSprite { boosterType = type, activeSprite = new Sprite { name = type + " On" }, passiveSprite = new Sprite { name = type + " Off" } });
			board.boosterButtons.Add(button);
		}
		BoosterConfirmPopup confirm = Make.Add<BoosterConfirmPopup>("Booster Confirm");
		Make.Buttons(confirm, "buttonOk=Ok", "buttonCancel=Cancel");
		confirm.bg = Make.Sprite("Bg", confirm).gameObject;
		board.confirmPopupPrefab = Make.Prefab(confirm);
		return board;
	}
}
