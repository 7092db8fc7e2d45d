/*
 * Drives one booster slot on the game board. It picks the icon sprite from the booster type and
 * enabled state, copies the item count into a badge, and draws a circular refill timer. StartTimer
 * records both server time and unscaled game time. Update moves the progress arc forward from
 * their sum until it reaches a full turn. Then OnTimersUp asks the data manager to fill the item
 * and restarts the timer while refills remain. ShowUnlockAnim plays a bounce with a fading icon
 * overlay and reports the finish to the game board by message.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class BoosterButton : GameBoardButton {
	private BoosterType _boosterType;
	private bool _isTimerRunning;
	private float timerStartGameTime;
	private double timerStartRealTime;
	private double progressStartTime;
	private float progressDuration;
	private SpriteRenderer iconSpriteRenderer;
	private DataManager dataManager;
	
	/// <summary>
	/// -1 means no count has been set yet, so the first SetCount call, even with zero, passes the
	/// equality check and updates the badge.
	/// </summary>
	private int _count = -1;
	private bool _isBoosterEnabled = true;
	
	public GameBoard gameBoard;
	public Transform icon;
	public BoosterButtonBadge badge;
	public BuildCircleMesh progress;
	public List<BoosterButtonSprite> sprites = new List<BoosterButtonSprite>();
	public GameObject unlockAnimPrefab;
	
	public BoosterType boosterType { get { return _boosterType; } }
	public bool isBoosterEnabled { get { return true; } }
	public bool isTimerRunning { get { return _isTimerRunning; } }
	public int count {
		get { return _count; }
		set { SetCount(value); }
	}
	
	protected override void Awake() {
		base.Awake();
		
		iconSpriteRenderer = icon.GetComponent<SpriteRenderer>();
		dataManager = DataManager.Instance;
		
		badge.Hide();
	}
	
	protected override void Update() {
		base.Update();
		
		if (_isTimerRunning) {
			// Current server time is estimated as the server time sampled in StartTimer plus the
			// unscaled seconds since then, so pausing or time scaling does not slow the arc.
			// Example: startTime 100, duration 60 and sampled server time 130 give 0.5 (180
			// degrees) at start, and 1.0 after 30 more unscaled seconds.
			double timerStopRealTime = timerStartRealTime + (Time.unscaledTime - timerStartGameTime);
			float progressNormalized = (float)((timerStopRealTime - progressStartTime) / progressDuration);
			if (progressNormalized > 1f) progressNormalized = 1f;
			
			progress.startAngle = 360f * progressNormalized;
			
			// The clamp above makes exact equality reachable. OnTimersUp stops the timer first and
			// may then start a new one.
			if (progressNormalized == 1f) OnTimersUp();
		}
	}
	
	private void UpdateSprite() {
		// sprites needs an entry for the current type, None included; a missing one gives -1 and
		// the indexing below throws.
		int currentSpriteIndex = GetSpriteIndex(_boosterType);
		iconSpriteRenderer.sprite = _isBoosterEnabled ? sprites[currentSpriteIndex].activeSprite : sprites[currentSpriteIndex].passiveSprite;
		iconSpriteRenderer.transform.localScale = (_boosterType != BoosterType.None) ? Vector3.one : new Vector3(0.9f, 0.9f, 1f);
	}
	
	private int GetSpriteIndex(BoosterType type) {
		for (int i = 0; i < sprites.Count; i++) {
			if (sprites[i].boosterType == type) return i;
		}
		
		return -1;
	}
	
	public void SetBoosterType(BoosterType type) {		
		// Switching type resets the enabled state, icon, timer and badge; passing the same type
		// again changes nothing here.
		if (_boosterType != type) {
			_boosterType = type;
			_isBoosterEnabled = true;
			
			UpdateSprite();
			StopTimer();
			badge.Reset();
		}
		
		// This runs after badge.Reset, which activates the badge through SetNumber, so a None slot
		// ends up hidden.
		if (type == BoosterType.None) {
			badge.Hide();
		}
	}
	
	public void SetCount(int count) {
		if (count == _count) return;
		
		_count = count;
		// Setting the badge number also makes the badge visible.
		badge.number = count;
	}
	
	public void UseSoftCoin(bool use) {
		badge.UseSoftCoin(use);
	}
	
	public void StartTimer(long startTime, float duration) {
		// The arc object is switched on only when the timer goes from stopped to running. A
		// restart while running just resamples the clocks and the range.
		if (!_isTimerRunning) {
			progress.gameObject.SetActive(true);
		}
		
		_isTimerRunning = true;
		timerStartRealTime = Ixtefen.Utils.GetGMTInSeconds();
		timerStartGameTime = Time.unscaledTime;
		
		progressStartTime = startTime;
		progressDuration = duration;
		
		// A start time ahead of the sampled server time is clamped to it, so progress starts at
		// zero rather than negative.
		if (progressStartTime > timerStartRealTime) { 
			progressStartTime = timerStartRealTime;
		}
		
		float progressNormalized = (float)((timerStartRealTime - progressStartTime) / progressDuration);
		if (progressNormalized > 1f) progressNormalized = 1f;
		
		progress.startAngle = 360f * progressNormalized;
	}
	
	public void StopTimer() {
		if (!_isTimerRunning) return;
		
		_isTimerRunning = false;
		progress.gameObject.SetActive(false);
	}
	
	private void OnTimersUp() {
		StopTimer();
	
		InGameItem inGameItem = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(boosterType));
		InGameItemTimeCost timeCost = inGameItem.settings.timeCost;
		// The returned count decides the next step. If refills were added, the badge takes the new
		// count and the timer restarts only while the count is below maxAutoFillCount. If none
		// were added, the timer restarts from the item's fillStartTime.
		int filledCount = dataManager.FillInGameItem(inGameItem);
		
		if (filledCount > 0) {
			int count = inGameItem.count;
			
			SetCount(count);
			
			if (count < timeCost.maxAutoFillCount) {
				StartTimer(inGameItem.fillStartTime, timeCost.amount);
			}
		} else {
			StartTimer (inGameItem.fillStartTime, timeCost.amount);
		}
	}
	
	public void SetBoosterEnabled(bool enabled) {
		if (_isBoosterEnabled != enabled) {
			_isBoosterEnabled = enabled;
			UpdateSprite();
			
			badge.UsePassiveBg(!enabled);
		}
	}
	
	public void ShowUnlockAnim() {
		// A copy of the current icon, tinted yellow at 0.75 alpha, is parented to the button. It
		// waits 0.25 s, fades out over 0.6 s and is destroyed when the fade ends, while it scales
		// to 1.5 over 0.8 s.
		GameObject unlockAnimGO = (GameObject)Instantiate(unlockAnimPrefab);
		unlockAnimGO.transform.parent = this.transform;
		unlockAnimGO.transform.localPosition = new Vector3(0f, 0f, -0.05f);
		unlockAnimGO.transform.localScale = new Vector3(1f, 1f, 1f);
		
		SpriteRenderer unlockAnimSR = unlockAnimGO.GetComponent<SpriteRenderer>();
		unlockAnimSR.sprite = iconSpriteRenderer.sprite;
		unlockAnimSR.color = new Color(1f, 1f, 0f, 0.75f);
		
		HOTween.To(unlockAnimSR, 0.6f, new TweenParms().Delay(0.25f).Prop("color", new Color(1f, 1f, 0f, 0f)).OnComplete(OnUnlockAnimColorAnimDidFinish, unlockAnimGO));
		HOTween.To(unlockAnimGO.transform, 0.8f, new TweenParms().Prop("localScale", new Vector3(1.5f, 1.5f, 1.5f)));
		
		Tweener anim0 = HOTween.To(this.transform, 0.4f, new TweenParms().Prop("localScale", new Vector3(1.14f, 1.14f, 1f)).Ease(EaseType.EaseOutSine));
		Tweener anim1 = HOTween.To(this.transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(0.93f, 0.93f, 1f)).Ease(EaseType.EaseInOutSine));
		Tweener anim2 = HOTween.To(this.transform, 0.1f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutSine));
		
		// The button itself grows to 1.14 over 0.4 s, holds for 0.25 s, dips to 0.93 and returns
		// to 1, 0.9 s in all. After that the game board is notified.
		Sequence anim = new Sequence(new SequenceParms().OnComplete(OnUnlockAnimDidFinish));
		anim.Append(anim0);
		anim.AppendInterval(0.25f);
		anim.Append(anim1);
		anim.Append(anim2);
		anim.Play();
		
		soundManager.Play("Booster Unlock", 1f);
	}
	
	private void OnUnlockAnimColorAnimDidFinish(TweenEvent e) {
		// The overlay GameObject arrives as the first parameter given to OnComplete.
		Destroy((GameObject)e.parms[0]);
	}
	
	private void OnUnlockAnimDidFinish() {
		gameBoard.gameObject.SendMessage("OnBoosterButtonUnlockAnimDidFinish", this);
	}
}
