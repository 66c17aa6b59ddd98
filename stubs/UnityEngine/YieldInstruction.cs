// Part of the Unity engine stand-in (Unity cannot run here): YieldInstruction, the base of what a coroutine may yield to wait.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
