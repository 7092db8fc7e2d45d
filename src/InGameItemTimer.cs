using Ixtefen;

// Counts down to the next refill of an item: fillStartTime + timeCost.amount.
public class InGameItemTimer : Timer
{
	public InGameItem item;

	public InGameItemTimer(string name, InGameItem item)
		: base(name, item.fillStartTime + item.settings.timeCost.amount)
	{
		this.item = item;
	}

	// An end time in the future makes the timer count again.
	public void SetEndTime(long endTime)
	{
		_endTime = endTime;
		if (_endTime > Utils.GetGMTInSeconds())
			_isTimeUp = false;
	}

	public void GetTime(out int hours, out int minutes, out int seconds)
	{
		long remaining = _endTime - Utils.GetGMTInSeconds();
		Utils.GetTime(remaining > 0 ? remaining : 0, out hours, out minutes, out seconds);
	}
}
