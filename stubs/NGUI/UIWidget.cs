// Part of the NGUI stand-in (the NGUI library is not available here): UIWidget, the base of the widgets; it keeps color, depth and pivot (nothing is drawn).
using UnityEngine;

public class UIWidget : CachedComponentBase
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public int depth;
	public Pivot pivot = Pivot.Center;

	// The size before the transform's scale is applied.
	public virtual Vector2 relativeSize { get { return Vector2.one; } }
}
