/*
 * Renders one level point on the map as a button, choosing normal or boss sprites, label layout,
 * star badges and the current-level marker from a MapPointData record. SetButton compares incoming
 * data against the last applied pointData and touches only what changed. When Init runs while the
 * point is off screen, the data is parked in tmpPointData and applied later by OnBecameVisible or
 * ForceRender. Visibility, presses and unlock completion are forwarded to the owning Map.
 */
using UnityEngine;
using Holoville.HOTween;
using TMPro;

public class MapPoint : Button
{
	[System.Serializable]
	public struct MapBossSprite
	{
		public BossType bossType;
		public Sprite activeSprite;
		public Sprite passiveSprite;
	}

	private Map _map;

	[SerializeField] private int _level;
	private MapPointData pointData;
	private MapPointData tmpPointData;
	private bool isPointDataDirty;
	private GameObject currentPointAnim;

	private SpriteRenderer spriteRenderer;

	private bool _isVisible;

	public Sprite activeSprite;
	public Sprite passiveSprite;

	public Sprite bossBottomActiveSprite;
	public Sprite bossBottomPassiveSprite;
	public System.Collections.Generic.List<MapBossSprite> bossSprites;
	public TextMeshPro label;
	public SpriteRenderer bossHeadRenderer;
	public Material activeFontMaterial;
	public Material passiveFontMaterial;
	public GameObject[] stars = new GameObject[3];

	public int level
	{
		get { return _level; }
	}

	public bool isVisible
	{
		get {return _isVisible; }
	}

	/// <summary>
	/// The label takes the tint only while the point is inactive; active points keep a white label.
	/// </summary>
	public Color color
	{
		get 
		{
			return spriteRenderer.color; 
		}
		set
		{
			spriteRenderer.color =
				bossHeadRenderer.color =
					value;
			label.color = !pointData.isActive ? value : Color.white;
		}
	}

	/// <summary>
	/// The baseline pointData (no boss, inactive, not current, zero stars) means the first
	/// SetButton reassigns sprites, label layout and stars only where its data differs from that
	/// baseline. The point starts disabled until data marks it active.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		isDisabled = true;
		pointData = new MapPointData(BossType.None, false, false, 0);
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	public void Init(Map map, bool isActiveLevel, bool isCurrentLevel, BossType bossType, int starCount)
	{
		_map = map;

		if(_isVisible)
			SetButton(new MapPointData(bossType, isActiveLevel, isCurrentLevel, starCount));
		else
		{
			tmpPointData = new MapPointData(bossType, isActiveLevel, isCurrentLevel, starCount);
			isPointDataDirty = true;
		}
	}

	/// <summary>
	/// Sprites and label layout change only when the boss type or the active flag differs from what
	/// is applied. Star positions change only on a boss-type change, and star visibility only when
	/// the count changes.
	/// </summary>
	private void SetButton(MapPointData data)
	{
		BossType bossType = data.bossType;

		if(bossType != pointData.bossType || data.isActive != pointData.isActive)
		{
			if(bossType == BossType.None)
			{
				spriteRenderer.sprite = data.isActive ? activeSprite : passiveSprite;
				
				bossHeadRenderer.sprite = null;
				bossHeadRenderer.gameObject.SetActive(false);

				label.transform.localPosition = new Vector3(0f, 0.17f, -0.1f);
				label.transform.localRotation = Quaternion.Euler(45f, 0f, 0f);
				label.fontSize = 3f;
			}
			else
			{
				spriteRenderer.sprite = data.isActive ? bossBottomActiveSprite : bossBottomPassiveSprite;

				MapBossSprite mbs = GetBossSprites(bossType);
				bossHeadRenderer.gameObject.SetActive(true);
				bossHeadRenderer.sprite = data.isActive ? mbs.activeSprite : mbs.passiveSprite;

				label.transform.localPosition = new Vector3(0f, -0.201f, -0.1f);
				label.transform.localRotation = Quaternion.Euler(0, 0, 0);
				label.fontSize = 2.3f;
			}
		}

		if(data.isActive != pointData.isActive)
		{
			if(data.isActive)
				label.fontSharedMaterial = activeFontMaterial;
			else
				label.fontSharedMaterial = passiveFontMaterial;
		}

		label.gameObject.SetActive(true);
		label.text = _level.ToString();

		if(bossType != pointData.bossType)
		{
			if(bossType == BossType.None)
			{
				stars[0].transform.localPosition = new Vector3(-0.14f, 0.428f, -0.2f);
				stars[1].transform.localPosition = new Vector3(0.136f, 0.432f, -0.2f);
				stars[2].transform.localPosition = new Vector3(0f, 0.38f, -0.3f);
			}
			else
			{
				stars[0].transform.localPosition = new Vector3(-0.14f, 0.08f, -0.2f);
				stars[1].transform.localPosition = new Vector3(0.136f, 0.084f, -0.2f);
				stars[2].transform.localPosition = new Vector3(0f, 0.032f, -0.3f);
			}
		}

		if(data.starCount != pointData.starCount)
		{
			// A single star shows only stars[2], which sits centred. Otherwise stars are filled
			// from index 0: a count of 2 shows stars[0] and stars[1] and hides stars[2].
			if(data.starCount == 1)
			{
				stars[0].SetActive(false);
				stars[1].SetActive(false);
				stars[2].SetActive(true);
			}
			else
			{
				for(int i = 0; i < 3; i++)
					stars[i].SetActive(data.starCount > i);
			}
		}
		
		// Runs before pointData is replaced, because SetCurrentLevel compares against the
		// previously applied isCurrent.
		SetCurrentLevel(data.isCurrent);

		isDisabled = !data.isActive;
		pointData = data;
	}

	/// <summary>
	/// With no matching entry, returns a default struct whose sprites are null.
	/// </summary>
	private MapBossSprite GetBossSprites(BossType type)
	{
		foreach(MapBossSprite mbs in bossSprites)
		{
			if(mbs.bossType == type)
				return mbs;
		}

		return new MapBossSprite();
	}

	/// <summary>
	/// Plays the unlock effect slightly above and in front of the point, and switches it to active
	/// while keeping it not current. The marker appears at 0.6 s, and the Map is told at 1.15 s.
	/// </summary>
	public void Unlock(object onCompleteArg)
	{
		var unlockPrefab = (GameObject)Instantiate(_map.assetManager.GetGameObject("Map Point Unlock"));
		
		Vector3 unlockPos = transform.position;
		unlockPos.y += 0.2f;
		unlockPos.z -= 0.25f;

		unlockPrefab.transform.position = unlockPos;

		SetButton(new MapPointData(pointData.bossType, true, false, pointData.starCount));

		HOTweenTools.Invoke(SetAsCurrentLevel, 0.6f);
		HOTweenTools.Invoke1(OnUnlockAnimDidFinish, onCompleteArg, 1.15f);

		soundManager.Play("New Level Unlock");
	}

	private void SetAsCurrentLevel()
	{
		SetCurrentLevel(true);
	}

	private void OnUnlockAnimDidFinish(object arg)
	{
		isDisabled = false;
		_map.OnMapPointUnlockAnimDidFinish(this, arg);
	}

	/// <summary>
	/// Only a real change creates or destroys the marker, so repeated calls never stack marker
	/// instances.
	/// </summary>
	private void SetCurrentLevel(bool current)
	{
		if(current == pointData.isCurrent)
			return;

		pointData.isCurrent = current;

		if(current)
		{
			currentPointAnim = (GameObject)Instantiate(_map.assetManager.GetGameObject("Map Point Current"));
			currentPointAnim.transform.parent = transform;
			currentPointAnim.transform.localPosition = new Vector3(0f, -0.17f, 0.1f);
		}
		else if(currentPointAnim != null)
		{
			Destroy(currentPointAnim);
			currentPointAnim = null;
		}
	}

	public void SetLevel(int level)
	{
		_level = level;

		// Renaming only when parented keeps objects that have no parent under their existing name.
		if(transform.parent != null)
			name = "Level - " + level;
	}

	private void OnBecameVisible()
	{
		_isVisible = true;

		if(isPointDataDirty)
		{
			isPointDataDirty = false;
			SetButton(tmpPointData);
		}

		_map.OnPointVisible(this);
	}

	private void OnBecameInvisible()
	{
		_isVisible = false;
		_map.OnPointInvisible(this);
	}

	/// <summary>
	/// Applies parked data without waiting for the point to become visible.
	/// </summary>
	public void ForceRender()
	{
		if(!isPointDataDirty)
			return;

		SetButton(tmpPointData);
		isPointDataDirty = false;
	}

	protected override void OnButtonDown()
	{
		base.OnButtonDown();
		_map.OnMapPointButtonDown(this);
	}

	protected override void OnButtonUp(bool byTouch)
	{
		base.OnButtonUp(byTouch);

		// Only touch releases reach the Map.
		if(byTouch)
			_map.OnMapPointButtonUp(this);
	}

	private struct MapPointData
	{
		public BossType bossType;
		public bool isActive;
		public bool isCurrent;
		public int starCount;

		public MapPointData(BossType bossType, bool isActive, bool isCurrent, int starCount)
		{
			this.bossType = bossType;
			this.isActive = isActive;
			this.isCurrent = isCurrent;
			this.starCount = starCount;
		}
	}
}
