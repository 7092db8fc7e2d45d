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
		ninjaTutorial.handPrefab = Hand();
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
			// a star changed from another comes in with this clip, a normal star again at its end
			AnimationClip changeOut = Make.Clip("Change Out", 1f, (1f, "OnChangeOutAnimDidFinish"));
			star.gameObject.AddComponent<Animation>().AddClip(changeOut, changeOut.name);
			Make.Set(star, "changeOutAnim", changeOut);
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
			// heavy enough that the throw's impulse (300-350 up) lifts it about 2 units: it rises and falls on screen
			bonus.gameObject.AddComponent<Rigidbody>().mass = 50f;
			bonus.gameObject.AddComponent<BoxCollider>();
			bonus.model = Make.Sprite("Model", bonus).transform;
			bonuses.Add(new AssetManager.BonusAsset { type = type, obj = Make.Prefab(bonus) });
		}
		Make.Set(assets, "bonuses", bonuses);

		List<AssetManager.BossAsset> bosses = new List<AssetManager.BossAsset>();
		Sprite[] Named(string name, int count) { Sprite[] named = new Sprite[count]; for (int i = 0; i < count; i++) named[i] = new Sprite { name = name + " " + i }; return named; }
		AnimationClip Hit(string name) { return Make.Clip(name, 1f, (0f, "OnHitAnimationStart"), (0.1f, "OnChangeHitSprite"), (0.7f, "OnBackHeadSprite"), (1f, "OnHitAnimationDidFinish")); }
		AnimationClip Idle(string name, float length) { return Make.Clip(name, length, (length, "OnIdleAnimationDidFinish")); }
		foreach (BossType type in gameSound != null ? Enum.GetValues(typeof(BossType)) : new BossType[0])
		{
			Boss boss = type == BossType.Time ? Make.Add<BossTime>("Boss " + type) : type == BossType.Smoke ? Make.Add<BossSmoke>("Boss " + type) : Make.Add<Boss>("Boss " + type);
			// the base layer (hits, attacks) and the idle layer (the eyes), each stopped by its reset
			Make.Animator(boss, new[] { Hit("Hit 1"), Hit("Hit 2"), Hit("Hit Big 1"), Hit("Hit Big 2"), Make.Clip("Attack Start", 0.5f, (0.25f, "OnAttackFaceSprite")),
					Make.Clip("Attack End", 0.5f, (0.25f, "OnBackHeadSprite"), (0.5f, "OnAttackAnimDidFinish")),
					Make.Clip("Attack Once", 1.5f, (0.25f, "OnAttackFaceSprite"), (1.25f, "OnBackHeadSprite"), (1.5f, "OnAttackAnimDidFinish")), Make.Clip("Reset Base", 0f) },
				new[] { Idle("Look", 1f), Idle("Close", 0.3f), Make.Clip("Reset Idle", 0f) });
			BossAnimator animator = boss.gameObject.AddComponent<BossAnimator>();
			animator.soundManager = gameSound;
			// a head and an attack face per boss state (0-3), one body, hit face and sound each
			animator.heads = Named("Head", 4);
			animator.attacks = Named("Attack", 4);
			animator.body = Named("Body", 1);
			animator.hits = Named("Hit", 1);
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

	// A tutorial hand: its animator's states (the bools Touch Down, Touch Up, Tap and Point, the triggers End, Tap End
	// and Point End) send the hand's events; the receiver it may be given is left empty.
	public static GameObject Hand()
	{
		TutorialHand hand = Make.Add<TutorialHand>("Tutorial Hand");
		AnimationClip End(string name) { return Make.Clip(name, 0.3f, (0.3f, "OnHandAnimDidFinish")); }
		Make.Animator(hand, new[] { Make.Clip("Touch Down", 0.4f, (0.4f, "OnHandTouchDown")), Make.Clip("Touch Up", 0.4f, (0f, "OnHandTouchUp"), (0.4f, "OnHandAnimDidFinish")),
			Make.Clip("Tap", 1f), Make.Clip("Point", 1f), End("End"), End("Tap End"), End("Point End") });
		Make.Prefab(hand);
		UnityEngine.Object.DestroyImmediate(hand.receiverObject);
		hand.receiverObject = null;
		return hand.gameObject;
	}
}
