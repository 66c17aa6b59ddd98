// Part of the Unity engine stand-in (Unity cannot run here): Time, the game clock of the player loop (1 / targetFrameRate a frame).
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get { return PlayerLoop.deltaTime; } }

		public static float time { get { return (float)PlayerLoop.time; } }
	}
}
