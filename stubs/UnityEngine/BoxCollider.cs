// Part of the Unity engine stand-in (Unity cannot run here): BoxCollider, a box hit area.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; }
	}
}
