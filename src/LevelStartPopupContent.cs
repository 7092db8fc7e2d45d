/*
 * Fills the level start popup for one level and handles its Play and booster buttons. Init must
 * run after Awake, because it passes on the asset manager found there. Init then sets the texts,
 * gives the level data to the showcase, lights the earned stars, and builds the requirement items
 * and pre-booster buttons. It lays out both rows centered and shows or hides the energy cost. The
 * preBoosterButtons list is shared by layout, by count updates from the in-game item changed
 * event, and by input toggling. Pressing Play checks energy, then opens the boss booster popup,
 * loads the game, or opens the out-of-energy popup.
 */
using System.Collections.Generic;

using UnityEngine;

using I2.Loc;

using Holoville.HOTween;

using Ixtefen;

/// <summary>
/// Level start popup content.
/// </summary>
public class LevelStartPopupContent : PopupContent
{
	// Private Properties
	private DataManager dataManager;
	private AssetManager assetManager;

	private string levelSetName;
	private LevelMode levelMode;
	private int level;
	private int levelStartEnergyCost;
	private bool hasInfiniteEnergy;
	private bool popupOpenedByUser;
	private GameMode gameMode;

	/// <summary>
	/// Holds every pre-booster button this popup creates, real and empty, in display order; it is
	/// also searched by booster type when item counts change.
	/// </summary>
	private List<PreBoosterButton> preBoosterButtons = new List<PreBoosterButton>();
	/// <summary>
	/// Number of booster slots; SetPreBoosters fills up to this many with real boosters and pads
	/// the rest with empty buttons.
	/// </summary>
	private int maxPreBoosterCount = 3;
	/// <summary>
	/// When true, boosters whose special cost is in soft coin show a soft-coin price, and the buy
	/// popup is asked to use the special offer.
	/// </summary>
	private bool useSpecialOfferForPreBoosters = true;

	// Linked Objects
	[Header("Linked Objects")]
	public GameObject[] stars;
	public GameObject[] starContainers;
	[Space(5f)]
	public LevelStartShowcase showcase;
	public Transform reqContainer;
	public Transform boosterContainer;
	public TMPro.TextMeshPro boosterLabel;
	public StandardButton btnPlay;
	public EnergyCostLabel energyCostLabel;

	// Prefabs
	[Header("Prefabs")]
	public GameObject reqItemPrefab;
	public GameObject reqTextPrefab;
	public GameObject boosterBtnPrefab;

	// Sprites
	[Header("Sprites")]
	public Sprite reqSpriteBamboo;
	public Sprite reqSpriteBlade;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake ()
	{
		// Init hands this to the showcase, so Awake has to run before Init.
		this.assetManager = (AssetManager)FindObjectOfType (typeof(AssetManager));
	}

	/// <summary>
	/// Init the specified levelSetName, levelMode, level and openByUser.
	/// </summary>
	/// <param name="levelSetName">Level set name.</param>
	/// <param name="levelMode">Level mode.</param>
	/// <param name="level">Level.</param>
	/// <param name="openByUser">If set to <c>true</c> open by user.</param>
	public void Init (string aLevelSetName, LevelMode aLevelMode, int aLevel, bool openByUser)
	{
		dataManager = DataManager.Instance;

		levelSetName = aLevelSetName;
		levelMode = aLevelMode;
		level = aLevel;

		// Level data drives the showcase, requirements and boosters; progress data supplies only
		// the earned star count.
		LevelData levelData = dataManager.GetLevelData (levelSetName, level);
		LevelProgressData progressData = dataManager.GetUserLevelProgress (levelSetName, levelMode, level);
		gameMode = levelData.settings.gameMode;

		popupOpenedByUser = openByUser;

		// Texts
		popup.SetTitleText (string.Format (LocalizationManager.GetTermTranslation ("GAMEPLAY/LEVEL_X"), level));
		boosterLabel.text = LocalizationManager.GetTermTranslation ("LEVEL_START/SELECT_BOOSTER");
		btnPlay.text = LocalizationManager.GetTermTranslation ("BUTTON/PLAY");

		// Showcase
		showcase.Init (levelData, assetManager);

		// Level Stars
		SetLevelStars (progressData.stars);

		// Requirements
		SetRequirements (levelData);

		// Prebooster Buttons
		SetPreBoosters (levelData);

		// Energy Cost
		this.levelStartEnergyCost = this.dataManager.energySettings.LevelStartEnergyCost (levelSetName, level);

		this.hasInfiniteEnergy = this.dataManager.userData.hasInfiniteEnergy;

		// The cost label is hidden when energy is unlimited or the level costs nothing; otherwise
		// it shows the cost.
		if ((this.hasInfiniteEnergy) || (this.levelStartEnergyCost <= 0)) {
			this.energyCostLabel.Hide ();
		} else {
			this.energyCostLabel.SetCount (this.levelStartEnergyCost);
		}

		// Star animation
		PlayStarIdleAnimation ();

		// Log
		LogUIEvents ("Open");
	}

	/// <summary>
	/// Sets the level stars.
	/// </summary>
	/// <param name="count">Count.</param>
	private void SetLevelStars (int count)
	{
		// Only switches stars on, so stars past count keep the state the prefab gives them; count
		// must not exceed the stars array length.
		for (int i = 0; i < count; i++) {
			stars [i].SetActive (true);
		}
	}

	/// <summary>
	/// Sets the requirements.
	/// </summary>
	/// <param name="levelData">Level data.</param>
	private void SetRequirements (LevelData levelData)
	{
		LevelSettings settings = levelData.settings;
		List<LevelStartReqItem> items = new List<LevelStartReqItem> ();
		
		// Bambo Percent
		if (settings.gameMode == GameMode.Standard) {
			// The target fraction is turned into the percent of its complement and rounded to an
			// int, so a target of 0.25 shows 75.
			float percent = (1f - settings.GetTargetPercent (dataManager.currentLevelMode)) * 100f;
			LevelStartReqItem item = AddRequirementItem (reqSpriteBamboo, string.Format (LocalizationManager.GetTermTranslation ("LEVEL_START/X_PERCENT_BAMBOO"), ((int) Mathf.Round (percent)).ToString ()));
			items.Add (item);
		}

		// Slash Count
		if (dataManager.currentLevelMode == global::LevelMode.Ninja) {
			int slashCount = settings.targetSlashCount;
			
			if (slashCount > 0)
			{
				// The rich-text size tag puts a small space before the number.
				LevelStartReqItem item = AddRequirementItem (reqSpriteBlade, "<size=-1.5> </size>" + slashCount.ToString ());
				items.Add (item);
			}
		}

		// Items Position

		int itemCount = items.Count;

		if (itemCount > 0) {
			Vector3 pos = Vector3.zero;

			if (itemCount == 1) {
				items [0].transform.localPosition = pos;
			} else {
				// Centers items of different widths with a 0.4 gap. With widths 1.0 and 2.0, the
				// total is 3.4 and x starts at -1.7. Item 0 is placed at -1.2 and item 1 at 0.7,
				// leaving the row spanning -1.7 to 1.7.
				float space = 0.4f;
				float totalWidth = 0f;
				float[] requirementWidth = new float[itemCount];

				for (int i = 0; i < itemCount; i++) {
					float width = items [i].GetSize ().x;
					requirementWidth [i] = width;
					totalWidth += width;
				}

				totalWidth += (itemCount - 1) * space;

				pos.x = -totalWidth * 0.5f;

				for (int i = 0; i < itemCount; i++) {
					float width = requirementWidth [i] * 0.5f;
					pos.x += width;

					if (i > 0) {
						pos.x += space;
					}

					items [i].transform.localPosition = pos;
					pos.x += width;
				}
			}
		} else {
			// Regular Reqs
			if (settings.gameMode == GameMode.Boss) {
				GameObject obj = (GameObject) Instantiate (reqTextPrefab);
				// Parenting keeps the world position, so the local position is zeroed right after.
				obj.transform.parent = reqContainer;
				obj.transform.localPosition = Vector3.zero;

				TMPro.TextMeshPro text = obj.GetComponent<TMPro.TextMeshPro> ();
				text.text = LocalizationManager.GetTermTranslation ("LEVEL_START/BEAT_THE_BOSS");
			}
		}
	}

	/// <summary>
	/// Adds the requirement item.
	/// </summary>
	/// <returns>The requirement item.</returns>
	/// <param name="sprite">Sprite.</param>
	/// <param name="text">Text.</param>
	private LevelStartReqItem AddRequirementItem (Sprite sprite, string text)
	{
		// The item's position is left as is here; SetRequirements places it after all items exist.
		GameObject obj = (GameObject) Instantiate (reqItemPrefab);
		obj.transform.parent = reqContainer;

		LevelStartReqItem item = obj.GetComponent<LevelStartReqItem> ();
		item.Init (sprite, text);

		return item;
	}

	/// <summary>
	/// Sets the pre boosters.
	/// </summary>
	/// <param name="levelData">Level data.</param>
	private void SetPreBoosters (LevelData levelData)
	{
		LevelSettings settings = levelData.settings;

		// Main Preboosters
		if (this.preBoosterButtons.Count < maxPreBoosterCount) {
			
			foreach (BoosterType type in LevelStartPopupContent.preBoosterDisplayOrder) {
				if (type == BoosterType.ExtraSlash) {
					if ((dataManager.currentLevelMode != LevelMode.Ninja) || (settings.targetSlashCount == 0)) {
						continue;
					}
				} else if (type == BoosterType.ExtraBamboo) {
					if (settings.gameMode == GameMode.Boss) {
						continue;
					}
				}

				// Only unlocked boosters get a slot, and the loop stops once every slot is filled.
				if (dataManager.IsPreBoosterUnlocked (type)) {
					AddPreBoosterButton (type);

					if (this.preBoosterButtons.Count == maxPreBoosterCount) {
						break;
					}
				}
			}
		}

		// Backup Preboosters
		if (this.preBoosterButtons.Count < maxPreBoosterCount) {
			
			// Free slots go to unlocked boosters from the second order, but only those whose item
			// count is 0, so pressing one opens the buy popup.
			foreach (BoosterType type in LevelStartPopupContent.otherBoosterDisplayOrder) {
				if (dataManager.IsPreBoosterUnlocked (type)) {
					
					InGameItem item = dataManager.GetInGameItem (InGameItemKeys.GetBoosterKey (type));

					if (item.count == 0) {
						AddPreBoosterButton (type);

						if (this.preBoosterButtons.Count == maxPreBoosterCount) {
							break;
						}
					}
				}
			}
		}

		// Empty Buttons
		for (int i = preBoosterButtons.Count; i < maxPreBoosterCount; i++) {
			AddPreBoosterButton (BoosterType.None);
		}

		// Set Positions

		Vector3 pos = new Vector3 (0f, -1f, -0.2f);
		int count = preBoosterButtons.Count;

		if (count == 1) {
			preBoosterButtons [0].transform.localPosition = pos;
		} else if (count > 1) {
			float space = 0.4f;
			float totalWidth = 0f;
			float[] itemWidth = new float[count];

			for (int i = 0; i < count; i++) {
				float width = preBoosterButtons [i].size.x;
				itemWidth [i] = width;
				totalWidth += width;
			}

			totalWidth += (count - 1) * space;

			pos.x = -totalWidth * 0.5f;

			for (int i = 0; i < count; i++) {
				float width = itemWidth [i] * 0.5f;
				pos.x += width;

				if (i > 0) {
					pos.x += space;
				}

				preBoosterButtons [i].transform.localPosition = pos;
				pos.x += width;
			}
		}
	}

	/// <summary>
	/// Adds the pre booster button.
	/// </summary>
	/// <returns>The pre booster button.</returns>
	/// <param name="type">Type.</param>
	private PreBoosterButton AddPreBoosterButton (BoosterType type)
	{
		GameObject obj = (GameObject) Instantiate (boosterBtnPrefab);
		obj.transform.parent = boosterContainer;
		// This is a temporary position; SetPreBoosters moves every button once all of them are
		// created.
		obj.transform.localPosition = new Vector3 (0f, -0.8f, -0.1f);

		PreBoosterButton button = obj.GetComponent<PreBoosterButton> ();
		button.SetBoosterType (type);

		// Empty buttons get no count, no price and no press handler.
		if (type != BoosterType.None) {
			InGameItem item = this.dataManager.GetInGameItem (InGameItemKeys.GetBoosterKey (type));

			if ((this.useSpecialOfferForPreBoosters) && (item.settings.specialCost.coinType == CoinType.Soft)) {
				button.UseSoftCoin (true);
			}

			button.count = item.count;
			
			// The button reports releases by calling OnPreBoosterButtonUp on this object by name,
			// so renaming that method breaks the link.
			button.useBroadcast = true;
			button.useSpecificalMethod = true;
			button.receiverGameObject = gameObject;
			button.upMethodName = "OnPreBoosterButtonUp";
		}

		preBoosterButtons.Add (button);

		return button;
	}

	/// <summary>
	/// Main boosters are tried in this order, and the second array then fills any slots still free.
	/// </summary>
	private static BoosterType[] preBoosterDisplayOrder = new BoosterType[] { BoosterType.Shield, BoosterType.ExtraSlash, BoosterType.ExtraBamboo };
	private static BoosterType[] otherBoosterDisplayOrder = new BoosterType[] { BoosterType.Bomb, BoosterType.Thunderbolt, BoosterType.PowerSlash };

	/// <summary>
	/// On In Game Item Changed.
	/// </summary>
	/// <param name="item">Item.</param>
	private void OnInGameItemChanged (InGameItem item)
	{
		// Item changes for non-booster items, or for boosters without a button, are ignored; the
		// first button of a matching type gets the new count.
		BoosterType boosterType = InGameItemKeys.GetBoosterType (item.settings.key);

		if (boosterType == BoosterType.None) {
			return;
		}

		PreBoosterButton button = GetPreBoosterButton (boosterType);

		if (button == null) {
			return;
		}

		button.SetCount (item.count);
	}

	/// <summary>
	/// Gets the pre booster button.
	/// </summary>
	/// <returns>The pre booster button.</returns>
	/// <param name="type">Type.</param>
	private PreBoosterButton GetPreBoosterButton(BoosterType type) {
		foreach (PreBoosterButton button in this.preBoosterButtons) {
			if (button.boosterType == type) {
				return button;
			}
		}

		return null;
	}

	/// <summary>
	/// Plays the star idle animation.
	/// </summary>
	private void PlayStarIdleAnimation ()
	{
		// Each star waits its start delay, grows 10% over 0.3 s, holds 0.2 s, shrinks back over
		// 0.3 s, then waits its end delay. Every cycle totals 7.2 s (2+0.8+4.4, 2.2+0.8+4.2,
		// 2.4+0.8+4), so the 0.2 s stagger between stars holds on every loop.
		this.PlayStarIdleAnimation (0, 2f, 4.4f);
		this.PlayStarIdleAnimation (1, 2.2f, 4.2f);
		this.PlayStarIdleAnimation (2, 2.4f, 4f);
	}

	/// <summary>
	/// Plays the star idle animation.
	/// </summary>
	/// <param name="starIndex">Star index.</param>
	/// <param name="startDelay">Start delay.</param>
	/// <param name="endDelay">End delay.</param>
	private void PlayStarIdleAnimation (int starIndex, float startDelay, float endDelay)
	{
		Transform starTransform = this.starContainers [starIndex].transform;

		// The scale at call time becomes the rest scale that both tweens grow from and return to.
		Vector3 startScale = starTransform.localScale;

		Tweener scaleUpTweener = HOTween.To (starTransform, 0.3f, new TweenParms ().Prop ("localScale", startScale * 1.1f).Ease (EaseType.Linear));
		Tweener scaleDownTweener = HOTween.To (starTransform, 0.3f, new TweenParms ().Prop ("localScale", startScale).Ease (EaseType.Linear));

		Sequence seq = new Sequence (new SequenceParms ());

		seq.AppendInterval (startDelay);
		seq.Append (scaleUpTweener);
		seq.AppendInterval (0.2f);
		seq.Append (scaleDownTweener);
		seq.AppendInterval (endDelay);

		// A loop count of -1 repeats forever, and Restart replays the whole sequence from its
		// start delay.
		seq.loops = -1;
		seq.loopType = LoopType.Restart;

		seq.Play ();
	}

	private void On_ButtonUp (Button button)
	{
		if (button == null) {
			return;
		}


		string buttonName = button.buttonName;

		if (buttonName == "Play") {
			InGameItem energyItem = dataManager.energyItem;
			int currentEnergy = energyItem.count;

			bool success = false;

			// Boss levels spend no energy here: they chain the boss booster popup as the next
			// popup and close this one. Other levels need infinite energy or a true result from
			// GetLevelStartEnergyFromUser before the game loads.
			if ((currentEnergy >= levelStartEnergyCost) || hasInfiniteEnergy) {
				if (this.gameMode == GameMode.Boss) {
					Popup bossBoosterPopup = PopupManager.CreateBossBoosterPopup (this.levelSetName, this.level, this.popup);
					this.popup.SetNextPopup (bossBoosterPopup, true);

					this.popup.Close (false, true);

					success = true;
				} else {
					success = this.hasInfiniteEnergy || dataManager.GetLevelStartEnergyFromUser (levelSetName, level);

					if (success) {
						SceneController.LoadGame (level, -1);
					}
				}
			}

			// Every failed path, including too little energy in either mode, opens the
			// out-of-energy popup on top of this one.
			if (!success) {
				Popup popup = PopupManager.CreateOutOfEnergyPopup (levelStartEnergyCost, "LevelStart");
				popup.Show (true, true);
			}

			// Logged whether or not the level actually started.
			LogUIEvents ("Play");
		}
	}

	/// <summary>
	/// Ons the pre booster button up.
	/// </summary>
	/// <param name="button">Button.</param>
	private void OnPreBoosterButtonUp (PreBoosterButton button)
	{
		// Buttons with stock do nothing when pressed; only a count of 0 or less opens the buy
		// popup.
		if (button.count > 0) {
			return;
		}

		Popup popup = PopupManager.CreateBoosterBuyPopup (button.boosterType, true, this.useSpecialOfferForPreBoosters);
		popup.Show (true, true);
	}

	/// <summary>
	/// Logs Events.
	/// </summary>
	/// <param name="eventName">UI Event name.</param>
	private void LogUIEvents (string eventName)
	{
		// The d4 format pads the level to four digits, so level 7 in Ninja mode logs as
		// UI:LevelStart:Ninja_Level0007:Open:ByUser.
		AnalyticsManager.LogEvent ("UI:LevelStart:" + dataManager.currentLevelMode + "_Level" + level.ToString ("d4") + ":" + eventName + ":" + (popupOpenedByUser ? "ByUser" : "ByGame"));
	}

	/// <summary>
	/// Raises the button status changed event.
	/// </summary>
	/// <param name="enabled">If set to <c>true</c> enabled.</param>
	public override void OnButtonStatusChanged (bool enabled)
	{
		// Toggles every booster button, empty ones included, along with the Play button.
		foreach (PreBoosterButton item in this.preBoosterButtons) {
			item.isActive = enabled;
		}

		btnPlay.isActive = enabled;
	}

	/// <summary>
	/// Raises the close button pressed event.
	/// </summary>
	public override void OnCloseButtonPressed ()
	{
		base.OnCloseButtonPressed ();

		LogUIEvents ("Close");
	}

	private void OnEnable ()
	{
		// Subscribed while enabled, so booster button counts follow in-game item changes during
		// the popup's life.
		EventManager.OnInGameItemChanged += OnInGameItemChanged;
	}

	private void OnDisable ()
	{
		UnregisterEvents ();
	}

	private void OnDestroy ()
	{
		UnregisterEvents ();
	}

	/// <summary>
	/// Called from both OnDisable and OnDestroy; removing a delegate that is not subscribed does
	/// nothing, so the second call is harmless.
	/// </summary>
	private void UnregisterEvents ()
	{
		EventManager.OnInGameItemChanged -= OnInGameItemChanged;
	}
}
