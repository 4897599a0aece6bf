using UnityEngine;
using System;
using System.Collections.Generic;

// DESC: Runs tweens and actions one step after another: each tween pushed is held until its step comes,
// tweens pushed together run side by side
public class Sequence
{
	private List<object[]> _steps = new List<object[]>();

	public void PushBack(LTDescr tween)
	{
		tween.pause();
		_steps.Add(new object[] { tween });
	}

	public void PushBack(LTDescr tween, LTDescr other)
	{
		tween.pause();
		other.pause();
		_steps.Add(new object[] { tween, other });
	}

	public void PushBack(Action action)
	{
		_steps.Add(new object[] { action });
	}

	public void RunActions(object[] actions)
	{
		foreach (object o in actions)
		{
			if (o is LTDescr) PushBack((LTDescr)o);
			else if (o is Action) PushBack((Action)o);
		}
		Run();
	}

	public void Run()
	{
		runStep(0);
	}

	private void runStep(int index)
	{
		if (index >= _steps.Count) return;
		float wait = 0f;
		foreach (object o in _steps[index])
		{
			LTDescr tween = o as LTDescr;
			if (tween != null)
			{
				tween.resume();
				wait = Mathf.Max(wait, tween.delay + tween.time);
			}
			else
			{
				((Action)o)();
			}
		}
		if (wait > 0f)
			LeanTween.delayedCall(wait, () => runStep(index + 1));
		else
			runStep(index + 1);
	}
}
