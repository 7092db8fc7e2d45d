// The AssetManager of the Menu and Game scenes: the named prefabs, sprites and materials the code
// asks it for, and the star, obstacle, bonus and boss prefabs by type, each carrying the
// component the code takes from its copies.
using System;
using System.Collections.Generic;
using UnityEngine;

static class Assets
{
	// The Game scene passes its GameSoundManager for the bosses' animators (the bosses are only made there).
	public static AssetManager Build(Component parent, GameSoundManager gameSound)
	{
		AssetManager assets = Make.Add<AssetManager>("AssetManager", parent);
		List<AssetManager.GameObjectAsset> objects = new List<AssetManager.GameObjectAsset>();
		void Add(string name, GameObject prefab) { objects.Add(new AssetManager.GameObjectAsset { name = name, obj = prefab }); }
		void Plain(params string[] names) { foreach (string name in names) Add(name, Make.Prefab(Make.Obj(name).transform)); }

		// Menu
		TutorialMapNinjaMode ninjaTutorial = Make.Add<TutorialMapNinjaMode>("Tutorial Ninja Mode");
		ninjaTutorial.handPrefab = Make.Prefab(Make.Add<TutorialHand>("Tutorial Hand"));
		ninjaTutorial.handPrefab.AddComponent<Animator>();
		ninjaTutorial.maskPrefab = Make.Prefab(Make.Add<TutorialMask>("Tutorial Mask"));
		Add("Tutorial Ninja Mode", Make.Prefab(ninjaTutorial));
		CollectedEnergyUse energyUse = Make.Add<CollectedEnergyUse>("Collected Energy Use");
		energyUse.energyIconPrefab = Make.Prefab(Make.Sprite("Energy Icon"));
		Add("Collected Energy Use", Make.Prefab(energyUse));
		foreach (string name in new[] { "Map Point Unlock", "Map Point Current", "Level Mode Unlock Anim" })
			Add(name, Make.Prefab(Make.Sprite(name)));

		// Game
		Add("Electric Pod", Make.Prefab(Make.Add<ElectricPod>("Electric Pod")));
		Add("Flamethrower", Make.Prefab(Make.Add<Flamethrower>("Flamethrower")));
		WindBlade windBlade = Make.Add<WindBlade>("Wind Blade");
		windBlade.bladePrefab = Make.Prefab(Make.Sprite("Blade"));
		Add("Wind Blade", Make.Prefab(windBlade));
		Add("Iron Edge", Make.Prefab(Make.Add<IronEdge>("Iron Edge")));
		Add("Star Explosion", Make.Prefab(Make.Add<StarExplosionHelper>("Star Explosion")));
		Add("Doom Star Explosion", Make.Prefab(Make.Add<StarExplosionHelper>("Doom Star Explosion")));
		Add("Ice Block", Make.Prefab(Make.Add<PowerUpIceBlock>("Ice Block")));
		Clouds clouds = Make.Add<Clouds>("Clouds");
		clouds.clouds = new List<Cloud> { Make.Sprite("Cloud 1", clouds).gameObject.AddComponent<Cloud>(), Make.Sprite("Cloud 2", clouds).gameObject.AddComponent<Cloud>() };
		foreach (Cloud cloud in clouds.clouds)
			cloud.enabled = false; // a cloud moves once Move enables it
		Add("Clouds", Make.Prefab(clouds));
		Add("Dragon Breath Wind", Make.Prefab(Make.Add<DragonBreathWind>("Dragon Breath Wind")));
		Add("Level Complete Anim", Make.Prefab(Make.Add<LevelCompleteAnimation>("Level Complete Anim")));
		Add("Level Refresh Anim", Make.Prefab(Make.Sprite("Level Refresh Anim")));
		Add("Bonus Reminder Hand", Make.Prefab(Make.Add<Animator>("Bonus Reminder Hand")));
		Plain("Bamboo Bonus Anim", "Thunderbolt Anim", "Shield Use Animation", "Obstalce Electricity", "Shape Regeneration Fx",
			"Iron Hit Anim", "Star Hit Anim", "Bonus Select Animation");
		Make.Set(assets, "gameObjects", objects);

		List<AssetManager.SpriteAsset> sprites = new List<AssetManager.SpriteAsset>();
		List<string> spriteNames = new List<string> { "Hard Coin Item Icon", "Soft Coin Item Icon" };
		foreach (BossType type in Enum.GetValues(typeof(BossType)))
			spriteNames.Add("Boss Avatar - " + type);
		for (int count = 0; count <= 3; count++)
			spriteNames.AddRange(new[] { "Master Success " + count, "Ninja Success " + count });
		foreach (string name in spriteNames)
			sprites.Add(new AssetManager.SpriteAsset { name = name, obj = new Sprite { name = name } });
		Make.Set(assets, "sprites", sprites);

		List<AssetManager.MaterialAsset> materials = new List<AssetManager.MaterialAsset>();
		foreach (string name in new[] { "Shape_Bamboo", "Shape_Bamboo_Inside", "Shape_Bamboo_Menu" })
			materials.Add(new AssetManager.MaterialAsset { name = name, obj = new Material { name = name } });
		Make.Set(assets, "materials", materials);

		List<AssetManager.StarAsset> stars = new List<AssetManager.StarAsset>();
		foreach (StarType type in Enum.GetValues(typeof(StarType)))
		{
			if (type == StarType.None)
				continue;
			Star star = type == StarType.Bamboo ? Make.Add<BambooStar>("Star " + type) : type == StarType.Comet ? Make.Add<Comet>("Star " + type) : Make.Add<PlainStar>("Star " + type);
			if (star is PlainStar plain)
				plain.starType = type;
			star.gameObject.AddComponent<Animation>();
			Make.Set(star, "_parts", new[] { Make.Sprite("Model", star).gameObject });
			stars.Add(new AssetManager.StarAsset { type = type, obj = Make.Prefab(star) });
		}
		Make.Set(assets, "stars", stars);

		List<AssetManager.ObstacleAsset> obstacles = new List<AssetManager.ObstacleAsset>();
		foreach (ObstacleType type in Enum.GetValues(typeof(ObstacleType)))
		{
			Obstacle obstacle = Make.Add<Obstacle>("Obstacle " + type);
			Make.Set(obstacle, "_type", type);
			obstacles.Add(new AssetManager.ObstacleAsset { type = type, obj = Make.Prefab(obstacle) });
		}
		Make.Set(assets, "obstacles", obstacles);

		List<AssetManager.BonusAsset> bonuses = new List<AssetManager.BonusAsset>();
		foreach (BonusType type in Enum.GetValues(typeof(BonusType)))
		{
			Bonus bonus = Make.Add<Bonus>("Bonus " + type);
			bonus.type = type;
			bonus.gameObject.AddComponent<Rigidbody>();
			bonus.gameObject.AddComponent<BoxCollider>();
			bonus.model = Make.Sprite("Model", bonus).transform;
			bonuses.Add(new AssetManager.BonusAsset { type = type, obj = Make.Prefab(bonus) });
		}
		Make.Set(assets, "bonuses", bonuses);

		List<AssetManager.BossAsset> bosses = new List<AssetManager.BossAsset>();
		foreach (BossType type in gameSound != null ? Enum.GetValues(typeof(BossType)) : new BossType[0])
		{
			Boss boss = type == BossType.Time ? Make.Add<BossTime>("Boss " + type) : type == BossType.Smoke ? Make.Add<BossSmoke>("Boss " + type) : Make.Add<Boss>("Boss " + type);
			boss.gameObject.AddComponent<Animator>();
			BossAnimator animator = boss.gameObject.AddComponent<BossAnimator>();
			animator.soundManager = gameSound;
			// a head and an attack face per boss state (0-3), one body, hit face and sound each
			animator.heads = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
			animator.attacks = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
			animator.body = new[] { new Sprite() };
			animator.hits = new[] { new Sprite() };
			animator.soundHits = new[] { new AudioClip() };
			animator.soundDefeats = new[] { new AudioClip() };
			if (boss is BossTime)
				boss.gameObject.AddComponent<GameSoundPlayer>();
			if (boss is BossSmoke smoke)
			{
				BossSmokeAttack attack = Make.Add<BossSmokeAttack>("Smoke Attack");
				attack.gameObject.AddComponent<ParticleSystem>();
				attack.gameObject.AddComponent<ParticleDestroyer>();
				BossSmokeBomb bomb = Make.Add<BossSmokeBomb>("Smoke Bomb");
				bomb.gameObject.AddComponent<GameSoundPlayer>();
				bomb.gameObject.AddComponent<ParticleSystem>();
				bomb.gameObject.AddComponent<ParticleDestroyer>();
				attack.smokePrefab = Make.Prefab(bomb);
				smoke.smokeAttackPrefab = Make.Prefab(attack);
			}
			bosses.Add(new AssetManager.BossAsset { type = type, obj = Make.Prefab(boss) });
		}
		Make.Set(assets, "bosses", bosses);
		return assets;
	}
}
