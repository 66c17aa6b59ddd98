// Part of the NGUI stand-in (the NGUI library is not available here): UISlicedSprite, a sprite with fixed borders (left, bottom, right, top).
using UnityEngine;

public class UISlicedSprite : UISprite
{
	public Vector4 border;
}
