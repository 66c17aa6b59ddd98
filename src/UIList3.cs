using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//A list of rows made from listItemPrefab (taken from a pool, given back to it). The rows are laid out under itemsRoot,
//columnsCount a row, from the top (from the left when the direction is Horizontal); the view is the background, and
//only the rows in it are active. The view scrolls by the wheel, by dragging, by the scrollbar and to show the pick.
public class UIList3 : UIItemsRootControl
{
	public enum Direction
	{
		None,
		Horizontal,
		Vertical,
	}

	public GameObject listItemPrefab;
	public Transform itemsRoot;
	public UIScrollBar scrollbar;
	public Direction direction = Direction.Vertical;
	public float columnsCount = 1;
	public float scrollSpeed = 1;
	public int maxPoolCount = 20;
	//a drag carries the items away (drag and drop) instead of scrolling
	public bool useDragdropOrScroll;

	protected ItemBasePooler _pooler;
	protected bool _isDragging;
	protected float _deltaTime;
	protected Vector2 _downScreenPosition;
	protected float _accumulationDragDelta;
	protected float _scrollMount;
	protected float _scrollValue;

	private Vector3 _rootOrigin;
	private bool _hasRootOrigin;
	private bool _ignoreScrollbar;

	public bool IsScrolling { get; protected set; }

	//the index of the first item in view; the fraction tells how far its row is scrolled out
	protected float _FocusedFloatIndex { get; private set; }

	public virtual ItemBasePooler Pooler
	{
		get
		{
			if (_pooler == null)
			{
				// The pool is made on first use, so listItemPrefab must be set before anything
				// reaches Pooler.
				_pooler = ItemPooler<UIItemBase>.Create<ItemBasePooler>(CachedTransform, listItemPrefab.GetComponent<UIItemBase>(), maxPoolCount);
			}
			return _pooler;
		}
	}

	public float ItemWidth
	{
		get { return listItemPrefab.GetComponent<UIItemBase>().Size.x; }
	}

	public int ItemHeight
	{
		get { return Mathf.RoundToInt(listItemPrefab.GetComponent<UIItemBase>().Size.y); }
	}

	//the distance from one row to the next
	protected float _ItemGapsize
	{
		// At least 1, so that the divisions by the gap stay finite for an item of zero size.
		get { return Mathf.Max(1f, direction == Direction.Horizontal ? ItemWidth : ItemHeight); }
	}

	public int FocusedIndex
	{
		// Rounds down to the first item of the row in view: 3 columns and a float index of 7.4
		// give row 2, so item 6.
		get { return Mathf.FloorToInt(_FocusedFloatIndex / _Columns) * _Columns; }
	}

	//how many items the view can show at once, a row more for the one scrolled in
	public int ToleranceCount
	{
		// A view of 4.5 rows with 2 columns gives (5 + 1) * 2 = 12 items.
		get { return ((int)Mathf.Ceil(_ViewRows) + 1) * _Columns; }
	}

	//the list's height in the virtual pixels of the UI, from the center of the screen
	public float ScreenPosY
	{
		get
		{
			float y = 0f;
			// Stops below the UIRoot, so that root's own scale is left out. Each parent scales the
			// height found so far and adds its own position.
			for (Transform t = CachedTransform; t != null && t.GetComponent<UIRoot>() == null; t = t.parent)
			{
				y = y * t.localScale.y + t.localPosition.y;
			}
			return y;
		}
	}

	private int _Columns
	{
		// columnsCount is truncated, and anything below 1 counts as one column.
		get { return Mathf.Max(1, (int)columnsCount); }
	}

	private float _RowCount
	{
		// 7 items in 3 columns make 3 rows, the last one part filled.
		get { return Mathf.Ceil(ItemCount / (float)_Columns); }
	}

	private float _ViewRows
	{
		get
		{
			// Without a background every row counts as in view, so _MaxFloatIndex is 0 and the
			// list never scrolls.
			if (background == null)
				return _RowCount;
			Vector3 size = background.CachedTransform.localScale;
			// The background's scale is read as its size.
			return (direction == Direction.Horizontal ? size.x : size.y) / _ItemGapsize;
		}
	}

	private float _MaxFloatIndex
	{
		// Counted in items, not rows: 10 rows, a view of 4.5 rows and 2 columns give 11. The
		// result is 0 when everything fits.
		get { return Mathf.Max(0f, _RowCount - _ViewRows) * _Columns; }
	}

	protected override void OnAwake()
	{
		base.OnAwake();
		// Horizontal lists run their rows left to right, so up and down step by one item and left
		// and right step by a whole row.
		arrowUpKey.onProcess = () => _ArrowKey(direction == Direction.Horizontal ? -1 : -_Columns);
		arrowDownKey.onProcess = () => _ArrowKey(direction == Direction.Horizontal ? 1 : _Columns);
		arrowLeftKey.onProcess = () => _ArrowKey(direction == Direction.Horizontal ? -_Columns : -1);
		arrowRightKey.onProcess = () => _ArrowKey(direction == Direction.Horizontal ? _Columns : 1);
		pageUpKey.onProcess = () => _PageKey(-1);
		pageDownKey.onProcess = () => _PageKey(1);
		if (scrollbar != null)
			scrollbar.onChange += _OnScrollbar;
	}

	protected override void OnStart()
	{
		StartPooling();
		FocusByFloatIndex(_FocusedFloatIndex);
	}

	public virtual void StartPooling()
	{
		ItemPooler<UIItemBase>.StartPooling(Pooler);
	}

	public override void Refresh()
	{
		base.Refresh();
		FocusByFloatIndex(_FocusedFloatIndex);
	}

	#region Items

	public UIItemBase AddItem()
	{
		return _Insert(ItemCount);
	}

	public void Bind(int itemIndex, DataListItem data)
	{
		items[itemIndex].SetData(data);
	}

	//lays the items out again after they were added and bound, then picks pickIndex as autoPick says
	public virtual void UpdateItems(int pickIndex = 0, UIItemsRootControl.AutoFocus autoPick = UIItemsRootControl.AutoFocus.None)
	{
		_Place(0);
		FocusByFloatIndex(_FocusedFloatIndex);

		// A pick index out of range, or None, picks nothing.
		if (autoPick != AutoFocus.None && pickIndex >= 0 && pickIndex < ItemCount)
		{
			Pick(pickIndex, SelectedState.Selected1, autoPick == AutoFocus.PickAndFocused);
			AutoScroll();
		}
	}

	//an item with empty data after itemIndex (-1: first)
	public virtual UIListItem3 InsertEmptyItem(int itemIndex, bool refreshAll = true)
	{
		// The new item goes after itemIndex, so -1 puts it first.
		UIListItem3 item = _InsertEmpty(itemIndex + 1);
		if (refreshAll)
			FocusByFloatIndex(_FocusedFloatIndex);
		return item;
	}

	//an item with empty data at each index, in the given order
	public virtual List<UIListItem3> InsertEmptyItem(List<int> itemIndices)
	{
		// Indices are used one after another, each on the list as the earlier inserts left it.
		List<UIListItem3> inserted = itemIndices.ConvertAll(_InsertEmpty);
		FocusByFloatIndex(_FocusedFloatIndex);
		return inserted;
	}

	public virtual void Delete(int itemIndex)
	{
		_Delete(itemIndex);
		_Place(itemIndex);
		FocusByFloatIndex(_FocusedFloatIndex);
	}

	public virtual void Delete(List<int> itemIndices)
	{
		// Sorts a copy, so the caller's list is untouched. Deleting from the highest index down
		// keeps the lower indices pointing at the same items. A repeated index deletes whichever
		// item moved into that place.
		List<int> sorted = new List<int>(itemIndices);
		sorted.Sort();
		for (int i = sorted.Count - 1; i >= 0; i--)
		{
			_Delete(sorted[i]);
		}
		_Place(0);
		FocusByFloatIndex(_FocusedFloatIndex);
	}

	public virtual void Clear()
	{
		// Picks are cleared before the items go back to the pool.
		_ClearPicked();
		for (int i = 0; i < ItemCount; i++)
		{
			Pooler.ReleaseObject(items[i]);
		}
		items.Clear();
		FocusByFloatIndex(0f);
	}

	//orders the items by the attribute (as text, integer or number), keeping the order of equal ones
	public void Sort(SortOrder order, int attributeIndex)
	{
		if (order == SortOrder.None)
			return;

		// A value that is not a number throws in the Int and Float orders. Text is compared with
		// the current culture's rules.
		Func<UIItemBase, IComparable> key = item =>
		{
			object value = item.GetData<object>(attributeIndex);
			if (order == SortOrder.AscendingInt || order == SortOrder.DesendingInt)
				return Convert.ToInt64(value);
			if (order == SortOrder.AscendingFloat || order == SortOrder.DesendingFloat)
				return Convert.ToDouble(value);
			return Convert.ToString(value);
		};
		bool descending = order == SortOrder.DesendingString || order == SortOrder.DesendingInt || order == SortOrder.DesendingFloat;
		// ToList runs the lazy OrderBy before items is cleared; clearing first would leave the
		// sort nothing to read.
		List<UIItemBase> sorted = (descending ? items.OrderByDescending(key) : items.OrderBy(key)).ToList();
		items.Clear();
		items.AddRange(sorted);
		_Place(0);
	}

	public T[] GetColumns<T>(int attributeIndex)
	{
		T[] column = new T[ItemCount];
		for (int i = 0; i < ItemCount; i++)
		{
			column[i] = items[i].GetData<T>(attributeIndex);
		}
		return column;
	}

	private UIItemBase _Insert(int itemIndex)
	{
		UIItemBase item = Pooler.GetObject(itemsRoot);
		item.itemsRootControl = this;
		// The lambda holds this item, so a double click reports it wherever it is moved later.
		item.onDoubleClick = () => _DoublePick(item);
		items.Insert(itemIndex, item);
		_Place(itemIndex);
		return item;
	}

	private UIListItem3 _InsertEmpty(int itemIndex)
	{
		UIItemBase item = _Insert(itemIndex);
		// At least one attribute, so that the data is never empty.
		item._data = new DataListItem(Mathf.Max(1, item.AttributeCount));
		return item as UIListItem3;
	}

	private void _Delete(int itemIndex)
	{
		UIItemBase item = items[itemIndex];
		// Deselected before removal, so that the picks never hold an item that went back to the
		// pool.
		ForceMultiPick(item, SelectedState.Deselected, false);
		items.RemoveAt(itemIndex);
		Pooler.ReleaseObject(item);
	}

	//numbers and places the items from the given index on
	private void _Place(int from)
	{
		for (int i = from; i < ItemCount; i++)
		{
			int row = i / _Columns;
			int column = i % _Columns;
			items[i].ItemIndex = i;
			// Vertical with 3 columns: item 7 is row 2, column 1, placed at (ItemWidth, -2 * gap).
			items[i].CachedTransform.localPosition = direction == Direction.Horizontal ?
				new Vector3(row * _ItemGapsize, -column * ItemHeight, 0f) :
				new Vector3(column * ItemWidth, -row * _ItemGapsize, 0f);
		}
	}

	#endregion

	#region View

	public bool IsViewArea(int itemIndex, int start_idx, int end_idx)
	{
		return itemIndex >= start_idx && itemIndex <= end_idx;
	}

	public override void AutoScroll()
	{
		if (!IsPicked)
			return;

		// Integer division, so the row is whole; top keeps its fraction.
		float row = PickedLast.ItemIndex / _Columns;
		float top = _FocusedFloatIndex / _Columns;
		// Only whole rows count as shown, and at least one.
		float shown = Mathf.Max(1f, Mathf.FloorToInt(_ViewRows));

		// Scrolls as little as needed. With 4 rows shown, a pick in row 10 and the top at row 3,
		// the new top row is 7.
		if (row < top)
			FocusByFloatIndex(row * _Columns);
		else if (row > top + shown - 1f)
			FocusByFloatIndex((row - shown + 1f) * _Columns);
	}

	//scrolls so that the item of the index (with its fraction) is the first in view
	public virtual void FocusByFloatIndex(float floatIndex)
	{
		// The root's first position is kept, and every focus sets the offset from it. Moving
		// itemsRoot elsewhere afterwards would be undone.
		if (!_hasRootOrigin)
		{
			_rootOrigin = itemsRoot.localPosition;
			_hasRootOrigin = true;
		}

		_FocusedFloatIndex = Mathf.Clamp(floatIndex, 0f, _MaxFloatIndex);
		// Float index 5 with 2 columns and a gap of 40 gives 100 pixels. Vertical lists move up
		// because their rows go down.
		float offset = _FocusedFloatIndex / _Columns * _ItemGapsize;
		itemsRoot.localPosition = _rootOrigin + (direction == Direction.Horizontal ? new Vector3(-offset, 0f, 0f) : new Vector3(0f, offset, 0f));

		if (scrollbar != null)
		{
			// Keeps this change from coming back through _OnScrollbar as a move by hand.
			_ignoreScrollbar = true;
			scrollbar.barSize = _RowCount > 0f ? Mathf.Min(1f, _ViewRows / _RowCount) : 1f;
			scrollbar.scrollValue = _MaxFloatIndex > 0f ? _FocusedFloatIndex / _MaxFloatIndex : 0f;
			_ignoreScrollbar = false;
		}

		_RefreshActiveItems();
	}

	protected void _FocusByDeltaFloatIndex(float deltaFloatIndex)
	{
		// Tiny remainders of a fling or of the wheel cause no refocus.
		if (Mathf.Abs(deltaFloatIndex) >= 0.00001f)
			FocusByFloatIndex(_FocusedFloatIndex + deltaFloatIndex);
	}

	//only the items in view are active
	protected void _RefreshActiveItems()
	{
		int start = FocusedIndex;
		int end = start + ToleranceCount;
		for (int i = 0; i < ItemCount; i++)
		{
			// The end is exclusive: ToleranceCount items from the first row in view.
			bool show = i >= start && i < end;
			if (items[i].CachedGameObject.activeSelf != show)
				items[i].CachedGameObject.SetActive(show);
		}
	}

	//a push of the wheel (or of an edge while dragging): scrolls by it in the next frames
	public void Scroll(float scrollVal)
	{
		// Pushes add up until the next OnLateUpdate uses them.
		_scrollValue += scrollVal;
		IsScrolling = true;
	}

	public virtual void StopScrolling()
	{
		IsScrolling = false;
		_scrollMount = 0f;
		_scrollValue = 0f;
	}

	protected virtual void _ResetDragDelta()
	{
		_accumulationDragDelta = 0f;
	}

	public override void OnPress(bool pressed)
	{
		if (!pressed)
			return;

		OnHover(true);
		_isDragging = true;
		_downScreenPosition = UICamera.lastTouchPosition;
		_ResetDragDelta();
	}

	public override void OnScroll(float delta)
	{
		Scroll(delta);
	}

	//the scrollbar was moved by hand
	protected virtual void _ScrollByBar(float scrollValue)
	{
		FocusByFloatIndex(scrollValue * _MaxFloatIndex);
	}

	private void _OnScrollbar(UIScrollBar bar)
	{
		if (!_ignoreScrollbar)
			_ScrollByBar(bar.scrollValue);
	}

	private void _ArrowKey(int delta)
	{
		if (useArrowKey)
			_PickByKey(delta);
	}

	private void _PageKey(int sign)
	{
		if (usePageKey)
			_PickByKey(sign * Mathf.Max(_Columns, ToleranceCount - 2 * _Columns));
	}

	//drag and wheel scrolling, with the slowing down after a drag
	protected override void OnLateUpdate()
	{
		// Runs once per request, even while the list is disabled.
		if (IsUpdateFrame)
		{
			IsUpdateFrame = false;
			if (onUpdateFrame != null)
				onUpdateFrame();
		}

		if (!enabled)
			return;

		_deltaTime = _isDragging ? _deltaTime + RealDeltaTime.GetRealTimeDelta() : RealDeltaTime.GetRealTimeDelta();

		// A drag ends when the pointer leaves the list or no mouse button is held.
		if (HoveredRoot != this || (!GUIMainBase.IsPressMouseLeft && !GUIMainBase.IsPressMouseRight))
			_isDragging = false;

		if (!useDragdropOrScroll)
		{
			if (_isDragging)
			{
				Vector2 touch = UICamera.lastTouchPosition;
				float movement = direction == Direction.Horizontal ? _downScreenPosition.x - touch.x : touch.y - _downScreenPosition.y;
				// Screen pixels to items: 20 pixels with a gap of 40, a height scale of 1 and 2
				// columns move 1 item, half a row.
				movement = movement * columnsCount / (_ItemGapsize * ScreenResolution.HeightScale);
				_downScreenPosition = touch;
				_FocusByDeltaFloatIndex(movement);
				// The carried drag keeps the list moving after release and decays through the
				// spring below.
				_accumulationDragDelta += movement;
			}
			else
			{
				if (Mathf.Abs(_accumulationDragDelta) < 0.0001f)
					_ResetDragDelta();
				_FocusByDeltaFloatIndex(_accumulationDragDelta);
			}
			_accumulationDragDelta = NGUIMath.SpringLerp(_accumulationDragDelta, 0f, 5f, _deltaTime);
		}

		if (IsScrolling)
		{
			// A positive wheel push scrolls back. The spring toward 0 slows it down over the next
			// frames.
			_scrollMount += -5f * _scrollValue * scrollSpeed;
			_scrollValue = 0f;
			// Scrolling stops once the push is used up.
			if (Mathf.Abs(_scrollMount) < 0.0001f)
				IsScrolling = false;
			_FocusByDeltaFloatIndex(_scrollMount);
		}

		_scrollMount = NGUIMath.SpringLerp(_scrollMount, 0f, 10f, _deltaTime);
		_RefreshActiveItems();
	}

	#endregion
}
