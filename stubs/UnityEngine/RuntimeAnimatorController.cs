// Part of the Unity engine stand-in (Unity cannot run here): RuntimeAnimatorController, an animation state machine asset (its clips only).
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		private AnimationClip[] animationClipsField = new AnimationClip[0];

		// Settable here, as the scene is built in code.
		public AnimationClip[] animationClips { get { return animationClipsField; } set { animationClipsField = value; } }
	}
}
