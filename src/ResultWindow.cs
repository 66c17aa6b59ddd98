/*
 * Shows a list of references into the task source and moves the editor to the one picked. Find
 * calls onFindItems, which the owner sets to fill resultItems. LoadResultList turns those items
 * into rows holding a one-based line number, the source text and the element. The previous and
 * next buttons cycle through the rows with wrap-around. Replace edits each found element, redraws
 * the touched lines, records an undo step, and re-selects the new name in the parent outline.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResultWindow : SubWindowBase
{
    public OutLineWindowBase parentWindow;
    public UILabel resultLabel;
    public UIList3 resultList;
    public UICommonButton prevResultItem;
    public UICommonButton nextResultItem;

    /// <summary>
    /// The most recently opened result window. Close clears it only if it still points here.
    /// </summary>
    public static ResultWindow current;


    public Action<string> onFindItems;

    protected string _resultText = string.Empty;

    public List<ResultElement> resultItems = new List<ResultElement>();

    public override void OnRegisterEvent()
    {
        resultList.onPick = (item) =>
            {
                OnSelectResultItem();
            };

        prevResultItem.onClick = OnClickPrevResultItem;

        nextResultItem.onClick = OnClickNextResultItem;

        _CheckNavigationButton();
    }

    public override void OnLoadData()
    {
        _resultText = "Reference Results";
        _ClearResults();
    }

    public override void Open()
    {
        current = this;
        base.Open();
    }

    public override void Close()
    {
        base.Close();

        if (ResultWindow.current == this)
        {
            ResultWindow.current = null;
        }

        if (PlatformPluginsManager.IsComputer)
        {
            // On computers, closing also empties the list.
            _ClearResults();
        }
    }

    public void LoadResultList()
    {
        this.resultList.Clear();
        for (int i = 0; i < resultItems.Count; i++)
        {
            var item = new DataListItem((int)Index.Result.Count);
            // Stored one-based for display; OnSelectResultItem subtracts one again.
            item.attributes[(int)Index.Result.LineNumber] = resultItems[i].lineIndex + 1;
            item.attributes[(int)Index.Result.Source] = TaskEditor.Source.items[resultItems[i].lineIndex].ToString();
            item.attributes[(int)Index.Result.ResultElement] = resultItems[i];
            this.resultList.AddItem();
            this.resultList.Bind(i, item);
        }
        this.resultList.UpdateItems(0, UIItemsRootControl.AutoFocus.None);
        _UpdateResultLabel();
        _CheckNavigationButton();
    }

    protected void _ClearResults()
    {
        if (this.resultList != null)
        {
            this.resultList.Clear();
        }
        _UpdateResultLabel();
    }

    protected void _UpdateResultLabel()
    {
        if (resultLabel != null)
        {
            resultLabel.text = string.Format("{0} : {1}", Localization.Instance.Get(_resultText), this.resultList.items.Count);
        }
    }

	protected void OnClickPrevResultItem()
	{
		if (!this.resultList.IsPicked)
		{
			// With nothing picked, previous starts from the last row.
			this.resultList.Pick(this.resultList.ItemCount - 1, SelectedState.Selected1);
		}
		else
		{
			var index = this.resultList.PickedLast.ItemIndex - 1;
			// Wraps backwards: with 5 rows and row 0 picked, index -1 becomes 4.
			this.resultList.Pick(index < 0 ? index + this.resultList.ItemCount : index, SelectedState.Selected1);
		}
		this.resultList.AutoScroll();
	}

	protected void OnClickNextResultItem()
	{
		if (!this.resultList.IsPicked)
		{
			// With nothing picked, next starts from the first row.
			this.resultList.Pick(0, SelectedState.Selected1);
		}
		else
		{
			var index = this.resultList.PickedLast.ItemIndex + 1;
			// Wraps forwards: with 5 rows and row 4 picked, index 5 becomes 0.
			this.resultList.Pick(index >= this.resultList.ItemCount ? index - this.resultList.ItemCount : index, SelectedState.Selected1);
		}
		this.resultList.AutoScroll();
	}

    protected virtual void OnSelectResultItem()
    {
        if (!resultList.IsPicked) return;

        var lineIndex = this.resultList.PickedLast.GetData<int>((int)Index.Result.LineNumber) - 1;

        if (lineIndex > -1)
        {
            var paramIndex = this.resultList.PickedLast.GetData<ResultElement>((int)Index.Result.ResultElement).paramIndex;
            // The stored ResultElement supplies the parameter index, so focus lands on the
            // matching parameter of that line.
            var target = GUIMain.programWindow.workspaceWindow.FindTaskElement(lineIndex, paramIndex);
            UITaskSource.MoveFocus(target, false);
            TaskEditor.Source.AutoScroll();
        }
    }

    public void Find(string text)
    {
        // onFindItems must be set before Find is called.
        onFindItems(text);
        LoadResultList();
    }

    public void FindAndPick(string text)
    {
        TutorialHide = true;
        this.Find(text);
        this.resultList.Pick(0, SelectedState.Selected1, true);
    }

    public void Replace(string oldText, string inputText)
    {
        var lines = new List<int>();
        for (int i = 0; i < resultItems.Count; i++)
        {
            resultItems[i].ReplaceItem(oldText, inputText);
            lines.Add(resultItems[i].lineIndex);
        }

        // Only the edited lines are redrawn, and one undo step then covers the whole replacement.
        TaskEditor.Source.PartialRedrawUI(false, lines);
        TaskEditor.Source.PushUndoBuffer();

        // Looks for the new name in data slot 0 of the parent outline's items. If found, it is
        // picked and searched again so the results show the renamed uses. Otherwise the list is
        // left as is.
        for (int i = 0; i < parentWindow.outlineList.ItemCount; i++)
        {
            var k = parentWindow.outlineList.items[i].GetData<string>(0);
            if (inputText == k)
            {
                parentWindow.outlineList.Pick(i, SelectedState.Selected1);
                parentWindow.outlineList.AutoScroll();
                Find(k);
                return;
            }
        }
    }

    protected void _CheckNavigationButton()
    {
        if (prevResultItem != null)
        {
            // Both buttons are enabled only when there is at least one row to move to.
            prevResultItem.IsEnabled = resultList.ItemCount > 0;
        }
        if (nextResultItem != null)
        {
            nextResultItem.IsEnabled = resultList.ItemCount > 0;
        }
    }
}
