// Part of the Unity engine stand-in (Unity cannot run here): Collider, a hit area (no physics here; only its enabled flag).
namespace UnityEngine
{
	public class Collider : Component
	{
		private bool enabledField = true;

		public bool enabled { get { return enabledField; } set { enabledField = value; } }
	}
}
