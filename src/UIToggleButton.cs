using System;

//A button that is checked or not. A click turns it over when no onClick is set; an onClick decides by itself.
public class UIToggleButton : UICommonButton
{
	public Action<bool> onCheck;

	private bool _isChecked;

	//setting it applies the value through onCheck, a change or not
	public bool IsChecked
	{
		get { return _isChecked; }
		set
		{
			_isChecked = value;
			UpdateShape();
			if (onCheck != null)
				onCheck(value);
		}
	}

	protected override ColorState ShapeState
	{
		get { return IsChecked && base.ShapeState == ColorState.Idle ? ColorState.Selected1 : base.ShapeState; }
	}

	protected override void OnClick()
	{
		if (IsEnabled && onClick == null)
			IsChecked = !IsChecked;
		base.OnClick();
	}
}
