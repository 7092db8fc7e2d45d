/*
 * A side tab for one level set and mode that slides between a hidden and a visible x position,
 * dims when not selected, and shows a lock or a finished/total level count. It can also show a
 * pulsing new badge and a countdown to an end time. Show, Hide and Selected all take their targets
 * from GetPosition, based on the default position given to Init. They track the slide in
 * visibleStatus, so ChangePosition can replay whichever move is in effect. Presses go to the
 * owning controller, and texts and counts refresh from language, user and level-status events
 * while enabled.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using TMPro;

public class LevelModeButton : MonoBehaviour {
	/// <summary>
	/// The Will states mark a slide in progress; the plain states are set when it ends or when the
	/// move is instant.
	/// </summary>
	public enum VisibleStatus { Visible, WillVisible, Invisible, WillInvisible }
	
	private const int maxHoursToVisible = 48;
	
	#region Linked Objects
	[Header("Linked Objects")]
	public Button button;
	public SpriteRenderer infoBgRenderer;
	public TextMeshPro infoLabel;
	public GameObject lockIcon;
	public TextMeshPro timerLabel;
	public TextBadge badge;
	
	#endregion
	
	#region Sprites
	
	[Header("Sprites")]
	public Sprite infoBgSpriteOn;
	public Sprite infoBgSpriteOff;
	
	#endregion
	
	private VisibleStatus visibleStatus;
	
	private string _levelSetName = Level.mainLevelSetName;
	private LevelMode _levelMode = LevelMode.Casual;
	
	private bool _isUnlocked = true;
	private bool _isSelected = false;
	private bool _isActive = true;
	
	private SpriteRenderer iconRenderer;
	private Sprite iconSpriteOn;
	private Sprite iconSpriteOff;
	private Vector3 defaultLocalPos;
	
	[System.NonSerialized]
	public Color _color = Color.white;
	
	/// <summary>
	/// X of a selected visible tab, 0.1 further left than offX; the controller also uses it as the
	/// x of new buttons.
	/// </summary>
	public static readonly float onX = -0.49f;
	
	[System.NonSerialized]
	public static readonly float offX = -0.39f;
	
	private long _endTime = 0;
	private bool _isTimerRunning = false;
	
	public string levelSetName{
		get{ return _levelSetName; }
	}
	
	public LevelMode levelMode{
		get{ return _levelMode; }
	}
	
	public bool isUnlocked{
		get{ return _isUnlocked; }
	}
	
	public bool isTimerRunning{
		get{ return _isTimerRunning; }
	}
	
	public bool isActive{
		set{ SetActive(value); }
		get{ return _isActive; }
	}
	
	private LevelModeButtonController buttonController;
	
	private string txtDaysLeft;
	
	private void Awake()
	{
		// Copies the button's current active flag, so Show and the end of the show animation
		// reactivate the button only if it was active.
		_isActive = button.isActive;
		iconRenderer = button.gameObject.GetComponent<SpriteRenderer>();
		
		UpdateTexts();
		SetTimerLabelVisible(false);
		SetNewBadgeVisible(false);
	}
	
	#region Show/Hide
	
	public void Init(string levelSetName, LevelMode levelMode, Vector3 position, Sprite iconOn, Sprite iconOff, LevelModeButtonController controller)
	{
		_levelSetName = levelSetName;
		_levelMode = levelMode;
		
		// The given position is the base for GetPosition; only its y and z are kept there, since x
		// is always replaced by onX, offX or 0.8.
		defaultLocalPos = transform.localPosition = position;
		
		iconSpriteOn = iconOn;
		iconSpriteOff = iconOff;
		
		iconRenderer.sprite = iconOn;
		infoBgRenderer.sprite = infoBgSpriteOn;
		
		buttonController = controller;
	}
	
	public void SetEndTime(long endTime)
	{
		// An end time already past stops any running countdown instead of starting one.
		if (endTime > Ixtefen.Utils.GetGMTInSeconds())
		{
			StartTimer(endTime);
		}
		else
		{
			StopTimer();
		}
	}
	
	public void Show(bool withAnimation = true, float delay = 0.0f)
	{
		Vector3 localPos = GetPosition(true, _isUnlocked, _isSelected);
		if (withAnimation)
		{
			visibleStatus = VisibleStatus.WillVisible;
			
			// Kept inactive while sliding in; OnButtonShowAnimDidFinish reactivates it when the
			// tween ends, if the tab is active.
			button.SetActive(false); // Just in case
			
			HOTween.To(transform, 0.2f,
				new TweenParms()
				.Delay(delay)
				.Prop("localPosition", localPos)
				.Ease(EaseType.EaseOutSine)
				.OnComplete(OnButtonShowAnimDidFinish));
		}
		else
		{
			visibleStatus = VisibleStatus.Visible;
			
			if (_isActive)
			{
				button.SetActive(true);
			}
			
			transform.localPosition = localPos;
		}
	}
	
	private void OnButtonShowAnimDidFinish()
	{
		visibleStatus = VisibleStatus.Visible;
		
		if (_isActive)
		{
			button.SetActive(true);
		}
	}
	
	public void Hide(bool withAnimation = true, float delay = 0.0f)
	{
		// Disabled before moving, so the tab cannot be pressed while it slides out or sits hidden.
		button.SetActive(false);
		
		Vector3 localPos = GetPosition(false, false, false);
		if (withAnimation)
		{
			visibleStatus = VisibleStatus.WillInvisible;
			
			HOTween.To(transform, 0.2f,
				new TweenParms()
				.Delay(delay)
				.Prop("localPosition", localPos)
				.OnComplete(OnButtonHideAnimDidFinish)
				.Ease(EaseType.EaseOutExpo));
		}
		else
		{
			visibleStatus = VisibleStatus.Invisible;
			
			transform.localPosition = localPos;
		}
	}
	
	private void OnButtonHideAnimDidFinish()
	{
		// Selection is cleared here, at the end of an animated hide.
		visibleStatus = VisibleStatus.Invisible;
		_isSelected = false;
	}
	
	/// <summary>
	/// Replays the current show or hide move with animation, so the tab glides to its new y; a tab
	/// in mid-slide is retargeted the same way.
	/// </summary>
	public void ChangePosition(Vector3 position)
	{
		defaultLocalPos = position;
		if ((visibleStatus == VisibleStatus.Visible) || (visibleStatus == VisibleStatus.WillVisible))
		{
			Show(true, 0.0f);
		}
		else if ((visibleStatus == VisibleStatus.Invisible) || (visibleStatus == VisibleStatus.WillInvisible))
		{
			Hide(true, 0.0f);
		}
	}
	
	#endregion Show/Hide
	
	#region Unlock
	
	public void Unlocked(bool unlocked)
	{
		_isUnlocked = unlocked;
		
		// Unlocking swaps to the on sprites and refreshes the count label; locking shows the lock
		// icon and hides the label.
		if (unlocked)
		{
			iconRenderer.sprite = iconSpriteOn;
			infoBgRenderer.sprite = infoBgSpriteOn;
			
			lockIcon.gameObject.SetActive(false);
			
			UpdateLevelStatus();
		}
		else
		{
			iconRenderer.sprite = iconSpriteOff;
			infoBgRenderer.sprite = infoBgSpriteOff;
			
			lockIcon.gameObject.SetActive(true);
			
			infoLabel.gameObject.SetActive(false);
		}
	}
	
	public void UnlockWithAnimation(float delay = 0)
	{
		StartCoroutine(_UnlockWithAnimation(delay));
	}
	
	private IEnumerator _UnlockWithAnimation(float delay)
	{
		// Small pulse animation
		yield return new WaitForSeconds(delay);
		
		// All three targets come from the scale before the pulse. At the controller's 0.9 scale, x
		// and y rise to 1.15, hold 0.75 seconds, dip to 0.8 and settle back at 0.9, about 1.2
		// seconds in all.
		var t1 = HOTween.To(transform, 0.15f,
			new TweenParms()
			.Prop("localScale", transform.localScale + new Vector3(0.25f, 0.25f, 0.0f)));
		var t2 = HOTween.To(transform, 0.15f,
			new TweenParms()
			.Prop("localScale", transform.localScale - new Vector3(0.1f, 0.1f, 0.0f)));
		var t3 = HOTween.To(transform, 0.15f,
			new TweenParms()
			.Prop("localScale", transform.localScale));
			
		var sq = new Sequence();
		sq.Append(t1);
		sq.AppendInterval(0.75f);
		sq.Append(t2);
		sq.Append(t3);
		sq.Play();
		
		// The sprites switch to unlocked as the pulse starts, not after it.
		Unlocked(true);
		
		AssetManager assetManager = AssetManager.Instance;
		if (assetManager != null)
		{
			GameObject animPrefab = assetManager.GetGameObject("Level Mode Unlock Anim");
			if (animPrefab != null)
			{
				GameObject anim = Instantiate(animPrefab) as GameObject;
				Vector3 pos = transform.position;
				// The unlock effect is spawned 0.2 units below the tab's world position and is not
				// parented to it.
				pos.y -= 0.2f;
				anim.transform.position = pos;
			}
		}
	}
	
	#endregion Unlock
	
	#region Selected
	
	public void Selected(bool selected, bool withAnimation = true, bool showPositionAnimation = true)
	{
		// Locked tabs ignore selection and keep their current color and position.
		if (!_isUnlocked)
		{
			return;
		}
		
		_isSelected = selected;
		
		Color targetColor = selected ? Color.white : new Color(0.6f, 0.6f, 0.6f);
		Vector3 targetLocalPos = GetPosition(true, true, selected);
		
		if (withAnimation)
		{
			HOTween.To(this, 0.3f, 
				new TweenParms()
				.Prop("_color", targetColor)
				.OnUpdate(UpdateColor));
				
			// With showPositionAnimation off, the animated path leaves the position alone, while
			// the instant path always snaps it.
			if (showPositionAnimation)
			{
				HOTween.To(transform, 0.3f, 
					new TweenParms()
					.Prop("localPosition", targetLocalPos)
					.Ease(EaseType.EaseInOutSine));
			}
		}
		else
		{
			_color = targetColor;
			SetColor(targetColor);
			
			transform.localPosition = targetLocalPos;
		}
	}
	
	#endregion Selected
	
	#region New Badge
	
	private Tweener[] badgeTweeners = null;
	
	public void SetNewBadgeVisible(bool visible)
	{
		// Kills the previous wobble first, so repeated calls do not stack tweens on the badge.
		if (badgeTweeners != null)
		{
			foreach (Tweener tweener in badgeTweeners)
			{
				HOTween.Kill(tweener);
			}
			
			badgeTweeners = null;
		}
		
		if (visible)
		{
			// Animate badge
			badgeTweeners = new Tweener[2];
			
			Transform badgeTransform = badge.transform;
			float rotationZ = badgeTransform.rotation.eulerAngles.z;
			// Rocks 4 degrees either side of the current z rotation; the random durations of 0.4
			// to 0.6 seconds keep several badges out of step.
			badgeTransform.rotation = Quaternion.Euler(0, 0, rotationZ - 4.0f);
			
			badgeTweeners[0] = HOTween.To(
				badgeTransform, 
				Random.Range(0.4f, 0.6f),
				new TweenParms()
				.Prop("rotation", Quaternion.Euler(0, 0, rotationZ + 4.0f))
				.Loops(-1, LoopType.Yoyo)
				.Ease(EaseType.EaseInOutSine));
			
			Vector3 scale = badgeTransform.localScale;
			// Starts at 0.8 times the current scale and swings up to 1.075 times it, looping back
			// and forth without end.
			badgeTransform.localScale = scale * 0.8f;
			
			badgeTweeners[1] = HOTween.To(
				badgeTransform, 
				Random.Range(0.4f, 0.6f),
				new TweenParms()
				.Prop("localScale", scale * 1.075f)
				.Loops(-1, LoopType.Yoyo)
				.Ease(EaseType.EaseInOutSine));
		}
		
		badge.gameObject.SetActive(visible);
		
		if (visible)
		{
			badge.Init(newBadgeText, 0.55f, new Color(1.0f, 0.149f, 0.501f), Color.white);
		}
	}
	
	private string newBadgeText
	{
		get
		{
			return I2.Loc.LocalizationManager.GetTermTranslation("SPECIAL_EVENT/MAP_TAB_NEW_BADGE");
		}
	}
	
	#endregion New Badge
	
	#region Others
	
	private void UpdateLevelStatus()
	{
		if (_isUnlocked)
		{
			var dataManager = DataManager.Instance;
			
			infoLabel.gameObject.SetActive(true);
			// The color tag greys only the total, so 12 finished of 40 shows 12/ in the label
			// color and 40 in grey.
			infoLabel.text = dataManager.GetLastFinishedLevel(levelSetName, levelMode) + "/<#bfc3c2>" + dataManager.GetTotalLevelCount(levelSetName) + "</color>";
		}
	}
	
	private void UpdateColor()
	{
		SetColor(_color);
	}
	
	private void SetColor(Color color)
	{
		iconRenderer.color = color;
		infoLabel.faceColor = color;
		infoBgRenderer.color = color;
	}
	
	#endregion Others
	
	#region Utils
	
	/// <summary>
	/// Visible tabs sit at onX when selected and at offX otherwise, and hidden ones at x 0.8. For
	/// example, a visible unselected tab based at y -1.25 ends at (-0.39, -1.25).
	/// </summary>
	private Vector3 GetPosition(bool isVisible, bool isUnlocked, bool isSelected)
	{
		Vector3 newPosition = defaultLocalPos;
		
		if (isVisible)
		{
			newPosition.x = isSelected ? onX : offX;
		}
		else
		{
			newPosition.x = 0.8f;
		}
		
		return newPosition;
	}
	
	public void SetActive(bool active)
	{
		_isActive = active;
		button.SetActive(active);
	}
	
	#endregion Utils
	
	#region Timer
	
	private IEnumerator CheckTimer()
	{
		// StopTimer clears _isTimerRunning and also stops this coroutine by name.
		while (_isTimerRunning)
		{
			long diff = _endTime - Ixtefen.Utils.GetGMTInSeconds();
			// Clamped, so a passed end time shows zeros once and then stops the countdown.
			if (diff < 0)
			{
				diff = 0;
			}
			
			int day, hour, min, sec;
			Ixtefen.Utils.GetTimeWithDay(diff, out day, out hour, out min);
			
			// More than one day left shows a day count from the localized format; otherwise the
			// label shows hours, minutes and seconds, two digits each.
			if (day > 1)
			{
				SetTimerLabel(day);
			}
			else
			{
				Ixtefen.Utils.GetTime(diff, out hour, out min, out sec);
				SetTimerLabel(hour, min, sec);
			}
			
			if (diff == 0)
			{
				StopTimer();
			}
			
			// Refreshes every second while days are shown and every 0.2 seconds otherwise,
			// regardless of the time scale.
			yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(day > 1 ? 1.0f : 0.2f));
		}
	}
	
	private void StartTimer(long endTime)
	{
		// A running countdown keeps its end time; a new end time takes effect only after
		// StopTimer.
		if (_isTimerRunning)
		{
			return;
		}
		
		_endTime = endTime;
		_isTimerRunning = true;
		
		SetTimerLabelVisible(true);
		// Started by name, so StopCoroutine with the same name can end it.
		StartCoroutine("CheckTimer");
	}
	
	private void StopTimer()
	{
		if (!_isTimerRunning)
		{
			return;
		}
		
		_isTimerRunning = false;
		StopCoroutine("CheckTimer");
		_endTime = 0;
		SetTimerLabelVisible(false);
	}
	
	private void SetTimerLabel(int days)
	{
		// The localized text is used as a format string with the day count as argument 0.
		timerLabel.text = string.Format(txtDaysLeft, days);
	}
	
	private void SetTimerLabel(int hour, int min, int sec)
	{
		timerLabel.text = hour.ToString("D2") + ":" + min.ToString("D2") + ":" + sec.ToString("D2");
	}

	private void SetTimerLabelVisible(bool visible)
	{
		timerLabel.gameObject.SetActive(visible);
	}
	
	#endregion Timer
	
	#region Events
	
	#region Button Events
	
	/// <summary>
	/// Forwards the press with this tab's level set and mode; without a controller the press is
	/// ignored.
	/// </summary>
	private void On_ButtonUp(Button button)
	{
		if (buttonController != null)
		{
			buttonController.OnButtonUp(_levelSetName, _levelMode);
		}
	}
	
	#endregion Button Events
	
	#region Language Change
	
	private void UpdateTexts()
	{
		// Caches the day-count format for SetTimerLabel and re-localizes the badge if it is
		// showing.
		txtDaysLeft = I2.Loc.LocalizationManager.GetTermTranslation("SPECIAL_EVENT/MAP_TAB_DAYS_LEFT");
		
		if (badge.gameObject.activeInHierarchy)
		{
			badge.Init(newBadgeText);
		}
	}
	
	private void OnLanguageChanged()
	{
		UpdateTexts();
	}
	
	#endregion Language Change
	
	#region User Change
	
	private void OnUserChaged(string playerId, UserData userData)
	{
		UpdateLevelStatus();
	}
	
	#endregion User Change
	
	#region User Status Change
	
	private void OnAnyOfUserLevelStatusChanged()
	{
		UpdateLevelStatus();
	}
	
	#endregion User Status Change
	
	#region Subscription 
	
	/// <summary>
	/// Subscribes while enabled; OnDisable and OnDestroy both unsubscribe, and removing a handler
	/// that is not attached has no effect.
	/// </summary>
	protected virtual void OnEnable()
	{
		SubscribeEvents();
	}

	protected virtual void OnDisable()
	{
		UnsubscribeEvents();
	}
	
	protected virtual void OnDestroy()
	{
		UnsubscribeEvents();
	}
	
	private void SubscribeEvents()
	{
		EventManager.OnLanguageChanged += OnLanguageChanged;
		EventManager.OnUserChanged += OnUserChaged;
		EventManager.OnAnyOfUserLevelStatusChanged += OnAnyOfUserLevelStatusChanged;
	}
	
	private void UnsubscribeEvents()
	{
		EventManager.OnLanguageChanged -= OnLanguageChanged;
		EventManager.OnUserChanged -= OnUserChaged;
		EventManager.OnAnyOfUserLevelStatusChanged -= OnAnyOfUserLevelStatusChanged;
	}
	
	#endregion Subscription
	
	#endregion Events
}
