// Part of the Unity engine stand-in (Unity cannot run here): GUIUtility, the clipboard (kept by the process: no system clipboard here).
namespace UnityEngine
{
	public static class GUIUtility
	{
		private static string copyBuffer = string.Empty;

		public static string systemCopyBuffer { get { return copyBuffer; } set { copyBuffer = value; } }
	}
}
