/*
 * Shows an integer in the stretchable label; Awake lays it out as 0.
 */
using UnityEngine;

public class NumberBadge : FlexableLabel {
    protected override void Awake () {
        base.Awake();

        SetText("0");
    }

    /// <summary>
    /// Starts at 0 to match that layout, so assigning 0 first does nothing.
    /// </summary>
    private int _number;
    public int number {
        get {
            return _number;
        }
        set {
            if (_number != value) {
                _number = value;
                SetText(value.ToString());
            }
        }
    }
}
