/*
 * List item that can be dragged out of an outline window onto that window's drag area. A drag
 * begins in OnDrag while the left button is held. It creates an empty clone object under the
 * current outline window and calls that window's onDragItem. Each later drag step moves the clone
 * and updates the cursor. Releasing the button ends the drag, calling onDropItem only if the
 * pointer was last inside the area. The static fields allow one drag at a time across all items.
 */
using UnityEngine;

public class UIDragListItem : UIListItem3
{
    public static UIDragListItem draggingTargetItem;
    public static GameObject draggingObject;
    protected bool _isDragging;

    private GameObject _backgroundObject;
    private Vector3 _mousePosition;
    private bool _inBoundary;

    protected override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // The drag ends on release even when no further drag event arrives.
        if (_isDragging && Input.GetMouseButtonUp(0))
        {
            OnEndDrag();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // An item disabled mid-drag resets its button state and ends the drag without dropping.
        if (draggingTargetItem == this)
        {
            if (draggingTargetItem.EventState != ButtonState.Idle)
            {
                draggingTargetItem.EventState = ButtonState.Idle;
            }
            OnEndDrag(false);
        }
    }

    protected override void OnScroll(float delta)
    {
        // Scrolling is ignored while a mouse button is held, so the list doesn't move under a
        // drag.
        if (GUIMainBase.IsPressMouseLeft || GUIMainBase.IsPressMouseRight) return;

        base.OnScroll(delta);
    }

    protected override void OnDrag(Vector2 delta)
    {
        UITooltip.Hide();
        _isDragged = true;

        if (!Input.GetMouseButton(0))
        {
            return;
        }

        if (!IsEnabled) return;

        if (!_isDragging)
        {
            OnBeginDrag();
        }
        
        SetDraggedPosition();
    }

    protected void OnBeginDrag()
    {
        // Any earlier drag still running is ended without a drop.
        if (draggingTargetItem != null)
        {
            draggingTargetItem.OnEndDrag(false);
        }

        _backgroundObject = OutLineWindowBase.current.areaToDrag;
        itemsRootControl.PickProcess(this);

        _isDragging = true;
        _inBoundary = true;     //the cursor is the default one, as over the drop area

        draggingObject = new GameObject("Block Clone");
        draggingObject.AddComponent<UIPanel>();
        draggingObject.transform.localScale = this.CachedTransform.lossyScale;
        draggingObject.transform.parent = OutLineWindowBase.current.CachedTransform;
        draggingObject.layer = LayerMask.NameToLayer("2D GUI");
        draggingTargetItem = this;

        if (OutLineWindowBase.current.onDragItem != null)
            OutLineWindowBase.current.onDragItem(this);
    }

    protected void SetDraggedPosition()
    {
        _mousePosition = UICamera.currentCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, CachedTransform.position.z));

        if (OutLineWindowBase.current.onDragging != null)
            OutLineWindowBase.current.onDragging(_mousePosition);

        if (draggingObject != null)
        {
            bool inBoundary = CheckBoundary();

            // The clone follows the pointer only inside the area; outside, it stays where it last
            // was.
            if (inBoundary)
            {
                draggingObject.transform.position = _mousePosition;
            }

            // The cursor is set only when the inside/outside state changes.
            if (inBoundary != _inBoundary)
            {
                _inBoundary = inBoundary;
                TaskCursor.SetMouseCursor(!_inBoundary ? TaskCursor.CursorType.NoDrop : TaskCursor.CursorType.Default);
            }
        }
    }

    protected bool CheckBoundary()
    {
        // Treats the area as a rectangle centered on its position, with lossyScale as width and
        // height. For example, center (0,0) and scale (4,2) accepts (1.5, 0.8) but rejects (2.5,
        // 0).
        if (_backgroundObject == null) return false;

        var areaPosition = _backgroundObject.transform.position;
        var areaScale = _backgroundObject.transform.lossyScale;

        float distance = 0;

        distance = Mathf.Abs(areaPosition.x - _mousePosition.x);
        if (distance > areaScale.x * 0.5f)
        {
            return false;
        }
        distance = Mathf.Abs(areaPosition.y - _mousePosition.y);
        if (distance > areaScale.y * 0.5f)
        {
            return false;
        }

        return true;
    }

    protected bool CheckValid()
    {
        return _inBoundary;
    }

    protected void OnEndDrag(bool valid = true)
    {
        _isDragged = false;
        _isDragging = false;

        TaskCursor.SetMouseCursor(TaskCursor.CursorType.Default);

        // A drop needs both a normal end and a last position inside the area. OnDisable and
        // OnBeginDrag pass false to cancel.
        if (valid && CheckValid())
        {
            var w = OutLineWindowBase.current;
            if(w.onDropItem != null)
            {
                w.onDropItem(this);
                w.TutorialHide = true;
            }
        }
        draggingTargetItem = null;
        if (draggingObject != null)
            Destroy(draggingObject);
    }
}
