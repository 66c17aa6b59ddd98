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
