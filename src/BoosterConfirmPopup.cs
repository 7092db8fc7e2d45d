/*
 * Slides a confirmation bar with Ok and Cancel buttons up from below the screen for a chosen
 * booster type and passes the choice to the game board. Show and Hide each cancel the other's
 * tween and move the status through WillVisible, Visible, WillInvisible and Invisible. Button
 * presses are acted on only while Visible. Init must supply the game board before the popup is
 * shown. In tutorial mode Cancel stays inactive, the current touch tutorial action is pointed at
 * Ok once visible, and the first Ok press ends tutorial mode.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class BoosterConfirmPopup : MonoBehaviour {
	// Events
	public delegate void ConfirmPopupAction();
	/// <summary>
	/// These events are static, so listeners hear the show start and hide end of every popup
	/// instance.
	/// </summary>
	public static event ConfirmPopupAction OnPopupWillVisible;
	public static event ConfirmPopupAction OnPopupInvisible;
	
	public enum ConfirmPopupStatus {
		WillVisible,
		Visible,
		WillInvisible,
		Invisible
	}
	
	private const float bgHeight = 1.69f;
	
	private GameBoard gameBoard;
	
	private BoosterType _boosterType;
	
	private ConfirmPopupStatus _status = ConfirmPopupStatus.Invisible;
	
	private Sequence showAnim;
	private Tweener hideAnim;
	
	private Vector3 visiblePos;
	private Vector3 invisiblePos;
	
	private float bottomOffset = 0.3f;
	
	private bool _isTutorialModeEnabled;
	
	[Header("Linked Objects")]
	public GameObject popup;
	public SpriteRenderer icon;
	public StandardButton buttonOk;
	public StandardButton buttonCancel;
	public GameObject bg;
	
	public ConfirmPopupStatus status { get { return _status; } }
	
	public BoosterType boosterType { get { return _boosterType; } }
	
	private static Dictionary<string, int> apl;
	
	void Awake() {
		// Example with orthoScreenHeight 10: visible y is -(5 - 0.7605) - 0.3 = -4.5395, near the
		// bottom edge. Invisible y is -(5 + 0.845) = -5.845, which is half the background's height
		// below the screen.
		visiblePos = new Vector3(transform.position.x,
			-(Device.orthoScreenHeight * 0.5f - 0.7605f) - bottomOffset,
			transform.position.z);
        invisiblePos = new Vector3(transform.position.x, 
			-(Device.orthoScreenHeight * 0.5f + bgHeight * 0.5f), 
	    	transform.position.z);
		
		_status = ConfirmPopupStatus.Invisible;
		transform.position = invisiblePos;
		popup.SetActive(false);
		
		buttonOk.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/OK");
		buttonCancel.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/CANCEL");
	}
	
	public void Init(GameBoard aGameBoard, float width, bool isTutorialMode) {
		gameBoard = aGameBoard;
		
		SetWidth(width);
		
		_isTutorialModeEnabled = isTutorialMode;
	}
	
	public void Show(BoosterType type) {
		if (_status == ConfirmPopupStatus.WillVisible || _status == ConfirmPopupStatus.Visible) return;
		
		// Killing the hide tween keeps two position tweens from fighting when Show follows Hide
		// mid-animation; Hide does the same to showAnim.
		if (hideAnim != null) hideAnim.Kill();
		_boosterType = type;
		OnWillVisible();
		
		// Overshoots 0.1 above the resting point in 0.2 s, then settles over 0.15 s. The status
		// turns Visible only when the sequence ends.
		Tweener anim0 = HOTween.To(popup.transform, 0.2f, new TweenParms().Prop("position",
			new Vector3(visiblePos.x, visiblePos.y + 0.1f, visiblePos.z)).
			Ease(EaseType.EaseOutSine));
		Tweener anim1 = HOTween.To(popup.transform, 0.15f, new TweenParms().Prop("position",
			visiblePos).
			Ease(EaseType.EaseInOutSine));
		Sequence anim = new Sequence(new SequenceParms().OnComplete(OnVisible));
		anim.Append(anim0);
		anim.Append(anim1);
		showAnim = anim;
		anim.Play();
	}
	
    public void Hide() {
		if (_status == ConfirmPopupStatus.WillInvisible || _status == ConfirmPopupStatus.Invisible) return;
		
		if (showAnim != null) showAnim.Kill();
		OnWillInvisible();
		hideAnim = HOTween.To(popup.transform, 0.3f, new TweenParms().Prop("position", invisiblePos).Ease(EaseType.EaseInBack).OnComplete(OnInvisible));
    }
	
	public void SetInputEnabled(bool enabled) {
		buttonOk.isActive = enabled;
		// Cancel stays off for the whole tutorial, whatever value is passed.
		buttonCancel.isActive = _isTutorialModeEnabled ? false : enabled;
	}
	
	private void SetWidth(float width) {
		float bgPad = 0.2f;
		float btnPad = 2.2f;
		
		Transform tr;

		// Background
		tr = bg.transform;
		Vector3 vec = tr.localScale;
		// Stretches the background so its sprite spans width units.
		vec.x = width / bg.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
		tr.localScale = vec;
		
		// Buttons
		float iconWidth = icon.sprite.bounds.size.x * icon.transform.localScale.x;
		
		// Example: width 10 with a 2-unit background sprite gives a scale of 5, so the padding
		// costs 1. A 1-unit icon then gives btnSpace 5 - 1 - 0.5 - 2.2 = 1.3 and btnX 0.52 + 0.5 +
		// 1.1 = 2.12, placing Cancel at -2.12 and Ok at +2.12.
		float btnSpace = width * 0.5f - bgPad * vec.x - iconWidth * 0.5f - btnPad;
		float btnX = (btnSpace * 0.4f) + iconWidth * 0.5f + btnPad * 0.5f;
		
		tr = buttonCancel.transform;
		Vector3 pos = tr.localPosition;
		pos.x = -btnX;
		tr.localPosition = pos;
		
		tr = buttonOk.transform;
		pos = tr.localPosition;
		pos.x = btnX;
		tr.localPosition = pos;
	}
	
	// Events
	private void OnWillVisible() {
		_status = ConfirmPopupStatus.WillVisible;

		// Show the popup
		popup.SetActive(true);
				
		// Will show the tutorial
		if (_isTutorialModeEnabled) {
			buttonCancel.isActive = false;
		}
		
		if (OnPopupWillVisible != null) OnPopupWillVisible();
	}
	
	private void OnVisible() {
		_status = ConfirmPopupStatus.Visible;
		
		if (_isTutorialModeEnabled) {
			TutorialManager tutManager = gameBoard.gameController.tutorialManager;
			TutorialAction tutAction = tutManager.currentAction;
			
			// A touch action is aimed at the Ok button and started. Any other action ends tutorial
			// mode and turns both buttons back on.
			if (tutAction.type == TutorialAction.TutorialActionType.Touch) {
				((TutorialTouchAction)tutAction).SetProperties(buttonOk.transform.position, 180f, 2f);
				tutManager.StartCurrentAction();
			} else {
				_isTutorialModeEnabled = false;
				SetInputEnabled(true);
			}
		}
	}
	
	private void OnWillInvisible() {
		_status = ConfirmPopupStatus.WillInvisible;
	}
	
	private void OnInvisible() {
		_status = ConfirmPopupStatus.Invisible;
		
		// Hide the popup
		popup.SetActive(false);
		
		if (OnPopupInvisible != null) OnPopupInvisible();
	}
	
	private void On_ButtonUp(Button button) {
		// Presses during either tween, or while hidden, are ignored.
		if (_status != ConfirmPopupStatus.Visible) return;
		switch (button.buttonName) {
			case "Ok":
				OkButtonPressed();
				break;
			case "Cancel":
				CancelButtonPressed();
				break;
		}
	}
	
	private void OkButtonPressed() {
        // The tutorial flag is passed before it is cleared, so the game board sees true on the
        // tutorial press.
        gameBoard.OnConfirmPopupOkButtonPressed(boosterType, _isTutorialModeEnabled);
		
		if (_isTutorialModeEnabled) {
			_isTutorialModeEnabled = false;
			gameBoard.gameController.tutorialManager.CurrentActionCompleted(true);
		}
	}
	
	private void CancelButtonPressed() {
        gameBoard.OnConfirmPopupCancelButtonPressed(boosterType);
	}
}
