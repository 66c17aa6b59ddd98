/*
 * Yields each added step in turn from one coroutine of the owner, so a step ends before the next
 * begins; actions, delays and level loads are wrapped as enumerators, and nothing runs until
 * RunCoroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Steps run one after another in one coroutine of the given behaviour: coroutines, actions, waits, a level load.
public class CoroutineRunner
{
	private readonly MonoBehaviour _owner;
	private readonly List<IEnumerator> _steps = new List<IEnumerator>();

	public CoroutineRunner(MonoBehaviour owner)
	{
		_owner = owner;
	}

	public CoroutineRunner Add(IEnumerator routine)
	{
		_steps.Add(routine);
		return this;
	}

	public CoroutineRunner Add(Action action)
	{
		_steps.Add(_Call(action));
		return this;
	}

	public CoroutineRunner AddDelay(float seconds)
	{
		_steps.Add(_Wait(seconds));
		return this;
	}

	public CoroutineRunner AddLoadLevel(int level)
	{
		return Add(() => Application.LoadLevel(level));
	}

	public void RunCoroutine()
	{
		_owner.StartCoroutine(_Run());
	}

	private IEnumerator _Run()
	{
		// Add every step before RunCoroutine: adding to the list while this loop runs makes it
		// throw.
		foreach (IEnumerator step in _steps)
			yield return step;
	}

	private static IEnumerator _Call(Action action)
	{
		action();
		yield break;
	}

	private static IEnumerator _Wait(float seconds)
	{
		yield return new WaitForSeconds(seconds);
	}
}
