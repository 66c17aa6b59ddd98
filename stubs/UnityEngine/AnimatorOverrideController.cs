// Part of the Unity engine stand-in (Unity cannot run here): AnimatorOverrideController, a controller that overrides the clips of another.
using System;

namespace UnityEngine
{
	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		// One pair per clip of the overridden controller (no overrides are set here).
		public AnimationClipPair[] clips
		{
			get { return Array.ConvertAll(runtimeAnimatorController.animationClips, c => new AnimationClipPair { originalClip = c }); }
		}
	}
}
