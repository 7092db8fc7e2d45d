/*
 * Runs the level-complete popup. Init records the results, queues one score line per scoring part,
 * shows the rewards as "-" and picks the result sprite. OnEnterScreen then starts the score
 * count-up and the star reveal side by side. Score steps chain through tween completion messages
 * sent by method name. The total title's fade-in starts the reward count-up, which credits coins
 * and energy to DataManager as the numbers rise and saves user data at the end. FinishAnimations
 * jumps the star, score and reward stages to their end states; Restart and Next call it first and
 * wait half a second if it cut anything short.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using TMPro;
using Ixtefen;

public class LevelCompletePopupContent : PopupContent
{
	private const float scoreTitleAnimTime = 0.1f;
	private const float scoreAnimTime = 0.5f;

	/// <summary>
	/// Indexed by star position: soundStars, stars, starBgs and starParticles each need an entry
	/// for every star that can be earned.
	/// </summary>
	[Header("Sounds")]
	public AudioClip[] soundStars;

	/// <summary>
	/// Each star flies in onto the matching entry of starBgs, takes that background's scale and
	/// rotation as its target, and is then reparented under it.
	/// </summary>
	[Header("Linked Objects")]
	public GameObject[] stars;
	public GameObject[] starBgs;
	public ParticleSystem[] starParticles;
	public SpriteRenderer masterSpriteRenderer;

	public TextMeshPro scoreTitleLabel;
	public TextMeshPro scoreLabel;
	public TextMeshPro rewardTitleLabel;
	public TextMeshPro coinRewardLabel;
	public Transform coinRewardIcon;
	public Transform coinRewardIconClone;
	public TextMeshPro energyRewardLabel;
	public Transform energyRewardIcon;
	public Transform energyRewardIconClone;
	public StandardButton btnRestart;
	public StandardButton btnNext;

	public EnergyCostLabel energyCostLabel;

	private GameController gameController;

	private DataManager dataManager;
	private SoundManager soundManager;
	private QualityManager.QualityLevel qualityLevel;

	private string levelSetName;
	private int level;
	private int totalScore;
	private int totalStarCount;
	private int totalCoinRewards;
	private int totalEnergyRewards;
	/// <summary>
	/// Amounts already credited to the user; SetRewards only credits the rise beyond these, so
	/// repeated updates never credit the same unit twice.
	/// </summary>
	private int oldTotalCoinRewards;
	private int oldTotalEnergyRewards;

	private int levelStartEnergyCost;
	private bool hasInfiniteEnergy;

	/// <summary>
	/// Public so HOTween can tween it by name, and NonSerialized so Unity does not store it; holds
	/// the running score shown while counting up.
	/// </summary>
	[System.NonSerialized]
	public int scoreAnimScore;   // animation related
	/// <summary>
	/// Index into scoreAnimSteps of the line currently shown.
	/// </summary>
	private int scoreAnimStep;
	/// <summary>
	/// Tweened Z angle, copied onto the flying star's rotation on each update.
	/// </summary>
	[System.NonSerialized]
	public float starAnimRotation;  // animation related

	/// <summary>
	/// One entry per score line, in the order Init adds them.
	/// </summary>
	private List<ScoreAnimItem> scoreAnimSteps = new List<ScoreAnimItem>();

	private bool isStarAnimPlaying;
	private bool isScoreAnimPlaying;
	/// <summary>
	/// -1 means the count-up has not started and the label shows "-"; the start callback sets it to
	/// 0 before it counts up to the total.
	/// </summary>
	[System.NonSerialized]
	public int rewardAnimCoinCount = -1;
	[System.NonSerialized]
	public int rewardAnimEnergyCount = -1;
	/// <summary>
	/// Once true, FinishAnimations leaves the rewards alone unless the star or score stage was also
	/// skipped.
	/// </summary>
	private bool isRewardAnimDidFinish;
	private Sequence rewardAnimSeq;
	/// <summary>
	/// Star whose fly-in is under way, or -1 between stars; used to play its sound when the reveal
	/// is skipped.
	/// </summary>
	private int playingStarAnimIndex = -1;

	/// <summary>
	/// Must run before the popup enters the screen, since OnEnterScreen plays the steps and totals
	/// gathered here.
	/// </summary>
	public void Init(GameController controller, NewScoreKeeper scoreKeeper)
	{
		gameController = controller;
		soundManager = controller.soundManager;
		dataManager = DataManager.Instance;
		qualityLevel = QualityManager.qualitySettings.gameQuality;
		levelSetName = gameController.levelSetName;
		LevelMode levelMode = gameController.levelMode;
		level = gameController.level;

		AssetManager assetManager = (AssetManager)Object.FindObjectOfType(typeof(AssetManager));

		LevelStats stats = gameController.levelStats;
		NewScoreKeeper.NewScore scores = scoreKeeper.score;

		popup.SetTitleText(string.Format(LocalizationManager.GetTermTranslation("GAMEPLAY/LEVEL_X"), level));

		rewardTitleLabel.text = LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/REWARDS");

		btnNext.text = LocalizationManager.GetTermTranslation("BUTTON/NEXT").ToUpper();

		levelStartEnergyCost = dataManager.energySettings.LevelStartEnergyCost(levelSetName, level);
		hasInfiniteEnergy = dataManager.userData.hasInfiniteEnergy;
		// No cost label when restarting is free, either through infinite energy or a zero or
		// negative cost.
		if (hasInfiniteEnergy || levelStartEnergyCost <= 0)
		{
			energyCostLabel.Hide();
		}
		else
		{
			energyCostLabel.SetCount(levelStartEnergyCost);
		}

		// scores
		AddScoreAnimation(LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/SLASH"), scores.sliceScore);
		// Apart from the slash line, parts are queued only when they added points; with slash 1200
		// and combo 300 the steps count 0→1200, then 1200→1500.
		if (scores.bonusCatchScore > 0)
		{
			AddScoreAnimation(LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/BONUS_CATCH"), scores.bonusCatchScore);
		}
		if (scores.comboScore > 0)
		{
			AddScoreAnimation(string.Format(LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/X_COMBO"), stats.maxCombo), scores.comboScore);
		}
		if (scores.lastSliceScore > 0)
		{
			AddScoreAnimation(LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/LAST_SLASH"), scores.lastSliceScore);
		}
		if (scores.extraMoveScore > 0)
		{
			AddScoreAnimation(LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/EXTRA_SLASH"), scores.extraMoveScore);
		}

		// Stars start hidden; ShowScoreStar activates each one as it flies in.
		foreach (GameObject starObject in stars)
		{
			starObject.SetActive(false);
		}

		totalScore = scores.totalScore;
		totalStarCount = scoreKeeper.numStars;
		totalCoinRewards = stats.totalLevelCoinRewards;
		// The energy reward depends on how many stars were earned.
		totalEnergyRewards = dataManager.energySettings.LevelCompleteEnergyReward(levelSetName, level, totalStarCount);
		// Both counts are still -1 here, so the labels read "-" and nothing is credited, because
		// -1 never exceeds the credited 0; the call also lays out the reward row.
		SetRewards(rewardAnimCoinCount, rewardAnimEnergyCount);

		// The sprite key combines mode and star count, e.g. Casual with 2 stars gives "Master
		// Success 2".
		string levelType = (levelMode == LevelMode.Casual ? "Master Success " : "Ninja Success ") + totalStarCount;
		masterSpriteRenderer.sprite = assetManager.GetSprite(levelType);

		gameController.musicManager.Play("Level Complete", -1f, 0f);

		AchievementManager.LevelCompleted(level, gameController);
		AnalyticsManager.LevelCompleted(levelSetName, levelMode, level, totalScore);
	}

	// Score Animation -----------------------------------------
	private void AddScoreAnimation(string title, int score)
	{
		// Negative scores are skipped; zero is kept, so the slash line is still shown when it
		// scored nothing.
		if (score < 0) return;

		scoreAnimSteps.Add(new ScoreAnimItem(title, score));
	}

	/// <summary>
	/// Starts the running total at 0; from here each step triggers the next through tween
	/// completion messages.
	/// </summary>
	private void PlayScoreAnimation()
	{
		isScoreAnimPlaying = true;
		scoreAnimScore = 0;
		PlayScoreAnim(0);
	}

	private void PlayScoreAnimNextStep()
	{
		PlayScoreAnim(scoreAnimStep + 1);
	}

	/// <summary>
	/// Shows the step's title and counts its score up; the first title appears at once, and later
	/// ones fade in first. Past the last step it goes to the finish handler, which with an empty
	/// list leads straight to the total title.
	/// </summary>
	private void PlayScoreAnim(int step)
	{
		if (scoreAnimSteps.Count > step)
		{
			scoreAnimStep = step;
			scoreTitleLabel.text = scoreAnimSteps[step].title;

			if (step > 0)
			{
				FadeScoreTitle(0f, 1f, "ShowScoreAnimation");
			}
			else
			{
				ShowScoreAnimation();
			}
		}
		else
		{
			scoreAnimStep = 0;
			OnScoreAnimationDidFinish();
		}
	}

	/// <summary>
	/// Snaps the title's alpha to from and tweens it to to over 0.15s, then sends
	/// onCompleteFunction as a message to this GameObject. Renaming a target method breaks the
	/// chain without any error. Fading in also pops the title from 1.3x back to its current scale.
	/// </summary>
	private void FadeScoreTitle(float from, float to, string onCompleteFunction)
	{
		// fade animation
		Color fromColor = scoreTitleLabel.color;
		fromColor.a = from;
		scoreTitleLabel.color = fromColor;

		Color toColor = fromColor;
		toColor.a = to;
		HOTween.To(scoreTitleLabel, 0.15f,
			new TweenParms().Prop("color", toColor)
			.OnComplete(gameObject, onCompleteFunction));

		// scale animation
		if (from < to)
		{
			HOTween.From(scoreTitleLabel.transform, 0.15f,
				new TweenParms()
				.Prop("localScale", new Vector3(1.3f, 1.3f, 1f)));
		}
	}

	/// <summary>
	/// Counts from the running total to that total plus this step's score; e.g. a running 1200 and
	/// a combo of 300 count 1200→1500.
	/// </summary>
	private void ShowScoreAnimation()
	{
		int titleScore = scoreAnimSteps[scoreAnimStep].score;
		int animFromScore = scoreAnimScore;
		int animToScore = scoreAnimScore + titleScore;

		ShowScoreAnimation(animFromScore, animToScore);
	}

	/// <summary>
	/// Shows from immediately, then tweens scoreAnimScore over 0.6s, refreshing the label each
	/// update and messaging OnScoreAnimationDidFinish at the end.
	/// </summary>
	private void ShowScoreAnimation(int from, int to)
	{
		scoreAnimScore = from;
		OnScreAnimationUpdate();

		HOTween.To(this, 0.6f,
		   new TweenParms().Prop("scoreAnimScore", to)
		   .OnUpdate(OnScreAnimationUpdate)
		   .OnComplete(gameObject, "OnScoreAnimationDidFinish"));
	}

	private void OnScreAnimationUpdate()
	{
		// n0 adds thousands separators and no decimals, e.g. 1500 shows as "1,500" under an
		// English culture.
		scoreLabel.text = scoreAnimScore.ToString("n0");
	}

	private void OnScoreAnimationDidFinish()
	{
		// Fades the current title out, then either moves to the next step or shows the total.
		FadeScoreTitle(1f, 0f, scoreAnimSteps.Count > (scoreAnimStep + 1) ? "PlayScoreAnimNextStep" : "ShowScoreTotalTitle");
	}

	/// <summary>
	/// The label shows the stored totalScore rather than the summed steps, and the completion of
	/// its fade-in starts the reward count-up.
	/// </summary>
	private void ShowScoreTotalTitle()
	{
		scoreTitleLabel.text = GetScoreTotalTitle();
		scoreLabel.text = totalScore.ToString("n0");
		FadeScoreTitle(0f, 1f, "PlayRewardAnimation");

		// Cleared so that FinishAnimations no longer resets the score display unless the stars
		// were skipped.
		isScoreAnimPlaying = false;
	}

	private string GetScoreTotalTitle()
	{
		return LocalizationManager.GetTermTranslation("LEVEL_COMPLETE/TOTAL");
	}
	//-----------------------------------------------------------

	// Score star Animation -----------------------------------------
	private IEnumerator PlayScoreStarAnimation()
	{
		// Runs alongside the score count-up; the flag lets FinishAnimations and OnWillExitScreen
		// stop the reveal chain.
		isStarAnimPlaying = true;

		float totalScoreAnimTime = scoreAnimSteps.Count * 0.7f;
		float delay = totalScoreAnimTime - 1.75f;

		delay = 0f;

		if (delay > 0f) yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));

		// Reveals start 0.65s apart; with zero stars nothing animates and the idle pulse never
		// starts.
		if (totalStarCount > 0)
		{
			StartCoroutine(ShowScoreStar(0, 0.65f));
		}
	}

	private IEnumerator ShowScoreStar(int index, float delay)
	{
		// Exits when the reveal was skipped or the popup is leaving, so a chain that was waiting
		// between stars does not bring a star back in.
		if (!isStarAnimPlaying) yield break;

		playingStarAnimIndex = index;

		stars[index].SetActive(true);

		Transform t = stars[index].transform;
		Transform bgT = starBgs[index].transform;

		float animTime = 0f;
		Vector3 startScale;
		// High quality flies in larger and slower (7x over 0.3s) than other levels (2.5x over
		// 0.2s).
		if (qualityLevel == QualityManager.QualityLevel.High)
		{
			animTime = 0.3f;
			startScale = new Vector3(7f, 7f, 1f);
		}
		else
		{
			animTime = 0.2f;
			startScale = new Vector3(2.5f, 2.5f, 1f);
		}

		Vector3 pos = t.localPosition;
		pos.z -= 1f;
		// The star comes in from one unit nearer in Z to its resting place.
		HOTween.From(t, animTime, new TweenParms().Prop("localPosition", pos).Ease(EaseType.EaseOutSine));

		t.localScale = startScale;
		// Scales from startScale to its background's scale; on completion, index is passed to
		// OnScoreStarAnimDidFinish.
		HOTween.To(t, animTime, new TweenParms()
			.Prop("localScale", bgT.localScale)
			.Ease(EaseType.EaseOutSine).OnComplete(OnScoreStarAnimDidFinish, index));

		// Spins down from 2000 or 70 degrees to the background's Z angle, and
		// OnScoreStarRotationAnimUpdate writes this onto the star on each update.
		starAnimRotation = qualityLevel == QualityManager.QualityLevel.High ? 2000f : 70f;
		HOTween.To(this, animTime, new TweenParms()
			.Prop("starAnimRotation", bgT.localRotation.eulerAngles.z)
			.Ease(EaseType.EaseInOutSine).OnUpdate(OnScoreStarRotationAnimUpdate, t));

		// The star also gets a random start angle and its own rotation tween toward the
		// background, over the same time.
		t.localRotation = Quaternion.Euler(0, 0, Random.Range(4000f, 5000f));
		HOTween.To(t, animTime, new TweenParms()
			 .Prop("localRotation", bgT.localRotation)
			 .Ease(EaseType.EaseInOutSine));

		SpriteRenderer r = stars[index].GetComponent<SpriteRenderer>();
		// Fades in from transparent over half the fly-in time.
		HOTween.From(r, animTime * 0.5f, new TweenParms()
			.Prop("color", new Color(1f, 1f, 1f, 0f))
			.Ease(EaseType.EaseOutSine));

		// Waits in unscaled time, so a paused or slowed time scale does not hold up the reveal,
		// then starts the next star.
		if (index < (totalStarCount - 1))
		{
			yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
			StartCoroutine(ShowScoreStar(index + 1, delay));
		}
	}

	/// <summary>
	/// parms[0] is the star Transform passed in by ShowScoreStar.
	/// </summary>
	private void OnScoreStarRotationAnimUpdate(TweenEvent data)
	{
		((Transform)data.parms[0]).localRotation = Quaternion.Euler(0, 0, starAnimRotation);
	}

	/// <summary>
	/// Runs when a star's scale tween lands. It bursts 150 or 50 particles depending on quality,
	/// parents the star under its background so the idle pulse moves it too, shakes the popup and
	/// plays that star's sound.
	/// </summary>
	private void OnScoreStarAnimDidFinish(TweenEvent data)
	{
		int index = (int)data.parms[0];
		starParticles[index].gameObject.SetActive(true);
		starParticles[index].Emit(qualityLevel == QualityManager.QualityLevel.High ? 150 : 50);
		stars[index].transform.parent = starBgs[index].transform;

		// shake
		popup.Shake(0.075f, 0.35f, 0f);
		soundManager.Play(soundStars[index], 1f);

		playingStarAnimIndex = -1;

		// Only the last earned star ends the reveal and starts the idle pulse.
		if (index == (totalStarCount - 1))
		{
			isStarAnimPlaying = false;

			PlayStarIdleAnimation();
		}
	}
	//-----------------------------------------------------------

	// Star Anim
	private void PlayStarIdleAnimation()
	{
		// Each cycle lasts startDelay + 0.3 + 0.2 + 0.3 + endDelay = 6.2s (e.g. 2 + 0.8 + 3.4), so
		// the 0.2s stagger between backgrounds holds across loops.
		PlayStarIdleAnimation(0, 2f, 3.4f);
		PlayStarIdleAnimation(1, 2.2f, 3.2f);
		PlayStarIdleAnimation(2, 2.4f, 3f);
	}

	/// <summary>
	/// Pulses one background to 1.03x of its current scale and back, in a sequence that restarts
	/// endlessly.
	/// </summary>
	private void PlayStarIdleAnimation(int starIndex, float startDelay, float endDelay)
	{
		Transform t = starBgs[starIndex].transform;
		Vector3 startScale = t.localScale;
		Tweener starAnim1 = HOTween.To(t, 0.3f, new TweenParms().Prop("localScale", (startScale * 1.03f)).Ease(EaseType.EaseInOutSine));
		Tweener starAnim2 = HOTween.To(t, 0.3f, new TweenParms().Prop("localScale", startScale).Ease(EaseType.EaseInOutSine));
		Sequence animSeq = new Sequence(new SequenceParms());
		animSeq.AppendInterval(startDelay);
		animSeq.Append(starAnim1);
		animSeq.AppendInterval(0.2f);
		animSeq.Append(starAnim2);
		animSeq.AppendInterval(endDelay);
		animSeq.loops = -1;
		animSeq.loopType = LoopType.Restart;
		animSeq.Play();
	}

	// Reward Anim ---------------------------------------------
	private void PlayRewardAnimation()
	{
		// Coins count up over 0.3s and energy over 0.2s; a zero reward still gets a 0.01s tween so
		// that its start callback turns "-" into 0.
		Tweener coinRewardAnim = HOTween.To(this, totalCoinRewards > 0 ? 0.3f : 0.01f, new TweenParms()
				.Prop("rewardAnimCoinCount", totalCoinRewards)
				.OnStart(OnCoinRewardAnimStart)
				.OnUpdate(OnRewardAnimationUpdate)
				.OnComplete(OnCoinRewardAnimDidFinish));

		Tweener energyRewardAnim = HOTween.To(this, totalEnergyRewards > 0 ? 0.2f : 0.01f, new TweenParms()
			.Prop("rewardAnimEnergyCount", totalEnergyRewards)
			.OnStart(OnEnergyRewardAnimStart)
			.OnUpdate(OnRewardAnimationUpdate)
			.OnComplete(OnEnergyRewardAnimDidFinish));

		// Coins run first, then energy, with a 0.2s gap only when both are non-zero; completing
		// the sequence saves the credited rewards.
		rewardAnimSeq = new Sequence(new SequenceParms().OnComplete(OnRewardAnimationDidFinish));
		if (coinRewardAnim != null)
		{
			rewardAnimSeq.Append(coinRewardAnim);
			if (totalCoinRewards > 0 && totalEnergyRewards > 0)
			{
				rewardAnimSeq.AppendInterval(0.2f);
			}
		}
		if (energyRewardAnim != null)
		{
			rewardAnimSeq.Append(energyRewardAnim);
		}
		rewardAnimSeq.Play();
	}

	/// <summary>
	/// Moving from -1 to 0 before the count-up is what makes the label leave "-".
	/// </summary>
	private void OnCoinRewardAnimStart()
	{
		rewardAnimCoinCount = 0;
		SetRewards(rewardAnimCoinCount, rewardAnimEnergyCount);

		if (totalCoinRewards > 0)
		{
			// The clone starts on the real icon, grows to 1.75x and fades out over about 0.6s,
			// then is hidden, leaving the real icon in place.
			coinRewardIconClone.gameObject.SetActive(true);
			coinRewardIconClone.localPosition = coinRewardIcon.localPosition;
			HOTween.To(coinRewardIconClone, 0.6f, new TweenParms().Prop("localScale", new Vector3(1.75f, 1.75f, 1f)));
			HOTween.To(coinRewardIconClone.GetComponent<SpriteRenderer>(), 0.61f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).OnComplete(OnCoinRewardIconAnimDidFinish));
		}
	}

	private void OnCoinRewardIconAnimDidFinish()
	{
		coinRewardIconClone.gameObject.SetActive(false);
	}

	private void OnCoinRewardAnimDidFinish()
	{
	}

	private void OnEnergyRewardAnimStart()
	{
		rewardAnimEnergyCount = 0;
		SetRewards(rewardAnimCoinCount, rewardAnimEnergyCount);

		if (totalEnergyRewards > 0)
		{
			energyRewardIconClone.gameObject.SetActive(true);
			energyRewardIconClone.localPosition = energyRewardIcon.localPosition;
			HOTween.To(energyRewardIconClone, 0.6f, new TweenParms().Prop("localScale", new Vector3(1.75f, 1.75f, 1f)));
			HOTween.To(energyRewardIconClone.GetComponent<SpriteRenderer>(), 0.61f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).OnComplete(OnEnergyRewardIconAnimDidFinish));
		}
	}

	private void OnEnergyRewardIconAnimDidFinish()
	{
		energyRewardIconClone.gameObject.SetActive(false);
	}

	private void OnEnergyRewardAnimDidFinish()
	{
	}

	private void OnRewardAnimationUpdate()
	{
		SetRewards(rewardAnimCoinCount, rewardAnimEnergyCount);
	}

	/// <summary>
	/// Persists what SetRewards credited; FinishAnimations also calls it when rewards are skipped.
	/// </summary>
	private void OnRewardAnimationDidFinish()
	{
		isRewardAnimDidFinish = true;
		rewardAnimSeq = null;
		dataManager.userData.Save();
	}

	/// <summary>
	/// Credits only the rise above what is already credited, so update counts of 0, 4, 9 and 10
	/// credit 4, 5 and 1, which makes 10 in all. Negative counts only show "-".
	/// </summary>
	private void SetRewards(int coinCount, int energyCount)
	{
		if (coinCount > oldTotalCoinRewards)
		{
			int diff = coinCount - oldTotalCoinRewards;
			dataManager.SetSoftCoin(dataManager.softCoin + diff, false);
			oldTotalCoinRewards = coinCount;
		}
		if (energyCount > oldTotalEnergyRewards)
		{
			InGameItem energyItem = dataManager.energyItem;
			int diff = energyCount - oldTotalEnergyRewards;
			dataManager.ChangeInGameItemCount(energyItem, energyItem.count + diff, false);
			oldTotalEnergyRewards = energyCount;
		}

		coinRewardLabel.text = coinCount >= 0 ? coinCount.ToString() : "-";
		energyRewardLabel.text = energyCount >= 0 ? energyCount.ToString() : "-";

		float spaceW = 0.05f;	// space between one icon and the other
		float middleSpaceW = 0.2f;	// space between left and right

		// Centres the row on x=0 as coin text, gap, coin icon, middle gap, energy text, gap,
		// energy icon.
		float textW = Utils.GetTextWidth(coinRewardLabel, true);
		float iconW = coinRewardIcon.GetComponent<Renderer>().bounds.size.x;
		float itemW = textW + spaceW + iconW;

		float textW2 = Utils.GetTextWidth(energyRewardLabel, true);
		float iconW2 = energyRewardIcon.GetComponent<Renderer>().bounds.size.x;
		float itemW2 = textW2 + spaceW + iconW2;

		float totalW = itemW + middleSpaceW + itemW2;

		Transform t = null;
		Vector3 p = Vector3.zero;

		t = coinRewardLabel.transform;
		p = t.localPosition;
		// Example: coin text 0.4 and icon 0.3 give itemW 0.75, energy text 0.2 and icon 0.3 give
		// itemW2 0.55, and totalW is 1.5. The centres are then -0.55, -0.15, 0.3 and 0.6.
		p.x = -totalW * 0.5f + textW * 0.5f;
		t.localPosition = p;

		t = coinRewardIcon.transform;
		p = t.localPosition;
		p.x = -totalW * 0.5f + itemW - iconW * 0.5f;
		t.localPosition = p;

		t = energyRewardLabel.transform;
		p = t.localPosition;
		p.x = totalW * 0.5f - itemW2 + textW2 * 0.5f;
		t.localPosition = p;

		t = energyRewardIcon.transform;
		p = t.localPosition;
		p.x = totalW * 0.5f - iconW2 * 0.5f;
		t.localPosition = p;
	}

	private int GetRewardAmount(int starCount)
	{
		// Base reward times stars, e.g. 10 per star with 3 stars gives 30.
		return dataManager.basicSettings.levelCompleteReward * starCount;
	}

	/// <summary>
	/// Jumps whatever is still animating to its final state and returns true if anything was cut
	/// short. Skipping the stars also forces the score and reward stages to finish.
	/// </summary>
	private bool FinishAnimations()
	{
		bool finishedStarAnim = false;
		bool finishedScoreAnim = false;
		bool finishedRewardAnim = false;

		if (isStarAnimPlaying)
		{
			// Only earned stars are shown. Each is snapped under its background at z -0.1, with
			// unit scale, no rotation and full opacity, and without particles or shake.
			for (int i = 0; i < totalStarCount; i++)
			{
				Transform t = stars[i].transform;
				Transform bgT = starBgs[i].transform;

				SpriteRenderer r = stars[i].GetComponent<SpriteRenderer>();

				HOTween.Kill(t);
				HOTween.Kill(r);

				t.parent = bgT;
				t.localPosition = new Vector3(0f, 0f, -0.1f);
				t.localScale = Vector3.one;
				t.localRotation = Quaternion.identity;
				r.color = Color.white;
				stars[i].SetActive(true);
			}

			// Plays the sound of a star that was in flight, because its completion callback is
			// killed.
			if (playingStarAnimIndex >= 0)
			{
				soundManager.Play(soundStars[playingStarAnimIndex], 1f);
			}

			isStarAnimPlaying = false;
			finishedStarAnim = true;
		}

		// Shows the total title and score with the title fully visible.
		if(finishedStarAnim || isScoreAnimPlaying)
		{
			HOTween.Kill(scoreTitleLabel);
			HOTween.Kill(scoreTitleLabel.transform);
			Color scoreTitleLabelColor = scoreTitleLabel.color;
			scoreTitleLabelColor.a = 1f;
			scoreTitleLabel.color = scoreTitleLabelColor;
			scoreTitleLabel.transform.localScale = Vector3.one;
			scoreTitleLabel.text = GetScoreTotalTitle();

			scoreLabel.text = totalScore.ToString("n0");

			isScoreAnimPlaying = false;
			finishedScoreAnim = true;
		}

		// Credits the rest of the rewards at once and saves; SetRewards adds only what the
		// count-up had not yet credited.
		if (finishedStarAnim || finishedScoreAnim || !isRewardAnimDidFinish)
		{
			isRewardAnimDidFinish = true;

			finishedRewardAnim = true;

			if (rewardAnimSeq != null)
			{
				HOTween.Kill(rewardAnimSeq);
			}
			SetRewards(totalCoinRewards, totalEnergyRewards);
			OnRewardAnimationDidFinish();
		}

		if (finishedStarAnim || finishedScoreAnim || finishedRewardAnim)
		{
			// Stops the tweens that target this component: score, rotation and reward counts.
			HOTween.Kill(this);

			return true;
		}
		
		return false;
	}
	// ---------------------------------------------

	private void On_ButtonUp(Button button)
	{
		// Finishes the animations first, so rewards are credited and saved before leaving.
		if (button == null) return;

		bool hasAnimation = FinishAnimations();
		string name = button.buttonName;

		if (name == "Restart")
		{
			RestartGameButtonPressed(hasAnimation);
		}
		else if (name == "Next")
		{
			// Waits 0.5s after a skip so the final state can be seen.
			StartCoroutine(GotoTheNextLevel(hasAnimation ? 0.5f : 0f));
			LogEvent("Next");
		}
	}

	private void RestartGameButtonPressed(bool waitForAnimation)
	{
		// Restarts when energy is infinite or GetLevelStartEnergyFromUser returns true; otherwise
		// it opens the out-of-energy popup with this level's start cost.
		if (hasInfiniteEnergy || dataManager.GetLevelStartEnergyFromUser(levelSetName, level))
		{
			StartCoroutine(RestartGame(waitForAnimation ? 0.5f : 0f));
			LogEvent("Restart");
		}
		else
		{
			Popup p = PopupManager.CreateOutOfEnergyPopup(levelStartEnergyCost, "LevelReStart");
			p.Show(true, true);
		}
	}

	private IEnumerator RestartGame(float delay)
	{
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));

		gameController.HardReset();
		// Once the popup closes, the controller is asked by name to run ReStartGame.
		popup.SetCloseCallBack(gameController.gameObject, "ReStartGame");
		popup.Close(true, true);
	}

	private IEnumerator GotoTheNextLevel(float delay)
	{
		yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));

		// Clamped to the set's level count, so Next on level 50 of 50 returns to level 50.
		int nextLevel = Mathf.Min(level + 1, dataManager.GetTotalLevelCount(gameController.levelSetName));
		gameController.GoBackToMap(nextLevel, true, true);
	}

	private void LogEvent(string eventName)
	{
		AnalyticsManager.LogEvent("UI:LevelComplete:" + eventName);
	}

	// PopupContent --------------------------------------------
	public override void OnButtonStatusChanged(bool enabled)
	{
		btnRestart.isActive = enabled;
		btnNext.isActive = enabled;
	}

	/// <summary>
	/// Finishes the animations so rewards are credited and saved, then goes to the map without
	/// waiting.
	/// </summary>
	public override void OnCloseButtonPressed()
	{
		FinishAnimations();
		gameController.GoBackToMap();
		LogEvent("Close");
	}

	public override void OnEnterScreen()
	{
		base.OnEnterScreen();

		// The score count-up and star reveal start together; the reward count-up follows the score
		// total.
		PlayScoreAnimation();
		StartCoroutine(PlayScoreStarAnimation());
	}

	public override void OnWillExitScreen()
	{
		base.OnWillExitScreen();

		// Killing tweens on this stops the count-ups. Star tweens target the star objects, so they
		// are killed separately, and clearing the flag stops any pending reveal.
		HOTween.Kill(this);

		if (isStarAnimPlaying)
		{
			foreach (GameObject starObject in stars)
			{
				HOTween.Kill(starObject.transform);
				HOTween.Kill(starObject.GetComponent<Renderer>());
			}

			isStarAnimPlaying = false;
		}
	}
	//-----------------------------------------------------------
}
