// Part of the Unity engine stand-in (Unity cannot run here): AudioClip, a sound (no audio data here).
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}
}
