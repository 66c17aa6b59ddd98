using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

//A control of picked items: Pick makes one item the only pick, ForcePick adds or removes one, a click picks with
//Ctrl (toggle) and Shift (range from the last click); the arrow keys move the pick. It keeps the undo/redo states
//that a subclass collects and restores, and copies, cuts and pastes through the clipboard.
public abstract class UIItemsRootControl : UIItemsRootBase
{
	public enum AutoFocus
	{
		None,
		PickAndFocused,
		PickAndNotFocused,
	}

	//the list that copied or cut last: Ctrl+V pastes into it
	public static UIItemsRootControl CopiedFocus { get; private set; }

	//the right mouse button picks too
	public bool useDualPicker;
	public bool useCopyPaste;
	public bool useLastPickEvent;

	public Action<UIItemBase> onPick;
	public Action<UIItemBase> onDoublePick;
	public Action onCopy;
	public Action onCut;
	public Action onPaste;
	//called once in the late update after IsUpdateFrame was set
	public Action onUpdateFrame;

	protected UndoRedoBuffer _undoRedoBuffer = new UndoRedoBuffer();

	//where Shift starts a range
	private UIItemBase _anchor;

	private readonly List<UIItemBase> _items = new List<UIItemBase>();
	public List<UIItemBase> items
	{
		get { return _items; }
	}

	//in the order they were picked
	private readonly List<UIItemBase> _pickedItems = new List<UIItemBase>();
	public List<UIItemBase> PickedItems
	{
		get { return _pickedItems; }
	}

	public bool IsUpdateFrame { get; set; }

	public int ItemCount
	{
		get { return items.Count; }
	}

	public bool IsPicked
	{
		get { return PickedItems.Count > 0; }
	}

	public UIItemBase PickedFirst
	{
		get { return IsPicked ? PickedItems[0] : null; }
	}

	public UIItemBase PickedLast
	{
		get { return IsPicked ? PickedItems[PickedItems.Count - 1] : null; }
	}

	public List<int> SortedPickedIndexes
	{
		get
		{
			List<int> indexes = PickedItems.ConvertAll(item => item.ItemIndex);
			indexes.Sort();
			return indexes;
		}
	}

	public string copiedFormat
	{
		get { return GetType().Name; }
	}

	//shows PickedLast
	public abstract void AutoScroll();

	#region Pick

	//the item becomes the only pick; onPick is called
	public virtual void Pick(UIItemBase item, SelectedState state, bool changeCursor)
	{
		_ClearPicked();
		_anchor = item;
		ForceMultiPick(item, state, true);
		if (changeCursor)
			KeyFocus();
	}

	public void Pick(UIItemBase item, SelectedState state)
	{
		Pick(item, state, false);
	}

	public void Pick(int itemIndex, SelectedState state, bool changeCursor = false)
	{
		if (itemIndex >= 0 && itemIndex < ItemCount)
			Pick(items[itemIndex], state, changeCursor);
	}

	public void Pick(List<int> itemIndexes, SelectedState state)
	{
		for (int i = 0; i < itemIndexes.Count; i++)
		{
			if (i == 0)
				Pick(itemIndexes[i], state);
			else
				ForcePick(itemIndexes[i], state);
		}
	}

	//adds the item to the picks (or removes it with Deselected), the others stay; onPick is called
	public virtual void ForcePick(UIItemBase item, SelectedState state)
	{
		ForceMultiPick(item, state, true);
	}

	public void ForcePick(int itemIndex, SelectedState state)
	{
		if (itemIndex >= 0 && itemIndex < ItemCount)
			ForcePick(items[itemIndex], state);
	}

	public void ForceMultiPick(UIItemBase item, SelectedState state, bool invokeEvent)
	{
		item.SelectedState = state;
		PickedItems.Remove(item);
		if (state != SelectedState.Deselected)
			PickedItems.Add(item);

		if (invokeEvent && onPick != null)
			onPick(item);
	}

	public override void PickAll()
	{
		ResetPickedItems();
		for (int i = 0; i < ItemCount; i++)
		{
			ForcePick(items[i], SelectedState.Selected1);
		}
	}

	//removes the i-th pick without calling onPick
	public void RemovePicked(int i)
	{
		UIItemBase item = PickedItems[i];
		PickedItems.RemoveAt(i);
		item.SelectedState = SelectedState.Deselected;
	}

	public virtual void ResetPickedItems()
	{
		_ClearPicked();
	}

	protected void _ClearPicked()
	{
		while (IsPicked)
		{
			RemovePicked(PickedItems.Count - 1);
		}
	}

	//a click on an item: Ctrl toggles it, Shift picks the range from the last click, else it becomes the only pick
	public virtual void PickProcess(UIItemBase item)
	{
		if (GUIMainBase.IsMouseRight && !GUIMainBase.IsMouseLeft)
		{
			if (!useDualPicker)
				return;
			if (item.SelectedState != SelectedState.Deselected)
			{
				if (onPick != null)
					onPick(item);
				return;
			}
		}
		_UserPick(item, GUIMainBase.IsPressCtrl, GUIMainBase.IsPressShift);
	}

	protected void _UserPick(UIItemBase item, bool ctrl, bool shift)
	{
		if (useMultiPicker && shift && _anchor != null && items.Contains(_anchor))
		{
			int from = _anchor.ItemIndex;
			int step = item.ItemIndex >= from ? 1 : -1;
			ResetPickedItems();
			for (int i = from; i != item.ItemIndex + step; i += step)
			{
				ForcePick(items[i], SelectedState.Selected1);
			}
		}
		else if (useMultiPicker && ctrl)
		{
			_anchor = item;
			ForcePick(item, item.SelectedState == SelectedState.Deselected ? SelectedState.Selected1 : SelectedState.Deselected);
		}
		else
		{
			Pick(item, SelectedState.Selected1, true);
		}
	}

	//the arrow keys: the pick moves by delta (Shift extends it)
	protected void _PickByKey(int delta)
	{
		if (ItemCount == 0)
			return;

		int index = IsPicked ? Mathf.Clamp(PickedLast.ItemIndex + delta, 0, ItemCount - 1) : 0;
		_UserPick(items[index], false, GUIMainBase.IsPressShift);
		AutoScroll();
	}

	protected void _DoublePick(UIItemBase item)
	{
		if (onDoublePick != null)
			onDoublePick(item);
	}

	#endregion

	#region Undo / Redo

	public void PushUndoBuffer()
	{
		_undoRedoBuffer.Push(_CollectUndoData());
	}

	public void ClearUndoBuffer()
	{
		_undoRedoBuffer.Clear();
	}

	public void OnUndo()
	{
		if (_undoRedoBuffer.CanUndo)
			_UndoProcess(_undoRedoBuffer.Undo());
	}

	public void OnRedo()
	{
		if (_undoRedoBuffer.CanRedo)
			_RedoProcess(_undoRedoBuffer.Redo());
	}

	//the state PushUndoBuffer keeps
	protected virtual object _CollectUndoData()
	{
		return null;
	}

	//goes back to the state before the last push
	protected virtual void _UndoProcess(object data)
	{
	}

	//goes forth to the state an undo left
	protected virtual void _RedoProcess(object data)
	{
	}

	#endregion

	#region Cut / Copy / Paste

	public void OnCopy()
	{
		if (!IsPicked)
			return;

		_CopyProcess();
		CopiedFocus = this;
		if (onCopy != null)
			onCopy();
	}

	public void OnCut()
	{
		if (!IsPicked)
			return;

		_CutProcess();
		CopiedFocus = this;
		if (onCut != null)
			onCut();
	}

	public void OnPaste()
	{
		_PasteProcess();
		if (onPaste != null)
			onPaste();
	}

	//the clipboard gets copiedFormat, then the attributes of each picked row (tab separated), one row a line
	protected virtual void _CopyProcess()
	{
		StringBuilder text = new StringBuilder(copiedFormat).Append('\n');
		foreach (int i in SortedPickedIndexes)
		{
			text.Append(string.Join("\t", items[i].GetData().attributes)).Append('\n');
		}
		ClipboardHelper.SetText(text.ToString());
	}

	protected virtual void _CutProcess()
	{
		_CopyProcess();
	}

	//rows cannot be made from text here: subclasses that can paste do it
	protected virtual void _PasteProcess()
	{
	}

	#endregion
}
