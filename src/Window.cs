using System;
using UnityEngine;

//A part of the screen that opens and closes. A modal window has a dim (a widget under it that covers the rest);
//the dims of the open modal windows form a stack, the top one is over all the others, and Return and Escape
//press the OK and Cancel buttons of the window of the top dim.
public class Window : CachedComponentBase
{
	public static readonly DontOverlapStack<UIWidget> dimStack = new DontOverlapStack<UIWidget>();

	public UILabel titleText;
	public UISprite background;
	public UIWidget dim;
	public UICommonButton okButton;
	public UICommonButton cancelButton;

	public Action onOpen;
	public Action onClose;
	public Action onOK;
	public Action onCancel;

	protected bool _isOpened;

	public bool IsOpened
	{
		get { return _isOpened; }
	}

	//the UI selection is on this window or inside it
	public bool IsFocused
	{
		get { return UICamera.selectedObject != null && _IsInside(UICamera.selectedObject.transform, CachedTransform); }
	}

	//the button Return presses: the OK button of the window of the top dim, when it can be pressed
	public static UICommonButton FocusedOkButton
	{
		get
		{
			Window top = _TopWindow;
			return _Pressable(top == null ? null : top.okButton);
		}
	}

	//the button Escape presses: the Cancel button of the window of the top dim, when it can be pressed
	public static UICommonButton FocusedCancelButton
	{
		get
		{
			Window top = _TopWindow;
			return _Pressable(top == null ? null : top.cancelButton);
		}
	}

	//the open window of the top dim; dims of windows that are no longer open leave the stack
	private static Window _TopWindow
	{
		get
		{
			TrimDimWindow();
			while (dimStack.Current != null)
			{
				Window window = FindWindow(dimStack.Current.CachedTransform);
				if (window != null && window.IsOpened)
					return window;
				dimStack.RemoveCurrent();
			}
			return null;
		}
	}

	protected virtual void Awake()
	{
		_isOpened = CachedGameObject.activeSelf;
		if (okButton != null)
			okButton.onClick += OK;
		if (cancelButton != null)
			cancelButton.onClick += Cancel;
	}

	protected virtual void Update()
	{
	}

	public virtual void Open()
	{
		_isOpened = true;
		CachedGameObject.SetActive(true);
		if (dim != null)
			dimStack.Current = dim;
		if (onOpen != null)
			onOpen();
	}

	public virtual void Close()
	{
		_isOpened = false;
		if (dim != null)
			dimStack.GetData().Remove(dim);
		CachedGameObject.SetActive(false);
		if (onClose != null)
			onClose();
	}

	public void Toggle()
	{
		if (IsOpened)
			Close();
		else
			Open();
	}

	protected virtual void OK()
	{
		Close();
		if (onOK != null)
			onOK();
	}

	protected void Cancel()
	{
		Close();
		if (onCancel != null)
			onCancel();
	}

	//the window that holds this transform (the transform itself or the nearest parent with a Window)
	public static Window FindWindow(Transform transform)
	{
		for (; transform != null; transform = transform.parent)
		{
			Window window = transform.GetComponent<Window>();
			if (window != null)
				return window;
		}
		return null;
	}

	//drops the dims that are no longer shown
	public static void TrimDimWindow()
	{
		dimStack.GetData().RemoveAll(d => d == null || !d.CachedGameObject.activeInHierarchy);
	}

	public static bool IsActiveDim()
	{
		TrimDimWindow();
		return dimStack.Current != null;
	}

	//true when no dim is shown, or the control is in the window of the top dim
	public static bool IsOverTheDim(UIControlBase control)
	{
		if (!IsActiveDim())
			return true;
		Window top = FindWindow(dimStack.Current.CachedTransform);
		return top != null && _IsInside(control.CachedTransform, top.CachedTransform);
	}

	private static bool _IsInside(Transform transform, Transform root)
	{
		for (; transform != null; transform = transform.parent)
		{
			if (transform == root)
				return true;
		}
		return false;
	}

	private static UICommonButton _Pressable(UICommonButton button)
	{
		bool pressable = button != null && button.IsEnabled && button.onClick != null && button.window != null && button.window.IsOpened;
		return pressable ? button : null;
	}
}
