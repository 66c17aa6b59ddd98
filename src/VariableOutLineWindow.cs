/*
 * Outline tab listing the program's variables. LoadItemList rebuilds the list from
 * TSKCommon.getVarList on open and whenever the task source changes. Picking a variable calls
 * resultWindow.Find. The onFindItems handler set here scans every non-comment element of
 * TSKCommon.srcList and records each parameter that mentions the value as a ResultElement: element
 * index, parameter index and matching token part. The replace window reuses those results.
 * Double-click and the insert button place the variable in the workspace, and dragging clones a
 * variable block.
 */
using UnityEngine;

public class VariableOutLineWindow : OutLineWindowBase
{
    public UICommonButton insertButton, findReferenceButton, replaceButton;
    public ResultWindow resultWindow;
    public ReplaceItemWindow replaceWindow;

    public override void OnRegisterEvent()
    {
        base.OnRegisterEvent();
        // The result window's registration and loading are driven from this window.
        resultWindow.OnRegisterEvent();

        TaskEditor.Source.onChangeTaskSource += LoadItemList;
        // Workspace drag
        WorkspaceWindow workSpace = GUIMain.programWindow.workspaceWindow;
        onDragItem = workSpace.CloneVariableBlock;
        onDragging = mouse => {
            workSpace.FollowBlockFocus();
        };
        // Both handlers run on each drag update, so block focus and line focus are both followed.
        onDragging += mouse => {
            workSpace.FollowLineFocus();
        };
        onDropItem = workSpace.SubstituteVariableOnDrop;

        // Gui Event Binding
        if (PlatformPluginsManager.IsMobile)
            findReferenceButton.onClick = () => {
                if (!outlineList.IsPicked)
                    return;
                resultWindow.Open();
            };
        
        replaceButton.onClick = () => {
            if (!outlineList.IsPicked)
                return;
            string variableName = outlineList.PickedLast.GetData<string>((int)Index.Variable.Name);
            // Find runs first so that resultItems matches the variable being replaced.
            resultWindow.Find(variableName);
            replaceWindow.onReplaceItem = resultWindow.Replace;
            replaceWindow.Open(variableName, resultWindow.resultItems);
        };
        
        // insertButton is optional.
        if (insertButton != null)
            insertButton.onClick = () => {
                if (!outlineList.IsPicked)
                    return;
                string variableName = outlineList.PickedLast.GetData<string>((int)Index.Variable.Name);
                workSpace.InsertVariableOnDoubleClick(variableName);
            };

        outlineList.onPick += (item) => {
            if (!outlineList.IsPicked) return;
            OpenTutorial(outlineList.PickedLast.CachedTransform);
            var currentVariableName = outlineList.PickedLast.GetData<string>((int)Index.Variable.Name);
            resultWindow.Find(currentVariableName);
        };

        outlineList.onDoublePick += (item) => {
            if (!outlineList.IsPicked) return;
            string variableName = item.GetData<string>((int)Index.Variable.Name);
            workSpace.InsertVariableOnDoubleClick(variableName);
        };
        
        resultWindow.onFindItems = (value) => {
            // Results are cleared first, so an empty value leaves an empty list.
            resultWindow.resultItems.Clear();
            if (string.IsNullOrEmpty(value))
                return;
            for (int i = 0; i < TSKCommon.srcList.Count; i++) {
                Element currElement = TSKCommon.srcList[i];
                if (currElement.command == TSKCommand.COMMAND.COMMENT)
                    continue;
                for (int x = 0; x < currElement.paramList.Count; x++) {
                    string param = currElement.paramList[x];
                    if (string.IsNullOrEmpty(param))
                        continue;
                    // Parameters are colon-separated tokens; ones with fewer than two parts are
                    // skipped.
                    string[] p = param.Split(':');
                    if(p.Length < 2)
                        continue;

                    int paramPart = -1;

                    // Matches "param_var:name" as part 1, "?:var:name" as part 2, custom, rcustom
                    // and pcustom on part 3 and then part 4, cm_custom on part 3, and scrpos0_num
                    // on any comma entry of part 2.
                    if (p[0] == "param_var"
                        && p[1] == value)
                        paramPart = 1;

                    else if (p[1] == "var"
                             && p[2] == value)
                        paramPart = 2;

                    else if (p[1] == "custom" || p[1] == "rcustom" || p[1] == "pcustom") {
                        if (p[3] == value) paramPart = 3;
                        else if (p[4] == value) paramPart = 4;
                    }

                    else if (p[1] == "cm_custom"
                             && p[3] == value)
                        paramPart = 3;

                    else if (p[1] == "scrpos0_num"
                             && !string.IsNullOrEmpty(p[2])) {
                        var scrpos0Split = Tool.SplitComma(p[2]);
                        for (int j = 0; j < scrpos0Split.Length; j++) {
                            if (scrpos0Split[j] == value)
                                paramPart = 2;
                        }
                    }

                    // At most one result per parameter, even when several comma entries match.
                    if(paramPart != -1)
                        resultWindow.resultItems.Add(new ResultElement(i, x, paramPart));
                }
            }
        };
    }

    public override void OnLoadData()
    {
        base.OnLoadData();
        resultWindow.OnLoadData();
        tabIndex = (int)Index.OutlineTab.Variable;
        _CheckEnable();
    }

    public override void Open()
    {
        base.Open();
        // The list is filled only while the application is playing.
        if (Application.isPlaying)
            LoadItemList();
        outlineList.KeyFocus();
    }

    protected override void LoadItemList()
    {
        var variableList = TSKCommon.getVarList();
        outlineList.Clear();
        for (int j = 0; j < variableList.Length; j++) {
            // Each row holds only the variable name, sized by Index.Variable.Count.
            var item = new DataListItem((int)Index.Variable.Count);
            item.attributes[(int)Index.Variable.Name] = variableList[j];
            outlineList.AddItem();
            outlineList.Bind(j, item);
        }
        outlineList.UpdateItems(0, UIItemsRootControl.AutoFocus.PickAndNotFocused);
        _CheckEnable();
    }
}
