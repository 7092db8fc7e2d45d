using System.Collections.Generic;

/// <summary>
/// What happened in one level (one visit of the game scene): slices, collisions, objects cut,
/// bonuses, boosters, boss attacks, save-me offers and times. levelTime and the save-me offers count
/// the current try (they start again when the game is reset); the rest counts the whole visit.
/// SendStatistics sends the counts gathered since the last send as analytics design events.
/// </summary>
public class LevelStats
{
	private string levelSetName;
	private LevelMode levelMode;
	private int level;

	public int levelFailByCollideCount;
	public int gameOverCount;
	public int remaingSlashCount;
	public int totalLevelCoinRewards;
	public int maxCombo;
	public int saveMeAppearCountBeforeLevelFailOrComplete;
	public float levelCompleteTime;
	public float levelTime;
	public BonusType activeBonusWhenLevelComplete = BonusType.None;
	public BoosterType activeBoosterWhenLevelComplete = BoosterType.None;

	private int sliceCount;
	private float slicedPercentage;
	private int boosterUseCountInTry;
	private Dictionary<string, int> counts = new Dictionary<string, int>();

	public int boosterUseCount { get { return boosterUseCountInTry; } }

	public LevelStats(string levelSetName, LevelMode levelMode, int level)
	{
		this.levelSetName = levelSetName;
		this.levelMode = levelMode;
		this.level = level;
		EventManager.OnGameReset += OnGameReset;
	}

	public void Update(float deltaTime)
	{
		levelTime += deltaTime;
		levelCompleteTime += deltaTime;
	}

	public void ShapeSliced(int slices, float slicePercentage, float shapePercent)
	{
		sliceCount += slices;
		slicedPercentage += slicePercentage;
	}

	public void CollidedWithObject(string objectName, int count)
	{
		Count("Collided:" + objectName, count);
	}

	public void ObjectSliced(string objectName, int count)
	{
		Count("Sliced:" + objectName, count);
	}

	public void BonusThrowed(BonusType type)
	{
		Count("BonusThrowed:" + type, 1);
	}

	public void BonusUsed(BonusType type)
	{
		Count("BonusUsed:" + type, 1);
	}

	public void BonusMissed(BonusType type)
	{
		Count("BonusMissed:" + type, 1);
	}

	public void BoosterUsed(BoosterType type)
	{
		boosterUseCountInTry++;
		Count("BoosterUsed:" + type, 1);
	}

	public void BossAttacked(BossType type)
	{
		Count("BossAttacked:" + type, 1);
	}

	public void SaveMePopupOpened()
	{
		saveMeAppearCountBeforeLevelFailOrComplete++;
		Count("SaveMe:Appear", 1);
	}

	/// <summary>
	/// Sends what was counted since the last send, then starts counting again.
	/// </summary>
	public void SendStatistics()
	{
		string levelTag = Level.GetLevelSetId(levelSetName, levelMode) + ":Level_" + level.ToString("D4");
		if (sliceCount > 0)
		{
			AnalyticsManager.LogEvent("Stats:Slices:" + levelTag, sliceCount);
			AnalyticsManager.LogEvent("Stats:SlicedPercentage:" + levelTag, slicedPercentage);
		}
		foreach (KeyValuePair<string, int> item in counts)
		{
			AnalyticsManager.LogEvent("Stats:" + item.Key + ":" + levelTag, item.Value);
		}
		counts.Clear();
		sliceCount = 0;
		slicedPercentage = 0f;
	}

	private void Count(string key, int count)
	{
		int value;
		counts.TryGetValue(key, out value);
		counts[key] = value + count;
	}

	private void OnGameReset()
	{
		levelTime = 0f;
		boosterUseCountInTry = 0;
		saveMeAppearCountBeforeLevelFailOrComplete = 0;
	}
}
