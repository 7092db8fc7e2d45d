using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainTimer : MonoBehaviour
{
	private static MainTimer _instance = null;
	private List<Timer> timers = new List<Timer>();
	private float _timerInterval = 1f;
	public float timerInterval {get{ return _timerInterval;}}
	public static MainTimer Instance 
	{
		get 
		{
			return _instance;
		}
	}
	
	void Awake()
	{
		if(_instance == null) 
		{
			_instance = this;
			Init();
		}
	}
	
	void Init()
	{
		
	}
	
	public void Add(Timer timer) 
	{
		if (timers.Contains(timer)) return;
		timer.StartTimer();
		timers.Add(timer);
	}
	
	public void Remove(Timer timer) 
	{
		if (!timers.Contains(timer)) return;
		timer.StopTimer();
		timers.Remove(timer);
	}
	
	public void RemoveAll()
	{
		if(timers.Count == 0) return;
		foreach(Timer timer in timers) 
		{
			timer.StopTimer();
		}
		timers.Clear();
	}
	
	public Timer GetTimer(string name)
	{
		foreach(Timer t in timers)
		{
			if(t.name == name) return t;
		}
		return null;
	}
	
	
	IEnumerator CheckTimer()
	{
		while(true)
		{
			if(timers.Count > 0)
			{
				
				long time = Ixtefen.Utils.GetGMTInSeconds();
				int i=0;
				while(i<timers.Count)
				{
					Timer timer = timers[i];
					if(!timer.isTimeUp)
					{
						timer.Update(time);
					}
					else
					{
						Remove(timer);
					}
					i++;
				}
				
			}
			yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(_timerInterval));
		}
	}
	
	void OnEnable() 
	{
		StartCoroutine("CheckTimer");
	}
	
	void OnDisable() 
	{
		StopCoroutine("CheckTimer");
	}
	
}
