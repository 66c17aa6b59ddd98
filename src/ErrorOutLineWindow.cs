/*
 * Compiles the task source, measures variable, callback and program usage against the hardware
 * task limits, and lists each compile or limit error as a clickable row. CheckRule drives the
 * flow. It compiles, reads the sizes, and lets each _Update*Result method refresh its count and
 * percent labels and append limit errors to the compiler's error list. _UpdateErrorMessage then
 * turns that list into rows sorted by line. Picking a row moves the source editor to that line.
 * The _ignoreEvent flag lets one Open skip the automatic check after _UpdateErrorMessage switches
 * the outline tab to the error tab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ErrorOutLineWindow : ResultWindow
{
    public UICommonButton checkRuleButton;
    public UILabel resultTitleLabel;
    public UILabel variableTitleLabel;
    public UILabel variableCountLabel;
    public UILabel variablePercentLabel;
    public UILabel callbackTitleLabel;
    public UILabel callbackCountLabel;
    public UILabel callbackPercentLabel;
    public UILabel programTitleLabel;
    public UILabel programCountLabel;
    public UILabel programPercentLabel;

    /// <summary>
    /// Set when _UpdateErrorMessage switches tabs. Open reads and clears it, so the next Open skips
    /// CheckRule once.
    /// </summary>
    private bool _ignoreEvent;

    public override void OnRegisterEvent()
    {
        base.OnRegisterEvent();

        checkRuleButton.onClick = () =>
        {
            TutorialHide = true;
            CheckRule();
        };
    }

    protected override void OnSelectResultItem()
    {
        if (!resultList.IsPicked) return;

        var lineIndex = resultList.PickedLast.GetData<int>((int)Index.Error.LineNumber) - 1;

        if (lineIndex > -1)
        {
            TaskEditor.Source.Pick(lineIndex, SelectedState.Selected1, false);
            TaskEditor.Source.AutoScroll();
        }
    }

    public override void OnLoadData()
    {
        variableTitleLabel.text = "Compile_variable";
        callbackTitleLabel.text = "Compile_callback";
        programTitleLabel.text = "Compile_memory";

        // Zero limits show "-" in every label and add no errors, since 0 > 0 is false.
        _UpdateVariableResult(0, 0);
        _UpdateCallbackResult(0, 0);
        _UpdateProgramResult(0, 0);
        _CheckNavigationButton();
    }

    public override void Open()
    {
        base.Open();

        if (Application.isPlaying && !_ignoreEvent)
        {
            CheckRule();
        }
        _ignoreEvent = false;

        resultList.KeyFocus();
    }

    public void CheckRule()
    {
        // Nothing is compiled or shown when there is no source.
        if (TSKCommon.srcList == null || TSKCommon.srcList.Count == 0) return;

        TSKCompiler.compile();

        var taskLimit = HwProperty.GetTaskLimit();

        var maxVariableSize	= int.Parse(taskLimit.max_num_of_var);
        var variableSize	= TSKCompiler.variableSize;

        var maxCallbackSize	= int.Parse(taskLimit.max_callback_size);
        // A negative callback size counts as zero, so it neither adds to usage nor enlarges the
        // program budget.
        var callbackSize	= TSKCompiler.callbackSize < 0 ? 0 : TSKCompiler.callbackSize;

        // Callback code shares the task memory, so the program budget is what remains. With
        // max_task_size 1000 and callbackSize 200, the program may use 800 entries of binList.
        var maxProgramSize	= int.Parse(taskLimit.max_task_size) - callbackSize;
        var programSize		= TSKCompiler.binList.Count;

        _UpdateVariableResult(maxVariableSize, variableSize);
        _UpdateCallbackResult(maxCallbackSize, callbackSize);
        _UpdateProgramResult(maxProgramSize, programSize);

        // Runs after the three checks so their limit errors appear in the list.
        _UpdateErrorMessage(TSKCompiler.errorList);
    }

    private void _UpdateVariableResult(int maxVariableSize, int variableSize)
    {
        variableCountLabel.text = maxVariableSize > 0 ? string.Format("{0}/{1}", variableSize, maxVariableSize) : "-";
        // Percent with two decimals; for example, 30 of 120 variables gives 25.00.
        variablePercentLabel.text = maxVariableSize > 0 ? ((float)variableSize / (float)maxVariableSize * 100).ToString("f2") : "-";

        if (variableSize > maxVariableSize)
        {
            TSKCompiler.errorList.Add(string.Format("{0}::{1}", 0, string.Format(Localization.Instance.Get("msg_MaximumVariable"), maxVariableSize)));
        }
    }
    private void _UpdateCallbackResult(int maxCallbackSize, int callbackSize)
    {
        callbackCountLabel.text = maxCallbackSize > 0 ? string.Format("{0}/{1}", callbackSize, maxCallbackSize) : "-";
        callbackPercentLabel.text = maxCallbackSize > 0 ? ((float)callbackSize / (float)maxCallbackSize * 100).ToString("f2") : "-";

        if (callbackSize > maxCallbackSize)
        {
            TSKCompiler.errorList.Add(string.Format("{0}::{1}", 0, Localization.Instance.Get("msg_MaximumCallback")));
        }
    }
    private void _UpdateProgramResult(int maxProgramSize, int programSize)
    {
        // Unlike the other two counts, this one shows "-" when nothing was generated, rather than
        // when the limit is zero.
        programCountLabel.text = programSize > 0 ? string.Format("{0}/{1}", programSize, maxProgramSize) : "-";
        programPercentLabel.text = programSize > 0 && maxProgramSize > 0 ? ((float)programSize / (float)maxProgramSize * 100).ToString("f2") : "-";

        if (programSize > maxProgramSize)
        {
            TSKCompiler.errorList.Add(string.Format("{0}::{1}", 0, Localization.Instance.Get("msg_MaximumMemory")));
        }
    }

    private void _UpdateErrorMessage(List<string> errors)
    {
        if (GUIMain.programWindow.IsOpened)
        {
            if (errors.Count > 0 && GUIMain.programWindow.outlineTabGroup.GetCurrentTabIndex() != (int)Index.OutlineTab.Error)
            {
                // Reopening via the tab switch must not compile again, so the flag tells Open to
                // skip CheckRule.
                _ignoreEvent = true;
                GUIMain.programWindow.outlineTabGroup.Tab((int)Index.OutlineTab.Error);
            }
        }

        if (errors.Count == 0)
        {
            var message = Localization.Instance.Get("msg_SucceedCompile");
            GUIMainBase.Log(GUIMainBase.LogType.Notice, message, true);
            resultTitleLabel.text = "Good!";
        }
        else
        {
            var message = Localization.Instance.Get("msg_FailedCompile");
            GUIMainBase.Log(GUIMainBase.LogType.Error, message, true);
            resultTitleLabel.text = "Bad!";
        }

        // Each entry is split at "::". s[0] must parse as an integer line number and s[1] holds
        // the message.
        var c = new string[] { "::" };

        resultList.Clear();

        for (var i = 0; i < errors.Count; i++)
        {
            var error = errors[i];

            var s = error.Split(c, StringSplitOptions.None);

            var item = new DataListItem((int)Index.Error.Count);
            item.attributes[(int)Index.Error.LineNumber] = int.Parse(s[0]);
            item.attributes[(int)Index.Error.Message] = s[1];

            resultList.AddItem();
            resultList.Bind(i, item);
        }

        resultList.Sort(SortOrder.AscendingInt, (int)Index.Error.LineNumber);
        resultList.UpdateItems(0, UIItemsRootControl.AutoFocus.PickAndFocused);
        _CheckNavigationButton();

    }
}
