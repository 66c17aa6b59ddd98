// Part of the Unity engine stand-in (Unity cannot run here): RuntimePlatform, the platforms (Unity's names and values).
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		WindowsPlayer = 2,
		IPhonePlayer = 8,
		Android = 11
	}
}
