/*
 * Lists the task's function names and links each name to its uses in the source. Picking a name
 * fills the attached result window through onFindItems, which scans FUNCTION and CALL lines. A
 * double-click, the insert button or a drag-and-drop hands the name to the workspace for
 * insertion. The replace button runs the same search, then gives its result list and the result
 * window's Replace to the replace dialog. The name list is rebuilt whenever the task source
 * changes.
 */
using System;
using UnityEngine;

public class FunctionOutLineWindow : OutLineWindowBase
{
    public UICommonButton insertButton;
    public UICommonButton findReferenceButton;
    public ResultWindow resultWindow;
    public UICommonButton replaceButton;
    public ReplaceItemWindow replaceWindow;

    public override void OnRegisterEvent()
    {
        base.OnRegisterEvent();

        resultWindow.OnRegisterEvent();

        // Rebuilds the name list on each source change so the list follows edits to the source.
        TaskEditor.Source.onChangeTaskSource += LoadItemList;

        var workSpace = GUIMain.programWindow.workspaceWindow;

        onDragItem = (item) =>
        {
            workSpace.CloneFunctionBlock(item);
        };

        onDragging = (mouse) =>
        {
            workSpace.FollowLineFocus();
        };

        onDropItem = (item) =>
        {
            workSpace.InsertFunctionOnDrop(item);
        };

        // On mobile, references sit in a separate window opened by this button. Elsewhere, the
        // pick handler below already fills the results.
        if (PlatformPluginsManager.IsMobile)
        {
            findReferenceButton.onClick = () =>
            {
                if (!this.outlineList.IsPicked) return;

                resultWindow.Open();
            };
        }

        replaceButton.onClick = () =>
        {
            if (!this.outlineList.IsPicked) return;

            // Find must run first: it fills resultItems, which the replace window receives and
            // edits through resultWindow.Replace.
            var function = this.outlineList.PickedLast.GetData<string>((int)Index.Function.Name);
            resultWindow.Find(function);
            replaceWindow.onReplaceItem = resultWindow.Replace;
            replaceWindow.Open(function, resultWindow.resultItems);
        };

        if (insertButton != null)
        {
            insertButton.onClick = () =>
            {
                if (!this.outlineList.IsPicked) return;

                var function = this.outlineList.PickedLast.GetData<string>((int)Index.Function.Name);
                GUIMain.programWindow.workspaceWindow.InsertFunctionOnDoubleClick(function);
            };
        }

        this.outlineList.onPick += (item) =>
        {
            if (!this.outlineList.IsPicked) return;

            this.OpenTutorial(this.outlineList.PickedLast.CachedTransform);

            var function = this.outlineList.PickedLast.GetData<string>((int)Index.Function.Name);
            resultWindow.Find(function);
        };

        this.outlineList.onDoublePick += item =>
        {
            if (!this.outlineList.IsPicked) return;

            var function = item.GetData<string>((int)Index.Function.Name);
            GUIMain.programWindow.workspaceWindow.InsertFunctionOnDoubleClick(function);
        };

        resultWindow.onFindItems = (value) =>
        {
            // Cleared first, so a null or empty name leaves no stale results.
            resultWindow.resultItems.Clear();

            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            for (int i = 0; i < TSKCommon.srcList.Count; i++)
            {
                var item = TSKCommon.srcList[i];

                if (item.command == TSKCommand.COMMAND.COMMENT) continue;

                if (item.command != TSKCommand.COMMAND.FUNCTION && item.command != TSKCommand.COMMAND.CALL) continue;

                for (int j = 0; j < item.paramList.Count; j++)
                {
                    var param = item.paramList[j];

                    if (string.IsNullOrEmpty(param)) continue;

                    // Only the second colon-separated part is compared; for example, "x:Move"
                    // matches the value "Move". Parameters without a colon are skipped.
                    var p = param.Split(new char[] { ':' });

                    if (p.Length < 2) continue;

                    if (p[1] == value)
                    {
                        // Records source line i and parameter j so the row can later focus that
                        // exact parameter.
                        var resultItem = new ResultElement(i, j, 1);

                        if (item.command == TSKCommand.COMMAND.FUNCTION)
                        {
                            //要是有Function, 請把它放在結果上面
                            resultWindow.resultItems.Insert(0, resultItem);
                        }
                        else
                        {
                            resultWindow.resultItems.Add(resultItem);
                        }
                    }
                }
            }

        };
    }

    public override void OnLoadData()
    {
        base.OnLoadData();
        resultWindow.OnLoadData();

        // Identifies this window's tab in the outline tab group.
        tabIndex = (int)Index.OutlineTab.Function;

        _CheckEnable();
    }

    public override void Open()
    {
        base.Open();

        if (Application.isPlaying)
        {
            LoadItemList();
        }

        this.outlineList.KeyFocus();
    }

    protected override void LoadItemList()
    {
        var functions = TSKCommon.getFunctionList();

        outlineList.Clear();

        for (int i = 0; i < functions.Length; i++)
        {
            var item = new DataListItem((int)Index.Function.Count);
            item.attributes[(int)Index.Function.Name] = functions[i];

            outlineList.AddItem();
            outlineList.Bind(i, item);
        }

        // Picks the first item without taking keyboard focus.
        outlineList.UpdateItems(0, UIItemsRootControl.AutoFocus.PickAndNotFocused);

        _CheckEnable();
    }
}
