using System;

//The terminal's list of printed lines: its rows' widgets are drawn by panel, and it tells (with the index of the
//first line in view) when its scrollbar is moved by hand
public class UIMonitoringList : UIList3
{
	public UIPanel panel;
	public Action<float> onScrollbar;

	protected override void _ScrollByBar(float scrollValue)
	{
		// Called after the base, so the index passed is the new clamped one.
		base._ScrollByBar(scrollValue);
		if (onScrollbar != null)
			onScrollbar(_FocusedFloatIndex);
	}
}
