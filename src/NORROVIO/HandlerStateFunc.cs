/*
 * Runs one System.Action per Update as a simple state machine. SetActionCurrent only queues the
 * next action, which replaces the current one at the start of the following Update. The swap
 * resets timer, phase, timerPhase and isFirst.
 */
using UnityEngine;

public class HandlerStateFunc 
{
	public HandlerStateFunc()
	{
		isFirst = true;
	}

	System.Action _actionCurrent;
	System.Action _actionNext;

	public float timer { get; private set; }
	public bool isFirst { get; private set; }
	public System.Action actionOld { get; private set; }

	int _phase;
	public int phase 
	{ 
		get 
		{
			return _phase;
		} 
		set
		{
			_phase = value;
			timerPhase = 0.0f;
		}  
	}
	public float timerPhase{ get; private set; }

	public void SetActionCurrent(System.Action inAction)
	{
		_actionNext = inAction;
	}

	public void Update()
	{
		//  次渡しのアクションがあれば、デリゲートを交換する
		if (_actionNext != null)
		{
			actionOld = _actionCurrent;
			_actionCurrent = _actionNext;
			_actionNext = null;

			isFirst = true;
			timer = 0.0f;
			phase = 0;
		}

		if (_actionCurrent != null)
		{
			_actionCurrent();
			// The timers grow after the call, so an action sees timer 0 and isFirst true on its
			// first run. If an action sets phase, timerPhase restarts, so on the next run it
			// equals that frame's deltaTime.
			timer += Time.deltaTime;
			timerPhase += Time.deltaTime;

			isFirst = false;
		}
	}

	/// <summary>引数と現在のStateの同一確認</summary>
	public bool IsActionCurrent(System.Action inAction)
	{
		if (_actionCurrent == null)
		{
			return false;
		}
		else
		{
			return inAction == _actionCurrent;
		}
	
	}
}
