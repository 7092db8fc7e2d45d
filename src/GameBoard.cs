/*
 * Lays out and manages the bottom bar of the game screen: a pause button, the energy button and a
 * row of booster buttons over a stretched background. Init stores the controller and derives
 * positions and scale from the screen width; the resulting width also sizes the booster confirm
 * popup. Booster slots fill in list order, their counts and refill timers follow in-game item
 * change events, and presses go to the BoosterController. Tutorial events limit which buttons are
 * active and can lend a booster one extra use for the length of a tutorial step.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameBoard : MonoBehaviour {

	private static Dictionary<string, int> amt;
	public static BoosterType[] boosterDisplayOrder = new BoosterType[]
	{
		BoosterType.Shield,
		BoosterType.Bomb,
		BoosterType.Thunderbolt,
		BoosterType.PowerSlash
	};

	[Header("Linked Objects")]
	public BoosterController boosterCtrl;
	public GameBoardButton pauseButton;
	public EnergyButton energyButton;
	public List<BoosterButton> boosterButtons;
	public SpriteRenderer boardBg;

	[Header("Prefabs")]
	public GameObject confirmPopupPrefab;

	private DataManager dataManager;
	private GameController _gameController;
	private BoosterType pressedBoosterButton;
	private BoosterConfirmPopup confirmPopup;
	private bool isTutorialModeEnabled;
	private BoosterType activeTouchTutorialBoosterType;
	private bool boosterCountIncreasedForTutorial;
	private Vector2 _size = Vector2.zero;

	public BoosterButton extraBoosterButton {
		get {
			// Needs at least five entries in boosterButtons, or the index throws.
			return boosterButtons[4];
		}
	}

	public Vector2 size {
		get {
			return _size;
		}
	}

	public GameController gameController {
		get {
			return _gameController;
		}
	}
	
	private void Awake() {
		dataManager = DataManager.Instance;
	}

	public void Init(GameController controller) {
		_gameController = controller;
		InitBoard();
	}

	private void InitBoard() {

		float sw = Device.orthoScreenWidth;
		float sh = Device.orthoScreenHeight;

		float s = sw * 100;
		float buttonWidth = 95f;
		float extraSpace = 45f;
		float maxScale = 1.075f;
		float maxSpace = 0.2f;
		float maxFullScreenRatio = 0.140625f;
		
		// A 95-pixel button is scaled to take 14.0625% of the screen width, capped at 1.075: with
		// sw = 7.5, 750 * 0.140625 / 95 is about 1.11, so scale = 1.075 and a button is 1.02125
		// units wide.
		float scale = Mathf.Min((s * maxFullScreenRatio) / buttonWidth, maxScale);
		float buttonWidthScaled = buttonWidth * scale / 100f;
		float extraSpaceScaled = extraSpace * scale / 100f;

		int buttonCount = boosterButtons.Count;
		int buttonTotalCount = buttonCount + 1;
		float availWidth = buttonWidthScaled * buttonTotalCount + extraSpaceScaled;
		float margin = 0;
		float space = 0;
		// Leftover width is split into buttonTotalCount + 2 gaps: with five boosters, availWidth =
		// 6 * 1.02125 + 0.48375 = 6.61125 and space = 0.88875 / 8, about 0.111. That is under the
		// 0.2 cap, so margin equals space.
		space = (sw - availWidth) / (buttonTotalCount + 2);
		
		// On wide screens the gap is capped and the leftover width is split evenly between the two
		// side margins.
		if (maxSpace > 0 && space > maxSpace) {
			space = maxSpace;
			margin = (sw - (availWidth + space * buttonTotalCount)) * 0.5f;
		} else {
			margin = space;
		}

		// Raises every element by half the height added by scaling; at scale 1.075 that is 0.075 *
		// 95 / 200, about 0.036 units.
		float yOffset = (scale - 1f) * buttonWidth / (100f*2f);
		float cumX = 0;

		// x runs from the left edge: pause first, then the energy button one gap further, then
		// each booster one scaled width plus one gap after the one before.
		cumX = -(sw * 0.5f) + margin + extraSpaceScaled * 0.5f;
		Vector3 pos = pauseButton.transform.localPosition;
		pos.x = cumX;
		pos.y += yOffset;
		pauseButton.SetPostionAndScale(pos, scale);

		cumX = cumX + extraSpaceScaled*0.5f + buttonWidthScaled*0.5f + space;
		pos = energyButton.transform.localPosition;
		pos.x = cumX;
		pos.y += yOffset;
		energyButton.SetPostionAndScale(pos, scale);

		foreach(BoosterButton button in boosterButtons) {
			cumX += buttonWidthScaled + space;
			pos = button.transform.localPosition;
			pos.x = cumX;
			pos.y += yOffset;
			button.SetPostionAndScale(pos, scale);
		}

		// resize board
		Transform t = boardBg.transform;
		Vector2 size = boardBg.bounds.size;
		// The background is only stretched horizontally, and only when it is narrower than the
		// screen.
		if (size.x < sw) {
			t.localScale = new Vector3(sw/size.x, 1, 1);
		}

		pos = t.localPosition;
		pos.y += yOffset;
		t.localPosition = pos;

		_size.x = availWidth + space * buttonTotalCount;
		// Height runs from the bottom of the screen to the energy button's center plus half an
		// unscaled button width.
		_size.y =  (sh*0.5f) + energyButton.transform.position.y + buttonWidth/(2f*100f);
	}

	private void On_ButtonUp(Button button) {

		switch(button.buttonName) {

		case "Pause":
			_gameController.SendMessage("OnPauseButtonPressed");
			break;
		}
	}

	public void SetBoosterButtons(List<BoosterType> boosters, BoosterType unlockedBooster) {

		foreach(BoosterType booster in boosters) {
			// The unlocked booster is left out here; AddBoosterButton can place it later with its
			// unlock animation.
			if (booster != unlockedBooster) {
				AddBoosterButton(booster);
			}
		}
	}
	
	public void AddBoosterButton(BoosterType type, bool withUnlockAnimation = false) {
		// Takes the first slot still set to BoosterType.None; when every slot is taken the call
		// does nothing.
		foreach(BoosterButton button in boosterButtons) {
			if (button.boosterType == BoosterType.None) {
				SetBoosterButton(button, type);
				if (withUnlockAnimation) {
					button.ShowUnlockAnim();
				}
				return;
			}
		}
	}

	private void OnBoosterButtonUnlockAnimDidFinish(BoosterButton button) {
		_gameController.gameObject.SendMessage("OnBoosterUnlockAnimDidFinish", button);
	}

	private void SetBoosterButton(BoosterButton button, BoosterType type) {

		button.SetBoosterType(type);

		if (type != BoosterType.None) {
			
			InGameItem item = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));
			int count = item.count;

			// An empty booster is offered a refill first; the refill timer starts only if it is
			// still empty and auto-fill is on.
			if (count <= 0) {
				count += dataManager.FillInGameItem(item);
			}
			
			button.SetCount(count);

			InGameItemTimeCost timeCost = item.settings.timeCost;
			if (count <= 0 && timeCost.autoFillEnabled) {
				button.StartTimer(item.fillStartTime, timeCost.amount);
			}
		}
	}

	public void SetInteractionEnabled(bool enabled) {
		// Disabling always turns off every button; enabling in tutorial mode turns on only pause
		// and the booster the current tutorial step points at.
		if (!isTutorialModeEnabled || !enabled) {
			SetButtonsActive(enabled);
		} else {
			SetPauseButtonActive(true);
			if (activeTouchTutorialBoosterType != BoosterType.None) {
				SetBoosterButtonActive(activeTouchTutorialBoosterType, true);
			}
		}

		if (confirmPopup != null) {
			confirmPopup.SetInputEnabled(enabled);
		}
	}

	private void SetButtonsActive(bool isActive) {
		foreach(BoosterButton button in boosterButtons) {
			button.isActive = isActive;
		}

		energyButton.isActive = isActive;
		SetPauseButtonActive(isActive);
	}

	public void SetBoosterButtonActive(BoosterType type, bool isActive) {
		BoosterButton button = GetBoosterButton(type);
		if (button != null) {
			button.isActive = isActive;
		}
	}

	public void SetBoosterButtonEnabled(BoosterType type, bool enabled) {
		BoosterButton button = GetBoosterButton(type);
		if (button != null) {
			button.SetBoosterEnabled(enabled);
		}
	}
	
	public bool isPauseButtonActive {
		get {
			return pauseButton.isActive;
		}
	}

	public void SetPauseButtonActive(bool isActive) {
		pauseButton.isActive = isActive;
	}

	private void OnInGameItemChanged(InGameItem item) {
		BoosterType type = InGameItemKeys.GetBoosterType(item.settings.key);

		if (type == BoosterType.None) {
			return;
		}

		BoosterButton button = GetBoosterButton(type);
		if (button == null) {
			return;
		}

		int count = item.count;

		button.SetCount(count);

		InGameItemTimeCost timeCost = item.settings.timeCost;

		// Here the timer starts only at exactly zero; any other count stops a running timer.
		if (count == 0 && timeCost.autoFillEnabled) {
			button.StartTimer(item.fillStartTime, timeCost.amount);
		} else if (button.isTimerRunning) {
			button.StopTimer();
		}
	}

	public void ShowConfirmPopup(BoosterType type, bool isTutorialMode = false) {
		if (confirmPopup == null) {
			// Created on first use and reused until OnConfirmPopupInvisible destroys it and clears
			// the field, so the width and tutorial flag given to Init hold for that popup's whole
			// life.
			confirmPopup = ((GameObject)Instantiate(confirmPopupPrefab)).GetComponent<BoosterConfirmPopup>();
			confirmPopup.transform.parent = transform;
			confirmPopup.transform.localPosition = new Vector3(0, -5.42f, 0);
			confirmPopup.Init(this, _size.x, isTutorialMode);
		}

		confirmPopup.Show(type);
	}

	public void CloseConfirmPopup() {
		if (confirmPopup == null) {
			return;
		}

		confirmPopup.Hide();
	}

	private void OnConfirmPopupWillVisible() {
		SetButtonsActive(false);
	}

	private void OnConfirmPopupInvisible() {
		SetButtonsActive(true);
		Destroy(confirmPopup.gameObject);
		confirmPopup = null;
	}

	private BoosterButton GetBoosterButton(BoosterType type) {
		foreach(BoosterButton button in boosterButtons) {
			if (button.boosterType == type) {
				return button;
			}
		}

		return null;
	}

	private void OnBoosterButtonDown(BoosterButton button) {
		pressedBoosterButton = button.boosterType;
	}

	private void OnBoosterButtonUp(BoosterButton button) {
		BoosterType type = button.boosterType;

		// A release counts only on the same booster that got the press; pressedBoosterButton is
		// then cleared so one press yields at most one action.
		if (type == BoosterType.None || type != pressedBoosterButton) {
			return;
		}

		pressedBoosterButton = BoosterType.None;
		bool isTutorialMode = isTutorialModeEnabled && button.boosterType == activeTouchTutorialBoosterType;
		boosterCtrl.BoosterButtonPressed(button, isTutorialMode);
	}

	public void OnConfirmPopupOkButtonPressed(BoosterType boosterType, bool isTutorialMode) {
		boosterCtrl.OnConfirmPopupOkButtonPressed(boosterType, isTutorialMode);
	}

	public void OnConfirmPopupCancelButtonPressed(BoosterType boosterType) {
		boosterCtrl.OnConfirmPopupCancelButtonPressed(boosterType);
	}

	private void OnTutorialStart(string tutorialName) {
		isTutorialModeEnabled = true;
		// Every button is disabled and pause alone is re-enabled; an open confirm popup is
		// cancelled through the controller.
		SetInteractionEnabled(false);
		SetPauseButtonActive(true);

		if (confirmPopup != null) {
			boosterCtrl.CancelConfirmPopup(confirmPopup.boosterType);
		}
	}

	private void OnTutorialComplete(string tutorialName) {
		isTutorialModeEnabled = false;
		SetInteractionEnabled(true);
	}

	private void OnTutorialActionReady(TutorialAction action) {
		if (action.type != TutorialAction.TutorialActionType.Booster) {
			return;
		}

		TutorialBoosterAction boosterAction = (TutorialBoosterAction)action;
		activeTouchTutorialBoosterType = boosterAction.boosterType;

		BoosterButton button = GetBoosterButton(activeTouchTutorialBoosterType);
		if (button == null) {
			return;
		}

		boosterAction.SetProperties(button.transform.position, 1.4f);
		SetBoosterButtonActive(activeTouchTutorialBoosterType, true);
		SetBoosterButtonEnabled(activeTouchTutorialBoosterType, true);

		// An empty booster gets one temporary use so the tutorial tap can work; the flag lets
		// OnTutorialActionEnd take it back.
		if (button.count == 0) {
			button.count++;
			boosterCountIncreasedForTutorial = true;
		}
	}

	private void OnTutorialActionEnd(TutorialAction action) {
		if (action.type != TutorialAction.TutorialActionType.Booster) {
			return;
		}

		BoosterType type = ((TutorialBoosterAction)action).boosterType;
		SetBoosterButtonActive(type, false);

		BoosterButton button = GetBoosterButton(type);
		// Takes back the use lent in OnTutorialActionReady, if one was lent.
		if (boosterCountIncreasedForTutorial) {
			button.count--;
			boosterCountIncreasedForTutorial = false;
		}

		activeTouchTutorialBoosterType = BoosterType.None;
	}

	private void OnEnable() {
		EventManager.OnInGameItemChanged += OnInGameItemChanged;
		EventManager.OnTutorialStart += OnTutorialStart;
		EventManager.OnTutorialComplete += OnTutorialComplete;
		EventManager.OnTutorialActionReady += OnTutorialActionReady;
		EventManager.OnTutorialActionEnd += OnTutorialActionEnd;
		BoosterConfirmPopup.OnPopupWillVisible += OnConfirmPopupWillVisible;
		BoosterConfirmPopup.OnPopupInvisible += OnConfirmPopupInvisible;
	}

	private void OnDisable() {
		// Handlers are removed in both OnDisable and OnDestroy; removing a C# event handler that
		// is no longer subscribed has no effect.
		UnregisterEvents();
	}

	private void OnDestroy() {
		UnregisterEvents();
	}

	private void UnregisterEvents() {
		EventManager.OnInGameItemChanged -= OnInGameItemChanged;
		EventManager.OnTutorialStart -= OnTutorialStart;
		EventManager.OnTutorialComplete -= OnTutorialComplete;
		EventManager.OnTutorialActionReady -= OnTutorialActionReady;
		EventManager.OnTutorialActionEnd -= OnTutorialActionEnd;
		BoosterConfirmPopup.OnPopupWillVisible -= OnConfirmPopupWillVisible;
		BoosterConfirmPopup.OnPopupInvisible -= OnConfirmPopupInvisible;
	}
}
