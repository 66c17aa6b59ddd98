using UnityEngine;

//A list row that answers NGUI's messages: a click picks it in its list (with Ctrl/Shift), a double click calls
//onDoubleClick, hover, press and the wheel go to the list (hover root, drag and wheel scrolling), and it shows its tooltip.
public class UIListItem3 : UIItemBase
{
	//moved while pressed: the release is not a click
	protected bool _isDragged;

	protected virtual void OnHover(bool isOver)
	{
		if (EventState != ButtonState.Pressed)
			EventState = isOver ? ButtonState.MouseOvered : ButtonState.Idle;
		if (itemsRootControl != null)
			itemsRootControl.OnHover(isOver);
		UpdateShape();
	}

	protected override void OnPress(bool pressed)
	{
		//a press passed on by a button of the row (a block of a task line) leaves that button the last pressed
		if (!_IsPressedInside(lastPressed as UICommonButton))
			base.OnPress(pressed);
		EventState = pressed ? ButtonState.Pressed : ButtonState.Idle;
		if (pressed)
			_isDragged = false;
		if (itemsRootControl != null)
			itemsRootControl.OnPress(pressed);
		UpdateShape();
	}

	private bool _IsPressedInside(UICommonButton button)
	{
		if (button == null || button.EventState != ButtonState.Pressed)
			return false;
		for (Transform t = button.CachedTransform.parent; t != null; t = t.parent)
		{
			if (t == CachedTransform)
				return true;
		}
		return false;
	}

	protected virtual void OnClick()
	{
		if (IsEnabled && !_isDragged && itemsRootControl != null)
			itemsRootControl.PickProcess(this);
	}

	protected virtual void OnDoubleClick()
	{
		if (IsEnabled && onDoubleClick != null)
			onDoubleClick();
	}

	protected virtual void OnDrag(Vector2 delta)
	{
		_isDragged = true;
	}

	protected virtual void OnScroll(float delta)
	{
		if (itemsRootControl != null)
			itemsRootControl.OnScroll(delta);
	}

	protected virtual void OnTooltip(bool show)
	{
		TooltipProcess(show ? tooltipText : null, Input.mousePosition);
	}

	//shows the text by the mouse, or hides it when the text is null
	protected virtual void TooltipProcess(string text, Vector2 mousePos)
	{
		UIPreview.ShowText(CachedGameObject, string.IsNullOrEmpty(text) ? null : new PreviewItem { previewText = text }, mousePos);
	}
}
