// Part of the NGUI stand-in (the NGUI library is not available here): UIScrollBar, a scroll value and bar size from 0 to 1 that call onChange when they change.
using UnityEngine;

public class UIScrollBar : CachedComponentBase
{
	public enum Direction { Horizontal, Vertical }

	public delegate void OnScrollBarChange(UIScrollBar sb);

	public delegate void OnDragFinished();

	public UISprite background;
	public UISprite foreground;
	public Direction direction = Direction.Horizontal;
	public OnScrollBarChange onChange;
	public OnDragFinished onDragFinished;

	[SerializeField]
	private float _scroll;
	[SerializeField]
	private float _size = 1f;

	public float scrollValue
	{
		get { return _scroll; }
		set { _Set(ref _scroll, value); }
	}

	public float barSize
	{
		get { return _size; }
		set { _Set(ref _size, value); }
	}

	private void _Set(ref float field, float value)
	{
		value = Mathf.Clamp01(value);
		if (field == value) return;
		field = value;
		if (onChange != null) onChange(this);
	}
}
