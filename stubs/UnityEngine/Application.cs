// Part of the Unity engine stand-in (Unity cannot run here): Application, the platform, paths and quitting.
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Application
	{
		internal static bool quitRequested, quitCancelled;
		private static int targetFrameRateField = 60;

		// OSXPlayer unless UNITY_PLATFORM names another RuntimePlatform value.
		public static RuntimePlatform platform
		{
			get
			{
				RuntimePlatform p;
				return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out p) ? p : RuntimePlatform.OSXPlayer;
			}
		}

		public static string dataPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Assets"); }
		}

		// UNITY_DATA when set, otherwise a folder under the user's home; made on first use.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_DATA");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d",
						Assembly.GetEntryAssembly() == null ? "Player" : Assembly.GetEntryAssembly().GetName().Name);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		public static bool isEditor { get { return false; } }

		public static bool isPlaying { get { return true; } }

		public static int targetFrameRate { get { return targetFrameRateField; } set { targetFrameRateField = value; } }

		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		// Takes effect at the end of the frame, after OnApplicationQuit.
		public static void Quit() { quitRequested = true; }

		//no scene files here: the scene the start builds stays
		public static void LoadLevel(int index) { Debug.Log("LoadLevel " + index); }

		public static void CancelQuit() { quitCancelled = true; }
	}
}
