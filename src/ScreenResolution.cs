using UnityEngine;

//The screen in real pixels and in the virtual pixels of the UI (the height that UIRoot lays out for).
public class ScreenResolution
{
	//real pixels a virtual pixel
	public static float HeightScale
	{
		get { return UIRoot.list.Count > 0 ? Screen.height / (float)UIRoot.list[0].manualHeight : 1f; }
	}

	public static Vector2 RealScreenSize
	{
		get { return new Vector2(Screen.width, Screen.height); }
	}

	public static Vector2 VirtualScreenSize
	{
		get { return RealScreenSize / HeightScale; }
	}

	//the last touch or mouse position in virtual pixels from the center of the screen
	public static Vector2 LastScreenPosition
	{
		get { return (UICamera.lastTouchPosition - RealScreenSize * 0.5f) / HeightScale; }
	}
}
