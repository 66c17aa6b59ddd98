// Part of the Unity engine stand-in (Unity cannot run here): Coroutine, a running coroutine that the player loop resumes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		private int resumeFrame;
		private double resumeTime;
		private bool endOfFrame;
		private Coroutine waitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}

		internal bool Ready(bool frameEnd)
		{
			if (done || endOfFrame != frameEnd) return false;
			return frameEnd || PlayerLoop.frame >= resumeFrame && PlayerLoop.time >= resumeTime - 1e-6 && (waitFor == null || waitFor.done);
		}

		// Runs to the next yield; a yielded IEnumerator runs nested, an exception is logged and ends this coroutine.
		internal void Advance()
		{
			endOfFrame = false;
			waitFor = null;
			resumeTime = 0;
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					done = true;
					return;
				}
				if (done) return;
				if (!more)
				{
					stack.Pop();
					done = stack.Count == 0;
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				resumeFrame = PlayerLoop.frame + 1;
				if (yielded is WaitForSeconds wait) resumeTime = PlayerLoop.time + wait.seconds;
				endOfFrame = yielded is WaitForEndOfFrame;
				waitFor = yielded as Coroutine;
				return;
			}
		}
	}
}
