// Part of the Unity engine stand-in (Unity cannot run here): EventType, the kinds of GUI events (only key events occur here).
namespace UnityEngine
{
	public enum EventType
	{
		KeyDown = 4,
		KeyUp = 5,
		Used = 12
	}
}
