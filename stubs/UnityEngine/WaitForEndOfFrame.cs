// Part of the Unity engine stand-in (Unity cannot run here): WaitForEndOfFrame, a coroutine wait until the frame's end.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
