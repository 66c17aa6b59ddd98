// Part of the Unity engine stand-in (Unity cannot run here): SendMessageOptions, whether a message must have a receiver.
namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}
}
