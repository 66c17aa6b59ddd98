// Part of the Unity engine stand-in (Unity cannot run here): SystemInfo, the graphics limits reported.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static int maxTextureSize { get { return 8192; } }
	}
}
