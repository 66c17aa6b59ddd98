// Part of the Unity engine stand-in (Unity cannot run here): Animator, plays a controller's animations (nothing is animated here).
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public float speed { get; set; } = 1f;
	}
}
