/*
 * Drives the boss sprites, Animator triggers and sounds from the health fraction that Boss passes
 * in. The fraction maps to a state index from 0 to 3 that selects sprites from each array, and 3
 * means dead. While idle, Update waits a random delay and then plays a blink or a glance. Hits
 * interrupt idle animations; hits that arrive during attack mode are queued, and only the latest
 * is replayed when the attack finishes. Reset clears every trigger and returns to the first
 * sprites.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossAnimator : MonoBehaviour
{
	/// <summary>
	/// State index at which Hit switches to the dead animation.
	/// </summary>
	private const int maxState = 3;

	[Header("Spirtes")]
	public Sprite[] body;

	public Sprite[] hits;

	public Sprite[] heads;

	public Sprite[] eyesClosed;

	public Sprite[] eyesLeft;

	public Sprite[] eyesRight;

	public Sprite[] attacks;

	[Header("Sounds")]
	public AudioClip[] soundHits;

	public AudioClip[] soundDefeats;

	[Header("Linked Objects")]
	public SpriteRenderer headRenderer;

	public SpriteRenderer eyesRenderer;

	public SpriteRenderer bodyRenderer;

	public GameSoundManager soundManager;

	private int state;

	private BaseAnimationType baseAnimType;

	private IdleAnimationType idleAnimType;

	private IdleAnimationType nextIdleAnimType;

	private float nextIdleAnimTime;

	private Animator animator;

	private bool isAttackMode;

	/// <summary>
	/// Health fraction from the last applied hit, used to tell big hits from small ones.
	/// </summary>
	private float lastHitPointPercent = 1f;

	/// <summary>
	/// Hits received during attack mode, held until OnAttackAnimDidFinish.
	/// </summary>
	private List<float> hitList = new List<float>(4);

	private int bossHitIndex;

	private float lastBossHitTime;

	private void Awake()
	{
		animator = GetComponent <Animator>();
		headRenderer.sprite = heads[0];
		bodyRenderer.sprite = body[0];
	}

	private void Start()
	{
		SetNextIdleAnimation();
	}

	private void Update()
	{
		// The idle countdown runs only when not attacking, in the idle base animation, and with no
		// idle animation playing.
		if (!isAttackMode && baseAnimType == BaseAnimationType.Idle && idleAnimType == IdleAnimationType.None)
		{
			float deltaTime = Time.deltaTime;
			nextIdleAnimTime -= deltaTime;
			if (nextIdleAnimTime < 0f)
			{
				PlayRandomIdleAnim();
			}
		}
	}

	private void PlayRandomIdleAnim()
	{
		idleAnimType = nextIdleAnimType;
		if (idleAnimType == IdleAnimationType.EyesClose)
		{
			// Sprite arrays may be shorter than the state count; when an entry is missing, no
			// sprite or trigger is set.
			if (eyesClosed.Length > state)
			{
				eyesRenderer.sprite = eyesClosed[state];
				animator.SetTrigger("Close");
			}
		}
		else if (idleAnimType == IdleAnimationType.EyesLeft)
		{
			if (eyesLeft.Length > state)
			{
				eyesRenderer.sprite = eyesLeft[state];
				animator.SetTrigger("Look");
			}
		}
		else if (idleAnimType == IdleAnimationType.EyesRight && eyesRight.Length > state)
		{
			eyesRenderer.sprite = eyesRight[state];
			animator.SetTrigger("Look");
		}
	}

    public void Hit(float hitPointPercent)
    {
		if (baseAnimType == BaseAnimationType.Dead)
        {
            return;
        }

		if (isAttackMode)
		{
			hitList.Add(hitPointPercent);
			return;
		}

        ResetIdleAnimation();
        // Maps health to a state. For example, 0.5 gives 1.5, which truncates to 1; 0.2 gives 2;
        // and 0 gives 3, which is dead.
        float stateValue = ((1f - hitPointPercent) / 0.333333343f);
        state = (int)stateValue;

		if (state < maxState)
        {
            baseAnimType = BaseAnimationType.Hit;
        }
        else
        {
            baseAnimType = BaseAnimationType.Dead;
            animator.SetBool("Death", true);
        }

        // A drop of more than 20% relative to the new fraction counts as big. For example, going
        // from 0.8 to 0.6 gives 0.2 / 0.6 = 0.33, so "Hit Big" plays. The integer Range then picks
        // suffix 1 or 2.
        string text = ((lastHitPointPercent - hitPointPercent) / hitPointPercent > 0.2f) ? "Hit Big" : "Hit";
        animator.SetTrigger(text + " " + UnityEngine.Random.Range(1, 3));

        lastHitPointPercent = hitPointPercent;
    }

    public void Heal(float healPercent)
    {
        if (baseAnimType == BaseAnimationType.Dead)
            return;

        ResetIdleAnimation();
        float stateValue = (1f - healPercent) / 0.333333343f;
        state = (int)stateValue;

		// During an attack, the head shows the attack face for the new state instead of the normal
		// head.
		headRenderer.sprite = !isAttackMode ? heads[state] : attacks[state];
        bodyRenderer.sprite = body[Mathf.Min(state, body.Length - 1)];
    }

	public void StartAttackMode(bool once = false)
	{
		// Ignored while already attacking or dead. isAttackMode is cleared only by
		// OnAttackAnimDidFinish or Reset; StopAttackMode just sets a trigger.
		if (isAttackMode || baseAnimType == BaseAnimationType.Dead)
		{
			return;
		}
		isAttackMode = true;
		animator.SetTrigger(once ? "Attack Once" : "Attack Start");
	}

	public void StopAttackMode()
	{
		if (!isAttackMode)
		{
			return;
		}
		animator.SetTrigger("Attack End");
	}

    private void OnChangeHitSprite()
    {
        // Min clamps the index, so shorter hit and body arrays reuse their last sprite.
        headRenderer.sprite = hits[Mathf.Min(state, hits.Length - 1)];
        bodyRenderer.sprite = body[Mathf.Min(state, body.Length - 1)];

        if(soundManager != null)
        {
            if(baseAnimType == BaseAnimationType.Hit)
            {
                PlayHitSound();
            }
            else if(baseAnimType == BaseAnimationType.Dead)
            {
                PlayDefeatSound();
            }
        }
    }

	private void OnBackHeadSprite()
	{
		headRenderer.sprite = heads[state];
	}

	private void OnAttackFaceSprite()
	{
		headRenderer.sprite = attacks[state];
	}

    private void OnAttackAnimDidFinish()
    {
		isAttackMode = false;
        if (baseAnimType != BaseAnimationType.Dead)
        {
			if (hitList.Count == 0)
			{
				SetNextIdleAnimation();
			}
			else
			{
				// Only the latest queued hit is replayed, since it carries the most recent health;
				// earlier queued hits are dropped.
				int index = hitList.Count - 1;
				Hit(hitList[index]);
				hitList.Clear();
			}
        }
    }

    private void OnHitAnimationStart()
	{
	}

	private void OnHitAnimationDidFinish()
	{
		if (baseAnimType == BaseAnimationType.Dead)
		{
			return;
		}
        SetNextIdleAnimation();
	}

	private void OnIdleAnimationDidFinish()
	{
		// After a blink, half the time another blink is queued; otherwise a new random idle
		// animation is chosen.
		if (idleAnimType == IdleAnimationType.EyesClose && UnityEngine.Random.Range(0, 2) == 1)
		{
			baseAnimType = BaseAnimationType.Idle;
			nextIdleAnimTime = UnityEngine.Random.Range(0.5f, 0.1f);
			nextIdleAnimType = IdleAnimationType.EyesClose;
		}
		else
		{
			SetNextIdleAnimation();
		}
		idleAnimType = IdleAnimationType.None;
	}

	private void SetNextIdleAnimation()
	{
		baseAnimType = BaseAnimationType.Idle;
		nextIdleAnimTime = UnityEngine.Random.Range(0.5f, 1.5f);
		// The integer Range excludes its upper bound, so with four enum names this picks 1 to 3
		// and never None.
		nextIdleAnimType = (IdleAnimationType)UnityEngine.Random.Range(1, System.Enum.GetNames(typeof(IdleAnimationType)).Length);
	}

	public void Reset()
    {
		state = 0;
		lastHitPointPercent = 1f;
		isAttackMode = false;
		hitList.Clear();

		// Clears pending triggers so that none left over from the previous round fire after the
		// restart.
		animator.ResetTrigger("Look");
		animator.ResetTrigger("Close");
		animator.ResetTrigger("Hit 1");
		animator.ResetTrigger("Hit 2");
		animator.ResetTrigger("Hit Big 1");
		animator.ResetTrigger("Hit Big 2");
		animator.ResetTrigger("Reset Idle");
		animator.ResetTrigger("Reset Base");
		animator.ResetTrigger("Reset Star");
		animator.ResetTrigger("Attack Start");
		animator.ResetTrigger("Attack End");
		animator.ResetTrigger("Attack Once");
		animator.SetBool("Death", false);

		ResetIdleAnimation();
		ResetBaseAnimation();
        SetNextIdleAnimation();

        headRenderer.sprite = heads[0];
        bodyRenderer.sprite = body[0];
    }

	private void ResetIdleAnimation()
	{
		if (idleAnimType == IdleAnimationType.None)
		{
			return;
		}
		animator.SetTrigger("Reset Idle");
		idleAnimType = IdleAnimationType.None;
	}

	private void ResetBaseAnimation()
	{
        if (baseAnimType == BaseAnimationType.Dead)
        {
            animator.SetBool("Death", false);
            animator.SetTrigger("Reset Star");
        }

        animator.SetTrigger("Reset Base");
		baseAnimType = BaseAnimationType.Idle;
	}

	private void PlayHitSound()
	{
		float time = Time.time;
		// Hit sounds are limited to one per 0.1 s and cycle through soundHits in turn. Because the
		// index is incremented before use, the first sound played is index 1 when there are two or
		// more clips.
		if (time - lastBossHitTime > 0.1f)
		{
			bossHitIndex++;
			if (bossHitIndex == soundHits.Length)
			{
				bossHitIndex = 0;
			}
			soundManager.Play(soundHits[bossHitIndex], 0.5f);
			lastBossHitTime = time;
		}
	}

	private void PlayDefeatSound()
	{
		// The integer Range excludes Length, so any defeat clip can be picked.
		soundManager.Play(soundDefeats[UnityEngine.Random.Range(0, soundDefeats.Length)], 1f);
	}

	private enum BaseAnimationType
	{
		Idle = 0,
		Hit = 1,
		Dead = 2
	}

	private enum IdleAnimationType
	{
		None = 0,
		EyesClose = 1,
		EyesLeft = 2,
		EyesRight = 3
	}
}
