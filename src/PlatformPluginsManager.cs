using UnityEngine;

//What the platform the program runs on offers: its kind, its ports and its file window
public class PlatformPluginsManager : SingletonBase<PlatformPluginsManager>
{
	public static bool IsWindows
	{
		get { return Application.platform == RuntimePlatform.WindowsPlayer; }
	}

	public static bool IsOSX
	{
		get { return Application.platform == RuntimePlatform.OSXPlayer; }
	}

	public static bool IsMobile
	{
		get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
	}

	public static bool IsComputer
	{
		get { return IsWindows || IsOSX; }
	}
}
