//A tab of a UITabButtonGroup. A click tabs it (opens targetWindow, closes the windows of the other tabs)
//when no onClick is set; an onClick decides by itself.
public class UITabButton2 : UICommonButton
{
	public UITabButtonGroup tabGroup;
	public Window targetWindow;

	private SelectedState _selectedState;

	public SelectedState SelectedState
	{
		get { return _selectedState; }
		set
		{
			_selectedState = value;
			UpdateShape();
		}
	}

	protected override ColorState ShapeState
	{
		get
		{
			if (SelectedState == SelectedState.Deselected || base.ShapeState != ColorState.Idle)
				return base.ShapeState;
			return SelectedState == SelectedState.Selected2 ? ColorState.Selected2 : ColorState.Selected1;
		}
	}

	protected override void OnClick()
	{
		if (IsEnabled && onClick == null && tabGroup != null)
			tabGroup.Tab(this);
		base.OnClick();
	}
}
