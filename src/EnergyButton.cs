/*
 * Drives the in-level energy button, which has three parts: a badge with the energy item's count,
 * a ring of bars for the failures that remain, and an infinity symbol that replaces both when the
 * user has infinite energy. Init needs the DataManager cached in Awake. It builds the ring with
 * InitBars, then sets both displays. Later item-change events update the count through
 * UpdateEnergyCount, and SetRemainingFailCount fades bars out or in with HOTween tweens on each
 * bar's own material. Tapping the button opens the energy purchase popup.
 */
using UnityEngine;
using Holoville.HOTween;
using TMPro;

public class EnergyButton : GameBoardButton {

	private InGameItem energyItem;
	private Animator animator;
	private bool hasInfiniteEnergy;
	
	/// <summary>
	/// -1 marks a count not yet shown, so the first UpdateEnergyCount after Init gets past the
	/// no-change check for any nonnegative count.
	/// </summary>
	private int energyCount = -1;
	private int remainingFailCount = -1;
	/// <summary>
	/// Label value held back while the Win or Lose animation plays; -1 means nothing is pending.
	/// </summary>
	private int energyCountForAnim = -1;

	private bool isPressed;
	private DataManager dataManager;

	private Color barColor = new Color(0.91F, 0.62F, 0.13F, 1.0F);
	private float barSpace = 3f;
	private GameObject[] bars;
	private Material[] barMaterials;
	
	public GameObject badge;
	public TextMeshPro badgeLabel;
	public GameObject infinitySymbol;
	public Transform barContainer;
	public GameObject energyBarPrefab;
	public GameObject energyLoseCountPrefab;
	public Sprite energyIcon;


	protected override void Awake() {
		base.Awake();

		dataManager = DataManager.Instance;
		energyItem = dataManager.energyItem;
		animator = GetComponent<Animator>();
	}
	
	public void Init(int aRemainingFailCount) {
		remainingFailCount = aRemainingFailCount;

		hasInfiniteEnergy = dataManager.userData.hasInfiniteEnergy;

		InitBars(dataManager.energySettings.inLevelEnergyUnit);

		if (!hasInfiniteEnergy) {
			// Starts from a full ring so SetRemainingFailCount fades out the bars above the given
			// count: with 5 bars and a count of 3, the last two bars fade.
			remainingFailCount = bars.Length;
			SetRemainingFailCount(aRemainingFailCount, false);
			UpdateEnergyCount(false);
		}
		else {
			SetEnergyAsInfinite();
		}
	}

	void InitBars(int count) {
		bars = new GameObject[count];
		barMaterials = new Material[count];

		// Splits the circle into equal arcs with a barSpace-degree gap after each: with 5 bars,
		// (360 - 15) / 5 = 69 degrees, so the arcs span -1..69, 72..141, 144..213 and so on.
		float barSize = (360f - barSpace * count) / count;
		float start = 0f;

		for (int i = 0; i < count; i++) {
			GameObject bar = (GameObject)Instantiate(energyBarPrefab);
			bar.name = "Bar " + (i+1);
			bars[i] = bar;

			Transform tr = bar.transform;
			tr.parent = barContainer;
			tr.localPosition = Vector3.zero;

			// Renderer.material hands back a per-renderer material instance, so tweening one bar's
			// color leaves the other bars unchanged.
			Material mat = bar.GetComponent<Renderer>().material;
			mat.color = barColor;
			barMaterials[i] = mat;
			
			BuildCircleMesh m = bar.GetComponent<BuildCircleMesh>();
			m.startAngle = (i == 0) ? -1f : start;
			m.endAngle = start + barSize;
			start +=  barSpace + barSize;
		}
	}

	public void UpdateEnergyCount(bool withAnimation = true) {
		int currentEnergy = energyItem.count;

		// return if count didn't change
		if (energyCount == currentEnergy) {
			return;
		}

		// When animating, the label keeps the old number; the new one is parked in
		// energyCountForAnim and written by OnEnergyCountChanged or OnEnergyLostAndCountChanged.
		if (withAnimation) {
			if (currentEnergy > energyCount)
				animator.SetTrigger("Win");
			else
				animator.SetTrigger("Lose");

			energyCountForAnim = currentEnergy;
		}
		else {
			badgeLabel.text = currentEnergy.ToString();
		}

		energyCount = currentEnergy;
	}

	public void SetRemainingFailCount(int count, bool withAnimation = true) {

		if (remainingFailCount == count) {
			return;
		}

		// goes down
		if (remainingFailCount > count) {
			ShowFailCountDownAnim(count, remainingFailCount);
			animator.SetTrigger("Fail");
		}
		else {
			ShowFailCountUpAnim(count, remainingFailCount, 0);
		}

		remainingFailCount = count;
	}

	private void ShowFailCountDownAnim(int newCount, int oldCount) {
		// Bars from index oldCount-1 down to newCount flash white, fade to transparent over 0.5 s
		// after a 0.2 s delay, and are deactivated when their tween ends; old 5, new 3 fades
		// indexes 4 and 3.
		oldCount = Mathf.Clamp(oldCount, 1, bars.Length);
		newCount = Mathf.Clamp(newCount, 0, bars.Length);

		for (int i = oldCount - 1; i >= newCount; i--) {

			barMaterials[i].color = Color.white;

			TweenParms parms = new TweenParms();
			parms.Delay(0.2f);
			parms.Prop("color", new Color(1, 1, 1, 0));
			parms.OnComplete(OnFailCountDownAnimDidFinish, bars[i]);
			HOTween.To(barMaterials[i], 0.5F, parms);
		}
	}

	private void OnFailCountDownAnimDidFinish(TweenEvent e) {
		GameObject go = (GameObject)e.parms[0];
		go.SetActive(false);
	}

	private void ShowFailCountUpAnim(int newCount, int oldCount, float delay) {
		oldCount = Mathf.Clamp(oldCount, 0, bars.Length);
		newCount = Mathf.Clamp(newCount, 0, bars.Length);
		
		if (newCount == oldCount) {
			return;
		}

		// Bars are staggered by 0.1 s per index on top of delay; going from 2 to 4 starts index 2
		// at 0.2 s and index 3 at 0.3 s.
		for (int i = oldCount; i < newCount; i++) {

			TweenParms parms = new TweenParms();
			parms.Delay(delay + (i * 0.1f));
			parms.Prop("color", barColor);
			parms.OnStart(OnFailCountUpAnimStart, bars[i], barMaterials[i]);
			HOTween.To(barMaterials[i], 0.35F, parms);
		}
	}

	/// <summary>
	/// Runs when the tween starts, not when it is queued, so a delayed bar stays hidden until its
	/// turn; it is then shown fully transparent and tweened up to barColor.
	/// </summary>
	private void OnFailCountUpAnimStart(TweenEvent e) {
		GameObject go = (GameObject)e.parms[0];
		go.SetActive(true);

		Material mat = (Material)e.parms[1];
		Color c = barColor;
		c.a = 0f;
		mat.color = c;
	}

	private void SetEnergyAsInfinite() {
		infinitySymbol.gameObject.SetActive(true);
		badge.gameObject.SetActive(false);

		// Pending fade tweens are killed first so none can later recolor or hide a bar once the
		// ring is forced full.
		KillAnimations();

		for (int i = 0; i < bars.Length; i++) {
			barMaterials[i].color = barColor;
			bars[i].SetActive(true);
		}
	}

	private void KillAnimations() {
		animator.Stop();

		if (barMaterials != null) {
			foreach (Material mat in barMaterials) {
				HOTween.Kill(mat);
			}
		}
	}
	
	protected override void OnButtonDown() {
		base.OnButtonDown();
		isPressed = true;
	}
	
	protected override void OnButtonUp(bool byTouch) {
		base.OnButtonUp(byTouch);
		// Opens the popup only when this button also saw the press and the release came from a
		// touch.
		if (isPressed && byTouch) {
			isPressed = false;
			Popup popup = PopupManager.CreateEnergyBuyBigPopup("EnergyButton");
			popup.Show(true, true);
		}
	}

	private void OnEnergyCountChanged() {

		if (energyCountForAnim != -1) {
			badgeLabel.text = energyCountForAnim.ToString();
		}

		energyCountForAnim = -1;
	}

	private void OnEnergyLostAndCountChanged() {

		if (energyCountForAnim != -1) {
			badgeLabel.text = energyCountForAnim.ToString();
		}
		
		energyCountForAnim = -1;

		// Spawns the energy-loss effect just in front of the button, with z reduced by 0.2.
		GameObject loseCount = (GameObject)Instantiate(energyLoseCountPrefab);

		Vector3 pos = transform.position;
		pos.z -= 0.2F;
		loseCount.transform.position = pos;
	}

	private void OnInGameItemChanged(InGameItem item) {

		// Only the energy item is tracked, and the count stays frozen while energy is infinite.
		if (item.settings.key == InGameItemKeys.GetEnergyKey() && !hasInfiniteEnergy) {
			UpdateEnergyCount(true);
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		KillAnimations();
	}

	protected override void OnEnable() {
		base.OnEnable();		
		EventManager.OnInGameItemChanged += OnInGameItemChanged;
	}

	protected override void UnsubscribeEvent() {
		base.UnsubscribeEvent();
		EventManager.OnInGameItemChanged -= OnInGameItemChanged;	
	}
}
