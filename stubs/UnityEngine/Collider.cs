// Part of the Unity engine stand-in (Unity cannot run here): Collider, a hit area (no physics here; only its enabled flag).
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}
}
