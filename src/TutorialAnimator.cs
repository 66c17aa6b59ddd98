/*
 * Runs one tutorial window's animation coroutine at a time on the singleton, ranked by priority.
 * An equal or higher priority replaces the current window. A lower one is closed and queued as
 * next, and OnUpdate opens it once no window is current, provided it is still active.
 */
using System.Collections;
using UnityEngine;

public class TutorialAnimator : SingletonBase<TutorialAnimator>
{
	private static TutorialWindow current;

	private static IEnumerator currentRoutine;

	private static int currentPriority;

	private static TutorialWindow next;

	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (!current && next)
		{
			if (next.CachedGameObject.activeInHierarchy)
			{
				next.Open();
			}
			next = null;
		}
	}

	public static void Run(TutorialWindow tutorial, IEnumerator animationRoutine, int priority)
	{
		if (priority >= currentPriority)
		{
			if (current)
			{
				current.Close();
			}
			Start(tutorial, animationRoutine, priority);
		}
		else
		{
			next = tutorial;
			tutorial.Close();
		}
	}

	private static void Start(TutorialWindow tutorial, IEnumerator animationRoutine, int priority)
	{
		current = tutorial;
		currentRoutine = animationRoutine;
		currentPriority = priority;
		Instance.StartCoroutine(currentRoutine);
	}

	public static void Stop(TutorialWindow tutorial)
	{
		if (current && current == tutorial)
		{
			Instance.StopCoroutine(currentRoutine);
			current = null;
			currentRoutine = null;
			// Resetting to int.MinValue lets any later request run.
			currentPriority = int.MinValue;
		}
	}
}
