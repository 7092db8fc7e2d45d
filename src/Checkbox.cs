using UnityEngine;

/// <summary>
/// A box that is ticked and unticked by taps; the new state is set when On_ButtonUp reaches the receivers.
/// </summary>
public class Checkbox : Button
{
	[Header("Checkbox")]
	public GameObject checkMark;

	private bool _isChecked;

	public bool isChecked
	{
		get { return _isChecked; }
		set
		{
			_isChecked = value;
			checkMark.SetActive(value);
		}
	}

	protected override void OnButtonUp(bool byTouch)
	{
		if (byTouch)
		{
			isChecked = !_isChecked;
		}

		base.OnButtonUp(byTouch);
	}
}
