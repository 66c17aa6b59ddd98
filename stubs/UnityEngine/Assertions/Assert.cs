// Part of the Unity engine stand-in (Unity cannot run here): Assert of UnityEngine.Assertions (the namespace is imported; no assertion is called).
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
