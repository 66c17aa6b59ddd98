/*
 * Single-choice list editor for state-like parameters. For the current category, InitUi fills
 * stateList with a fixed number of named rows. SetParamUi maps the incoming first parameter to a
 * row index and picks that row. GetSelectedItemValue maps the picked row back to a stored value,
 * which is shown in dataLabel on pick and written to the second return slot by UpdateParam. The
 * per-category mappings in SetParamUi and GetSelectedItemValue must stay inverses of each other.
 * Any category missing from a switch throws NotImplementedException, and a double pick confirms
 * through OK.
 */
using System;
using System.Collections.Generic;

public class ParamStateWindow : ParamWindowBase
{
    public UIList3 stateList;

    public override void OnRegisterEvent()
    {
        base.OnRegisterEvent();

        // Only single picks refresh the value label; a double pick commits the choice instead.
        stateList.onPick += (item) => { UpdateValueLabel(item); };
        stateList.onDoublePick += (item) => { OK(); };
    }

    public override void OnLoadData()
    {
        base.OnLoadData();
        // Categories this window answers to through ContainsKey.
        possibleKeys = new string[]
        {
            "scrrot_num", 
            "camcho_num", "camfun_num", "lincol_num", "vidcap_num", "phocap_num", "detcol_num",
            "img_num", "txt_num", "audio_num", "video_num", "videopau_num", "voice_num",
            "smsnum_num", "msg_num", "flash_num", "app_num", "gesture_num",
            "vibstat_num", "mailfun_num", "mailstat_num", "led_num", "bool_num", "port_num", "color_num", "channel_num", "scale_num", "smartconnection_num",
            "visible_num", "touched_num", "pressed_num", "flip_num", "collision_num",
            "foregroundlib_num", "backgroundlib_num", "colorlib_num", "textlib_num", "soundlib_num"
        };
    }

    public override void DefaultKeyFocus()
    {
        stateList.KeyFocus();
    }

    public override void UpdateParam()
    {
        DeviceVariableWindow.returnParam[(int)DeviceVariableWindow.ParamIndex.param_2] = GetSelectedItemValue().ToString();
    }

    protected override void InitUi()
    {
        base.InitUi();
        var currentCategory = ParamWindowBase.currentCategory;
        int itemCount;
        bool isString;

        switch (ParamWindowBase.currentCategory)
        {
            case "vidcap_num":
            case "phocap_num":
            case "flash_num":
            case "voice_num":
            case "videopau_num":
            case "vibstat_num":
            case "bool_num":
            case "port_num":
            case "smartconnection_num":
            case "visible_num":
            case "touched_num":
            case "pressed_num":
            case "flip_num":
            case "collision_num":
                // Two-row categories, read back as values 0 and 1.
                itemCount = 2;
                isString = false;
                break;
            case "camcho_num":
            case "mailfun_num":
            case "scrrot_num":
                itemCount = 3;
                isString = false;
                break;
            case "lincol_num":
            case "mailstat_num":
            case "led_num":
                itemCount = 4;
                isString = false;
                break;
            case "detcol_num":
            case "camfun_num":
                itemCount = 5;
                isString = false;
                break;
            case "color_num":
                itemCount = 7;
                isString = false;
                break;
            case "scale_num":
                // The row count sets the range that _SetParamUi accepts: on "CM-100", a stored
                // scale of 30 is past row 26 and falls back to row 0.
                itemCount = (TSKCommon.Platform == "CM-100") ? 27 : 52;
                isString = false;
                break;
            case "melody_num":
                itemCount = TSKCommon.Platform == "CM-100" ? 16 : 25;
                isString = false;
                break;
            case "channel_num":
                itemCount = 10;
                isString = false;
                break;

            case "foregroundlib_num":
            case "backgroundlib_num":
            case "colorlib_num":
            case "textlib_num":
            case "soundlib_num":
                itemCount = 10;
                isString = false;
                break;

            case "img_num":
            case "audio_num":
            case "video_num":
            case "app_num":
            case "gesture_num":
                // Resource categories take their row names from GetItemUiName; the state
                // categories above use GetStateUiName.
                itemCount = 200;
                isString = true;
                break;

            case "txt_num":
            case "smsnum_num":
            case "msg_num":
                itemCount = 201;
                isString = true;
                break;

            default:
                throw new NotImplementedException();
        }


        // Rows from a previously shown category are cleared before rebuilding. Each row carries
        // five attributes, but only the name is set.
        stateList.Clear();
        for (int i = 0; i < itemCount; i++) {
            DataListItem item = new DataListItem(5);
            item.attributes[(int)Index.StateItem.Name] = isString ? UIString.List.GetItemUiName(currentCategory, i) : UIString.List.GetStateUiName(currentCategory, i);
            stateList.AddItem();
            stateList.Bind(i, item);
        }

        stateList.UpdateItems(0, UIItemsRootControl.AutoFocus.None);
    }

    protected override void SetParamUi()
    {
        if (CategoryIsNotMatch || Param1IsNotNumber) {
            DefaultParamUi();
            return;
        }

        var itemIndex = Param1Number;
        switch (ParamWindowBase.currentCategory)
        {
            case "bool_num":
            case "led_num":
            case "port_num":
            case "color_num":
            case "scale_num":
            case "melody_num":
            case "smartconnection_num":
            case "scrrot_num":
            case "camcho_num":
            case "camfun_num":
            case "vidcap_num":
            case "phocap_num":
            case "img_num":
            case "txt_num":
            case "audio_num":
            case "video_num":
            case "videopau_num":
            case "voice_num":
            case "smsnum_num":
            case "msg_num":
            case "flash_num":
            case "vibstat_num":
            case "mailfun_num":
            case "mailstat_num":
            case "app_num":
            case "gesture_num":
            case "visible_num":
            case "touched_num":
            case "pressed_num":
            case "flip_num":
            case "collision_num":
            case "foregroundlib_num":
            case "backgroundlib_num":
            case "colorlib_num":
            case "textlib_num":
            case "soundlib_num":
                break;
            case "lincol_num":
                // lincol values start at 2: stored 2 becomes row 0 and stored 5 becomes row 3.
                // GetSelectedItemValue adds the 2 back.
                itemIndex -= 2;
                break;
            case "detcol_num":
                // detcol skips value 1: stored 0 and 2 become rows 0 and 1. A stored 1 also lands
                // on row 0 and reads back as 0.
                if (itemIndex > 0) itemIndex -= 1;
                break;
            case "channel_num":
                // Channel 255 is shown as the last of ten rows; values 0 to 8 are their own rows.
                if (itemIndex == 255) itemIndex = 9;
                break;
            default:
                throw new NotImplementedException();
        }

        _SetParamUi(itemIndex);
    }

    protected void _SetParamUi(decimal value)
    {
        // A negative index, such as lincol stored 0 becoming -2, or one past the last row, falls
        // back to row 0. A fractional value is truncated by the cast.
        if (value < 0 || value >= stateList.ItemCount) {
            value = 0;
        }
        stateList.Pick((int)value, SelectedState.Selected1); // default 0
        stateList.AutoScroll();
    }

    protected override void DefaultParamUi()
    {
        // defaultValue is 0, so the first row is picked. For lincol that row reads back as 2.
        _SetParamUi(defaultValue);
    }

    private int GetSelectedItemValue()
    {
        switch (ParamWindowBase.currentCategory)
        {
            case "bool_num":
            case "led_num":
            case "port_num":
            case "color_num":
            case "scale_num":
            case "melody_num":
            case "smartconnection_num":
            case "scrrot_num":
            case "camcho_num":
            case "camfun_num":
            case "vidcap_num":
            case "phocap_num":
            case "img_num":
            case "txt_num":
            case "audio_num":
            case "video_num":
            case "videopau_num":
            case "voice_num":
            case "smsnum_num":
            case "msg_num":
            case "flash_num":
            case "vibstat_num":
            case "mailfun_num":
            case "mailstat_num":
            case "app_num":
            case "gesture_num":
            case "visible_num":
            case "touched_num":
            case "pressed_num":
            case "flip_num":
            case "collision_num":
            case "foregroundlib_num":
            case "backgroundlib_num":
            case "colorlib_num":
            case "textlib_num":
            case "soundlib_num":
                // Identity categories: the row index is the stored value.
                return stateList.PickedLast.ItemIndex;
            case "lincol_num":
                return stateList.PickedLast.ItemIndex + 2;
            case "detcol_num":
                var output = stateList.PickedLast.ItemIndex;
                // Row 0 gives 0 and row k gives k+1, so rows 0, 1 and 2 give 0, 2 and 3.
                if (output > 0) output++;
                return output;
            case "channel_num":
                var resultNumber = stateList.PickedLast.ItemIndex;
                // Inverse of the channel mapping in SetParamUi: the tenth row stands for 255.
                if (resultNumber == 9) resultNumber = 255;
                return resultNumber;
            default:
                throw new NotImplementedException();
        }
    }

    private void UpdateValueLabel(UIItemBase item)
    {
        // An item reported with SelectedState.None leaves the label unchanged.
        if (item.SelectedState == SelectedState.None)
            return;

        // The label shows the mapped value, not the row index; for lincol, row 0 shows 2.
        dataLabel.text = GetSelectedItemValue().ToString();
    }
}
