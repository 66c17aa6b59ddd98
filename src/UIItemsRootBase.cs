using UnityEngine;

//A control that holds items. It knows the root under the mouse and takes the hover, press and wheel
//of its items and of its background.
public abstract class UIItemsRootBase : UIControlBase
{
	public static UIItemsRootBase HoveredRoot { get; private set; }

	//Ctrl and Shift add to the picks, Ctrl+A picks all
	public bool useMultiPicker;

	public abstract void PickAll();

	public virtual void OnHover(bool isOver)
	{
		if (isOver)
			HoveredRoot = this;
		else if (HoveredRoot == this)
			HoveredRoot = null;
	}

	public virtual void OnPress(bool pressed)
	{
	}

	public virtual void OnScroll(float delta)
	{
	}

	protected override void OnAwake()
	{
	}

	protected override void OnStart()
	{
	}

	protected override void OnUpdate()
	{
	}

	protected override void OnLateUpdate()
	{
	}
}
