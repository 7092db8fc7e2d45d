/*
 * Shows a roadblock on the map as a button whose state is derived from DataManager. UpdateStatus
 * chooses Unlocked, Current or Locked, runs a looping glow while the roadblock is Current and
 * fades the glow out when it leaves that state. In every state other than Unlocked it shows how
 * many more level stars are needed, centring the count and a star icon. Events for roadblock
 * unlocks and level status changes trigger updates filtered by this roadblock's id, level set and
 * mode.
 */
using UnityEngine;
using TMPro;
using Holoville.HOTween;
using Ixtefen;

public class MapRoadblock : Button
{
	private MapRoadblockStatus _status;
	private string _levelSetName;
	private LevelMode _levelMode;
	private Sequence glowAnim;

	public string roadblockId;
	public Map map;

	public SpriteRenderer bgRenderer;
	public Transform levelStarContainer;
	public TextMeshPro levelStarLabel;
	public Transform levelStarIcon;
    public SpriteRenderer glowRenderer;

    public Sprite roadblockSpriteLocked;
    public Sprite roadblockSpriteUnlocked;

	public MapRoadblockStatus status
	{
		get { return _status; }
	}

	public Color color
	{
		get { return bgRenderer.color; }
		set { bgRenderer.color = value; }
	}

	public enum MapRoadblockStatus
	{
		None,
		Locked,
		Unlocked,
		Current
	}

	public void InitRoadblock(string levelSetName, LevelMode levelMode)
	{
		_levelSetName = levelSetName;
		_levelMode = levelMode;

		UpdateStatus();
	}

	/// <summary>
	/// Unlocked means unlocked and not the most recently unlocked roadblock for this set and mode.
	/// Current means the last finished main-set level equals this roadblock's unlock level.
	/// Anything else is Locked. A roadblock that is unlocked but is the most recent one falls
	/// through to the later checks.
	/// </summary>
	private void UpdateStatus()
	{
		DataManager manager = DataManager.Instance;

		MapRoadblockStatus status;
		if(manager.IsRoadblockUnlocked(roadblockId, _levelMode) && 
			manager.userData.LastUnlockedRoadblockId(_levelSetName, _levelMode) != roadblockId)
		{
			status = MapRoadblockStatus.Unlocked;
		}
		else if(manager.GetLastFinishedLevel(Level.mainLevelSetName, _levelMode) == Roadblock.unlockLevels[roadblockId])
		{
			status = MapRoadblockStatus.Current;
		}
		else
		{
			status = MapRoadblockStatus.Locked;
		}

		// Glow handling runs only on a change: entering Current starts the loop, leaving Current
		// fades it out, and any other change hides it.
		if(_status != status)
		{
			if(status == MapRoadblockStatus.Current)
			{
				StartGlowAnim();
			}
			else if(_status == MapRoadblockStatus.Current)
			{
				StopGlowAnim();
			}
			else
			{
				glowRenderer.gameObject.SetActive(false);
			}
			
			_status = status;
		}

		switch(_status)
		{
		case MapRoadblockStatus.Unlocked:
			bgRenderer.sprite = roadblockSpriteUnlocked;
			levelStarContainer.gameObject.SetActive(false);
			break;
			
		default:
			Sprite roadblockLocked = roadblockSpriteLocked;
			bgRenderer.sprite = roadblockLocked;
			levelStarContainer.gameObject.SetActive(true);
			UpdateStarCountLabel();
			break;

		};

		// Unlocked roadblocks no longer respond to presses.
		isDisabled = _status == MapRoadblockStatus.Unlocked;
	}

	private void UpdateStarCountLabel()
	{
		// Callers must activate the star container first; while the label is inactive in the
		// hierarchy nothing is recomputed.
		if(!levelStarLabel.gameObject.activeInHierarchy)
			return;

		DataManager manager = DataManager.Instance;

		int needed = Roadblock.GetNeededLevelStarCount(_levelSetName, _levelMode, roadblockId);
		int current = manager.GetLevelStarCount(_levelSetName, _levelMode);

		// Clamped so the label never shows a negative number once enough stars are collected.
		int count = needed - current;
		if(count < 0)
			count = 0;

		levelStarLabel.text = count.ToString();

		float labelWidth = levelStarLabel.GetTextWidth(true);
		float iconWidth = levelStarIcon.GetComponent<SpriteRenderer>().bounds.size.x;
		float totalWidth = labelWidth + iconWidth;

		// Example: a label width of 0.6 and an icon width of 0.4 give a total of 1.0. The label x
		// becomes -0.5 and the icon centre 0.3, so the icon's right edge lands at +0.5.
		var labelLocalPos = levelStarLabel.transform.localPosition;
		labelLocalPos.x = -totalWidth * 0.5f;
		levelStarLabel.transform.localPosition = labelLocalPos;

        var iconLocalPos = levelStarIcon.transform.localPosition;
		iconLocalPos.x = totalWidth * 0.5f - iconWidth * 0.5f;
		levelStarIcon.transform.localPosition = iconLocalPos;
	}

	/// <summary>
	/// Any earlier sequence is killed first so two loops never fight over the colour. The glow
	/// fades from alpha 0 up to 1 and back over 2 s, repeating without end.
	/// </summary>
	private void StartGlowAnim()
	{
		if(glowAnim != null)
			glowAnim.Kill();

		glowRenderer.gameObject.SetActive(true);
		glowRenderer.color = new Color(1f, 1f, 1f, 0f);

		Tweener p1 = HOTween.To(glowRenderer, 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)).Ease(EaseType.EaseInOutSine));
		Tweener p2 = HOTween.To(glowRenderer, 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.EaseInOutSine));

		glowAnim = new Sequence();
		glowAnim.Append(p1);
		glowAnim.Append(p2);

		glowAnim.loops = -1;
		glowAnim.loopType = LoopType.Restart;

		glowAnim.Play();
	}

	/// <summary>
	/// Fades from the current colour to transparent over 0.4 s, then deactivates the glow object.
	/// </summary>
	private void StopGlowAnim()
	{
		if(glowAnim == null)
			return;

		glowAnim.Kill();
		glowAnim = null;

		HOTween.To(glowRenderer, 0.4f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.EaseOutSine).OnComplete(OnStopGlowAnimDidFinish));
	}

	private void OnStopGlowAnimDidFinish()
	{
		glowRenderer.gameObject.SetActive(false);
	}

	/// <summary>
	/// Recomputes the status straight away. Presses are re-enabled and the Map is told after 1.15
	/// s.
	/// </summary>
	public void Unlock()
	{
		var unlockPrefab = (GameObject)Instantiate(map.assetManager.GetGameObject("Map Point Unlock"));

		Vector3 unlockPos = transform.position;
		unlockPos.z -= 0.25f;

		unlockPrefab.transform.position = unlockPos;

		UpdateStatus();

		HOTweenTools.Invoke(OnUnlockAnimDidFinish, 1.15f);

		soundManager.Play("New Level Unlock");
	}

	private void OnUnlockAnimDidFinish()
	{
		isDisabled = false;
		map.OnRoadblockUnlockAnimDidFinish(this);
	}

	private void OnRendererBecameVisible()
    {
		map.OnRoadblockVisible(this);
	}

	private void OnRendererBecameInvisible()
    {
		map.OnRoadblockInvisible(this);
	}

	private void OnRoadblockUnlocked(LevelMode levelMode, string aRoadblockId)
	{
		if(_levelMode == levelMode && roadblockId == aRoadblockId)
			UpdateStatus();
	}

	private void OnUserLevelStatusChanged(string levelSetName, LevelMode levelMode, UserData userData)
	{
		if(_levelSetName == levelSetName && _levelMode == levelMode)
			UpdateStarCountLabel();
	}

	/// <summary>
	/// Both event handlers filter by this roadblock's own id, set and mode, since the events are
	/// shared by every roadblock.
	/// </summary>
	protected override void SubscribeEvent()
	{
		base.SubscribeEvent();
		EventManager.OnRoadblockUnlocked += OnRoadblockUnlocked;
		EventManager.OnUserLevelStatusChanged += OnUserLevelStatusChanged;
	}
	
	protected override void UnsubscribeEvent()
	{
		base.UnsubscribeEvent();
		EventManager.OnRoadblockUnlocked -= OnRoadblockUnlocked;
		EventManager.OnUserLevelStatusChanged -= OnUserLevelStatusChanged;
	}
}
