// Part of the Unity engine stand-in (Unity cannot run here): TextureFormat, pixel formats (Unity's names and values).
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4
	}
}
