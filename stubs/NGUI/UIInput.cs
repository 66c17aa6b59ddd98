// Part of the NGUI stand-in (the NGUI library is not available here): UIInput, the project's text input (NGUI's UIInput patched to stand on UIControlBase); it keeps the text, edits it from key events and calls onChange, onSubmit and onCancel.
using System;
using UnityEngine;

public class UIInput : UIControlBase
{
	public delegate void OnSubmit(string inputString);

	public delegate char Validator(string currentText, char nextChar);

	// The input that is selected (has the keyboard), or null.
	public static UIInput current;

	public UILabel label;
	// Shown by the label while the text is empty and the input is not selected.
	public string emptyText = "";
	public Validator validator;
	// Called with the text when Enter ends the edit.
	public OnSubmit onSubmit;
	// Called with the text whenever it changes (by code or by keys).
	public Action<string> onChange;
	// Called with the text given back (defaultText) when Escape ends the edit.
	public Action<string> onCancel;

	protected string _text = "";
	protected string _defaultText = "";
	protected int mSelectionStart;
	protected int mSelectionEnd;
	protected bool _doInit = true;
	protected bool submited;
	private string _reportedText = "";

	public string text
	{
		get { return _text; }
		set
		{
			_text = value ?? "";
			mSelectionStart = mSelectionEnd = _text.Length;
			_UpdateLabel();
		}
	}

	// The committed text: Escape gives it back, Enter replaces it.
	public string defaultText
	{
		get { return _defaultText; }
		set { _defaultText = value ?? ""; }
	}

	public bool selected
	{
		get { return UICamera.selectedObject == CachedGameObject; }
		set
		{
			if (value) UICamera.selectedObject = CachedGameObject;
			else if (selected) UICamera.selectedObject = null;
		}
	}

	public new bool IsEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	protected string labelText
	{
		set { if (label != null) label.text = value; }
	}

	// Lays the label out again after the background was resized: no layout is kept here.
	public void Reposite()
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
		if (_doInit) _Initialize();
	}

	protected override void OnLateUpdate()
	{
	}

	protected override void OnDisable()
	{
		selected = false;
		if (current == this) current = null;
		base.OnDisable();
	}

	protected void _Initialize()
	{
		_doInit = false;
	}

	// Typed characters go in place of the selection.
	protected virtual void OnInput(string input)
	{
		if (_doInit) _Initialize();
		if (!selected) return;
		foreach (char typed in input)
		{
			char ch = typed;
			if (ch < ' ') continue;
			if (validator != null) ch = validator(_text, ch);
			if (ch != 0) _text = _Insert(_text, ch.ToString(), ref mSelectionStart, ref mSelectionEnd);
		}
		_UpdateLabel();
	}

	// The text with [start, end) replaced by insert; the cursor goes after it.
	protected string _Insert(string text, string insert, ref int start, ref int end)
	{
		int from = Math.Max(0, Math.Min(start, end));
		int to = Math.Min(text.Length, Math.Max(start, end));
		if (from > to) from = to;
		start = end = from + insert.Length;
		return text.Substring(0, from) + insert + text.Substring(to);
	}

	// Corrects the text after an edit (nothing to correct in a plain input).
	protected virtual void FixText(ref string text, ref int start, ref int end)
	{
	}

	// Shows the text on the label (emptyText while empty and not selected) and tells onChange of a new text.
	protected virtual void _UpdateLabel()
	{
		FixText(ref _text, ref mSelectionStart, ref mSelectionEnd);
		labelText = (_text.Length == 0 && !selected) ? emptyText : _text;
		if (_text == _reportedText) return;
		_reportedText = _text;
		if (onChange != null) onChange(_text);
	}

	// Enter: the edit ends and the text is submitted.
	protected virtual void DoReturn()
	{
		submited = true;
		selected = false;
	}

	// From UICamera when the selection comes or goes: selecting selects the whole text.
	private void OnSelect(bool isSelected)
	{
		if (isSelected)
		{
			current = this;
			submited = false;
			mSelectionStart = 0;
			mSelectionEnd = _text.Length;
		}
		else if (current == this)
		{
			current = null;
		}
		_UpdateLabel();
		if (isSelected || !submited) return;
		submited = false;
		_defaultText = _text;
		if (onSubmit != null) onSubmit(_text);
	}

	// Keys while selected: Enter submits, Escape cancels, Backspace deletes, a printable key types its character.
	private void OnGUI()
	{
		Event e = Event.current;
		if (e == null || e.type != EventType.KeyDown || !selected) return;
		int key = (int)e.keyCode;
		if (e.keyCode == KeyCode.Return || e.keyCode == KeyCode.KeypadEnter)
		{
			DoReturn();
		}
		else if (e.keyCode == KeyCode.Escape)
		{
			text = _defaultText;
			selected = false;
			if (onCancel != null) onCancel(_text);
		}
		else if (e.keyCode == KeyCode.Backspace)
		{
			if (mSelectionStart == mSelectionEnd && mSelectionStart > 0) mSelectionStart--;
			_text = _Insert(_text, "", ref mSelectionStart, ref mSelectionEnd);
			_UpdateLabel();
		}
		else if (key >= ' ' && key <= '~')
		{
			OnInput((e.shift ? char.ToUpperInvariant((char)key) : (char)key).ToString());
		}
		else
		{
			return;
		}
		e.Use();
	}
}
