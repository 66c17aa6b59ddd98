// Part of the NGUI stand-in (the NGUI library is not available here): UISprite, a widget that keeps the name of its sprite.
using UnityEngine;

public class UISprite : UIWidget
{
	public string spriteName;
	// The sprite's rectangle in its atlas (no atlas here: the whole texture unless the scene sets it).
	public Rect outerUV = new Rect(0f, 0f, 1f, 1f);

	public void SetSprite(string name)
	{
		spriteName = name;
	}
}
