/// <summary>
/// Game-wide enumerations for bonuses, boosters, bosses, coins, object states, game and level
/// modes, hulls, badges, rotation, obstacles, popups, colliders, slashes and stars.
/// </summary>
public enum BonusType : int {
	None,
	Bomb,
	Buddha,
	Shield,
	Ice,
	Bamboo,
}

public enum BoosterType : int {
	None,
	Bomb,
	PowerSlash,
	Shield,
	Thunderbolt,
	DragonBreath,
	ExtraSlash,
	ExtraBamboo
}

/// <summary>
/// Level XML stores BossType as its integer value, so the order of members must stay fixed.
/// </summary>
public enum BossType : int {
	None,
	Smoke,
	Time,
	Iron,
	General,
}

public enum CoinType: int {
	Soft,
	Hard
}

public enum DecalStatus : int {
	Normal,
	Kicked,
}

public enum DecorativeObjectStatus: int {
	Normal,
	Kicked
}

public enum GameMode : int {
	Standard,
	Boss
}

public enum GameStatus : int {
	Initializing,
	Starting,
	Playing,
	LevelCompleted,
	GameOver,
}

public enum HullType {
	FastHull,
	LegacyHull,
}

public enum IconBadgeType {
	None,
	ItemCount,
	CoinCount,
	Ok,
	Failed,
}

/// <summary>
/// Casual is 0 and Ninja is 1, matching the two slots of hps in LevelBossData.
/// </summary>
public enum LevelMode {
	Casual,
	Ninja
}

public enum MoveableRotateType {
	DoNotRotate,
	CW,
	CCW,
	ByPath,
	PinponOnPath,
	ReversePinponOnPath
}

/// <summary>
/// Obstacle XML stores these as integers, so reordering changes how saved levels load.
/// </summary>
public enum ObstacleType {
	None,
	Iron,
	FlatIron,
	Wood,
}

public enum PlantAnimFace : int {
	Top,
	Left,
	Right,
}

public enum PopupContentStatus {
	WillEnterScreen,
	Visible,
	WillExitScreen,
	Invisible
}

public enum PopupType : int {
	Small,
	Medium,
	Big,
	Transparent,
	FullScreen
}

public enum ShapeColliderType {
	None,
	BoxCollider,
	MeshCollider
}

public enum SlashType {
	Normal,
	PowerSlash,
	BossMid,
	BossHi,
}

public enum StarAngleType : int {
	Random,
	Range,
	Particular
}

public enum StarStatus : int {
	Normal,
	Freezed,
	Kicked,
	Changing
}

public enum StarType : int {
	None = 0,		// use 'None' to check if data is available

	Standard = 1,
	Fast,	
	Big,
	Ghost,
	Doom,
	Comet,
	Mother,
	Bamboo,
	Saw,
	Dragon,

	/// <summary>
	/// Child star types start at 100, apart from the main types that count up from 1.
	/// </summary>
	MotherChild = 100,
	CometChild = 101,
	DoomChild = 102,
	DragonChild = 103,
}
