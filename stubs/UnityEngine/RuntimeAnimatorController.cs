// Part of the Unity engine stand-in (Unity cannot run here): RuntimeAnimatorController, an animation state machine asset (its clips only).
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		// Settable here, as the scene is built in code.
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}
}
