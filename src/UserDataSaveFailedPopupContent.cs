/*
 * Shows a localized save-failure message with no close button, so the popup stays up until a save
 * succeeds. Retry calls UserData.Save, and the popup closes only when EventManager raises
 * OnUserDataSaved.
 */
using UnityEngine;

public class UserDataSaveFailedPopupContent : PopupContent
{
	[Header("Linked Objects")]
	public TMPro.TextMeshPro descLabel;
	public StandardButton button;

	public void Init () {
		popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("ERROR/CANT_SAVE"));
		descLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("ERROR/CANT_SAVE_TEXT");
		button.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/RETRY");

		popup.closeButtonVisible = false;
	}

	#region Interaction
	private void On_ButtonUp (Button button) {
		UserData userData = DataManager.Instance.userData;
		if (userData != null) {
			userData.Save();
		}
	}

	public override void OnButtonStatusChanged (bool enabled) {
		button.isActive = enabled;
	}
	#endregion

	#region Events
	private void OnUserDataSaved () {
		popup.Close (true, true);
	}
	#endregion

	#region Unity
	private void OnEnable () {
		EventManager.OnUserDataSaved += OnUserDataSaved;
	}

	/// <summary>
	/// Unsubscribing in both OnDisable and OnDestroy causes no harm, since removing a handler that
	/// is not subscribed does nothing.
	/// </summary>
	private void OnDisable () {
		UnsubscribeEvent();
	}

	private void OnDestroy () {
		UnsubscribeEvent();
	}

	private void UnsubscribeEvent () {
		EventManager.OnUserDataSaved -= OnUserDataSaved;
	}
	#endregion
}
