// Part of the Unity engine stand-in (Unity cannot run here): WaitForSeconds, a coroutine wait of game time.
namespace UnityEngine
{
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}
}
