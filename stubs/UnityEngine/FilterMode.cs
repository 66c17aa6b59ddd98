// Part of the Unity engine stand-in (Unity cannot run here): FilterMode, texture filtering (Unity's names and values).
namespace UnityEngine
{
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1
	}
}
