/*
 * Drives a drop-down selector. A button toggles a list window, and the list is rebuilt from items
 * each time that window opens. Picking a row or pressing Up/Down then sets the selection property,
 * which is the one path for change. It updates the label, calls the onSelectionChange delegate and
 * sends a message to eventReceiver. The static current points at this instance only while those
 * callbacks run. OnRegisterEvent must run before clicks or picks have any effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupListWindow : SubWindowBase
{
    public UICommonButton popupButton;
    public Window listWindow;
    public UIList3 popupList;

    /// <summary>
    /// Holds the instance whose selection is changing while its callbacks run, so receivers can
    /// find the sender; it is reset to null right after.
    /// </summary>
    public static PopupListWindow current;

    //items
    [HideInInspector]
    public List<string> items = new List<string>();
    /// <summary>
    /// Display texts kept parallel to items; they are used only when both lists have the same
    /// count, so items[i] shows as showItems[i].
    /// </summary>
    [HideInInspector]
    public List<string> showItems = new List<string>();
    
    //label
    public UILabel textLabel;

    //localize
    public bool isLocalized = false;

    //Event Receiver
    public GameObject eventReceiver;
    public string functionName = "OnSelectionChange";

    public delegate void OnSelectionChange(string item);
    public OnSelectionChange onSelectionChange = null;

    public bool useUpDownKeyEvent = false;
    public UIControlBase focusTarget;
    public UILabel focusTargetLabel;

    [SerializeField]
    [HideInInspector]
    private string mSelectedItem;

    public string selection
    {
        get { return mSelectedItem; }
        set
        {
            // The change goes through when the focus label differs from the new value, or when the
            // value is a listed item other than the stored one. Example: items ["a","b"], stored
            // "a", label "a": setting "a" is skipped, setting "b" passes. focusTargetLabel must
            // not be null here.
            if (focusTargetLabel.text != value ||
                (items.Contains(value) && mSelectedItem != value))
            {
                mSelectedItem = value;

                string displayText = value;

                //Localize
                if (textLabel != null)
                {
                    // Example: items ["x","y"], showItems ["X","Y"], value "y" gives index 1 and
                    // shows "Y"; a count mismatch or an unlisted value shows the raw value.
                    if (showItems != null && showItems.Count == items.Count && items.Contains(value))
                    {
                        int index = items.IndexOf(value);
                        displayText = showItems[index];
                    }

                    // Localization is applied only in play mode, so the raw text is shown while
                    // editing.
                    textLabel.text = (isLocalized && Application.isPlaying) ? Localization.Localize(displayText) : displayText;
                }

                current = this;

                if (onSelectionChange != null) onSelectionChange(mSelectedItem);
                if (eventReceiver != null && !string.IsNullOrEmpty(functionName) && Application.isPlaying)
                {
                    eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
                }

                current = null;
            }
        }
    }

    public bool IsEnabled
    {
        get
        {
            return popupButton.IsEnabled;
        }
        set
        {
            popupButton.IsEnabled = value;
        }
    }

    public override void OnLoadData()
    {
        
    }

    public override void OnRegisterEvent()
    {
        // The button only toggles the list window; choosing a row is handled by the pick handlers
        // below.
        popupButton.onClick = listWindow.Toggle;

        popupList.onPick += OnPickItem;
        // A double pick always closes the window, even when the selection did not change.
        popupList.onDoublePick += (item) => { listWindow.Close(); };

        // Every open rebuilds the rows from items, so edits to items show up the next time the
        // list opens.
        listWindow.onOpen = RefreshPopupList;
    }

    protected void OnGUI()
    {
        // Arrow keys act only when enabled, when the focus target holds key focus, and when it is
        // not a UIInput being edited, so typing in that field is left alone.
        if (useUpDownKeyEvent == false || IsEnabled == false) return;

        if (focusTarget != null && ItemsRootFocuser.keyFocused.Current == focusTarget)
        {
            var input = focusTarget as UIInput;
            if (input != null && input.selected == true) return;

            if (Event.current.rawType == EventType.KeyDown)
            {
                ProcessEvent(Event.current);
            }
        }
    }

    public override void Open()
    {
        base.Open();
    }

    public void RefreshPopupList()
    {
        // Outside play mode the list is left untouched.
        if (Application.isPlaying == false) return;

        popupList.Clear();

        for (int i = 0; i < items.Count; i++)
        {
            // Each row gets Count attribute slots; the item string goes in the Content slot, which
            // OnPickItem reads back.
            DataListItem data = new DataListItem((int)Index.Popup.Count);
            data.attributes[(int)Index.Popup.Content] = items[i];

            popupList.AddItem();
            popupList.Bind(i, data);
        }

        popupList.UpdateItems(0, UIItemsRootControl.AutoFocus.None);
        popupList.KeyFocus();

        SelectCurrent();
    }

    private void SelectCurrent()
    {        
        var pickIndex = items.IndexOf(selection);
        // An unset or unlisted selection gives -1, so row 0 is highlighted instead.
        popupList.Pick((pickIndex > -1) ? pickIndex : 0, SelectedState.Selected1);
        popupList.AutoScroll();
    }

    private void OnPickItem(UIItemBase item)
    {
        // Pick events that arrive while nothing is picked are ignored.
        if (popupList.IsPicked == false) return;

        string newSelection = popupList.PickedLast.GetData<string>((int)Index.Popup.Content);
        // The window closes only when the pick changes the value; the setter still runs either
        // way.
        if (selection != newSelection)
        {
            listWindow.Close();
        }
        selection = newSelection;
    }

    public void SetDisableItem(string item)
    {
        // Replaces the whole list with the single given item and selects it.
        items.Clear();
        items.Add(item);
        selection = item;
    }

    public bool SelectItem(int index)
    {
        // An empty list or an out-of-range index returns false and leaves the selection unchanged.
        if (items == null || items.Count == 0)
            return false;

        if (index < 0 || index >= items.Count)
            return false;

        selection = items[index];
        return true;
    }

    public void SelectMoveUp(int index)
    {
        // Moves up with wrap-around: with 3 items, index 0 goes to 2, and index -1 (label not
        // found) gives -2, which also becomes 2.
        var resultIndex = index - 1;
        if (resultIndex < 0)
            resultIndex = items.Count - 1;
        else if (resultIndex >= items.Count)
            resultIndex = 0;

        SelectItem(resultIndex);
    }

    public void SelectMoveDown(int index)
    {
        // Moves down with wrap-around: with 3 items, index 2 goes to 0, and index -1 (label not
        // found) moves to 0.
        var resultIndex = index + 1;
        if (resultIndex < 0)
            resultIndex = items.Count - 1;
        else if (resultIndex >= items.Count)
            resultIndex = 0;

        SelectItem(resultIndex);
    }

    private bool ProcessEvent(Event ev)
    {
        switch (ev.keyCode)
        {
            case KeyCode.UpArrow:
                // Consumes the key event so other GUI handlers in this pass do not act on it too.
                ev.Use();
                ProcessUpDownKeyEvent();
                return true;

            case KeyCode.DownArrow:
                ev.Use();
                ProcessUpDownKeyEvent(false);
                return true;

            default:
                return false;
        }
    }

    private void ProcessUpDownKeyEvent(bool isUp = true)
    {
        // The current index comes from the label text. It is matched against items first and then
        // against showItems, since the label may show a display text.
        var sel = focusTargetLabel.text;
        var idx = items.IndexOf(sel);

        if (idx == -1)
            idx = showItems.IndexOf(sel);

        if (isUp)
        {
            SelectMoveUp(idx);
        }
        else
        {
            SelectMoveDown(idx);
        }
    }
}
