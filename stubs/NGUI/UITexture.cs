// Part of the NGUI stand-in (the NGUI library is not available here): UITexture, a widget that shows a texture.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;
}
