// Part of the Unity engine stand-in (Unity cannot run here): AnimationClip, an animation (its length only, settable as the scene is built in code).
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; set; }
	}
}
