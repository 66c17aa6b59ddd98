// Part of the Unity engine stand-in (Unity cannot run here): Input, the keys and mouse buttons that a driver or test presses through PlayerLoop, and the tilt it gives.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		private static readonly List<KeyValuePair<KeyCode, bool>> queued = new List<KeyValuePair<KeyCode, bool>>();
		internal static Vector3 mousePositionField, accelerationField;

		public static Vector3 mousePosition { get { return mousePositionField; } }

		// The accelerometer: the tilt set through PlayerLoop.Tilt.
		public static Vector3 acceleration { get { return accelerationField; } }

		public static bool anyKey { get { return held.Count > 0; } }

		public static bool anyKeyDown { get { return down.Count > 0; } }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }

		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		internal static void Queue(KeyCode key, bool press)
		{
			lock (queued) queued.Add(new KeyValuePair<KeyCode, bool>(key, press));
		}

		// Applies what was pressed and released since the last frame; Down and Up last one frame. Returns the key events for OnGUI.
		internal static List<Event> NextFrame()
		{
			down.Clear();
			up.Clear();
			var events = new List<Event>();
			lock (queued)
			{
				foreach (KeyValuePair<KeyCode, bool> q in queued)
				{
					if (q.Value ? !held.Add(q.Key) : !held.Remove(q.Key)) continue;
					(q.Value ? down : up).Add(q.Key);
					// Mouse buttons give no OnGUI event here, unlike Unity, which also sends
					// MouseDown and MouseUp events.
					if (q.Key < KeyCode.Mouse0)
						events.Add(new Event(q.Value ? EventType.KeyDown : EventType.KeyUp, q.Key, GetKey(KeyCode.LeftShift) || GetKey(KeyCode.RightShift)));
				}
				queued.Clear();
			}
			return events;
		}
	}
}
