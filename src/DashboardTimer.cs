/*
 * Shows the energy refill countdown as MM:SS in a stretchable label and fades it in and out.
 * UpdateTimer looks up the energy timer in MainTimer, starts it when energy is below its maximum,
 * and then runs or stops a coroutine that reads it every 0.1 s. Show enables the component, and
 * Hide disables it after its fade, so OnEnable and OnDisable start and stop both the polling and
 * the timer-status subscription. Colours are derived from darkness and alpha values that HOTween
 * animates by field name.
 */
using System.Collections;
using Ixtefen;
using Holoville.HOTween;
using UnityEngine;

public class DashboardTimer : MonoBehaviour {
    private MainTimer mainTimer;
    private InGameItemTimer energyTimer;
    private bool isTimerRunning;
    /// <summary>
    /// Starts true so the first Hide call does its work.
    /// </summary>
    private bool isVisible = true;
    private bool isDark;
    /*
     * Darkness, the higher this value, the darker the content will be
     * from 0 -> 1
     */
    [System.NonSerialized]
    public float _darkness;
    [System.NonSerialized]
    public float _alpha = 1f;
    private Color oBgColor = new Color(0.168f, 0.0705f, 0.015f, 0.85f);
    private Color oTextColor = new Color(1, 1, 1);

    private Color bgColor {
        get {
            float v = 1f - _darkness;
            // Darkness scales RGB and _alpha scales the base alpha: at darkness 0.35 and alpha 1,
            // red is 0.168 × 0.65 ≈ 0.109 and alpha is 0.85.
            return new Color(oBgColor.r * v, oBgColor.g * v, oBgColor.b * v, oBgColor.a * _alpha);
        }
    }

    private Color textColor {
        get {
            float v = 1f - _darkness;
            return new Color(oTextColor.r * v, oTextColor.g * v, oTextColor.b * v, oTextColor.a * _alpha);
        }
    }

    [Header("Linked Object")]
    public GameObject board;
    public FlexableLabel flexLabel;

    void Awake () {
        mainTimer = MainTimer.Instance;

        flexLabel.SetColors(bgColor, textColor);
    }

    IEnumerator CheckTimer () {
        do {
            // Hours are read but only minutes and seconds are shown; 0 h 4 min 7 s shows as 04:07.
            yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(0.1f));

            int hour, min, sec;
            energyTimer.GetTime(out hour, out min, out sec);

            SetTimerLabel(min, sec);

            // StopTimer ends this loop at its next yield once time is up.
            if (energyTimer.isTimeUp) {
                StopTimer();
            }
        } while (true);
    }

    void UpdateTimer () {
        energyTimer = (InGameItemTimer)mainTimer.GetTimer(InGameItemKeys.GetEnergyKey());

        if (energyTimer != null) {
            if (!energyTimer.isRunning) {
                InGameItem energyItem = DataManager.Instance.GetInGameItem(InGameItemKeys.GetEnergyKey());
                // An idle timer restarts only when energy is below maximum; a missing item leaves
                // it idle.
                if (energyItem != null && energyItem.count < energyItem.settings.maxAmount) {
                    energyTimer.StartTimer();
                }
            }

            if (energyTimer.isRunning) {
                StarTimer();
            } else {
                StopTimer();
            }
        } else {
            StopTimer();
        }
    }

    void StarTimer () {
        if (isTimerRunning) {
            return;
        }
        isTimerRunning = true;

        // Started by name so that StopCoroutine with the same string can stop it; isTimerRunning
        // prevents a second copy.
        StartCoroutine("CheckTimer");
    }

    void StopTimer () {
        if (!isTimerRunning) {
            return;
        }
        isTimerRunning = false;

        StopCoroutine("CheckTimer");
    }

    void SetTimerLabel (int min, int sec) {
        flexLabel.text = min.ToString("D2") + ":" + sec.ToString("D2");
    }

    public void SetDarkness (bool dark) {
        if (dark == isDark) {
            return;
        }
        isDark = dark;

        HOTween.To(this, 0.3f, new TweenParms()
                   .Prop("_darkness", isDark ? 0.35f : 0f)
                   .OnUpdate(UpdateColors));
    }

    public void Show (bool withAnimation = true) {
        if (isVisible) {
            return;
        }
        // Re-enabling the component fires OnEnable, which refreshes the timer and resubscribes.
        enabled = true;
        isVisible = true;
        board.SetActive(true);

        if (withAnimation) {
            HOTween.To(this, 0.25f, new TweenParms()
                       .Prop("_alpha", 1f)
                       .OnUpdate(UpdateColors));
        } else {
            _alpha = 1f;
            UpdateColors();
        }
    }

    public void Hide (bool withAnimation = true) {
        if (!isVisible) {
            return;
        }
        isVisible = false;

        if (withAnimation) {
            // The board and the component are disabled only after the fade, in
            // OnHideAnimationDidFinish.
            HOTween.To(this, 0.25f, new TweenParms()
                       .Prop("_alpha", 0f)
                       .OnUpdate(UpdateColors)
                       .OnComplete(OnHideAnimationDidFinish));
        } else {
            _alpha = 0f;
            UpdateColors();
            OnHideAnimationDidFinish();
        }
    }

    void UpdateColors () {
        flexLabel.SetColors(bgColor, textColor);
    }

    void OnHideAnimationDidFinish () {
        board.SetActive(false);
        enabled = false;
    }

    void OnTimerStatusChanged (Timer timer, bool status) {
        if (timer.name == InGameItemKeys.GetEnergyKey()) {
            UpdateTimer();
        }
    }

    void OnEnable () {
        UpdateTimer();

        EventManager.OnTimerStatusChanged += OnTimerStatusChanged;
    }

    void OnDisable () {
        StopTimer();
        UnsubscribeEvent();
    }

    void OnDestroy () {
        StopTimer();
        UnsubscribeEvent();
    }

    void UnsubscribeEvent () {
        EventManager.OnTimerStatusChanged -= OnTimerStatusChanged;
    }
}
