public class InGameItem
{
	private int _count;
	private long _fillStartTime;
	private InGameItemSettings _settings;

	// Settings are null for an item read from the save until _SetSettings.
	public InGameItem(int count, long fillStartTime, InGameItemSettings settings)
	{
		_count = count;
		_fillStartTime = fillStartTime;
		_settings = settings;
	}

	public int count
	{
		get
		{
			return _count;
		}
	}

	public long fillStartTime
	{
		get
		{
			return _fillStartTime;
		}
	}

	public InGameItemSettings settings
	{
		get
		{
			return _settings;
		}
	}

	public void _SetSettings(InGameItemSettings settings)
	{
		_settings = settings;
	}

	public void _Change(int count, long fillStartTime, bool silence)
	{
		_count = count;
		_fillStartTime = fillStartTime;

		if (!silence)
			EventManager.InGameItemChanged(this);
	}
}
