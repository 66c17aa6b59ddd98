// Part of the Unity engine stand-in (Unity cannot run here): Animator, plays a controller's animations (nothing is animated here).
namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		private float speedField = 1f;

		public float speed { get { return speedField; } set { speedField = value; } }
	}
}
