/*
 * Searches item text for a typed key and records each matching index as a result. The find button
 * and the input's submit both call FindAndPick, while the onFindItems callback rebuilds
 * resultItems with a case-insensitive substring test. Opening the window moves key focus to the
 * input.
 */
using System;
using UnityEngine;

public class FindOutLineWindow : ResultWindow
{
    public UIInput searchInput;
    public UICommonButton findButton;

    public override void OnLoadData()
    {
        _resultText = "Find Results";
        _ClearResults();
        _CheckNavigationButton();
    }

    public override void OnRegisterEvent()
    {
        base.OnRegisterEvent();

        // Clicks with empty text do nothing, while the submit handler below passes the text on
        // without this check.
        findButton.onClick = () =>
        {
            var key = searchInput.text;
            if (string.IsNullOrEmpty(key)) return;
            FindAndPick(key);
        };

        searchInput.onSubmit += FindAndPick;

        onFindItems = (value) =>
        {
            // Cleared first, so an empty or null query leaves no results.
            resultItems.Clear();

            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            for (int i = 0; i < TSKCommon.srcList.Count; i++)
            {
                var element = TaskEditor.Source.items[i].ToString();

                if (string.IsNullOrEmpty(element)) continue;

                // Both sides are lowered, so "Task" matches "mytask"; the result keeps only the
                // index i, with zeros for its other two values.
                if (element.ToLower().Contains(value.ToLower()))
                {
                    var result = new ResultElement(i, 0, 0);
                    resultItems.Add(result);
                }
            }
        };
    }

    public override void Open()
    {
        base.Open();
        searchInput.KeyFocus();
    }

}
