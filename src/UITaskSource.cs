/*
 * Shows a task program as an editable, scrollable list of source lines, one row per entry of
 * TSKCommon.srcList, beside a slave list of line numbers. Each line's Element is turned into
 * TaskElement descriptors by _RefreshLineUI, _AddElement and the colon-separated parameter parsers
 * _SetParam and _SetParam2, then bound to the row and drawn with pooled widgets. Every pick,
 * clear, insert and delete is forwarded to indexList behind the _ignoreEvent guard so both lists
 * stay in step. Horizontal scrolling (the "2" members) shifts a shared column root. Static focus
 * state drives keyboard column moves, and edit commands mutate srcList, redraw, push an undo
 * snapshot, then re-pick.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;

public class UITaskSource : UIList3
{
	/// <summary>
	/// Each prefab pairs with a lazily created pooler below. CreateOrDequeueTaskElement picks a
	/// pooler from the shape of the TaskElement, and EnqueueTaskElement returns a widget to the
	/// pooler that matches its runtime type.
	/// </summary>
	public UITaskIcon iconPrefab;
	protected TaskElementPooler _iconElemPooler; 
	public UITaskText textPrefab;
	protected TaskElementPooler _textElemPooler;
	public UITaskIconText iconTextPrefab;
	protected TaskElementPooler _iconTextElemPooler;
	public UITaskIconTextIconText iconTextIconTextPrefab;
	protected TaskElementPooler _iconTextIconTextElemPooler;
	public UISprite backgroundPrefab;
	protected SpriteItemPooler _backgroundPooler;

	/// <summary>
	/// Cached result of casting GUIMainBase.Instance, filled on first read of GUIMain.
	/// </summary>
	private TaskEditor _guiMain = null;
	/// <summary>
	/// Parent of the block background sprites. Its x position is set to ColumnRootPosition, so the
	/// backgrounds scroll sideways together with the columns.
	/// </summary>
	public Transform backgroundRoot;
	/// <summary>
	/// Alternate view background that ChangeViewRange(false) switches to.
	/// </summary>
	public UISprite background2;
    /// <summary>
    /// Full-size background. If it is not assigned, OnAwake and ChangeViewRange fill it from
    /// background, so a switch back to full view is always possible.
    /// </summary>
    public UISprite originalBackground = null;
	public UIScrollBar horizontalScrollbar = null;

	/// <summary>
	/// Line-number list kept item-for-item in step with this list. Pick and ForcePick index into it
	/// with the same ItemIndex as this list.
	/// </summary>
	public UISlaveList indexList;
    /// <summary>
    /// Its game object is shown or hidden by the LastClickIsLineOrIndex setter.
    /// </summary>
    public UITaskSourceMover mover = null;
    /// <summary>
    /// Added to the computed vertical scrollbar position in ChangeViewRange.
    /// </summary>
    public Vector2 verticalScrollbarOffset = new Vector2(7, 0);
    public TrackableTutorialWindow codeBlockTutorial;
    public TrackableTutorialWindow codeLineTutorial;
    public TutorialWindow selectLineTutorial;

    /// <summary>
    /// Fetched in OnAwake. Its resize callback refreshes the horizontal scrollbar and reapplies the
    /// current horizontal offset.
    /// </summary>
    private ResizableObject _resizableObject;
    /// <summary>
    /// Axis locked for the current drag. It stays None until the first frame with movement and is
    /// cleared by _ResetDragDelta, so each new drag chooses its axis again.
    /// </summary>
    private Direction dragDirection;
    /// <summary>
    /// Raised at the end of RedrawUI and PartialRedrawUI, after the rows reflect srcList.
    /// </summary>
    public Action onChangeTaskSource;

    /// <summary>
    /// Creates the row pooler on first use under the shared pool root, from listItemPrefab, with
    /// capacity maxPoolCount.
    /// </summary>
    public override ItemBasePooler Pooler
    {
        get
        {
            if (_pooler == null)
            {
                _pooler = ItemPooler<UIItemBase>.Create<ItemBasePooler>(GUIMainBase.Instance.poolRoot, listItemPrefab.GetComponent<UIItemBase>(), maxPoolCount);
            }
            return _pooler;
        }
    }

    /// <summary>
    /// Each element pooler is sized at 40% of maxPoolCount, rounded. For example, a maxPoolCount of
    /// 50 gives 20 widgets per kind.
    /// </summary>
    public TaskElementPooler IconElemPooler
    {
        get
        {
            if (_iconElemPooler == null)
            {
                _iconElemPooler = ItemPooler<UITaskElement>.Create<TaskElementPooler>(GUIMainBase.Instance.poolRoot, iconPrefab, Mathf.RoundToInt(maxPoolCount * 0.4f));
            }
            return _iconElemPooler;
        }
    }

    public TaskElementPooler TextElemPooler
    {
        get
        {
            if (_textElemPooler == null)
            {
                _textElemPooler = ItemPooler<UITaskElement>.Create<TaskElementPooler>(GUIMainBase.Instance.poolRoot, textPrefab, Mathf.RoundToInt(maxPoolCount * 0.4f));
            }
            return _textElemPooler;
        }
    }

    public TaskElementPooler IconTextElemPooler
	{
		get
		{
			if(_iconTextElemPooler == null)
			{
				_iconTextElemPooler = ItemPooler<UITaskElement>.Create<TaskElementPooler>(GUIMainBase.Instance.poolRoot, iconTextPrefab, Mathf.RoundToInt(maxPoolCount * 0.4f));
			}
			return _iconTextElemPooler;
		}
	}

    public TaskElementPooler IconTextIconTextElemPooler
    {
        get
        {
            if (_iconTextIconTextElemPooler == null)
            {
                _iconTextIconTextElemPooler = ItemPooler<UITaskElement>.Create<TaskElementPooler>(GUIMainBase.Instance.poolRoot, iconTextIconTextPrefab, Mathf.RoundToInt(maxPoolCount * 0.4f));
            }
            return _iconTextIconTextElemPooler;
        }
    }

    /// <summary>
    /// Background sprites get 20% of maxPoolCount. A maxPoolCount of 50 gives 10.
    /// </summary>
    public SpriteItemPooler BackgroundPooler
	{
		get
		{
			if(_backgroundPooler == null)
			{
				_backgroundPooler = ItemPooler<UISprite>.Create<SpriteItemPooler>(GUIMainBase.Instance.poolRoot, backgroundPrefab, Mathf.RoundToInt(maxPoolCount * 0.2f));
			}
			return _backgroundPooler;
		}
	}

	/// <summary>
	/// Reading each lazy property forces all six poolers to exist before pooling starts, so none is
	/// created later in the middle of a redraw.
	/// </summary>
	public override void StartPooling ()
	{
		ItemPooler<UIItemBase>.StartPooling(Pooler);
        ItemPooler<UITaskElement>.StartPooling(IconElemPooler);
        ItemPooler<UITaskElement>.StartPooling(TextElemPooler);
        ItemPooler<UITaskElement>.StartPooling(IconTextElemPooler);
        ItemPooler<UITaskElement>.StartPooling(IconTextIconTextElemPooler);
        ItemPooler<UISprite>.StartPooling(BackgroundPooler);
    }

	/// <summary>
	/// The 'as' cast yields null when the instance is not a TaskEditor. In that case the cache
	/// stays null and the cast is tried again on the next read.
	/// </summary>
	public TaskEditor GUIMain
	{
		get
		{
			if(_guiMain == null)
			{
				_guiMain = GUIMainBase.Instance as TaskEditor;
			}
			return _guiMain;
		}
	}

	/// <summary>
	/// Block background records built by _UpdateBox. Entries are reused by position and trimmed to
	/// the count in use, and FocusByFloatIndex checks each one against the visible row range.
	/// </summary>
	private List<BackgroundInfo> _backgrounds = new List<BackgroundInfo>();

	/// <summary>
	/// The focus fields are static, so they are shared by every instance. A value of -1 in
	/// FocusedLine or FocusedColumn means nothing is focused, as set by OnDefocused.
	/// </summary>
	public static int FocusedColumn { get; set; }

	public static int FocusedLine { get; set; }

	/// <summary>
	/// Widget currently drawn with the focus shape. OnFocused only stores indices; OnLateUpdate
	/// resolves the widget at those indices and assigns it here.
	/// </summary>
	public static UITaskElement FocusedBlock { get; set; }

	/// <summary>
	/// Remembered column for left and right moves, so repeated presses keep moving from the
	/// intended column even if the focused widget lands elsewhere.
	/// </summary>
	public static int CachedColumnIndex { get; set; }

    /// <summary>
    /// Clears the horizontal inertia and the axis lock as well as the base vertical state, so a new
    /// drag starts from rest on both axes.
    /// </summary>
    protected override void _ResetDragDelta()
    {
        base._ResetDragDelta();
        _accumulationDragDelta2 = 0.0f;
		dragDirection = Direction.None;
	}

    /// <summary>
    /// float로 현재 보여지고 있는 리스트의 상단 아이템 인덱스를 알려줍니다. (뒷 부분은 스크롤 된 정도를 나타냅니다.)
    /// </summary>
    /// <value>The focused float index.</value>
    protected float _FocusedFloatIndex2 { get; private set; }

    /// <summary>
    /// Re-entry guard. While it is true, the overrides that forward to indexList skip their whole
    /// body, so a call arriving during forwarding is not forwarded again.
    /// </summary>
    private bool _ignoreEvent = false;
	/// <summary>
	/// Horizontal counterpart of the base vertical drag accumulator, in view-width fractions. After
	/// release it keeps being applied and decays toward zero, which gives inertia.
	/// </summary>
	private float _accumulationDragDelta2 = 0.0f;
    /// <summary>
    /// X of the row prefab's column root, captured by Initialize. ColumnRootPosition equals this
    /// minus the current horizontal offset.
    /// </summary>
    public float InitialColumnPosition { get; private set; }
    public float ColumnRootPosition { get; private set; }

    /// <summary>
    /// The background's x scale is used as the visible width in the horizontal scroll math.
    /// </summary>
    public float ViewWidth
    {
        get
        {
            return background.CachedTransform.localScale.x;
        }
    }

    /// <summary>
    /// Widest row content. Setting it immediately recomputes the horizontal scrollbar, and Clear
    /// resets it to ViewWidth.
    /// </summary>
    private float _maxItemWidth = 0;
    public float MaxItemWidth
    {
        get
        {
            return _maxItemWidth;
        }
        set
        {
            _maxItemWidth = value;
            RefreshScrollbar2();
        }
    }

    /// <summary>
    /// Set while _UpdateScrollbar2 writes scrollbar values, so that if the scrollbar raises
    /// onChange as a result, _DoScroll2 returns early instead of scrolling again.
    /// </summary>
    private bool _ignoreScrollCallbacks2 = false;

    /// <summary>
    /// The previous block is captured before the static fields are cleared, so its normal shape can
    /// still be restored afterward.
    /// </summary>
    public static void OnDefocused()
	{
		UITaskElement prev_taskElement = FocusedBlock;

		FocusedBlock = null;

		FocusedLine = -1;

		FocusedColumn = -1;

		if(prev_taskElement != null)
		{
			prev_taskElement.RecoveryShape();
		}
	}

	/// <summary>
	/// Stores only the indices. With cached true, the column also becomes the remembered column for
	/// later arrow moves.
	/// </summary>
	public static void OnFocused(int line, int column, bool cached)
	{
		FocusedLine = line;

		FocusedColumn = column;

		if(cached)
		{
			CachedColumnIndex = column;
		}
	}

    /// <summary>
    /// Defocuses only when the target cell differs, so refocusing the same element keeps its shape.
    /// The line is picked through TaskEditor.Source only when it is not already the focused line,
    /// which avoids a redundant pick.
    /// </summary>
    public static void MoveFocus(UITaskElement taskElement, bool cached = false)
    {
        if (FocusedColumn != taskElement.columnIndex || FocusedLine != taskElement.ParentLine.ItemIndex)
        {
        	OnDefocused();
        }

		OnFocused(taskElement.ParentLine.ItemIndex, taskElement.columnIndex, cached);

		if(UITaskLine.Focused == null || UITaskLine.Focused.ItemIndex != taskElement.ParentLine.ItemIndex)
		{
			TaskEditor.Source.Pick(taskElement.ParentLine, SelectedState.Selected1);
		}
    }

    /// <summary>
    /// Starts from the smaller of the remembered and current column, then scans leftward for the
    /// nearest non-null element with an enabled collider. For example, with remembered 5 and
    /// current 3, the start is 3 and the scan covers 2, 1, 0. If nothing qualifies, focus stays
    /// where it was. If the block has no parent line, only the remembered column changes.
    /// </summary>
    public static void MoveFocusLeft()
    {
        UITaskElement prev_focusedBlock = FocusedBlock;

        if (prev_focusedBlock == null)
        {
            return;
        }

        UITaskLine prev_focusedLine = prev_focusedBlock.ParentLine;

		CachedColumnIndex = Mathf.Min(CachedColumnIndex, prev_focusedBlock.columnIndex);

		int next_colidx = CachedColumnIndex - 1;

        // Clamping at zero means that on column 0 the scan re-checks column 0 itself.
        if (next_colidx < 0)
        {
            next_colidx = 0;
        }

		Debug.Log("< " + CachedColumnIndex + ":" + prev_focusedBlock.columnIndex);

        if (prev_focusedLine != null)
        {
            // If the target column is past the end of the line, nothing moves.
            if (prev_focusedLine.items.Count > next_colidx)
            {
                for (int i = next_colidx; i >= 0; i--)
                {
                    if (prev_focusedLine.items[i] != null && prev_focusedLine.items[i].collider.enabled)    //한 칸만 이동
                    {
						OnDefocused();

						OnFocused(prev_focusedLine.ItemIndex, i, true);

                        return;
                    }
                }
            }
        }
		else
		{
			CachedColumnIndex = next_colidx;
		}
    }

    /// <summary>
    /// Mirror of MoveFocusLeft using the larger column. For example, with remembered 2 and current
    /// 4, the scan starts at 5 and runs to the end of the line. If column 5 does not exist, nothing
    /// moves.
    /// </summary>
    public static void MoveFocusRight()
    {
        UITaskElement prev_focusedBlock = FocusedBlock;

        if (prev_focusedBlock == null)
        {
            return;
        }

        UITaskLine prev_focusedLine = prev_focusedBlock.ParentLine;

		CachedColumnIndex = Mathf.Max(CachedColumnIndex, prev_focusedBlock.columnIndex);

		int next_colidx = CachedColumnIndex + 1;

		Debug.Log("> " + CachedColumnIndex + ":" + prev_focusedBlock.columnIndex);

        if (prev_focusedLine != null)
        {
			if (prev_focusedLine.items.Count > next_colidx)
			{
				for (int i = next_colidx; i < prev_focusedLine.items.Count; i++)
				{
					if (prev_focusedLine.items[i] != null && prev_focusedLine.items[i].collider.enabled)    //한 칸만 이동
					{
						OnDefocused();

						OnFocused(prev_focusedLine.ItemIndex, i, true);

						return;
					}
				}
			}
        }
		else
		{
			CachedColumnIndex = next_colidx;
		}
    }

    /// <summary>
    /// 기능별로 분리된 각각의 Awake에 해당하는 기능. (MonoBehaviour의 Awake와 mutually exclusive)
    /// </summary>
    protected override void OnAwake()
    {
        // Falls back to the current background when none was assigned.
        if(originalBackground == null)
        {
            originalBackground = background;
        }
        _resizableObject = GetComponent<ResizableObject>();
        // Plain assignment replaces any earlier handler, then the lambda is appended. Every resize
        // therefore refreshes the scrollbar and re-clamps the horizontal offset to the new width.
        _resizableObject.onResize = this.RefreshScrollbar2;
        _resizableObject.onResize += delegate() { FocusByFloatIndex2(_FocusedFloatIndex2); };
        // Resets the horizontal offset before the base awake runs. FocusByFloatIndex2 returns
        // without effect if the component is disabled or its window is closed.
        FocusByFloatIndex2(0);
        base.OnAwake();
		// The base class's arrow key handlers are bound to the static column moves.
		arrowLeftKey.onProcess = MoveFocusLeft;
		arrowRightKey.onProcess = MoveFocusRight;
    }

    protected override void OnStart()
    {
        base.OnStart();
        if (horizontalScrollbar != null)
        {
            // The scrollbar is synced to the current state before its change callback is hooked
            // up.
            RefreshScrollbar2();
            horizontalScrollbar.onChange = this._DoScroll2;
        }
    }

    /// <summary>
    /// 기능별로 분리된 각각의 LateUpdate에 해당하는 기능. (MonoBehaviour의 LateUpdate와 mutually exclusive)
    /// </summary>
    protected override void OnLateUpdate()
    {
        // Resolves the focused cell to a widget each frame. A deselected line drops focus.
        // Otherwise, when the cell's widget differs from FocusedBlock, the old widget gets its
        // normal shape back and the new one gets the focus shape.
        if(FocusedLine > -1 && FocusedColumn > -1 && items.Count > FocusedLine && items[FocusedLine] != null)
        {
            UITaskLine line = items[FocusedLine] as UITaskLine;
            if (line.SelectedState == SelectedState.Deselected)
            {
                OnDefocused();
            }
            else if (line.items.Count > FocusedColumn && line.items[FocusedColumn] != null)
            {
                UITaskElement item = line.items[FocusedColumn];

                if(FocusedBlock != item)
                {
                    if(FocusedBlock != null)
                    {
                        FocusedBlock.RecoveryShape();
                    }
                    FocusedBlock = item;
                    FocusedBlock.FocusShape();
                }
            }
        }

        // One-shot notification: the flag is cleared before the callback runs.
        if (IsUpdateFrame)
        {
            IsUpdateFrame = false;

            if(onUpdateFrame != null)
            {
                onUpdateFrame();
            }
        }

        // Focus and frame notification still run when disabled; scrolling below does not.
        if(enabled == false)
        {
            return;
        }

        // While dragging, time accumulates across frames, so the spring decay below uses the whole
        // drag time. Otherwise it uses only this frame's delta.
        if (_isDragging)
        {
            _deltaTime += RealDeltaTime.GetRealTimeDelta();
        }
        else
        {
            _deltaTime = RealDeltaTime.GetRealTimeDelta();
        }

        // The drag ends when the pointer leaves this root or neither mouse button is held.
        if (UIItemsRootBase.HoveredRoot != this || (GUIMainBase.IsPressMouseLeft == false && GUIMainBase.IsPressMouseRight == false))
        {
            _isDragging = false;
        }

        if (useDragdropOrScroll == false)
        {
            if (_isDragging)
            {
                var movement_y = 0.0f;
                var movement_x = 0.0f;

                // For a horizontal list the axes are swapped, so movement_y is always along the
                // list's own scroll axis and movement_x is always across it.
                switch (direction) {
                    case Direction.Horizontal:
                        movement_y = -UICamera.lastTouchPosition.x + _downScreenPosition.x;
                        movement_x = UICamera.lastTouchPosition.y - _downScreenPosition.y;
						break;
                    case Direction.Vertical:
                        movement_y = UICamera.lastTouchPosition.y - _downScreenPosition.y;
                        movement_x = -UICamera.lastTouchPosition.x + _downScreenPosition.x;
						break;
					default:
						break;
                }
				// The axis is locked on the first frame of movement. The larger absolute movement
				// wins, and a tie goes to vertical.
				if (dragDirection == Direction.None)
                {
                    if (Mathf.Abs(movement_y) >= Mathf.Abs(movement_x))
                    {
						dragDirection = Direction.Vertical;
                    }
                    else
                    {
                        dragDirection = Direction.Horizontal;
                    }
                }
                // Converts pixels into row units. For example, 40 px with 1 column, a gap of 40
                // and a height scale of 1 gives 1.0 row. Horizontal movement becomes a fraction of
                // the view width, which _FocusByDeltaFloatIndex2 later scales by Screen.width.
                movement_y = movement_y * columnsCount / (_ItemGapsize * ScreenResolution.HeightScale);
                movement_x = movement_x / (ViewWidth * ScreenResolution.HeightScale);
                // Resetting the anchor makes the next frame measure only its own movement.
                _downScreenPosition = UICamera.lastTouchPosition;

                if (dragDirection == Direction.Vertical && movement_y != 0)
                {
                    _FocusByDeltaFloatIndex(movement_y);
					_accumulationDragDelta += movement_y;
                }
                if(dragDirection == Direction.Horizontal && movement_x != 0)
                {
                    _FocusByDeltaFloatIndex2(movement_x);
                    _accumulationDragDelta2 += movement_x;
                }
            }
            else
            {
				// After release, both accumulators are applied every frame as inertia. Once both
				// fall below 0.0001 the drag state is reset.
				if (Mathf.Abs(_accumulationDragDelta) < 0.0001f  && Mathf.Abs(_accumulationDragDelta2) < 0.0001f)
                {
                    _isDragging = false;
                    _ResetDragDelta();

                }
                _FocusByDeltaFloatIndex(_accumulationDragDelta);
                _FocusByDeltaFloatIndex2(_accumulationDragDelta2);
            }
			// Spring damping with strength 5 pulls both accumulators toward zero over the elapsed
			// time.
			_accumulationDragDelta = NGUIMath.SpringLerp(_accumulationDragDelta, 0f, 5f, _deltaTime);
            _accumulationDragDelta2 = NGUIMath.SpringLerp(_accumulationDragDelta2, 0f, 5f, _deltaTime);
        }

        if (IsScrolling)
        {
            // Wheel input is consumed once per frame into _scrollMount, scaled by -5 and
            // scrollSpeed. Scrolling stops once the mount falls below 0.0001.
            _scrollMount += -5f * _scrollValue * scrollSpeed;
            _scrollValue = 0f;
            if (Mathf.Abs(_scrollMount) < 0.0001f)
            {
                IsScrolling = false;
            }
            _FocusByDeltaFloatIndex(_scrollMount);
        }

        // The wheel momentum decays faster than drag inertia (strength 10 against 5) before the
        // visible rows are refreshed.
        _scrollMount = NGUIMath.SpringLerp(_scrollMount, 0f, 10f, _deltaTime);
        _RefreshActiveItems();
    }

    /// <summary>
    /// Also clears both drag accumulators so no inertia continues after the stop.
    /// </summary>
    public override void StopScrolling()
    {
        base.StopScrolling();
        _accumulationDragDelta = 0.0f;
        _accumulationDragDelta2 = 0.0f;
    }

    /// <summary>
    /// Must run before horizontal scrolling is used, because FocusByFloatIndex2 computes
    /// ColumnRootPosition relative to InitialColumnPosition.
    /// </summary>
    public void Initialize()
    {
        InitialColumnPosition = listItemPrefab.GetComponent<UITaskLine>().root.localPosition.x;
        ColumnRootPosition = InitialColumnPosition;
        backgroundRoot.localPosition = new Vector3(ColumnRootPosition, backgroundRoot.localPosition.y, backgroundRoot.localPosition.z);
    }

    /// <summary>
    /// float로 현재 보여지고 있는 리스트의 상단 아이템 인덱스를 지정합니다. (뒷 부분은 스크롤 된 정도를 나타냅니다.)
    /// </summary>
    /// <param name="floatIndex">Focused float index.</param>
    public override void FocusByFloatIndex(float floatIndex)
    {
        // The index list is scrolled first under the guard, then this list. Each background then
        // checks the visible span from FocusedIndex to FocusedIndex + ToleranceCount. A nested
        // call that arrives while the guard is set skips all of this.
        if (_ignoreEvent == false)
        {
            _ignoreEvent = true;
            indexList.FocusByFloatIndex(floatIndex);
			_ignoreEvent = false;

			base.FocusByFloatIndex(floatIndex);

            int startIndex = FocusedIndex;
            int endIndex = FocusedIndex + ToleranceCount;

            for (int i = 0; i < _backgrounds.Count; ++i)
            {
                _backgrounds[i].Check(startIndex, endIndex);
            }
        }
    }

    /// <summary>
    /// float로 현재 보여지고 있는 리스트의 좌측 시작위치를 지정합니다.
    /// </summary>
    /// <param name="floatIndex">Focused float index.</param>
    public void FocusByFloatIndex2(float floatIndex)
    {
        // Clamps the request to the range 0 to MaxItemWidth - ViewWidth. For example, with max
        // 1200 and size 800, a request of 500 becomes 400 and ColumnRootPosition becomes
        // InitialColumnPosition - 400. When the content is narrower than the view, the second
        // clamp gives 0. Every row then repositions its columns, and the clamped value is stored
        // for later deltas and resizes.
        if (!enabled)
        {
            return;
        }
        if (window != null && !window.IsOpened)
        {
            return;
        }
        var max = MaxItemWidth;
        var size = ViewWidth;
        float delta = max - size;

        if(floatIndex > delta)
        {
            floatIndex = delta;
        }
        if(floatIndex < 0)
        {
            floatIndex = 0;
        }

        ColumnRootPosition = InitialColumnPosition - floatIndex;
        backgroundRoot.localPosition = new Vector3(ColumnRootPosition, backgroundRoot.localPosition.y, backgroundRoot.localPosition.z);

        _UpdateScrollbar2(floatIndex, size, max);
        for(int i = 0; i < ItemCount; i++)
        {
            (items[i] as UITaskLine).RepositeColumns();
        }
        _FocusedFloatIndex2 = floatIndex;
    }

    /// <summary>
    /// Deltas below 0.00001 are ignored. The delta is a view-width fraction scaled by Screen.width,
    /// so 0.1 on a 1920-wide screen moves 192 units. A result at or below zero goes straight to 0.
    /// </summary>
    private void _FocusByDeltaFloatIndex2(float deltaFloatIndex)
    {
        if ( Mathf.Abs(deltaFloatIndex) < 0.00001f)
        {
            return;
        }
        deltaFloatIndex = deltaFloatIndex * Screen.width;

        if (_FocusedFloatIndex2 + deltaFloatIndex <= 0.0f)
        {
            FocusByFloatIndex2(0.0f);
        }
        else
        {
            FocusByFloatIndex2(_FocusedFloatIndex2 + deltaFloatIndex);
        }
    }

    /// <summary>
    /// The scroll position is the offset over the scrollable range, for example 200 / (1200 - 800)
    /// = 0.5. The bar size is the visible share, 800 / 1200 ≈ 0.667, capped at 0.999. The
    /// equal-width case sets 0 so it does not divide by zero.
    /// </summary>
    private void _UpdateScrollbar2(float floatIndex, float size, float max)
    {
        if (horizontalScrollbar != null)
        {
            _ignoreScrollCallbacks2 = true;
            if (max == size)
            {
                horizontalScrollbar.scrollValue = 0.0f;
            }
            else
            {
                horizontalScrollbar.scrollValue = floatIndex / (max - size);
            }
            if (max > 0)
            {
                var v = size / max;
                horizontalScrollbar.barSize = (v > 0.999f) ? 0.999f : v;
            }
            _ignoreScrollCallbacks2 = false;
        }
    }

    /// <summary>
    /// Inverse of _UpdateScrollbar2: a scroll value of 0.5 over a range of 400 gives an offset of
    /// 200. Values outside 0 to 1 are logged and ignored.
    /// </summary>
    private void _DoScroll2(UIScrollBar scrollbar)
    {
        if (_ignoreScrollCallbacks2)
        {
            return;
        }
        if (horizontalScrollbar.scrollValue < 0 || horizontalScrollbar.scrollValue > 1) {
            Debug.LogError("Scrollbar의 scrollvalue 값의 범위는 0~1이어야 합니다.");
            return;
        }

        var delta = MaxItemWidth - ViewWidth;
        FocusByFloatIndex2(horizontalScrollbar.scrollValue * delta);
    }

    public void RefreshScrollbar2()
    {
        _UpdateScrollbar2(_FocusedFloatIndex2, ViewWidth, MaxItemWidth);
    }

    /// <summary>
    /// Scrolls only when the last picked row falls outside the visible rows minus a margin of one
    /// row at the top and two at the bottom. For example, with FocusedIndex 10 and ToleranceCount
    /// 12, rows 11 to 20 count as visible.
    /// </summary>
    public override void AutoScroll()
    {
        int start_idx = FocusedIndex + 1;
        int end_idx = ToleranceCount + FocusedIndex - 2;

        if(IsPicked && !IsViewArea(PickedLast.ItemID, start_idx, end_idx))
        {
            base.AutoScroll();
        }
    }

    /// <summary>
    /// The pooler is chosen by element shape. TaskDualElement is tested first because it is also a
    /// TaskElement. A null icon takes the text pooler, an icon with empty text takes the icon
    /// pooler, and anything else takes the icon-text pooler. With no line, the widget is parented
    /// to itemsRoot at position 0.
    /// </summary>
    public UITaskElement CreateOrDequeueTaskElement(UITaskLine line, int columnIndex, TaskElement element)
    {
		UITaskElement item;
		if(element is TaskDualElement)
		{
			item = IconTextIconTextElemPooler.GetObject(line == null ? itemsRoot : line.root);
		}
		else if(element.icon == null)
        {
            item = TextElemPooler.GetObject(line == null ? itemsRoot : line.root);
        }
        else if (string.IsNullOrEmpty(element.text))
        {
            item = IconElemPooler.GetObject(line == null ? itemsRoot : line.root);
        }
        else
        {
			item = IconTextElemPooler.GetObject(line == null ? itemsRoot : line.root);
        }
        item.RegisterLine(line);
        item.columnIndex = columnIndex;
        item.SetValue(line == null ? 0 : line.CalculateColumnPosition(columnIndex), element);
        return item;
    }

    /// <summary>
    /// Builds a widget not attached to any line, with column -1.
    /// </summary>
    public UITaskElement CreateOrDequeueTaskElement(TaskElement element)
    {
        return CreateOrDequeueTaskElement(null, -1, element);
    }

    /// <summary>
    /// Routes by runtime type. An item of any other type is not released.
    /// </summary>
    public void EnqueueTaskElement(UITaskElement item)
    {
        if(item is UITaskIcon)
        {
            IconElemPooler.ReleaseObject(item);
        }
        else if(item is UITaskText)
        {
            TextElemPooler.ReleaseObject(item);
        }
        else if(item is UITaskIconText)
        {
            IconTextElemPooler.ReleaseObject(item);
        }
		else if(item is UITaskIconTextIconText)
		{
			IconTextIconTextElemPooler.ReleaseObject(item);
		}
    }

    /// <summary>
    /// In multi-pick mode, picks are removed from the last to the first so the remaining indices
    /// stay valid. If the guard is already set, nothing is removed. In last-pick mode, the last
    /// pick is deselected until none remain.
    /// </summary>
    public override void ResetPickedItems()
    {
		if (useLastPickEvent == false)
        {
            for(int i = PickedItems.Count - 1; i >= 0; --i)
            {
                if(_ignoreEvent == false)
                {
                    _ignoreEvent = true;
                    indexList.RemovePicked(i);
                    _ignoreEvent = false;
                    RemovePicked(i);
                }
            }
        }
        else
        {
			while(IsPicked)
            {
                ForceMultiPick(PickedLast, SelectedState.Deselected, false);
            }
        }
    }

    /// <summary>
    /// Mirrors the pick on the index row at the same ItemIndex before picking here, so both lists
    /// show the same selection.
    /// </summary>
    public override void Pick(UIItemBase item, SelectedState state, bool changeCursor)
    {
        if (_ignoreEvent == false)
        {
            _ignoreEvent = true;
            indexList.Pick(indexList.items[item.ItemIndex], state, changeCursor);
            _ignoreEvent = false;
            base.Pick(item, state, changeCursor);
        }
    }

    /// <summary>
    /// Same forwarding as Pick, for a forced pick.
    /// </summary>
    public override void ForcePick(UIItemBase item, SelectedState state)
    {
        if (_ignoreEvent == false)
        {
            _ignoreEvent = true;
            indexList.ForcePick(indexList.items[item.ItemIndex], state);
            _ignoreEvent = false;
            base.ForcePick(item, state);

        }
    }

	/// <summary>
	/// The flag ends up true only when PickAll left nothing picked.
	/// </summary>
	public override void PickAll()
	{
		base.PickAll();
		LastClickIsLineOrIndex = PickedItems.Count == 0;
	}

	private static bool _lastClickIsLineOrIndex = false;
	/// <summary>
	/// Static. On a real change it shows the source list's mover when the value becomes false and
	/// hides it when true. Setting the same value again does nothing.
	/// </summary>
	public static bool LastClickIsLineOrIndex
	{
		get
		{
			return _lastClickIsLineOrIndex;
		}
		set
		{
			if (value != _lastClickIsLineOrIndex)
			{
				TaskEditor.Source.mover.CachedGameObject.SetActive(!value);

				_lastClickIsLineOrIndex = value;

				Debug.Log("_lastClickIsLineOrIndex : " + _lastClickIsLineOrIndex);
			}
		}
	}

    /// <summary>
    /// Resetting MaxItemWidth to ViewWidth makes the scrollbar show position 0 and a full bar
    /// before both lists are emptied.
    /// </summary>
    public override void Clear()
    {
        if (_ignoreEvent == false)
        {
            _ignoreEvent = true;
            MaxItemWidth = this.ViewWidth;
            indexList.Clear();
            _ignoreEvent = false;
            base.Clear();
        }
    }

	/// <summary>
	/// Removes the same indices from the index list first, so the lists stay aligned.
	/// </summary>
	public override void Delete (List<int> itemIndices)
	{
		indexList.Delete(itemIndices);
		base.Delete (itemIndices);
	}

    public override void Delete(int itemIndex)
    {
        indexList.Delete(itemIndex);
        base.Delete(itemIndex);
    }

    /// <summary>
    /// The arguments are ignored. Rows are always refreshed with index 0 and no auto focus, and the
    /// horizontal offset returns to 0.
    /// </summary>
    public override void UpdateItems(int pickIndex = 0, UIItemsRootControl.AutoFocus autoPick = UIItemsRootControl.AutoFocus.None)
    {
        base.UpdateItems(0 , UIItemsRootControl.AutoFocus.None);
        FocusByFloatIndex2(0);
    }

	/// <summary>
	/// Full rebuild. Focus is dropped first so no focus shape stays on a widget that Clear returns
	/// to a pool. The rows are then rebuilt from srcList and the listeners are notified.
	/// </summary>
	public void RedrawUI()
	{
		OnDefocused();
		Clear();
		_RedrawUI();
		UpdateItems(0, UIItemsRootControl.AutoFocus.None);

		if(onChangeTaskSource != null)
		{
			onChangeTaskSource();
		}
	}

	/// <summary>
	/// Rebuilds only the given lines plus any line whose indent changed. With reorderIndex set,
	/// every index row is renumbered 1, 2, 3 and so on, which inserts and deletes need because they
	/// shift later lines.
	/// </summary>
	public void PartialRedrawUI(bool reorderIndex, List<int> indexes = null)
	{
		OnDefocused();
		_PartialRedrawUI(indexes);
		if (reorderIndex)
		{
			for(int i = 0; i < indexList.ItemCount; ++i)
			{
				indexList.items[i].SetData((int)Index.SourceIndex.Number, i + 1);
			}
		}

		if(onChangeTaskSource != null)
		{
			onChangeTaskSource();
		}
	}

	/// <summary>
	/// Runs only when Window.IsOverTheDim(this) holds. Picked lines become blank DUMMY lines in
	/// place, so the line count and numbering are unchanged and no renumbering is needed. The first
	/// cleared line is then re-picked, or the last line if that index no longer exists.
	/// </summary>
	public void ClearLine()
	{
        if (!Window.IsOverTheDim(this))
        {
            return;
        }
		List<int> sortedPickedIndexes = SortedPickedIndexes;
		
		if(sortedPickedIndexes.Count == 0)
		{
			return;
		}
		
		// Iterating in reverse is harmless here but matches the other commands.
		for(int i = sortedPickedIndexes.Count - 1; i >= 0; --i)
		{
			TSKCommon.srcList[sortedPickedIndexes[i]].paramList.Clear();
			TSKCommon.srcList[sortedPickedIndexes[i]].command = TSKCommand.COMMAND.DUMMY;
			TSKCommon.srcList[sortedPickedIndexes[i]].lineState = TSKCommand.LINESTATE.BLANK;
		}
		
		PartialRedrawUI(false, sortedPickedIndexes);
		
		PushUndoBuffer();
		
		if(ItemCount > sortedPickedIndexes[0])
		{
			Pick(sortedPickedIndexes[0], SelectedState.Selected1);
		}
		else
		{
			Pick(ItemCount - 1, SelectedState.Selected1);
		}
		
		AutoScroll();
	}
	
	public void DeleteLine()
	{
        if (!Window.IsOverTheDim(this))
        {
            return;
        }
		List<int> sortedPickedIndexes = SortedPickedIndexes;
		
		if(sortedPickedIndexes.Count == 0)
		{
			return;
		}
		
		for(int i = sortedPickedIndexes.Count - 1; i >= 0; --i)
		{
			TSKCommon.srcList.RemoveAt(sortedPickedIndexes[i]);
		}
		
		Delete(sortedPickedIndexes);
		
		PartialRedrawUI(true);
		
		PushUndoBuffer();
		
		if(ItemCount > sortedPickedIndexes[0])
		{
			Pick(sortedPickedIndexes[0], SelectedState.Selected1);
		}
		else
		{
			Pick(ItemCount - 1, SelectedState.Selected1);
		}
		
		AutoScroll();
	}
	
	/// <summary>
	/// Inserts as many blank lines as there are picks, all at the first picked index. For example,
	/// with picks 3, 4 and 7, three blanks go in at 3 and the original lines are re-picked at 6, 7
	/// and 10.
	/// </summary>
	public void InsertLine()
	{
        if (!Window.IsOverTheDim(this))
        {
            return;
        }
		List<int> sortedPickedIndexes = SortedPickedIndexes;
		
		if(sortedPickedIndexes.Count == 0)
		{
			return;
		}
		
		for(int i = 0, length = sortedPickedIndexes.Count; i < length; ++i)
		{
			TSKCommon.srcList.Insert(sortedPickedIndexes[0], new Element());
			InsertEmptyItem(sortedPickedIndexes[0]);
		}
		
		PartialRedrawUI(true);
		
		PushUndoBuffer();
		
		for(int i = 0, length = sortedPickedIndexes.Count; i < length; ++i)
		{
			// Each original pick shifted by the number of inserted lines.
			ForcePick(sortedPickedIndexes[i] + sortedPickedIndexes.Count, SelectedState.Selected1);
		}
		
		AutoScroll();
	}
	
	/// <summary>
	/// When the first picked line is not blank, a blank line is inserted above it first. That line
	/// then becomes an enabled BEGIN with no parameters, and the line after it is picked.
	/// </summary>
	public void SubstituteBeginBlock()
	{
        if (!Window.IsOverTheDim(this))
        {
            return;
        }
		List<int> sortedPickedIndexes = SortedPickedIndexes;
		
		if(sortedPickedIndexes.Count == 0)
		{
			return;
		}
		
		// If the line is blank, it is turned into BEGIN directly, with no insert.
		if(TSKCommon.srcList[sortedPickedIndexes[0]].lineState != TSKCommand.LINESTATE.BLANK)
		{
			TSKCommon.srcList.Insert(sortedPickedIndexes[0], new Element());
			InsertEmptyItem(sortedPickedIndexes[0]);
		}
		
		TSKCommon.srcList[sortedPickedIndexes[0]].paramList.Clear();
		TSKCommon.srcList[sortedPickedIndexes[0]].command = TSKCommand.COMMAND.BEGIN;
		TSKCommon.srcList[sortedPickedIndexes[0]].lineState = TSKCommand.LINESTATE.ENABLE;
		
		PartialRedrawUI(true, sortedPickedIndexes);
		
		PushUndoBuffer();
		
		Pick(sortedPickedIndexes[0] + 1, SelectedState.Selected1);
		AutoScroll();
	}
	
	/// <summary>
	/// Same as SubstituteBeginBlock, but writes END.
	/// </summary>
	public void SubstituteEndBlock()
	{
        if (!Window.IsOverTheDim(this))
        {
            return;
        }
		List<int> sortedPickedIndexes = SortedPickedIndexes;
		
		if(sortedPickedIndexes.Count == 0)
		{
			return;
		}
		
		if(TSKCommon.srcList[sortedPickedIndexes[0]].lineState != TSKCommand.LINESTATE.BLANK)
		{
			TSKCommon.srcList.Insert(sortedPickedIndexes[0], new Element());
			InsertEmptyItem(sortedPickedIndexes[0]);
		}
		
		TSKCommon.srcList[sortedPickedIndexes[0]].paramList.Clear();
		TSKCommon.srcList[sortedPickedIndexes[0]].command = TSKCommand.COMMAND.END;
		TSKCommon.srcList[sortedPickedIndexes[0]].lineState = TSKCommand.LINESTATE.ENABLE;
		
		PartialRedrawUI(true, sortedPickedIndexes);
		
		PushUndoBuffer();
		
		Pick(sortedPickedIndexes[0] + 1, SelectedState.Selected1);
		AutoScroll();
	}
	
	/// <summary>
	/// Switches ENABLE and DISABLE on each picked line. COMMENT lines and lines in any other state,
	/// such as BLANK, are left unchanged. The same lines are picked again afterward.
	/// </summary>
	public void ToggleEnable()
	{
        if (!Window.IsOverTheDim(this))
        {
            return;
        }
		List<int> sortedPickedIndexes = SortedPickedIndexes;
		
		if(sortedPickedIndexes.Count == 0)
		{
			return;
		}
		
		for(int i = sortedPickedIndexes.Count - 1; i >= 0; --i)
		{
			if(TSKCommon.srcList[sortedPickedIndexes[i]].command == TSKCommand.COMMAND.COMMENT)
			{
				continue;
			}

			TSKCommand.LINESTATE state = TSKCommon.srcList[sortedPickedIndexes[i]].lineState;
			if(state == TSKCommand.LINESTATE.DISABLE)
			{
				TSKCommon.srcList[sortedPickedIndexes[i]].lineState = TSKCommand.LINESTATE.ENABLE;
			}
			else if(state == TSKCommand.LINESTATE.ENABLE)
			{
				TSKCommon.srcList[sortedPickedIndexes[i]].lineState = TSKCommand.LINESTATE.DISABLE;
			}
		}
		
		PartialRedrawUI(false, sortedPickedIndexes);
		
		PushUndoBuffer();
		
		Pick(sortedPickedIndexes, SelectedState.Selected1);
		AutoScroll();
	}

    /// <summary>
    /// The number row shows itemIndex + 1, because the numbering is 1-based. The content row gets
    /// an empty element list so the _AddElement calls can append to it.
    /// </summary>
    public override UIListItem3 InsertEmptyItem(int itemIndex, bool refreshAll = true)
	{
		UIItemBase slaveItem = indexList.InsertEmptyItem(itemIndex - 1);
		slaveItem.SetData((int)Index.SourceIndex.Number, itemIndex + 1);

		UIListItem3 item = base.InsertEmptyItem(itemIndex - 1, refreshAll);
		item.SetData((int)Index.SourceContent.Elements,new List<TaskElement>());
		return item;
	}

    /// <summary>
    /// Each number row shows its target index + 1, and each content row starts with an empty
    /// element list.
    /// </summary>
    public override List<UIListItem3> InsertEmptyItem(List<int> itemIndices)
    {
        List<UIListItem3> slaveItems = indexList.InsertEmptyItem(itemIndices);
        for (int i = 0; i < slaveItems.Count; ++i)
        {
            slaveItems[i].SetData((int)Index.SourceIndex.Number, itemIndices[i] + 1);
        }

        var items = base.InsertEmptyItem(itemIndices);
        for (int i = 0; i < items.Count; ++i)
        {
            items[i].SetData((int)Index.SourceContent.Elements, new List<TaskElement>());
        }

        return items;
    }

    private void _RedrawUI()
    {
        TSKCommon.MinimumSrc();

        // Lines are rebuilt in ascending order because _SetLineUI appends a new row only when the
        // line index reaches the current row count.
        for (int i = 0, length = TSKCommon.srcList.Count; i < length; ++i)
        {
            _RefreshLineUI(i, TSKCommon.srcList[i]);
        }

        _UpdateBox();
    }

    /// <summary>
    /// A line is rebuilt if it is listed or its Level differs from PrevLevel. Clearing first keeps
    /// new elements from being appended after the old ones.
    /// </summary>
    private void _PartialRedrawUI(List<int> indexes = null)
    {
        TSKCommon.MinimumSrc();

        for (int i = 0, length = TSKCommon.srcList.Count; i < length; ++i)
        {
            var element = TSKCommon.srcList[i];
            if((indexes != null && indexes.Contains(i)) || element.PrevLevel != element.Level)
            {
                _ClearLine(i);
                _RefreshLineUI(i, element);
            }
        }

        UpdateItems(0, UIItemsRootControl.AutoFocus.None);
        _UpdateBox();
    }

    /// <summary>
    /// Blank lines are emptied and return early.
    /// </summary>
    private void _RefreshLineUI(int position, Element e)
    {
        if (e.lineState == TSKCommand.LINESTATE.BLANK)
        {
            _ClearLine(position);
            return;
        }

        // BEGIN and END sit one level out from their contents. Each non-LABEL line then gets level
        // - 1 transparent spacers. For example, IF at level 3 gets 2 spacers and BEGIN at level 3
        // gets 1. LABEL lines are never indented.
        int level = e.Level;
        
        if (e.command == TSKCommand.COMMAND.BEGIN || e.command == TSKCommand.COMMAND.END)
        {
            --level;
        }
        if (e.command != TSKCommand.COMMAND.LABEL && level > 1)
        {
            for (int i = 0; i < level - 1; i++)
            {
                _AddElement(position, null, "", TSK.COLOR.Transparent, false);
            }
        }

        // Disabled lines get the comment keyword in the disabled color ahead of their normal
        // content.
        if (e.lineState == TSKCommand.LINESTATE.DISABLE)
        {
            _AddElement(position, null, TSKCommand.getUiText(TSKCommand.COMMAND.COMMENT), TSK.COLOR.Disable, false);
        }
        if (e.command == TSKCommand.COMMAND.MAIN)
        {
            _AddElement(position, null, TSKCommand.getUiText(e.command), TSK.COLOR.Keyword, false);
        }
        else if (e.command == TSKCommand.COMMAND.EXIT)
        {
            _AddElement(position, null, TSKCommand.getUiText(e.command), TSK.COLOR.Keyword, false);
        }
        else if (e.command == TSKCommand.COMMAND.BEGIN)
        {
            // BEGIN and END are drawn as bracket icons rather than keyword text.
            _AddElement(position, TextIconType.bracket1, TSK.COLOR.Keyword, UITaskElement.iconSize, false);
        }
        else if (e.command == TSKCommand.COMMAND.END)
        {
            _AddElement(position, TextIconType.bracket2, TSK.COLOR.Keyword, UITaskElement.iconSize, false);
        }
        else if (e.command == TSKCommand.COMMAND.RETURN)
        {
            _AddElement(position, null, TSKCommand.getUiText(e.command), TSK.COLOR.Keyword, false);
        }
        else if (e.command == TSKCommand.COMMAND.CALLBACK)
        {
            _AddElement(position, null, TSKCommand.getUiText(e.command), TSK.COLOR.Keyword, false);
        }
		else if (e.command == TSKCommand.COMMAND.BREAK)
		{
			_AddElement(position, null, TSKCommand.getUiText(e.command), TSK.COLOR.Keyword, false);
		}
        else if (e.command == TSKCommand.COMMAND.ELSE)
        {
            // ELSE, WHILE_1_, FOR and the IF family make their keyword clickable. The other
            // keywords do not.
            _AddElement(position, null, TSKCommand.getUiText(e.command), TSK.COLOR.Keyword, true);
        }
        else if (e.command == TSKCommand.COMMAND.WHILE_1_)
        {
            _AddElement(position, null, TSKCommand.getUiText(e.command), TSK.COLOR.Keyword, true);
        }
		else if(e.command == TSKCommand.COMMAND.COMMENT)
		{
			_AddElement(position, null, TSKCommand.getUiText(e.command), TSK.COLOR.Comment, false);
			// COMMENT, JUMP, FUNCTION and CALL read paramList[0], so these lines need at least one
			// parameter.
			_SetParam(position, e.paramList[0]);
		}
		else if(e.command == TSKCommand.COMMAND.LABEL)
		{
			// LABEL places its parameter before the keyword text.
			_SetParam(position, e.paramList[0]);
			_AddElement(position, null, TSKCommand.getUiText(e.command), TSK.COLOR.Default, false);
		}
        else if (e.command == TSKCommand.COMMAND.JUMP)
        {
            _AddElement(position, null, TSKCommand.getUiText(e.command), TSK.COLOR.Keyword, false);
            _SetParam(position, e.paramList[0]);
        }
        else if (e.command == TSKCommand.COMMAND.FUNCTION)
        {
			_AddElement(position, null, TSKCommand.getUiText(e.command), TSK.COLOR.Keyword, false);
			_SetParam(position, e.paramList[0]);
        }
        else if (e.command == TSKCommand.COMMAND.CALL)
        {
            _AddElement(position, null, TSKCommand.getUiText(e.command), TSK.COLOR.Keyword, false);
            _SetParam(position, e.paramList[0]);
        }
        else if (e.command == TSKCommand.COMMAND.LOAD)
        {
            // LOAD draws its first parameter, a load icon of size 10, then its second parameter.
            _SetParam(position, e.paramList[0]);
			_AddElement(position, TextIconType.load, TSK.COLOR.Default, 10, false);
            _SetParam(position, e.paramList[1]);
        }
        else if (e.command == TSKCommand.COMMAND.FOR)
        {
            // FOR draws: keyword, open parenthesis, parameter 0, load icon, parameter 1, " ~ ",
            // parameter 2, close parenthesis.
            _AddElement(position, null, TSKCommand.getUiText(e.command), TSK.COLOR.Keyword, true);
            _AddElement(position, TextIconType.parenthesis1, TSK.COLOR.Default, UITaskElement.iconSize, false);
            _SetParam(position, e.paramList[0]);
			_AddElement(position, TextIconType.load, TSK.COLOR.Default, 10, false);
            _SetParam(position, e.paramList[1]);
            _AddElement(position, null, " ~ ", TSK.COLOR.Default, false);
            _SetParam(position, e.paramList[2]);
            _AddElement(position, TextIconType.parenthesis2, TSK.COLOR.Default, UITaskElement.iconSize, false);
        }
        else if (e.command == TSKCommand.COMMAND.COMPUTE)
        {
            // COMPUTE draws parameter 0 and the load icon, then parameters 1 to 3 in order.
            _SetParam(position, e.paramList[0]);
			_AddElement(position, TextIconType.load, TSK.COLOR.Default, 10, false);
            _SetParam(position, e.paramList[1]);
			_SetParam(position, e.paramList[2]);
			_SetParam(position, e.paramList[3]);
        }
        else if (e.command == TSKCommand.COMMAND.IF || e.command == TSKCommand.COMMAND.ELSEIF || e.command == TSKCommand.COMMAND.WHILE || e.command == TSKCommand.COMMAND.WAIT)
        {
            if (e.command == TSKCommand.COMMAND.IF)
            {
                _AddElement(position, null, TSKCommand.getUiText(e.command), TSK.COLOR.Keyword, true);
            }
            else if (e.command == TSKCommand.COMMAND.ELSEIF)
            {
                _AddElement(position, null, TSKCommand.getUiText(e.command), TSK.COLOR.Keyword, true);
            }
            else if (e.command == TSKCommand.COMMAND.WHILE)
            {
                _AddElement(position, null, TSKCommand.getUiText(e.command), TSK.COLOR.Keyword, true);
            }
            else if (e.command == TSKCommand.COMMAND.WAIT)
            {
                _AddElement(position, null, TSKCommand.getUiText(e.command), TSK.COLOR.Keyword, true);
            }
            // For IF, ELSEIF, WHILE and WAIT, every parameter is drawn in order between clickable
            // parentheses, so any parameter count works.
            _AddElement(position, TextIconType.parenthesis1, TSK.COLOR.Default, UITaskElement.iconSize, false);
            for (int i = 0, length = e.paramList.Count; i < length; ++i)
            {
                _SetParam(position, e.paramList[i]);
            }
            _AddElement(position, TextIconType.parenthesis2, TSK.COLOR.Default, UITaskElement.iconSize, true);
        }
		else
		{
			// Any other command shows its serialized text without its first two characters, as one
			// clickable element.
			_AddElement(position, null, e.toString().Substring(2), TSK.COLOR.Default, true);
		}
    }

    /// <summary>
    /// A line at or past the current row count appends one index row and one content row, bound to
    /// new data. This only lines up when the line equals the current count, so callers add lines in
    /// order. An existing line just has its number and element list replaced.
    /// </summary>
    private void _SetLineUI(int line, List<TaskElement> taskLine)
    {
        if (items.Count <= line)
        {
            indexList.AddItem();
            DataListItem indexListItem = new DataListItem((int)Index.SourceIndex.Count);
            indexListItem.attributes[(int)Index.SourceIndex.Number] = line + 1;
            indexList.Bind(line, indexListItem);

            AddItem();
            DataListItem item = new DataListItem((int)Index.SourceContent.Count);
            item.attributes[(int)Index.SourceContent.Elements] = taskLine;
            Bind(line, item);

            (items[line] as UITaskLine).RepositeColumns();
        }
        else
        {
            indexList.items[line].SetData((int)Index.SourceIndex.Number, line + 1);
            items[line].SetData((int)Index.SourceContent.Elements, taskLine);
        }
    }

    private void _ClearLine(int line)
    {
        // The row's own element list is cleared in place. A new list is created only when the row
        // does not exist yet.
        List<TaskElement> taskLine = items.Count > line ? items[line].GetData<List<TaskElement>>((int)Index.SourceContent.Elements) : new List<TaskElement>();
        taskLine.Clear();
        _SetLineUI(line, taskLine);
    }

    private void _AddElementUI(int line, TaskElement elem)
    {
		// Appends to the row's current list and rebinds the whole line, so every element added
		// triggers a line update.
		List<TaskElement> taskLine = items.Count > line ? items[line].GetData<List<TaskElement>>((int)Index.SourceContent.Elements) : new List<TaskElement>();
        taskLine.Add(elem);
        _SetLineUI(line, taskLine);
    }

    private void _AddElement(int line, string itemIcon, string itemLabel, Color labelColor, bool clickable)
    {
        // Newlines become spaces so each label stays on one row.
        if(itemLabel != null && itemLabel.Contains("\n"))
        {
            itemLabel = itemLabel.Replace("\n", " ");
        }

		TaskElement taskElement = new TaskElement
		{
			icon = itemIcon,
			text = itemLabel,
			textColor = labelColor,
			clickable = clickable
		};
        _AddElementUI(line, taskElement);
    }
    /// <summary>
    /// The icon string is the enum member's name, and textIcon keeps the enum value itself.
    /// </summary>
    private void _AddElement(int line, TextIconType itemIcon, Color iconColor, float iconSize, bool clickable)
    {
		TaskElement taskElement = new TaskElement
		{
			textIcon = itemIcon,
			icon = itemIcon.ToString(),
			iconColor = iconColor,
			iconSize = iconSize,       
			clickable = clickable
		};
        _AddElementUI(line, taskElement);
    }
	/// <summary>
	/// With no text set, CreateOrDequeueTaskElement sends this element to the icon pooler.
	/// </summary>
	private void _AddElement(int line, string itemIcon, Color iconColor, float iconSize, bool clickable)
	{
		TaskElement taskElement = new TaskElement
		{
			icon = itemIcon,
			iconColor = iconColor,
			iconSize = iconSize,       
			clickable = clickable
		};
		_AddElementUI(line, taskElement);
	}

    /// <summary>
    /// Builds a TaskDualElement, which CreateOrDequeueTaskElement sends to the dual icon-text
    /// pooler. Newlines are flattened in both labels.
    /// </summary>
    private void _AddElement(int line, string itemIcon, string itemLabel, Color labelColor,  string itemIcon2, string itemLabel2, Color labelColor2, bool clickable)
    {
        if(itemLabel != null && itemLabel.Contains("\n"))
        {
            itemLabel = itemLabel.Replace("\n", " ");
        }
        if(itemLabel2 != null && itemLabel2.Contains("\n"))
        {
            itemLabel2 = itemLabel2.Replace("\n", " ");
        }

        TaskElement taskElement = new TaskDualElement
        {
            icon = itemIcon,
            text = itemLabel,
            textColor = labelColor,
			icon2 = itemIcon2,
			text2 = itemLabel2,
			textColor2 = labelColor2,
            clickable = clickable,
        };
        _AddElementUI(line, taskElement);
    }

    private void _SetParam(int line, string paramString)
    {
        // Parameters are colon-separated: the first token is the kind and the rest depend on it.
        string[] tokens = paramString.Split(':');
		switch(tokens[0])
		{
			case "aop":
			case "lop":
			case "rop":
			// "then" draws nothing. Any other operator maps to an icon scaled from iconSize. For
			// example, "aop:==" draws an equal icon at 0.8 × iconSize. An unrecognized operator
			// gets NOT_USE at full size.
			if(tokens[1] != "then")
			{
				TextIconType type = TextIconType.NOT_USE;
				float size = UITaskElement.iconSize;
				switch(tokens[1])
				{
					case "==":
					type = TextIconType.equal;
					size *= 0.8f;
					break;
					case "!=":
					type = TextIconType.notEqual;
					size *= 0.65f;
					break;
					case ">":
					type = TextIconType.bigger;
					size *= 0.6f;
					break;
					case "<":
					type = TextIconType.smaller;
					size *= 0.6f;
					break;
					case ">=":
					type = TextIconType.biggerEqual;
					size *= 0.9f;
					break;
					case "<=":
					type = TextIconType.smallerEqual;
					size *= 0.9f;
					break;
					case "&&":
					type = TextIconType.and2;
					size *= 1f;
					break;
					case "||":
					type = TextIconType.or2;
					size *= 0.8f;
					break;
					case "&":
					type = TextIconType.and;
					size *= 0.65f;
					break;
					case "|":
					type = TextIconType.or;
					size *= 0.6f;
					break;
					case "+":
					type = TextIconType.plus;
					size *= 0.5f;
					break;
					case "-":
					type = TextIconType.minus;
					size *= 0.4f;
					break;
					case "*":
					type = TextIconType.product;
					size *= 0.4f;
					break;
					case "/":
					type = TextIconType.division;
					size *= 0.6f;
					break;
					case "%":
					type = TextIconType.percent;
					size *= 0.6f;
					break;
				}
				_AddElement(line, type, TSK.COLOR.Default, size, true);
			}
			break;
			case "laddr_src":
			case "laddr_dest":
				_AddElement(line, null, tokens[1], TSK.COLOR.Label, true);
			break;
			case "faddr_src":
			case "faddr_dest":
				_AddElement(line, null, tokens[1], TSK.COLOR.Function, true);
			break;
			case "param_text":
				// "param_text:" is 11 characters, so the substring keeps the whole text after it,
				// including any further colons.
				_AddElement(line, null, paramString.Substring(11), TSK.COLOR.Comment, true);
			break;
			case "param_var":
                // "?" means the variable is not set yet and is drawn as the undefined placeholder.
                if (tokens[1] == "?")
                {
                    _SetParam2(line, paramString, tokens);
                }
                else
                {
				    _AddElement(line, null, tokens[1], TSK.COLOR.Variable, true);
                }
			break;
			case "param_dest":
			case "param_src":
				_SetParam2(line, paramString, tokens);
			break;
			default:
				// Unknown kinds are logged and then handled by the typed parser.
				Debug.LogWarning(paramString + ":" + tokens[0]);
				_SetParam2(line, paramString, tokens);
			break;
		}
    }

	private void _SetParam2(int line, string paramString, string[] tokens)
	{
		// tokens[1] names the value type and later tokens carry its arguments. The number of
		// tokens required varies by case, up to five for the custom kinds.
		switch(tokens[1])
		{
			case "?":
			
			// Undefined values show the "undefine" icon with no text.
			_AddElement(line, "undefine", null, TSK.COLOR.Transparent, true);
			break;
			case "var":
			_AddElement(line, null, tokens[2], TSK.COLOR.Variable, true);
			break;
			case "cm":
			HwMap.ControlItem cm = HwProperty.FindCtItem(tokens[2]);
			_AddElement(line, cm.icon, UIString.ControlTable.CM(cm), TSK.COLOR.Item, true);
			break;
			case "motion":
			// motion and aux look up their icon by tokens[3] and pass tokens[2] to the formatter.
			HwMap.ControlItem motion = HwProperty.FindCtItem(tokens[3]);
			_AddElement(line, motion.icon, UIString.ControlTable.Motion(tokens[2], tokens[3], motion), TSK.COLOR.Item, true);
			break;
			case "aux":
			HwMap.ControlItem aux = HwProperty.FindCtItem(tokens[3]);
			_AddElement(line, aux.icon, UIString.ControlTable.Aux(tokens[2], aux), TSK.COLOR.Item, true);
			break;
			case "motor":
			case "motor2":
			case "motor3":
			case "motor4":
            case "ir_array":
            case "s1":
				// These kinds draw a dual element: the subgroup icon with the tokens[2] label,
				// then the control item's icon and localized name.
				HwMap.ControlItem dxlsmart = HwProperty.FindCtItem(tokens[3]);
				_AddElement(line, HwProperty.FindSubGroup(tokens[1]).icon, UIString.ControlTable.DxlID(tokens[2]), TSK.COLOR.Item,
							dxlsmart.icon, Localization.Instance.Get(dxlsmart.name), TSK.COLOR.Item, true);
			break;
			case "smart":
				HwMap.Group smart = HwProperty.FindGroup(tokens[1]);
				HwMap.ControlItem smartMode = HwProperty.FindCtItem(tokens[3]);
				_AddElement(line, smart.icon, UIString.ControlTable.SmartID(), TSK.COLOR.Item,
							smartMode.icon, Localization.Instance.Get(smartMode.name), TSK.COLOR.Item, true);
			break;
            case "player":
                HwMap.SubGroup player = HwProperty.FindSubGroupByItemidx(tokens[1], tokens[3]);
                HwMap.ControlItem player_m = HwProperty.FindCtItem(tokens[3]);
                _AddElement(line, player.icon, Localization.Instance.Get(player.name), TSK.COLOR.Item,
                    player_m.icon, Localization.Instance.Get(player_m.name), TSK.COLOR.Item, true);
                break;
            case "cm_custom":
				_AddElement(line, "cm", UIString.Custom.Controller(tokens[3],tokens[2]), TSK.COLOR.Item, true);
			break;
			case "custom":
			case "rcustom":
			case "pcustom":
				string custom_icon = HwProperty.FindSubGroup(tokens[1]).icon;
				_AddElement(line, custom_icon, UIString.Custom.External(tokens[3], tokens[4], tokens[2]), TSK.COLOR.Item, true);
			break;
			case "dec_num":
				// Numeric kinds parse tokens[2] with long.Parse or int.Parse, which throw on text
				// that is not a number.
				_AddElement(line, null, UIString.Value.Decimal(long.Parse(tokens[2])), TSK.COLOR.Const, true);
			break;
			case "position_num":
                _AddElement(line, null, UIString.Value.AnglePosition(long.Parse(tokens[2])), TSK.COLOR.Const, true);
			break;
			case "bin_num":
				_AddElement(line, null, UIString.Value.Binary(long.Parse(tokens[2])), TSK.COLOR.Const, true);
			break;
			case "dir_num":
				_AddElement(line, null, UIString.Value.Direction(long.Parse(tokens[2])), TSK.COLOR.Const, true);
			break;
			case "angle_num":
				_AddElement(line, null, UIString.Value.Angle(long.Parse(tokens[2])), TSK.COLOR.Const, true);
			break;
			case "length_num":
				_AddElement(line, null, UIString.Value.Length(long.Parse(tokens[2])), TSK.COLOR.Const, true);
			break;
			case "xposition_num":
				_AddElement(line, null, UIString.Value.PositionX(long.Parse(tokens[2])), TSK.COLOR.Const, true);
			break;
			case "yposition_num":
				_AddElement(line, null, UIString.Value.PositionY(long.Parse(tokens[2])), TSK.COLOR.Const, true);
			break;		
			case "timer_num":
				_AddElement(line, null, UIString.Time.Timer(int.Parse(tokens[2])), TSK.COLOR.Const, true);
			break;
			case "hrtimer_num":
                _AddElement(line, null, UIString.Time.HRTimer(int.Parse(tokens[2])), TSK.COLOR.Const, true);
			break;
			case "powersave_num":
                _AddElement(line, null, UIString.Time.PowerTimer(int.Parse(tokens[2])), TSK.COLOR.Const, true);
			break;
            case "buzzertime_num":
                _AddElement(line, null, UIString.Time.BuzzerTime(int.Parse(tokens[2])), TSK.COLOR.Const, true);
            break;
            case "smarttime_num":
                _AddElement(line, null, UIString.Time.SmartTimer(int.Parse(tokens[2])), TSK.COLOR.Const, true);
            break;
            case "curtime_num":
                _AddElement(line, null, UIString.Time.CurrentTime(int.Parse(tokens[2])), TSK.COLOR.Const, true);
            break;
            case "vibtime_num":
                _AddElement(line, null, UIString.Time.VibrationTimer(int.Parse(tokens[2])), TSK.COLOR.Const, true);
            break;
			case "camcho_num"://camstatcam Change Mode
			case "camfun_num"://camcho Camera Front Back
			case "vidcap_num"://camou Camera Capture
			case "phocap_num"://camcapstat Camera Capture State
			case "videopau_num":
			case "voice_num"://secmod voice state
            case "flash_num":
			case "vibstat_num":
			case "mailfun_num"://email function
			case "mailstat_num":
			case "smartconnection_num":
			case "scrrot_num":
			case "led_num":
			case "bool_num":
			case "port_num":
			case "color_num"://led color
			case "scale_num":
			case "melody_num":
			case "visible_num"://sprite visible
			case "touched_num"://sprite touched
			case "pressed_num"://sprite pressed
			case "flip_num"://sprite flip
			case "collision_num":
			case "foregroundlib_num":
			case "backgroundlib_num":
			case "colorlib_num":
			case "textlib_num":
			case "soundlib_num":
                // Status and item kinds pass tokens[1] along, so one formatter serves many lists.
                _AddElement(line, null, UIString.List.Status(tokens[1], int.Parse(tokens[2])), TSK.COLOR.Const, true);
			break;
			case "img_num":
			case "txt_num":
			case "audio_num":
			case "video_num":
			case "smsnum_num":
			case "msg_num":
			case "app_num":
			case "gesture_num":
                _AddElement(line, null, UIString.List.Items(tokens[1], int.Parse(tokens[2])), TSK.COLOR.Const, true);
			break;
			case "channel_num":
                _AddElement(line, null, UIString.List.Channel(tokens[1], int.Parse(tokens[2])), TSK.COLOR.Const, true);
			break;
			case "lincol_num":
                _AddElement(line, null, UIString.List.DetectedLineColor(tokens[1], int.Parse(tokens[2])), TSK.COLOR.Const, true);
			break;
			case "detcol_num":
                _AddElement(line, null, UIString.List.DetectedColor(tokens[1], int.Parse(tokens[2])), TSK.COLOR.Const, true);
			break;
			case "button_num":
                _AddElement(line, "cm_button", UIString.Flag.Button(int.Parse(tokens[2])), TSK.COLOR.Item, true);
			break;
			case "rc100_num":
			case "rc100z_num":
                _AddElement(line, "rc100", UIString.Flag.RC100(int.Parse(tokens[2])), TSK.COLOR.Item, true);
			break;
            case "irarray_num":
                _AddElement(line, "ir_array", UIString.Flag.IRArray(int.Parse(tokens[2])), TSK.COLOR.Item, true);
                break;
			case "playinst_num":
                _AddElement(line, null, UIString.Instrument.Default(long.Parse(tokens[2])), TSK.COLOR.Const, true);
			break;
			case "scrpos1_num":
			case "scrpos2_num":
			case "scrpos3_num":
			case "scrpos4_num":
				_AddElement(line, null, UIString.Screen.Default(tokens[1], long.Parse(tokens[2])), TSK.COLOR.Const, true);
			break;
            case "scrpos0_num":
                _AddElement(line, null, UIString.Screen.Custom(tokens[2]), TSK.COLOR.Const, true);
            break;
			default:
			
			// Unrecognized types show the raw parameter string in the transparent color.
			_AddElement(line, null, paramString, TSK.COLOR.Transparent, true);
			break;
		}
	}

    /// <summary>
    /// Switches between the full and alternate background, resizes, refreshes the horizontal
    /// scrollbar and re-clamps the offset for the new width.
    /// </summary>
    public void ChangeViewRange(bool fullOrHalf)
    {
        if(originalBackground == null)
        {
            originalBackground = background;
        }
        background = fullOrHalf ? originalBackground : background2;
        _resizableObject.Resize(false);
        RefreshScrollbar2();
        FocusByFloatIndex2(_FocusedFloatIndex2);

		// A vertical scrollbar is moved to the background's right edge. For example, a background
		// at x 0 that is 600 wide, with an x offset of 7, puts it at x 307. Its y is raised by
		// half the scrollbar background's height.
		if(scrollbar.direction == UIScrollBar.Direction.Vertical)
		{
			Transform root = CachedTransform;
			
			Transform bg = background.CachedTransform;

			Vector3 pos = new Vector3(verticalScrollbarOffset.x + bg.localPosition.x + bg.localScale.x * 0.5f, verticalScrollbarOffset.y + bg.localPosition.y + scrollbar.background.CachedTransform.localScale.y * 0.5f, root.localPosition.z);
			
			scrollbar.CachedTransform.localPosition = pos;
		}
    }

    public void CloseTutorial()
    {
        codeBlockTutorial.Hide();
        codeLineTutorial.Hide();
        selectLineTutorial.Hide();
    }

    private void _ClearBox()
    {
        // Returns every background sprite to its pool and empties the record list.
        while (_backgrounds.Count > 0)
        {
            BackgroundInfo last = _backgrounds[_backgrounds.Count - 1];
            BackgroundPooler.ReleaseObject(last.background);

            _backgrounds.Remove(last);
        }
        _backgrounds.Clear();
    }

    private bool _showBox = false;
    /// <summary>
    /// Takes effect on the next _UpdateBox, which runs during each full or partial redraw.
    /// </summary>
    public void SetShowBox(bool show)
    {
        _showBox = show;
    }

    private void _UpdateBox()
    {
        if(!_showBox)
        {
            return;
        }

        int backgroundIndex = 0;
        int level = -1;
        int prev_level = -1;

        for (int i = 0; i < TSKCommon.srcList.Count; ++i)
        {
            level = TSKCommon.srcList[i].Level;

            // The first line only sets prev_level, so a leading indent opens nothing.
            if (level > prev_level && prev_level > -1)
            {
                TSKCommand.COMMAND prev_command = i - 1 >= 0 ? TSKCommon.srcList[i - 1].command : TSKCommand.COMMAND.DUMMY;
                int depth = level - 1;

                // When the previous command owns a block (either TSKCommand.mustHaveBlock or
                // canHaveBlock returns true for it), the background starts at that header line;
                // otherwise it starts at the indented line itself.
                if (TSKCommand.mustHaveBlock(prev_command) || TSKCommand.canHaveBlock(prev_command))
                {
                    int idx = i - 1;

                    // Records are reused by position; a new pooled sprite is added only when more
                    // are needed than before.
                    if (_backgrounds.Count <= backgroundIndex)
                    {
                        _backgrounds.Add(new BackgroundInfo
                            {
                                background = BackgroundPooler.GetObject(backgroundRoot),
                            });
                    }
                    
                    _backgrounds[backgroundIndex].depth = depth;
                    _backgrounds[backgroundIndex].start = idx;
                    // X steps by element height per depth. Y starts half a row above the start
                    // row's position. The height covers all lines until a matching fall shortens
                    // it.
                    _backgrounds[backgroundIndex].background.CachedTransform.localPosition = new Vector3(UITaskElement.height * (depth - 1), items[idx].CachedTransform.localPosition.y + ItemHeight * 0.5f, 0.0f);
                    _backgrounds[backgroundIndex].background.CachedTransform.localScale = new Vector3(6000.0f, ItemHeight * TSKCommon.srcList.Count, 1.0f);

                    ++backgroundIndex;
                }
                else
                {
                    if (_backgrounds.Count <= backgroundIndex)
                    {
                        _backgrounds.Add(new BackgroundInfo
                            {
                                background = BackgroundPooler.GetObject(backgroundRoot),
                            });
                    }
                    
                    _backgrounds[backgroundIndex].depth = depth;
                    _backgrounds[backgroundIndex].start = i;
                    _backgrounds[backgroundIndex].background.CachedTransform.localPosition = new Vector3(UITaskElement.height * (depth - 1), items[i].CachedTransform.localPosition.y + ItemHeight * 0.5f, 0.0f);
                    _backgrounds[backgroundIndex].background.CachedTransform.localScale = new Vector3(6000.0f, ItemHeight * TSKCommon.srcList.Count, 1.0f);

                    ++backgroundIndex;
                }
            }
            else if (level < prev_level)
            {
                int depth = level;
                int backgroundEnd = i;

                // Searches the newest records first, so nested blocks close innermost first.
                for (int j = backgroundIndex - 1; j >= 0; j--)
                {
                    if (_backgrounds[j].depth == depth)
                    {
                        _backgrounds[j].end = backgroundEnd;
                        // The height is the row count from start to the line where the level fell.
                        _backgrounds[j].background.CachedTransform.localScale = new Vector3(6000.0f, ItemHeight * (backgroundEnd - _backgrounds[j].start), 1.0f);
                        break;
                    }
                }
            }

            prev_level = level;
        }

        // Records beyond the count used in this pass are returned to the pool.
        while(_backgrounds.Count > backgroundIndex)
        {
            BackgroundInfo last = _backgrounds[_backgrounds.Count - 1];
            BackgroundPooler.ReleaseObject(last.background);

            _backgrounds.Remove(last);
        }
    }
    #region ---------- Undo / Redo / Cut / Copy / Paste ----------

    public bool CanUndo()
    {
        return _undoRedoBuffer.CanUndo;
    }

    public bool CanRedo()
    {
        return _undoRedoBuffer.CanRedo;
    }

    /// <summary>
    /// Snapshots every line as its serialized string, together with the focused line and remembered
    /// column. Replaying a snapshot rebuilds from these strings.
    /// </summary>
    protected override object _CollectUndoData()
    {
		var srcList = new List<string>();
		for(int i = 0; i < TSKCommon.srcList.Count; ++i)
		{
			srcList.Add(TSKCommon.srcList[i].toString());
		}

		int line = UITaskLine.Focused == null ? -1 : UITaskLine.Focused.ItemIndex;

        return new SourceContext
		{
			column = CachedColumnIndex,
			line = line,
			srcList = srcList,
        };
    }

    /// <summary>
    /// Rebuilds Elements from the snapshot (passing i + 1 with each string) and runs makeSrcTree on
    /// them. It then compares them with the current lines by index. Changed lines and new tail
    /// lines are redrawn, and surplus tail rows are deleted. For example, going from 10 current
    /// lines to 8 deletes rows 8 and 9. The first changed line is picked.
    /// </summary>
    protected override void _UndoProcess(object data)
    {
		var context = data as SourceContext;

		var list = new List<Element>();
		for(int i = 0; i < context.srcList.Count; ++i)
		{
			list.Add(new Element(i + 1, context.srcList[i]));
		}
		TSKCommon.makeSrcTree(list);

		var indexes = new List<int>();
		for(int i = 0, length = Mathf.Min(list.Count, TSKCommon.srcList.Count); i < length; ++i)
		{
			if(list[i].Equals(TSKCommon.srcList[i]) == false)
			{
				indexes.Add(i);
			}
		}
		
		if(list.Count > TSKCommon.srcList.Count)
		{
			for(int i = TSKCommon.srcList.Count; i < list.Count; ++i)
			{
				indexes.Add(i);
			}
		}
		else if(TSKCommon.srcList.Count > list.Count)
		{
			var delList = new List<int>();
            for (int i = 0, length = TSKCommon.srcList.Count - list.Count; i < length; i++)
			{
                var item_index = list.Count + i;
				delList.Add(item_index);
			}
			// Deletes only the surplus UI rows. The source list is replaced whole below.
			Delete(delList);
		}
		TSKCommon.srcList = list;
		
		PartialRedrawUI(true, indexes);
		CachedColumnIndex = context.column;
		
		if(indexes.Count > 0)
		{
			Pick(indexes[0], SelectedState.Selected1);
			AutoScroll();
		}
    }

    /// <summary>
    /// Same diff and redraw as undo, but built with the single-string constructor, and it re-picks
    /// the snapshot's focused line when that line is still in range.
    /// </summary>
    protected override void _RedoProcess(object data)
    {
		var context = data as SourceContext;
		
		var list = new List<Element>();
		for(int i = 0; i < context.srcList.Count; ++i)
		{
			list.Add(new Element(context.srcList[i]));
		}
		TSKCommon.makeSrcTree(list);

		var indexes = new List<int>();
		for(int i = 0, length = Mathf.Min(list.Count, TSKCommon.srcList.Count); i < length; ++i)
		{
			if(list[i].Equals(TSKCommon.srcList[i]) == false)
			{
				indexes.Add(i);
			}
		}
		
		if(list.Count > TSKCommon.srcList.Count)
		{
			for(int i = TSKCommon.srcList.Count; i < list.Count; ++i)
			{
				indexes.Add(i);
			}
		}
		else if(TSKCommon.srcList.Count > list.Count)
		{
			var delList = new List<int>();
            for (int i = 0, length = TSKCommon.srcList.Count - list.Count; i < length; i++)
			{
                var item_index = list.Count + i;
				delList.Add(item_index);
			}
			Delete(delList);
		}
		TSKCommon.srcList = list;
		
		PartialRedrawUI(true, indexes);
		CachedColumnIndex = context.column;

		if(context.line > -1 && context.line < TSKCommon.srcList.Count)
		{
			Pick(items[context.line] as UITaskLine, SelectedState.Selected1);
			AutoScroll();
		}
    }

    /// <summary>
    /// Writes copiedFormat on the first line, then one "Line(@)&lt;serialized line&gt;" per picked
    /// line in ascending order, each ending with a newline.
    /// </summary>
    protected override void _CopyProcess()
    {
        StringBuilder copiedText = new StringBuilder();

        copiedText.AppendFormat("{0}\n", copiedFormat);

        List<int> sortedPickedIndexes = SortedPickedIndexes;
        for (int i = 0; i < sortedPickedIndexes.Count; ++i)
        {
			Element element = TSKCommon.srcList[sortedPickedIndexes[i]];

			copiedText.AppendFormat("{0}(@){1}\n", "Line", element.toString());
        }

        ClipboardHelper.SetText(copiedText.ToString());
    }

    /// <summary>
    /// DeleteLine redraws, pushes the undo snapshot and re-picks.
    /// </summary>
    protected override void _CutProcess()
    {
        base._CutProcess();
		DeleteLine();
    }

	/// <summary>
	/// Reads the clipboard line by line. Non-empty lines gather into a block that is parsed only
	/// when an empty line follows; the trailing newline written by _CopyProcess produces that empty
	/// line. A "Line" entry becomes an Element and "Block" is only logged. Any other entry throws,
	/// so the whole paste is dropped and the message is logged.
	/// </summary>
	protected override void _PasteProcess()
	{
		var text = ClipboardHelper.GetContent();
		var lines = text.Split('\n');
		var blockLines = new List<string>();
		var copiedList = new List<Element>();

		try
		{
			for(int i = 0; i < lines.Length; i++)
			{
				var line = lines[i];
				if (string.IsNullOrEmpty(line))
				{
					if (blockLines.Count > 0)
					{
						string[] divider = new string[] { "(@)" };

						for(int j = 0; j < blockLines.Count; ++j)
						{
							string[] content_split = blockLines[j].Split(divider, StringSplitOptions.None);
							
							if (content_split[0] == "Line")
							{
								Element element = new Element();
								element.fromString(content_split[1]);
								copiedList.Add(element);
							}
							else if (content_split[0] == "Block")
							{
								Debug.Log("block copy");
							}
                            else
                            {
                                throw new FormatException("Copied data type is not Line & Block!");
                            }
						}

						blockLines.Clear();
					}
				}
				else
				{
					blockLines.Add(line);
				}
			}

		}
		catch(Exception e)
		{
			copiedList.Clear();

            // Shows the inner exception's message when there is one, otherwise the exception's own
            // message.
            if (e.InnerException == null)
            {
                GUIMainBase.Log(GUIMainBase.LogType.Error, e.Message, true);
            }
            else
            {
				GUIMainBase.Log(GUIMainBase.LogType.Error, e.InnerException.Message, true);
            }
        }

		if(copiedList.Count > 0)
		{
			List<int> indices = SortedPickedIndexes;
			if(indices.Count == 0)
			{
				indices = new List<int>();
				indices.Add(ItemCount > 0 ? ItemCount - 1 : 0);
			}
			
			// Removes the picked lines from the back so earlier indices stay valid.
			for(int i = indices.Count - 1; i >= 0; --i)
			{
				TSKCommon.srcList.RemoveAt(indices[i]);
			}
			
			Delete(indices);
			
			var insertedIndices = new List<int>();
			for(int i = 0, length = copiedList.Count; i < length; ++i)
			{
				int index = indices[0] + i;
				TSKCommon.srcList.Insert(index, copiedList[i]);
				InsertEmptyItem(index);
				insertedIndices.Add(index);
			}
			
			PartialRedrawUI(true, insertedIndices);
			
			PushUndoBuffer();
			
			for(int i = 0, length = copiedList.Count; i < length; ++i)
			{
				ForcePick(indices[0] + i, SelectedState.Selected1);
			}
			
			AutoScroll();
		}
    }
    #endregion
    #region ------------- Mover Utils -------------

    /// <summary>
    /// Measures the pointer's y against the background's center. Inside a band of half the height
    /// minus two rows nothing happens. Past it, the list scrolls by the overshoot times 0.0002. For
    /// example, with half height 300 and ItemHeight 40 the band edge is 220, and y = 260 scrolls by
    /// 0.008, while values below -220 scroll by negative amounts.
    /// </summary>
    public void TouchAutoScroll()
    {
        var y = ScreenResolution.LastScreenPosition.y - ScreenPosY - background.CachedTransform.localPosition.y;
        var boundary = background.CachedTransform.localScale.y * 0.5f - ItemHeight * 2;
        var bottomBoundary = -boundary;
        if(y > boundary)
        {
            var scrollVal = (y - boundary) * 0.0002f;
            Scroll(scrollVal);
        }
        else if (y < bottomBoundary)
        {
            var scrollVal = (y - bottomBoundary) * 0.0002f;
            Scroll(scrollVal);
        }
    }
    #endregion
}
