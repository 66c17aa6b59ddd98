/*
 * Lets the user pick one export format from a row of toggle buttons, then starts the matching
 * export coroutine on GUIMain when confirmed. Each button's array index is cast straight to
 * PrintType, so the buttons must be ordered PNG then TXT. Loading selects the first button.
 */
using UnityEngine;
using System;

public class PrintDocumentWindow : SubWindowBase
{
    private enum PrintType
    {
        PNG = 0,
        TXT = 1,
    }
    public UIToggleButton[] typeToggleButtons;

    private PrintType currentType;

    public override void OnLoadData()
    {
        HandleToggleButtons(0);
    }
    public override void OnRegisterEvent()
    {
        for (int i = 0; i < typeToggleButtons.Length; i++)
        {
            var toggle = typeToggleButtons[i];
            // The lambda captures the per-iteration local toggle, so each handler sees its own
            // button; clicking an already checked button does nothing, keeping one selected.
            toggle.onClick += () =>
            {
                if (toggle.IsChecked)
                {
                    return;
                }

                HandleToggleButtons(toggle);
            };
        }
    }

    public override void Open()
    {
        base.Open();

        // Focuses the currently selected button, so reopening shows the last chosen format.
        typeToggleButtons[(int)currentType].KeyFocus();
    }

    private void HandleToggleButtons(int buttonIndex)
    {
        for (int i = 0; i < typeToggleButtons.Length; i++)
        {
            if (i == buttonIndex)
            {
                typeToggleButtons[i].IsChecked = true;
                currentType = (PrintType)i;
            }
            else
            {
                typeToggleButtons[i].IsChecked = false;
            }
        }
    }
    private void HandleToggleButtons(UIToggleButton onClickButton)
    {
        for (int i = 0; i < typeToggleButtons.Length; i++)
        {
            // Finds the clicked button's index by Equals, then selects it like the index overload.
            if (typeToggleButtons[i].Equals(onClickButton))
            {
                typeToggleButtons[i].IsChecked = true;
                currentType = (PrintType)i;
            }
            else
            {
                typeToggleButtons[i].IsChecked = false;
            }
        }
    }

    protected override void OK()
    {
        base.OK();
        switch (currentType)
        {
            case PrintType.PNG:
                GUIMain.StartCoroutine(GUIMain.ExportPNG());
                break;
            case PrintType.TXT:
				GUIMain.StartCoroutine(GUIMain.ExportTXT());
                break;
            default:
                // Reached if currentType is past TXT, such as (PrintType)2 from a third button.
                throw new System.NotImplementedException("Can't export as " + currentType);
        }
    }
}
