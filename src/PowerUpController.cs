using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixtefen;

/// <summary>
/// Carries out bonuses and boosters on the game: shields, bomb, Buddha slow motion, ice, bamboo,
/// Thunderbolt, power slash, dragon's breath and the extra slash / bamboo boosters, calling back
/// into the GameController. Timed effects (Buddha, power slash) run on game time.
/// </summary>
public class PowerUpController : MonoBehaviour
{
	public static float buddhaTimeFactor = 0.5f;

	[Header("Linked Objects")]
	public GameController gameController;
	public Transform iconContainer;
	public GameObject powerSlashInfoPrefab;

	[Header("Settings")]
	public float buddhaDuration = 6f;
	public float powerSlashDuration = 10f;
	public float powerUpShowDuration = 1f;

	private BonusType _activeBonus = BonusType.None;
	private BoosterType _activeBooster = BoosterType.None;
	private int _shieldCount;
	private bool isBuddhaActive;
	private float buddhaTime;
	private float powerSlashTime;
	private List<BaseObstacle> thunderboltTargets = new List<BaseObstacle>();

	public BonusType activeBonus { get { return _activeBonus; } }
	public BoosterType activeBooster { get { return _activeBooster; } }
	public int shieldCount { get { return _shieldCount; } }

	public void SetIconStartPosition(float x, float y)
	{
		iconContainer.localPosition = new Vector3(x, y, iconContainer.localPosition.z);
	}

	private void Update()
	{
		float delta = Time.deltaTime;
		if (isBuddhaActive)
		{
			// Buddha slows the game down: its time runs at the normal pace
			buddhaTime -= delta / buddhaTimeFactor;
			if (buddhaTime <= 0f)
			{
				EndBuddha();
				gameController.OnBuddhaPowerUpDidFinish();
			}
		}
		if (_activeBonus == BonusType.Ice && !AnyStarFrozen())
		{
			_activeBonus = BonusType.None;
		}
		if (_activeBooster == BoosterType.PowerSlash)
		{
			powerSlashTime -= delta;
			if (powerSlashTime <= 0f)
			{
				_activeBooster = BoosterType.None;
				gameController.OnPowerSlashPowerUpDidFinished();
			}
		}
	}

	#region Shield

	public bool AddShieldPowerUp(bool isBonus, bool withAnimation)
	{
		_shieldCount++;
		if (isBonus)
		{
			_activeBonus = BonusType.Shield;
		}
		EventManager.ShieldCountChanged(_shieldCount);
		return true;
	}

	public void UseShieldPowerUp()
	{
		if (_shieldCount == 0)
		{
			return;
		}
		_shieldCount--;
		GameObject anim = gameController.assetManager.GetGameObject("Shield Use Animation");
		if (anim != null)
		{
			Transform animTransform = (Instantiate(anim) as GameObject).transform;
			animTransform.parent = gameController.fxContainer;
			animTransform.localPosition = Vector3.zero;
		}
		if (_shieldCount == 0 && _activeBonus == BonusType.Shield)
		{
			_activeBonus = BonusType.None;
		}
		EventManager.ShieldCountChanged(_shieldCount);
	}

	#endregion

	#region Bonus Power Ups

	/// <summary>
	/// Explodes one explodable star; false when there is none.
	/// </summary>
	public bool UseBombPowerUp(bool isBonus)
	{
		List<Star> targets = GetStars(s => s.explodable);
		if (targets.Count == 0)
		{
			return false;
		}
		gameController.ExplodeStarByPowerUp(targets[Random.Range(0, targets.Count)], isBonus);
		return true;
	}

	public void UseBuddhaPowerUp()
	{
		_activeBonus = BonusType.Buddha;
		buddhaTime = buddhaDuration;
		if (isBuddhaActive)
		{
			return;
		}
		isBuddhaActive = true;
		gameController.OnBuddhaPowerUpStart();
	}

	/// <summary>
	/// Freezes every freezable star.
	/// </summary>
	public void UseIcePowerUp()
	{
		List<Star> targets = GetStars(s => s.freezable);
		if (targets.Count == 0)
		{
			return;
		}
		_activeBonus = BonusType.Ice;
		foreach (Star star in targets)
		{
			gameController.FreezeStarByPowerUp(star);
		}
	}

	/// <summary>
	/// Turns one star that can change into a bamboo star.
	/// </summary>
	public void UseBambooPowerUp()
	{
		List<Star> targets = GetStars(s => s.changableToBamboo && s.type != StarType.Bamboo);
		if (targets.Count == 0)
		{
			return;
		}
		gameController.ChageStarToBambooByPowerUp(targets[Random.Range(0, targets.Count)]);
	}

	#endregion

	#region Boosters

	/// <summary>
	/// Selects every iron object for the Thunderbolt; it strikes them on confirmation.
	/// </summary>
	public bool UseThunderboltPowerUp()
	{
		thunderboltTargets.Clear();
		foreach (IronEdge edge in gameController.ironEdges)
		{
			thunderboltTargets.Add(edge);
		}
		foreach (Obstacle obstacle in gameController.obstacles)
		{
			if (obstacle.type == ObstacleType.Iron || obstacle.type == ObstacleType.FlatIron)
			{
				thunderboltTargets.Add(obstacle);
			}
		}
		if (thunderboltTargets.Count == 0)
		{
			return false;
		}
		_activeBooster = BoosterType.Thunderbolt;
		return true;
	}

	public void CancelThunderboltPowerUp()
	{
		thunderboltTargets.Clear();
		if (_activeBooster == BoosterType.Thunderbolt)
		{
			_activeBooster = BoosterType.None;
		}
	}

	public void ConfirmThunderboltPowerUpSelection()
	{
		foreach (BaseObstacle obstacle in thunderboltTargets)
		{
			if (obstacle != null)
			{
				gameController.RemoveObstacleByThunderbolt(obstacle);
			}
		}
		CancelThunderboltPowerUp();
	}

	public bool UsePowerSlashPowerUp()
	{
		if (_activeBooster == BoosterType.PowerSlash)
		{
			return false;
		}
		_activeBooster = BoosterType.PowerSlash;
		powerSlashTime = powerSlashDuration;
		gameController.OnPowerSlashPowerUpStart();
		PowerSlashInfo info = (Instantiate(powerSlashInfoPrefab) as GameObject).GetComponent<PowerSlashInfo>();
		info.Init(gameController);
		info.Show(0f);
		return true;
	}

	public bool UseDragonBreathPowerUp()
	{
		gameController.OnDragonBreathPowerUpUsed();
		return true;
	}

	public bool UseExtraSlashPowerUp(bool isPreBooster, Vector3 slashCounterPosition)
	{
		gameController.OnPowerUpShowStart();
		gameController.OnExtraSlashPowerUpUsed(isPreBooster);
		StartCoroutine(EndPowerUpShow());
		return true;
	}

	public bool UseExtraBambooPowerUp(Vector3 ribbonPosition)
	{
		gameController.OnPowerUpShowStart();
		gameController.OnExtraBambooPowerUpUsed();
		StartCoroutine(EndPowerUpShow());
		return true;
	}

	private IEnumerator EndPowerUpShow()
	{
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(powerUpShowDuration));
		gameController.OnPowerUpShowEnd();
	}

	#endregion

	/// <summary>
	/// Ends the timed effects at once (game over), telling the GameController they were interrupted.
	/// </summary>
	public void StopImpermanentTimers()
	{
		if (isBuddhaActive)
		{
			EndBuddha();
			gameController.OnBuddhaPowerUpInterrupted();
		}
		if (_activeBooster == BoosterType.PowerSlash)
		{
			_activeBooster = BoosterType.None;
			gameController.OnPowerSlashPowerUpInterrupted();
		}
	}

	/// <summary>
	/// Drops every power-up, shields included (a new game).
	/// </summary>
	public void Clear()
	{
		StopImpermanentTimers();
		CancelThunderboltPowerUp();
		_activeBonus = BonusType.None;
		_activeBooster = BoosterType.None;
		if (_shieldCount != 0)
		{
			_shieldCount = 0;
			EventManager.ShieldCountChanged(_shieldCount);
		}
	}

	private void EndBuddha()
	{
		isBuddhaActive = false;
		buddhaTime = 0f;
		if (_activeBonus == BonusType.Buddha)
		{
			_activeBonus = BonusType.None;
		}
	}

	private List<Star> GetStars(System.Predicate<Star> match)
	{
		List<Star> result = new List<Star>();
		foreach (Star star in gameController.stars)
		{
			if (star.coreStatus == StarStatus.Normal && !star.isDetached && match(star))
			{
				result.Add(star);
			}
		}
		return result;
	}

	private bool AnyStarFrozen()
	{
		foreach (Star star in gameController.stars)
		{
			if (star.coreStatus == StarStatus.Freezed)
			{
				return true;
			}
		}
		return false;
	}
}
