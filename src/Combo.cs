/*
 * Tracks chains of qualifying shape slices and shows a combo counter: each slice event extends the
 * chain and reloads a timeout, and Update breaks the chain when the timeout runs out. The counter
 * appears on the second slice, later counts reach the label through an animator event, and
 * reaching the power threshold switches on power mode with red text, fire particles, a shaking
 * label, its own timeout and EventManager notifications. A player collision also breaks the chain,
 * and a game reset clears the chain, the best chain and power mode.
 */
using UnityEngine;
using TMPro;
using Ixtefen;

public class Combo : MonoBehaviour
{
    private Animator animator;
    private SoundManager soundManager;
    private LevelStats levelStats;

    private bool isComboEnabled;
    
    private int _sliceCountInChain;
    private int maxSliceCountInChain;
    private int sliceCountForLabel;
    
    private bool inComboChain;

    private bool _isPowerComboMode;
    
    private bool isVisible;

    private Vector3 defaultCountPos;
    private Vector3 defaultFirePos;

    private float sliceTimer;
    
    private float hudPowerComboShakeAmout = 0.01f;
    private float hudPowerComboShakeTime;

    private Transform countLabelTrans;
    private Transform fireTrans;

    private float minSlicePercent;
    
    private float timeOutInSeconds;
    private float powerComboTimeOutInSeconds;
    
    private float powerComboMinSlashCount;
    
    [Header("Linked Objects")]
    public TextMeshPro textLabel;
    
    public TextMeshPro countLabel;
    public ParticleSystem fire;
    
    [Header("Sounds")]
    public AudioClip soundComboFire;
    
    public bool isPowerComboMode
    {
        get
        {
            return _isPowerComboMode;
        }
    }
    
    public int sliceCountInChain
    {
        get
        {
            return _sliceCountInChain;
        }
    }
    
    void Awake()
    {
        animator = GetComponent<Animator>();
        
        countLabelTrans = countLabel.transform;
        fireTrans = fire.transform;
        
        defaultCountPos = countLabelTrans.localPosition;
        defaultFirePos = fireTrans.localPosition;
        
        textLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("GAMEPLAY/COMBO");

        DataManager dataManager = DataManager.Instance;
        
        BasicGameSettings basicSettings = dataManager.basicSettings;
        
        minSlicePercent = basicSettings.comboMinSlicePercent;
        
        timeOutInSeconds = basicSettings.comboTimeOutInSeconds;
        powerComboTimeOutInSeconds = basicSettings.powerComboTimeOutInSeconds;

        powerComboMinSlashCount = basicSettings.powerComboMinSlashCount;
        
        // Combos stay off for this component's lifetime unless the last finished casual level of
        // the main set has reached the unlock level; the check runs only here.
        isComboEnabled = dataManager.GetLastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual) >= basicSettings.comboUnlockLevel;
    }

    public void Init(SoundManager aSoundManager, LevelStats aLevelStats)
    {
        soundManager = aSoundManager;
        levelStats = aLevelStats;
    }
    
    void Update()
    {
        if (inComboChain)
        {
            float deltaTime = Time.deltaTime;
            
            sliceTimer -= deltaTime;
            // The timer is reloaded on every qualifying slice, so a chain ends only when no such
            // slice arrives for the full timeout.
            if (sliceTimer < 0f)
            {
                BreakComboChain();
            }

            if (_isPowerComboMode)
            {
                hudPowerComboShakeTime += deltaTime;

                // In power mode the label jumps about every 0.03 seconds to a random offset of up
                // to 0.01 on each axis and a random tilt between -7.5 and 7.5 degrees.
                if (hudPowerComboShakeTime > 0.03f)
                {
                    countLabelTrans.localPosition = new Vector3(defaultCountPos.x + hudPowerComboShakeAmout - Random.Range(0f, hudPowerComboShakeAmout * 2f),
                        defaultCountPos.y + hudPowerComboShakeAmout - Random.Range(0f, hudPowerComboShakeAmout * 2f), defaultCountPos.z);
                    
                    countLabelTrans.localRotation = Quaternion.Euler(0f, 0f, 7.5f - Random.Range(0f, 15f));
                    hudPowerComboShakeTime = 0f;
                }
            }
        }
    }

    private void Show()
    {
        if (isVisible)
        {
            return;
        }
        
        isVisible = true;
        
        // Clears any shake left over from power mode before the appear animation.
        countLabelTrans.localPosition = defaultCountPos;
        countLabelTrans.localRotation = Quaternion.identity;
        
        animator.SetTrigger("Appear");
    }
    
    private void Hide()
    {
        if (!isVisible)
        {
            return;
        }
        
        isVisible = false;
        
        animator.SetTrigger("Disappear");
    }

    private void BreakComboChain()
    {
        inComboChain = false;
        // The chain count returns to 0 but maxSliceCountInChain is kept; only Reset clears it.
        _sliceCountInChain = 0;

        Hide();
        
        if (_isPowerComboMode)
        {
            FinishPowerCombo();
        }
    }
    
    private void StartPowerCombo()
    {
        _isPowerComboMode = true;

        countLabel.faceColor = new Color32(255, 15, 15, 255);
        
        fire.enableEmission = true;
        fire.gameObject.SetActive(true);
        
        soundManager.Play(soundComboFire);

        EventManager.PowerComboStart();
    }
    
    private void FinishPowerCombo(bool quick = false)
    {
        _isPowerComboMode = false;
        
        countLabel.faceColor = new Color32(255, 255, 255, 255);
        
        fire.enableEmission = false;
        
        // A normal finish only stops emission and leaves the fire object active; quick also
        // deactivates it at once.
        if (quick)
        {
            fire.gameObject.SetActive(false);
        }

        EventManager.PowerComboEnd();
    }
    
    // Animator calls
    void OnChangeCountNumber()
    {
        // Reads sliceCountForLabel rather than the live count, so the label shows the count stored
        // at the last qualifying slice when the animation reaches this event.
        SetCounterLabel(sliceCountForLabel);
    }
    
    private void SetCounterLabel(int count)
    {
        countLabel.text = "x" + count.ToString();
        
        // Puts the label's x at half its text width and moves the fire to the same x, e.g. text
        // 0.8 wide sets x to 0.4.
        defaultCountPos.x = Utils.GetTextWidth(countLabel, true) * 0.5f;
        countLabelTrans.localPosition = defaultCountPos;

        defaultFirePos.x = defaultCountPos.x;
        fireTrans.localPosition = defaultFirePos;
    }
    
    private void OnShapeSliced(float slicePercent)
    {
        // Slices below minSlicePercent neither extend nor break the chain and leave the timer
        // running.
        if (!isComboEnabled || slicePercent < minSlicePercent)
        {
            return;
        }
        
        inComboChain = true;
        _sliceCountInChain++;
        
        if (_sliceCountInChain > maxSliceCountInChain)
        {
            maxSliceCountInChain = _sliceCountInChain;
            levelStats.maxCombo = maxSliceCountInChain;
        }
        
        sliceCountForLabel = _sliceCountInChain;
        
        // A single slice counts but shows nothing; the second shows the counter and later ones
        // trigger the count-change animation.
        if (_sliceCountInChain == 2)
        {
            Show();
        }
        else if (_sliceCountInChain > 2)
        {
            animator.SetTrigger("Change Count");
        }

        // Power mode starts before the timer is set, so the slice that reaches the threshold
        // already gets the power timeout; with a threshold of 5 the fifth slice starts it.
        if (!_isPowerComboMode && _sliceCountInChain >= powerComboMinSlashCount)
        {
            StartPowerCombo();
        }
        
        sliceTimer = !_isPowerComboMode ? timeOutInSeconds : powerComboTimeOutInSeconds;
    }

    void Reset()
    {
        _sliceCountInChain = maxSliceCountInChain = sliceCountForLabel = 0;
        
        // isVisible is cleared directly without the Disappear trigger; the animator receives Reset
        // instead.
        inComboChain = false;
        isVisible = false;

        if (_isPowerComboMode)
        {
            FinishPowerCombo(true);
        }
        
        animator.SetTrigger("Reset");
    }
    
    void OnEnable()
    {
        EventManager.OnShapeSliced += OnShapeSliced;
        EventManager.OnPlayerCollided += BreakComboChain;
        
        EventManager.OnGameReset += Reset;
    }
    
    void OnDisable()
    {
        UnregisterEvents();
    }

    void OnDestroy()
    {
        UnregisterEvents();
    }

    void UnregisterEvents()
    {
        EventManager.OnShapeSliced -= OnShapeSliced;
        EventManager.OnPlayerCollided -= BreakComboChain;
        
        EventManager.OnGameReset -= Reset;
    }
}
