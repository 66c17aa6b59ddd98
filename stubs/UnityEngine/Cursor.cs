// Part of the Unity engine stand-in (Unity cannot run here): Cursor, the mouse pointer image (none is shown here).
namespace UnityEngine
{
	public static class Cursor
	{
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
		}
	}
}
