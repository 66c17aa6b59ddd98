/*
 * Base for outline sub-windows that show a list and raise drag and drop callbacks. Opening a
 * window makes it the static current one, and closing clears that only while it is still current.
 * Subclasses fill the list and call _CheckEnable to keep their tab in step.
 */
using UnityEngine;

public abstract class OutLineWindowBase : SubWindowBase
{
    public static OutLineWindowBase current;

    public UIList3 outlineList;

    public GameObject areaToDrag;

    protected int tabIndex;

    #region Events

    public System.Action<UIItemBase> onDragItem;
    public System.Action<Vector3> onDragging;
    public System.Action<UIItemBase> onDropItem;

    #endregion

    public override void OnLoadData()
    {

    }

    public override void OnRegisterEvent()
    {

    }

    protected virtual void LoadItemList()
    {

    }

    public override void Open()
    {
        current = this;
        base.Open();
    }

    public override void Close()
    {
        base.Close();

        // This check stops an older window that closes later from clearing a newer current one.
        if (current == this)
        {
            current = null;
        }
    }

    protected void _CheckEnable()
    {
        // The tab at tabIndex in the program window's outline group is enabled only while the list
        // has items.
        var isEnable = outlineList.ItemCount > 0;
        GUIMain.programWindow.outlineTabGroup.tabList[tabIndex].IsEnabled = isEnable;
    }

    public override bool TutorialCondition()
    {
        return outlineList.IsPicked;
    }
}
