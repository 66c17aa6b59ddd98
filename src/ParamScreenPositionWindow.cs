/*
 * Edits a screen-position value with up to four parts. The position is chosen from a group of tabs
 * or cleared with a reset toggle; item, size and color are optional popups. The category decides
 * how many optional parts are visible, and InitUi fills only the visible popups. Every change goes
 * through the nested Binder, which keeps the four numbers, refreshes dataLabel and packs them into
 * the string that UpdateParam writes to param_2. SetParamUi reads a stored value either as one
 * packed integer or as a comma-separated list, and the _Select helpers keep the controls and the
 * binder in step.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ParamScreenPositionWindow : ParamConstantWindowBase
{
    public PopupListWindow itemPopupList;
    public PopupListWindow sizePopupList;
    public PopupListWindow colorPopupList;
    public GameObject item1;
    public GameObject item2;
    public GameObject item3;
    public UIToggleButton resetToggleButton;
    public UITabButtonGroup positionTabGroup;

    /// <summary>
    /// Each setter stores its value and at once rewrites dataLabel with the newly packed string.
    /// </summary>
    public class Binder : BinderBase
    {
        private long _position = 0;
        private long _item = 0;
        private long _size = 0;
        private long _color = 0;

        public Binder(UILabel dataLabel) : base(dataLabel) { }

        public long Position
        {
            get { return _position; }
            set
            {
                _position = value;
                dataLabel.text = DataString;
            }
        }

        public long Item
        {
            get { return _item; }
            set
            {
                _item = value;
                dataLabel.text = DataString;
            }
        }

        public long Size
        {
            get { return _size; }
            set
            {
                _size = value;
                dataLabel.text = DataString;
            }
        }

        public long Color
        {
            get { return _color; }
            set
            {
                _color = value;
                dataLabel.text = DataString;
            }
        }

        public override string DataString
        {
            get
            {
                // Position goes in the low byte; item, size and color go in the next three bytes.
                // A part above 255 spills into the next field. Example: position 2, item 5, size
                // 10 and color 3 give 2 + 1280 + 655360 + 50331648 = 50988290.
                long retVal = _position;
                retVal += (_item << 8);
                retVal += (_size << 16);
                retVal += (_color << 24);
                return retVal.ToString();
            }
        }
    }

    public override void OnRegisterEvent()
    {
        base.OnRegisterEvent();
        positionTabGroup.onTab = OnTabPosition;
        resetToggleButton.onClick = OnToggleResetPosition;

        itemPopupList.OnRegisterEvent();
        sizePopupList.OnRegisterEvent();
        colorPopupList.OnRegisterEvent();

        // Each popup stores the index of its current selection in the binder, not the displayed
        // text.
        itemPopupList.onSelectionChange += (selection) =>
        {
            ((Binder)binder).Item = itemPopupList.items.IndexOf(itemPopupList.selection);
        };

        sizePopupList.onSelectionChange += (selection) =>
        {
            ((Binder)binder).Size = sizePopupList.items.IndexOf(sizePopupList.selection);
        };

        colorPopupList.onSelectionChange += (selection) =>
        {
            ((Binder)binder).Color = colorPopupList.items.IndexOf(colorPopupList.selection);
        };

    }

    public override void OnLoadData()
    {
        base.OnLoadData();

        positionTabGroup.tabList.Clear();
        // Tabs are gathered including inactive children and sorted by GameObject name. Tab index i
        // then means position i+1 in the packed value.
        positionTabGroup.tabList.AddRange(GetComponentsInChildren<UITabButton2>(true));
        positionTabGroup.tabList.Sort(
            (UITabButton2 x, UITabButton2 y) =>
            {
                return x.name.CompareTo(y.name);
            }
        );

        itemPopupList.OnLoadData();
        sizePopupList.OnLoadData();
        colorPopupList.OnLoadData();

        possibleKeys = new string[] { "scrpos1_num", "scrpos2_num", "scrpos3_num", "scrpos4_num" };

        // A fresh binder is made on every load. The casts to Binder elsewhere need it to exist
        // before any popup event or SetParamUi call.
        binder = new Binder(dataLabel);
    }

    public override void DefaultKeyFocus()
    {
        // Focus goes to the selected tab, or to the reset toggle when no position is chosen.
        UITabButton2 currentTab = positionTabGroup.GetCurrentTab();
        if (currentTab != null)
        {
            currentTab.KeyFocus();
        }
        else
        {
            resetToggleButton.KeyFocus();
        }
    }

    public override void UpdateParam()
    {
        DeviceVariableWindow.returnParam[(int)DeviceVariableWindow.ParamIndex.param_2] = binder.DataString;
    }

    protected override void InitUi()
    {
        base.InitUi();

	    // scrpos1 to scrpos4 show 0 to 3 optional parts, adding item, then size, then color. An
	    // unlisted category leaves the active states as they were.
	    switch (ParamWindowBase.currentCategory)
	    {
		    case "scrpos1_num":
			    item1.SetActive(false);
			    item2.SetActive(false);
			    item3.SetActive(false);
			    break;
		    case "scrpos2_num":
			    item1.SetActive(true);
			    item2.SetActive(false);
			    item3.SetActive(false);
			    break;
		    case "scrpos3_num":
			    item1.SetActive(true);
			    item2.SetActive(true);
			    item3.SetActive(false);
			    break;
		    case "scrpos4_num":
			    item1.SetActive(true);
			    item2.SetActive(true);
			    item3.SetActive(true);
			    break;
	    }

	    if (item1.activeSelf)
	    {
    	    itemPopupList.items.Clear();
            // Items run 0 to 200 and sizes 0 to 255, so a popup index equals the number it shows.
            for (int i = 0, count = 201; i < count; i++)
            {
                itemPopupList.items.Add(i.ToString());
            }
        }

	    if (item2.activeSelf)
	    {
            sizePopupList.items.Clear();
            for (int i = 0, count = 256; i < count; i++)
            {
                sizePopupList.items.Add(i.ToString());
            }
	    }

	    if (item3.activeSelf)
	    {
            string[] colorList = UIString.Screen.ColorArray();
            colorPopupList.items.Clear();
            for (int i = 0, count = colorList.Length; i < count; i++)
            {
                colorPopupList.items.Add(colorList[i]);
            }
	    }
    }

    protected override void SetParamUi()
    {
        if (CategoryIsNotMatch || Param1IsEmpty)
        {
            DefaultParamUi();
            return;
        }

        string str = Param1String;
        // The binder fields are zeroed first, so parts hidden by the category stay 0 in the
        // result.
        Int32 parsedScreenData = 0;
        ((Binder)binder).Position = 0;
        ((Binder)binder).Item = 0;
        ((Binder)binder).Size = 0;
        ((Binder)binder).Color = 0;

        string[] input = Tool.SplitComma(str);

        // A plain integer is split into bytes from the low end, and each step stops once the next
        // optional part is hidden. Example: 50988290 yields position 2, item 5, size 10 and color
        // 3.
        if (Int32.TryParse(str, out parsedScreenData))
        {
            int screenData = parsedScreenData & 0xFF;

            _SelectPosition(screenData);

            if (item1.activeSelf == false)
            {
                return;
            }

            screenData = (parsedScreenData & 0xFF00) >> 8;

            _SelectItem(screenData);

            if (item2.activeSelf == false)
            {
                return;
            }

            screenData = (parsedScreenData & 0x00FF0000) >> 16;

            _SelectSize(screenData);

            if (item3.activeSelf == false)
            {
                return;
            }

            screenData = (Int32)(parsedScreenData & 0xFF000000) >> 24;

            _SelectColor(screenData);
        }
        else if (input.Length > 0)
        {
            // In the comma-separated form, fields 0 to 3 map to position, item, size and color.
            // Any field that UIString.TryParseParam rejects becomes 0.
            long position, item, size, color; string positionText, itemText, sizeText, colorText;

            if (UIString.TryParseParam(input, 0, out position, out positionText)) { _SelectPosition((int)position); }

            else { _SelectPosition(0); }

            if (item1.activeSelf == false)
            {
                return;
            }

            if (UIString.TryParseParam(input, 1, out item, out itemText)) { _SelectItem((int)item); }

            else { _SelectItem(0); }

            if (item2.activeSelf == false)
            {
                return;
            }

            if (UIString.TryParseParam(input, 2, out size, out sizeText)) { _SelectSize((int)size); }

            else { _SelectSize(0); }

            if (item3.activeSelf == false)
            {
                return;
            }

            if (UIString.TryParseParam(input, 3, out color, out colorText)) { _SelectColor((int)color); }

            else { _SelectColor(0); }
        }
        else
        {
            // Reached only when the text is not an integer and splitting it produces no fields.
            DefaultParamUi();
        }
    }

    protected override void DefaultParamUi()
    {
        ((Binder)binder).Position = 0;
        ((Binder)binder).Item = 0;
        ((Binder)binder).Size = 0;
        ((Binder)binder).Color = 0;
        // If the toggle is already checked this call does nothing, and Position stays at the 0 set
        // above.
        OnToggleResetPosition();

	    if (item1.activeSelf)
	    {
	        itemPopupList.selection = itemPopupList.items[0];
	    }

	    if (item2.activeSelf)
	    {
	        sizePopupList.selection = sizePopupList.items[0];
	    }

	    if (item3.activeSelf)
	    {
	        colorPopupList.selection = colorPopupList.items[0];
	    }
    }

    void OnTabPosition(int tabIndex)
    {
        ((Binder)binder).Position = tabIndex + 1;

        // Tab index -1 gives position 0. A real tab unchecks the reset toggle.
        if (resetToggleButton.IsChecked && tabIndex != -1)
        {
            resetToggleButton.IsChecked = false;
        }
    }

    void OnToggleResetPosition()
    {
        // Clicking an already checked reset toggle does nothing; choosing a tab is what unchecks
        // it.
        if (resetToggleButton.IsChecked)
        {
            return;
        }

        resetToggleButton.IsChecked = true;
        _SelectPosition(0);
    }

    void _SelectPosition(int inputIndex)
    {
        // Positions run from 1 to the tab count, and 0 means reset. A larger value is treated as
        // 0. A negative value changes neither the toggle nor the tabs but is still stored in the
        // binder.
        if (inputIndex > positionTabGroup.tabList.Count)
        {
            inputIndex = 0;
        }

        if (inputIndex == 0)
        {
            resetToggleButton.IsChecked = true;

            int index = positionTabGroup.GetCurrentTabIndex();

            if (index != -1)
            {
                positionTabGroup.Untab(index);
            }
        }
        else
        if (inputIndex > 0)
        {
            resetToggleButton.IsChecked = false;
            positionTabGroup.Tab(inputIndex - 1);
        }

        ((Binder)binder).Position = inputIndex;
    }

    void _SelectItem(int inputIndex)
    {
        // An out-of-range index falls back to the first entry, here and in _SelectSize and
        // _SelectColor.
        if (inputIndex < 0 || inputIndex >= itemPopupList.items.Count)
        {
            inputIndex = 0;
        }

        itemPopupList.selection = itemPopupList.items[inputIndex];
        ((Binder)binder).Item = inputIndex;
    }

    void _SelectSize(int inputIndex)
    {
        if (inputIndex < 0 || inputIndex >= sizePopupList.items.Count)
        {
            inputIndex = 0;
        }

        sizePopupList.selection = sizePopupList.items[inputIndex];
        ((Binder)binder).Size = inputIndex;
    }

    void _SelectColor(int inputIndex)
    {
        if (inputIndex < 0 || inputIndex >= colorPopupList.items.Count)
        {
            inputIndex = 0;
        }

        colorPopupList.selection = colorPopupList.items[inputIndex];
        ((Binder)binder).Color = inputIndex;
    }
}
