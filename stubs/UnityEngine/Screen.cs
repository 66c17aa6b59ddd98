// Part of the Unity engine stand-in (Unity cannot run here): Screen, a fixed window size (no display here).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 1280; } }

		public static int height { get { return 800; } }

		public static bool autorotateToLandscapeLeft { get; set; }

		public static bool autorotateToLandscapeRight { get; set; }
	}
}
