// Part of the Unity engine stand-in (Unity cannot run here): AnimationClipPair, an original clip and its override.
namespace UnityEngine
{
	public class AnimationClipPair
	{
		public AnimationClip originalClip;
	}
}
