// Part of the Unity engine stand-in (Unity cannot run here): Event, the GUI event that OnGUI handles (key presses here).
namespace UnityEngine
{
	public sealed class Event
	{
		internal Event(EventType type, KeyCode keyCode, bool shift)
		{
			rawType = this.type = type;
			this.keyCode = keyCode;
			this.shift = shift;
		}

		public static Event current { get; internal set; }

		public EventType type { get; set; }

		public EventType rawType { get; private set; }

		public KeyCode keyCode { get; set; }

		public bool shift { get; set; }

		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }

		public void Use() { type = EventType.Used; }
	}
}
