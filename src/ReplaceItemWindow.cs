/*
 * Dialog that shows a shared list of references and asks for a new name. Open takes the list and
 * the old name. OK checks the new name with TSKCommon.CheckNameString, passes the old and new
 * names to onReplaceItem, then closes.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class ReplaceItemWindow : ResultWindow
{
    public UIInput replaceInput;

    public Action<string, string> onReplaceItem;

    private string _oldText = string.Empty;

    public override void OnLoadData()
    {
        base.OnLoadData();
        _resultText = "Find Reference Results";
    }

    public override void OnRegisterEvent()
    {
        // Base registration is not called, so only a double pick jumps to a reference.
        this.resultList.onDoublePick = (item) =>
        {
            OnSelectResultItem();
        };

        replaceInput.onSubmit += (text) =>
        {
            // Submitting acts only when the Return key is down.
            if(GUIMainBase.IsDownReturnKey)
            {
                this.OK();
            }
        };
    }

    public void Open(string key, List<ResultElement> replaceList)
    {
        Open();

        // Keeps the caller's list rather than a copy, so onReplaceItem edits the same elements.
        resultItems = replaceList;
        LoadResultList();

        replaceInput.KeyFocus();
        replaceInput.defaultText = key;
        replaceInput.text = key;
        replaceInput.selected = true;

        _oldText = key;
    }

    protected override void OK()
    {
        if(TSKCommon.CheckNameString(replaceInput.text))
        {
            if(onReplaceItem != null) onReplaceItem(_oldText, replaceInput.text);

            base.OK();
        }
        else
        {
            GUIMainBase.Log(GUIMainBase.LogType.Error, Localization.Instance.Get("msg_IncorrectName"), false);
        }
    }
}
