// Part of the Unity engine stand-in (Unity cannot run here): CursorMode, how the cursor image is drawn.
namespace UnityEngine
{
	public enum CursorMode
	{
		Auto = 0
	}
}
