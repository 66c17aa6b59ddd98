/*
 * Base for clickable task-line elements. Scroll, drag, hover, press, click and double-click events
 * are forwarded to the parent line through SendMessage, and a release that did not follow a drag
 * moves the source focus onto this element. RegisterLine has to be called before any input
 * arrives, because every handler and BlockIndex dereference ParentLine. FocusShape turns the color
 * controller off and paints the background green. RecoveryShape turns the controller back on and
 * reapplies its color key. Subclasses provide layout through SetValue and decide text and icon
 * visibility.
 */
using UnityEngine;

public abstract class UITaskElement : UICommonButton
{
    public const float fontMargin = 6f;
    public const float clickMargin = 8f;
    public const float iconSize = 20f;
    public const float height = 28f;
	
	public static readonly Color hilightTextColor = Color.white;

    public static readonly Color focusedBoxColor = Color.green;

    public int columnIndex = -1;

    /// <summary>
    /// Set by a drag and cleared on release, so a press that ends a drag does not move focus.
    /// </summary>
    private bool isDragged;

    public UITaskLine ParentLine { get; protected set; }
    /// <summary>
    /// Counts the non-null items before this one in the parent line, so null slots take no
    /// position. For example, [A, null, this] gives 1. If this element is not in the list, the
    /// result is the number of all non-null items.
    /// </summary>
    public int BlockIndex
    {
        get 
        {
            int blockIndex = 0;
            for(int i=0; i<ParentLine.items.Count; i++)
            {
                if(ParentLine.items[i] == this)
                {
                    break;
                }
                else if(ParentLine.items[i] != null)
                {
                    blockIndex++;
                }
            }
            return blockIndex;
        }
    }

    protected override void OnAwake()
	{}

    public virtual void SetBackgroundActive(bool active)
    {
        background.CachedGameObject.SetActive(active);
        background.enabled = active;
    }

    public void SetReposition(float xPos)
    {
        // The element is centred on its position, so x is the left edge plus half the background
        // width. For example, xPos 10 with width 28 gives 24. A z of -1 places it in front.
        CachedTransform.localPosition = new Vector3(xPos + background.CachedTransform.localScale.x * 0.5f, 0f, -1f);
    }

    public void RegisterLine(UITaskLine taskLine)
    {
        ParentLine = taskLine;
    }

    protected override void OnScroll(float mount)
    {
        base.OnScroll(mount);
        ParentLine.SendMessage("OnScroll", mount, SendMessageOptions.DontRequireReceiver);
    }

	protected override void OnDrag(Vector2 dragMount)
	{
		base.OnDrag(dragMount);
        
        isDragged = true;

		ParentLine.SendMessage("OnDrag", dragMount, SendMessageOptions.DontRequireReceiver);
    }

    protected override void OnHover(bool isHover)
    {
        base.OnHover(isHover);
        ParentLine.SendMessage("OnHover", isHover, SendMessageOptions.DontRequireReceiver);
	}

    protected override void OnPress(bool pressed)
    {
        base.OnPress (pressed);
        ParentLine.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);

        // Focus moves only on a release with no drag, and only when the dual picker is on or the
        // left mouse button is in use.
        if (ParentLine.itemsRootControl.useDualPicker == true || GUIMainBase.IsMouseLeft)
        {
            if (pressed == false && isDragged == false)
            {
                UITaskSource.MoveFocus(this, true);
            }
        }

        // The reset comes after the focus check so that the check still sees the drag flag.
        if(pressed == false)
        {
            isDragged = false;
        }
	}

    protected override void OnClick()
    {
        base.OnClick();
        ParentLine.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }

    protected override void OnDoubleClick()
    {
        base.OnDoubleClick();
        ParentLine.SendMessage("OnDoubleClick", SendMessageOptions.DontRequireReceiver);
    }

	public override void UpdateShape()
	{
        // While this block is focused the normal update is skipped, which keeps the colors set by
        // FocusShape.
        if(UITaskSource.FocusedBlock != this)
        {
            base.UpdateShape();
        }
	}

	//NOTE: 커서가 있는 줄에 대해서만 그려지게 하며, FocusdeShape를 함께 그리고자 할 때 사용한다
    public virtual void OnPickParentLine()
    {
		// Only on mobile does the background follow the parent line's pick state. On other
		// platforms this does nothing.
		if(PlatformPluginsManager.IsMobile == true)
		{
			background.CachedGameObject.SetActive(true);
			background.enabled = true;
		}
    }

	//NOTE: 커서가 없는 줄에 대해서만 지운다
    public virtual void OnDepickParentLine()
    {
		if(PlatformPluginsManager.IsMobile == true)
		{
	        background.CachedGameObject.SetActive(false);
	        background.enabled = false;
		}
    }

    public void RecoveryShape()
    {
        // Re-enables the controller that FocusShape disabled before the shape is recomputed.
        colorController.enabled = true;
		UpdateShape();

		//NOTE: 마지막 Focused 상태의 ColorKey를 유지한다
		string cachedColorKey = colorController.GetColorKey();
		colorController.ResetColorKey();
		colorController.SetColorKey(cachedColorKey);
		// Marks the background transform as changed after its color handling has been redone.
		background.CachedTransform.hasChanged = true;
    }

    public void FocusShape()
    {
        //NOTE: 배경 갱신을 방지한다
		colorController.enabled = false;
        // The controller is disabled just before this, so this green stays until RecoveryShape.
        background.color = focusedBoxColor;
		background.CachedTransform.hasChanged = true;
    }

    public abstract void SetTextActive(bool active);
    public abstract void SetIconActive(bool active);
    public abstract void SetValue(float xPos, TaskElement element);
}
