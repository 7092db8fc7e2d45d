/*
 * Fills an information popup's title, text and button label. An empty popupTitle keeps the popup's
 * current title, and releasing any button closes the popup.
 */
using UnityEngine;

public class TextInfoPopupContent : PopupContent
{
	[Header("Linked Objects")]
	public TMPro.TextMeshPro titleLabel;
	public TMPro.TextMeshPro descLabel;
	public StandardButton button;

	public void Init (string popupTitle, string textTitle, string text, string buttonText, bool isCloceButtonVisible = true) {
		if (!string.IsNullOrEmpty (popupTitle)) {
			popup.SetTitleText(popupTitle);
		}

		titleLabel.text = textTitle;
		descLabel.text = text;
		button.text = buttonText;

		popup.closeButtonVisible = isCloceButtonVisible;
	}

	private void On_ButtonUp (Button button) {
		popup.Close (true, true);
	}
}
