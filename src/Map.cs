/*
 * A level map: map pieces stacked upward (loaded only near the screen), level points, roadblocks
 * and chests, scrolled up and down by a finger. SetMap shows the user's progress in a level mode
 * (with a chest for each timed level reward running or unlocked) and the level asked for, then
 * plays what was just unlocked: a roadblock opened by stars, then the new current level
 * (EventManager.NewLevelUnlocked), then a chest; after that it may open the Level Start popup of
 * the level asked for. A point behind a locked roadblock stays locked. Map actions (the unlock
 * animations, a level mode's change) lock the menus through the static OnMapActionStart and
 * OnMapActionDidFinish events. The receiver set by SetMapReadyCallback hears when the pieces on
 * screen have loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class Map : MonoBehaviour
{
	public delegate void MapAction();
	public static event MapAction OnMapActionStart;
	public static event MapAction OnMapActionDidFinish;

	private const float scrollTime = 0.5f;

	private AssetManager _assetManager;
	private GameObject readyReceiver;
	private string readyMethodName;

	private bool isInputEnabled = true;
	private bool isPopupLayerVisible = false;
	private bool isActionPlaying = false;
	private bool isUnlockAnimPlaying = false;

	private List<MapPiece> mapPieces = new List<MapPiece>();
	private List<MapRoadblock> roadblocks = new List<MapRoadblock>();
	private List<MapChest> timedChests = new List<MapChest>();
	private float minY;
	private float maxY;

	// The current level while it shows locked: just unlocked and not yet animated, or behind a roadblock.
	private int lockedPointLevel = -1;
	// A roadblock opened by stars whose unlock has not been played yet.
	private string pendingRoadblockId;
	// The level whose Level Start popup opens after the unlocks, -1 for none.
	private int levelToOpen = -1;

	protected CC_GradientRamp gradientRamp;
	protected DataManager dataManager;
	protected string _levelSetName;
	protected LevelMode _levelMode;
	protected List<MapPoint> points = new List<MapPoint>();
	protected List<MapChest> chests = new List<MapChest>();

	[Header("Linked Objects")]
	public Transform pointContainer;
	public MapPlayerAvatar playerAvatar;
	public GameObject timedChestPrefab;

	[Header("Map Pieces")]
	public List<MapPieceItem> mapPieceItems = new List<MapPieceItem>();
	public float pieceHeight = 10.24f;

	[Header("Colors")]
	public Color ninjaModeColor = new Color(0.6f, 0.65f, 0.8f, 1f);

	public string levelSetName
	{
		get { return _levelSetName; }
	}

	public LevelMode levelMode
	{
		get { return _levelMode; }
	}

	public AssetManager assetManager
	{
		get { return _assetManager; }
	}

	#region Init

	public void SetMapReadyCallback(GameObject receiver, string methodName)
	{
		readyReceiver = receiver;
		readyMethodName = methodName;
	}

	public void InitMap(string aLevelSetName, LevelMode aLevelMode, AssetManager anAssetManager, MapMenu aMapMenu)
	{
		_levelSetName = aLevelSetName;
		_levelMode = aLevelMode;
		_assetManager = anAssetManager;
		dataManager = DataManager.Instance;

		if (gradientRamp == null)
			gradientRamp = Camera.main.GetComponent<CC_GradientRamp>();

		CreateMapPieces();

		points = new List<MapPoint>(pointContainer.gameObject.GetComponentsInChildren<MapPoint>(true));
		chests = new List<MapChest>(pointContainer.gameObject.GetComponentsInChildren<MapChest>(true));
		roadblocks = new List<MapRoadblock>(gameObject.GetComponentsInChildren<MapRoadblock>(true));

		foreach (MapRoadblock roadblock in roadblocks)
			roadblock.map = this;
	}

	private void CreateMapPieces()
	{
		for (int i = 0; i < mapPieceItems.Count; i++)
		{
			GameObject pieceObject = new GameObject("Map Piece " + (i + 1));
			pieceObject.transform.parent = transform;
			pieceObject.transform.localPosition = new Vector3(0f, i * pieceHeight, 0f);

			MapPiece piece = pieceObject.AddComponent<MapPiece>();
			piece.Init(mapPieceItems[i].spriteNames, mapPieceItems[i].prefab);
			mapPieces.Add(piece);
		}

		// The map's y keeps its pieces over the whole screen: the first piece's bottom below the
		// screen's bottom and the last piece's top above the screen's top.
		float halfScreen = Device.orthoScreenHeight * 0.5f;
		maxY = pieceHeight * 0.5f - halfScreen;
		minY = Mathf.Min(maxY, halfScreen - (mapPieceItems.Count - 0.5f) * pieceHeight);
	}

	#endregion

	#region Set

	public void SetMap(LevelMode aLevelMode, int levelToShow, bool allowPopupAtStart)
	{
		StopCoroutine("ShowMapAnimations");
		StopCoroutine("PlayUnlocks");
		isUnlockAnimPlaying = false;
		if (isActionPlaying)
			FinishMapAction();

		_levelMode = aLevelMode;

		foreach (MapRoadblock roadblock in roadblocks)
			roadblock.InitRoadblock(_levelSetName, _levelMode);

		UpdateTimedChests();
		UpdateMapObjects();
		SetDarknessMode(false);

		int level = levelToShow > 0 ? levelToShow : dataManager.GetCurrentLevel(_levelSetName, _levelMode);
		ScrollToLevel(level, false);

		levelToOpen = allowPopupAtStart ? level : -1;

		StartCoroutine("ShowMapAnimations");
	}

	public void ChangeLevelMode(LevelMode aLevelMode)
	{
		if (_levelMode == aLevelMode)
			return;

		_levelMode = aLevelMode;
		levelToOpen = -1;

		foreach (MapRoadblock roadblock in roadblocks)
			roadblock.InitRoadblock(_levelSetName, _levelMode);

		UpdateTimedChests();
		UpdateMapObjects();
		SetDarknessMode(true);

		ScrollToLevel(dataManager.GetCurrentLevel(_levelSetName, _levelMode), true);

		if (!isActionPlaying)
			StartCoroutine("PlayUnlocks", scrollTime);
	}

	// Sets every point, chest and the player's avatar for the progress in the current level mode.
	private void UpdateMapObjects()
	{
		int lastFinishedLevel = dataManager.GetLastFinishedLevel(_levelSetName, _levelMode);
		int currentLevel = dataManager.GetCurrentLevel(_levelSetName, _levelMode);
		bool justUnlocked = dataManager.IsCurrentLevelJustUnlocked(_levelSetName, _levelMode);

		pendingRoadblockId = dataManager.userData.LastUnlockedRoadblockId(_levelSetName, _levelMode);
		if (pendingRoadblockId != null && GetRoadblock(pendingRoadblockId) == null)
			pendingRoadblockId = null;

		lockedPointLevel = -1;
		if (currentLevel > lastFinishedLevel && (justUnlocked || !IsLevelPlayable(currentLevel)))
			lockedPointLevel = currentLevel;
		else if (justUnlocked)
			dataManager.ClearCurrentLevelJustUnlockFlag(_levelSetName, _levelMode);

		List<LevelProgressData> progress = dataManager.GetUserLevelsProgress(_levelSetName, _levelMode);
		LevelData[] levels = dataManager.GetLevels(_levelSetName);

		foreach (MapPoint point in points)
		{
			int level = point.level;
			bool isActive = level <= currentLevel && level != lockedPointLevel && IsLevelPlayable(level);
			int stars = (progress != null && progress.Count >= level) ? progress[level - 1].stars : 0;
			BossType bossType = (levels != null && level <= levels.Length && levels[level - 1].boss != null) ? levels[level - 1].boss.type : BossType.None;

			point.Init(this, isActive, isActive && level == currentLevel, bossType, stars);
		}

		foreach (MapChest chest in chests)
			chest.SetUnlocked(chest.level <= lastFinishedLevel && !IsChestToUnlock(chest, lastFinishedLevel));

		UpdatePlayerAvatar(currentLevel);
		UpdateButtons();
	}

	// Brings the timed rewards up to the progress and shows a chest for each one running or unlocked in
	// this level mode, at its level's point; a reward just triggered starts running as its chest shows.
	// It opens with its level: the chest stands after the level before.
	private void UpdateTimedChests()
	{
		foreach (MapChest chest in timedChests)
		{
			chests.Remove(chest);
			Destroy(chest.gameObject);
		}
		timedChests.Clear();

		RewardManager rewardManager = dataManager.rewardManager;
		rewardManager.UpdateTimedLevelRewards(_levelSetName, _levelMode, dataManager.GetLastFinishedLevel(_levelSetName, _levelMode),
			dataManager.GetCurrentLevel(_levelSetName, _levelMode), dataManager.GetTotalLevelCount(_levelSetName));

		foreach (TimedRewardStatusData status in rewardManager.timedRewardsStatus)
		{
			TimedRewardData reward = rewardManager.FindRawTimedLevelRewardData(_levelSetName, status.id);
			if (reward == null || reward.levelMode != _levelMode)
				continue;

			if (status.status == TimedRewardStatusData.TimedRewardStatus.NotSetted)
				rewardManager.ChangeTimedRewardStatus(status.id, TimedRewardStatusData.TimedRewardStatus.Running, Ixtefen.Utils.GetGMTInSeconds());

			if (status.status == TimedRewardStatusData.TimedRewardStatus.Running || status.status == TimedRewardStatusData.TimedRewardStatus.Unlocked)
			{
				MapChest chest = Instantiate(timedChestPrefab).GetComponent<MapChest>();
				chest.transform.parent = pointContainer;
				chest.transform.localPosition = GetPoint(reward.level).transform.localPosition + new Vector3(0.8f, 0f, 0f);
				chest.Init(this, reward.id, reward.level - 1);
				timedChests.Add(chest);
				chests.Add(chest);
			}
		}
	}

	// A level is playable when no roadblock before it is still locked (or still to be played).
	private bool IsLevelPlayable(int level)
	{
		foreach (MapRoadblock roadblock in roadblocks)
		{
			string id = roadblock.roadblockId;
			if (Roadblock.GetRoadblockLevel(id) < level &&
				(id == pendingRoadblockId || !dataManager.IsRoadblockUnlocked(id, _levelMode)))
			{
				return false;
			}
		}
		return true;
	}

	private bool IsChestToUnlock(MapChest chest, int lastFinishedLevel)
	{
		return chest.level == lastFinishedLevel && !chest.isCollected &&
			!dataManager.IsLastUnlockedChest(_levelSetName, _levelMode, chest.level);
	}

	private void UpdatePlayerAvatar(int currentLevel)
	{
		string facebookId = dataManager.userData.facebookId;
		MapPoint point = GetPoint(currentLevel);

		if (string.IsNullOrEmpty(facebookId) || point == null)
		{
			playerAvatar.gameObject.SetActive(false);
			return;
		}

		playerAvatar.gameObject.SetActive(true);
		playerAvatar.transform.position = point.transform.position + new Vector3(0.45f, 0.3f, -0.1f);

		if (playerAvatar.level != currentLevel || playerAvatar.levelMode != _levelMode || playerAvatar.facebookId != facebookId)
			playerAvatar.Init(currentLevel, _levelMode, facebookId);
	}

	private void SetDarknessMode(bool withAnimation)
	{
		bool darkness = _levelMode == LevelMode.Ninja;

		foreach (MapPiece piece in mapPieces)
			piece.SetDarknessMode(darkness, withAnimation);

		if (gradientRamp != null)
			gradientRamp.enabled = darkness;

		Color color = darkness ? ninjaModeColor : Color.white;
		foreach (MapPoint point in points)
			point.color = color;
		foreach (MapRoadblock roadblock in roadblocks)
			roadblock.color = color;
	}

	private MapPoint GetPoint(int level)
	{
		foreach (MapPoint point in points)
		{
			if (point.level == level)
				return point;
		}
		return null;
	}

	private MapRoadblock GetRoadblock(string roadblockId)
	{
		foreach (MapRoadblock roadblock in roadblocks)
		{
			if (roadblock.roadblockId == roadblockId)
				return roadblock;
		}
		return null;
	}

	#endregion

	#region Animations

	private IEnumerator ShowMapAnimations()
	{
		// The pieces on screen start loading on this frame; the map is ready once they are in.
		yield return null;

		foreach (MapPiece piece in mapPieces)
		{
			while (piece.isLoading)
				yield return null;
		}

		if (readyReceiver != null)
			readyReceiver.SendMessage(readyMethodName, SendMessageOptions.DontRequireReceiver);

		if (HasUnlocksToPlay())
			yield return StartCoroutine("PlayUnlocks", 0.5f);

		if (levelToOpen > 0 && levelToOpen <= dataManager.GetCurrentLevel(_levelSetName, _levelMode) && IsLevelPlayable(levelToOpen))
			ShowLevelStartPopup(levelToOpen, false);

		levelToOpen = -1;
	}

	private bool HasUnlocksToPlay()
	{
		if (pendingRoadblockId != null || lockedPointLevel > 0 && IsLevelPlayable(lockedPointLevel))
			return true;

		int lastFinishedLevel = dataManager.GetLastFinishedLevel(_levelSetName, _levelMode);
		foreach (MapChest chest in chests)
		{
			if (IsChestToUnlock(chest, lastFinishedLevel))
				return true;
		}
		return false;
	}

	private IEnumerator PlayUnlocks(float delay)
	{
		StartMapAction();

		yield return new WaitForSeconds(delay);

		// 1. a roadblock opened by stars
		MapRoadblock roadblock = pendingRoadblockId != null ? GetRoadblock(pendingRoadblockId) : null;
		if (roadblock != null)
		{
			ScrollTo(roadblock.transform, true);
			yield return new WaitForSeconds(scrollTime);

			dataManager.userData.SetLastUnlockedRoadblock(_levelSetName, _levelMode, null);
			pendingRoadblockId = null;

			isUnlockAnimPlaying = true;
			roadblock.Unlock();
			while (isUnlockAnimPlaying)
				yield return null;
		}
		pendingRoadblockId = null;

		// 2. the new current level
		if (lockedPointLevel > 0 && IsLevelPlayable(lockedPointLevel))
		{
			MapPoint point = GetPoint(lockedPointLevel);
			if (point != null)
			{
				ScrollTo(point.transform, true);
				yield return new WaitForSeconds(scrollTime);

				isUnlockAnimPlaying = true;
				point.ForceRender();
				point.Unlock(lockedPointLevel);
				while (isUnlockAnimPlaying)
					yield return null;
			}
			else
			{
				OnLevelUnlocked(lockedPointLevel);
			}
		}

		// 3. a chest after the level just finished
		int lastFinishedLevel = dataManager.GetLastFinishedLevel(_levelSetName, _levelMode);
		foreach (MapChest chest in chests)
		{
			if (IsChestToUnlock(chest, lastFinishedLevel))
			{
				dataManager.SetLastUnlockedChest(_levelSetName, _levelMode, chest.level);
				chest.Unlock();
			}
		}

		FinishMapAction();
	}

	private void OnLevelUnlocked(int level)
	{
		lockedPointLevel = -1;

		dataManager.ClearCurrentLevelJustUnlockFlag(_levelSetName, _levelMode);
		EventManager.NewLevelUnlocked(_levelSetName, _levelMode, level);

		UpdatePlayerAvatar(level);
	}

	public void OnMapPointUnlockAnimDidFinish(MapPoint point, object arg)
	{
		OnLevelUnlocked(point.level);
		isUnlockAnimPlaying = false;
	}

	public void OnRoadblockUnlockAnimDidFinish(MapRoadblock roadblock)
	{
		isUnlockAnimPlaying = false;
	}

	private void StartMapAction()
	{
		isActionPlaying = true;
		UpdateButtons();

		if (OnMapActionStart != null)
			OnMapActionStart();
	}

	private void FinishMapAction()
	{
		isActionPlaying = false;
		UpdateButtons();

		if (OnMapActionDidFinish != null)
			OnMapActionDidFinish();
	}

	#endregion

	#region Scroll

	private void ScrollToLevel(int level, bool withAnimation)
	{
		MapPoint point = GetPoint(level);
		if (point != null)
			ScrollTo(point.transform, withAnimation);
		else
			UpdatePieces();
	}

	// Brings a map object to the middle of the screen, as far as the map's ends allow.
	private void ScrollTo(Transform target, bool withAnimation)
	{
		float offset = target.position.y - transform.position.y;
		Vector3 pos = transform.localPosition;
		pos.y = Mathf.Clamp(-offset, minY, maxY);

		HOTween.Kill(transform);

		if (withAnimation)
		{
			HOTween.To(transform, scrollTime, new TweenParms().Prop("localPosition", pos).Ease(EaseType.EaseOutSine).OnUpdate(UpdatePieces));
		}
		else
		{
			transform.localPosition = pos;
			UpdatePieces();
		}
	}

	private void Scroll(float deltaY)
	{
		HOTween.Kill(transform);

		Vector3 pos = transform.localPosition;
		pos.y = Mathf.Clamp(pos.y + deltaY, minY, maxY);
		transform.localPosition = pos;

		UpdatePieces();
	}

	// Pieces within a piece's height of the screen are loaded, the others unloaded.
	private void UpdatePieces()
	{
		float cameraY = Camera.main.transform.position.y;
		float reach = Device.orthoScreenHeight * 0.5f + pieceHeight * 1.5f;

		foreach (MapPiece piece in mapPieces)
		{
			if (Mathf.Abs(piece.transform.position.y - cameraY) < reach)
				piece.Load();
			else
				piece.Unload();
		}
	}

	private void OnDrag(Gesture gesture)
	{
		if (!isInputEnabled || isPopupLayerVisible || isActionPlaying || dataManager == null)
			return;

		Scroll(gesture.deltaPosition.y * Device.orthoScreenHeight / Screen.height);
	}

	#endregion

	#region Input

	public void SetInputEnabled(bool enabled)
	{
		isInputEnabled = enabled;
		UpdateButtons();
	}

	private void UpdateButtons()
	{
		bool active = isInputEnabled && !isPopupLayerVisible && !isActionPlaying;

		foreach (MapPoint point in points)
			point.isActive = active;
		foreach (MapRoadblock roadblock in roadblocks)
			roadblock.isActive = active;
		foreach (MapChest chest in chests)
			chest.isActive = active;
	}

	public void OnMapPointButtonDown(MapPoint point)
	{
		// Nothing to do until the finger is lifted on the point.
	}

	public void OnMapPointButtonUp(MapPoint point)
	{
		ShowLevelStartPopup(point.level, true);
	}

	private void On_ButtonUp(Button button)
	{
		MapRoadblock roadblock = button as MapRoadblock;
		if (roadblock != null)
		{
			Popup popup = PopupManager.CreateRoadblock(roadblock.roadblockId, _levelSetName, _levelMode);
			popup.Show(true, true);
		}
	}

	private void ShowLevelStartPopup(int level, bool byUser)
	{
		Popup popup = PopupManager.CreateLevelStartPopup(_levelSetName, _levelMode, level, byUser);
		popup.Show(true, true);
	}

	#endregion

	#region Visibility

	// A point renders what Init gave it when it comes on screen; the map has nothing more to do.
	public void OnPointVisible(MapPoint point)
	{
	}

	public void OnPointInvisible(MapPoint point)
	{
	}

	public void OnRoadblockVisible(MapRoadblock roadblock)
	{
	}

	public void OnRoadblockInvisible(MapRoadblock roadblock)
	{
	}

	#endregion

	#region Events

	private void OnPopupLayerVisible()
	{
		isPopupLayerVisible = true;
		UpdateButtons();
	}

	private void OnPopupLayerInvisible()
	{
		isPopupLayerVisible = false;
		UpdateButtons();
	}

	// A roadblock opened on the map (a pass bought, friends' passes) frees the level behind it.
	private void OnRoadblockUnlocked(LevelMode aLevelMode, string roadblockId)
	{
		if (dataManager == null || aLevelMode != _levelMode || GetRoadblock(roadblockId) == null || isActionPlaying)
			return;

		if (lockedPointLevel > 0 && IsLevelPlayable(lockedPointLevel))
			StartCoroutine("PlayUnlocks", 0.5f);
	}

	private void OnUserChanged(string playerId, UserData userData)
	{
		if (dataManager != null && !isActionPlaying)
			UpdateMapObjects();
	}

	private void OnUserLevelStatusChanged(string aLevelSetName, LevelMode aLevelMode, UserData userData)
	{
		if (dataManager != null && !isActionPlaying && aLevelSetName == _levelSetName && aLevelMode == _levelMode)
			UpdateMapObjects();
	}

	private void OnEnable()
	{
		SubscribeEvents();
	}

	private void OnDisable()
	{
		UnsubscribeEvents();
	}

	private void OnDestroy()
	{
		UnsubscribeEvents();
	}

	protected virtual void SubscribeEvents()
	{
		EventManager.OnPopupLayerVisible += OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
		EventManager.OnRoadblockUnlocked += OnRoadblockUnlocked;
		EventManager.OnUserChanged += OnUserChanged;
		EventManager.OnUserLevelStatusChanged += OnUserLevelStatusChanged;

		EasyTouch.On_Drag += OnDrag;
		EasyTouch.On_Swipe += OnDrag;
	}

	protected virtual void UnsubscribeEvents()
	{
		EventManager.OnPopupLayerVisible -= OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
		EventManager.OnRoadblockUnlocked -= OnRoadblockUnlocked;
		EventManager.OnUserChanged -= OnUserChanged;
		EventManager.OnUserLevelStatusChanged -= OnUserLevelStatusChanged;

		EasyTouch.On_Drag -= OnDrag;
		EasyTouch.On_Swipe -= OnDrag;
	}

	#endregion
}
