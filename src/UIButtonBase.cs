using UnityEngine;

//The base of what can be pressed, buttons and list items; it remembers the last one pressed.
public abstract class UIButtonBase : UIControlBase
{
	public static UIButtonBase lastPressed;

	//UIControlBase.IsEnabled is the component's enabled; here it can be set too
	public new bool IsEnabled
	{
		get { return enabled; }
		set
		{
			enabled = value;
			UpdateShape();
		}
	}

	public ButtonState EventState { get; set; }

	//the colors it shows: the name of a ColorState is a color key of a ColorController
	protected virtual ColorState ShapeState
	{
		get
		{
			if (!IsEnabled)
				return ColorState.Disabled;
			if (EventState == ButtonState.Pressed)
				return ColorState.Pressed;
			return EventState == ButtonState.MouseOvered ? ColorState.Hovered : ColorState.Idle;
		}
	}

	//shows the state (colors and the like)
	public virtual void UpdateShape()
	{
	}

	//NGUI message: pressed or released
	protected virtual void OnPress(bool pressed)
	{
		if (pressed)
			lastPressed = this;
	}
}
