// A countdown to an end time in GMT seconds; MainTimer ticks it with Update.
public class Timer
{
	public string name;

	protected long _endTime;
	protected bool _isRunning;
	protected bool _isTimeUp;

	public Timer(string name, long endTime)
	{
		this.name = name;
		_endTime = endTime;
	}

	public bool isRunning
	{
		get
		{
			return _isRunning;
		}
	}

	public bool isTimeUp
	{
		get
		{
			return _isTimeUp;
		}
	}

	public void StartTimer()
	{
		if (_isRunning)
			return;

		_isRunning = true;
		EventManager.TimerStatusChanged(this, true);
	}

	public void StopTimer()
	{
		if (!_isRunning)
			return;

		_isRunning = false;
		EventManager.TimerStatusChanged(this, false);
	}

	public virtual void Update(long now)
	{
		if (!_isRunning || now < _endTime)
			return;

		_isTimeUp = true;
		StopTimer();
		EventManager.TimerIsUp(this);
	}
}
