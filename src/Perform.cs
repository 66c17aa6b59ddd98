/*
 * Callers enqueue delegates under a shared lock, and each OnUpdate call on the singleton dequeues
 * and runs at most one, so queued work runs in order on the thread driving updates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Perform : SingletonBase<Perform>
{
	static Transform parentTransform;

	protected override void OnUpdate ()
	{
		base.OnUpdate ();
		lock (_queueLock) 
		{
			if (TaskQueue.Count > 0) 
			{
				Task newTask = TaskQueue.Dequeue();
				newTask ();
			}
		}
	}

	private static Queue<Task> TaskQueue = new Queue<Task>();
	private static object _queueLock = new object ();
	public static void OnMainThread(Task newTask)
	{
		lock (_queueLock)
		{
			// Once 100 tasks are waiting, further tasks are discarded rather than queued.
			if (TaskQueue.Count < 100) {
				TaskQueue.Enqueue (newTask);
			}
		}
	}

	public void UseThread(Action action){
		OnMainThread (new Task (action));
	}
	public void UseThread(){
		OnMainThread (new Task (() => {}));
	}
}
