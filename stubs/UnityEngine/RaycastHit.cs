// Part of the Unity engine stand-in (Unity cannot run here): RaycastHit, what a ray hit (filled by whoever casts the ray).
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider { get; set; }
	}
}
