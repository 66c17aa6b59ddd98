/*
 * Turns NGUI's hover, press, click and drag messages into an EventState and callbacks. Hover and
 * press recolor it through colorController, and press records it as lastPressed through the base
 * class. Click, drag and press callbacks run only while it is enabled.
 */
using System;
using UnityEngine;

//A button: NGUI's messages (hover, press, click, drag) become its state and its callbacks, when it is enabled.
public class UICommonButton : UIButtonBase
{
	public UILabel label;
	public ColorController colorController;

	public Action onClick;
	public Action onPressDown;
	public Action onPressUp;
	public Action<Vector2> onDrag;

	protected override void OnAwake()
	{
		if (window == null)
			window = Window.FindWindow(CachedTransform);
		UpdateShape();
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

	public override void UpdateShape()
	{
		if (colorController != null)
			colorController.SetColorKey(ShapeState.ToString());
	}

	protected virtual void OnHover(bool hovered)
	{
		// While pressed, leaving or entering it keeps Pressed; only the release in OnPress sets
		// Idle.
		if (EventState != ButtonState.Pressed)
			EventState = hovered ? ButtonState.MouseOvered : ButtonState.Idle;
		UpdateShape();
	}

	protected override void OnPress(bool pressed)
	{
		// A disabled button ignores presses, so it neither becomes lastPressed nor changes state.
		if (!IsEnabled)
			return;
		base.OnPress(pressed);
		EventState = pressed ? ButtonState.Pressed : ButtonState.Idle;
		UpdateShape();
		Action action = pressed ? onPressDown : onPressUp;
		if (action != null)
			action();
	}

	protected virtual void OnClick()
	{
		if (IsEnabled && onClick != null)
			onClick();
	}

	protected virtual void OnDoubleClick()
	{
	}

	protected virtual void OnDrag(Vector2 dragMount)
	{
		if (IsEnabled && onDrag != null)
			onDrag(dragMount);
	}

	protected virtual void OnScroll(float mount)
	{
	}
}
