/*
 * Edits a custom variable's parameters: a data type from a popup, plus an ID and an address that
 * can be typed or picked from popups listing TSKCommon.getVarList. OnLoadData fills the type popup
 * from TSK.TYPE. InitUi fills the other two popups and sets the title icon from the category.
 * SetParamUi pushes stored parameters into the controls, falling back to DefaultParamUi.
 * _dataTypeIndex carries the type choice from the popup callback to UpdateParam, and the category
 * decides whether the ID can be edited and how the result is laid out in returnParam.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class ParamCustomWindow : ParamWindowBase
{
    public PopupListWindow idPopupWindow;
    public PopupListWindow typeWindow;
    public PopupListWindow addressPopupWindow;

    public UIInput idInput;
    public UIInput addressInput;

    /// <summary>
    /// This index into typeWindow.items is also used to index TSK.TYPE.Datatypes, so the two lists
    /// must keep the same order. It starts at 1 to match the type that DefaultParamUi selects.
    /// </summary>
    private int _dataTypeIndex = 1;

    public override void OnRegisterEvent()
    {
        base.OnRegisterEvent();

        typeWindow.OnRegisterEvent();
        typeWindow.onSelectionChange += (value) =>
        {
            Debug.Log("Select :" + value);
            _dataTypeIndex = typeWindow.items.IndexOf(value);
        };

        idPopupWindow.OnRegisterEvent();
        idPopupWindow.onSelectionChange += _SetIdInputText;

        addressPopupWindow.OnRegisterEvent();
        addressPopupWindow.onSelectionChange += _SetAddressInputText;
    }

    public override void OnLoadData()
    {
        base.OnLoadData();
        
        typeWindow.items.Clear();
        typeWindow.items.AddRange(TSK.TYPE.FullTypes);
        typeWindow.showItems.Clear();
        typeWindow.showItems.AddRange(TSK.TYPE.FullShowTypes);

        idPopupWindow.OnLoadData();
        typeWindow.OnLoadData();
        addressPopupWindow.OnLoadData();
    }
    
    public override void DefaultKeyFocus()
    {
        idInput.KeyFocus();
    }

    public override void UpdateParam()
    {
        if (ParamWindowBase.currentCategory == "cm_custom")
        {
            // For cm_custom the address takes the param_3 slot and entry 4 is removed, so the list
            // ends one entry shorter. Other categories put the ID in param_3 and the address at
            // index 4.
            DeviceVariableWindow.returnParam[(int)DeviceVariableWindow.ParamIndex.param_2] = TSK.TYPE.Datatypes[_dataTypeIndex];
            DeviceVariableWindow.returnParam[(int)DeviceVariableWindow.ParamIndex.param_3] = addressInput.text;
            DeviceVariableWindow.returnParam.RemoveAt(4); //ID 항목 삭제
        }
        else
        {
            DeviceVariableWindow.returnParam[(int)DeviceVariableWindow.ParamIndex.param_2] = TSK.TYPE.Datatypes[_dataTypeIndex];
            DeviceVariableWindow.returnParam[(int)DeviceVariableWindow.ParamIndex.param_3] = idInput.text;
            DeviceVariableWindow.returnParam[4] = addressInput.text;
        }
    }

    public override bool CheckValidParameters()
    {
        // Both the ID and the address must pass the name-or-number check. A failure in either logs
        // the same localized error.
        if (TSKCommon.CheckNameOrNumberString(idInput.text) && TSKCommon.CheckNameOrNumberString(addressInput.text))
        {
            return true;
        }

        GUIMainBase.Log(GUIMainBase.LogType.Error, Localization.Instance.Get("msg_IncorrectName"), false);
        return false;
    }

    protected override void InitUi()
    {
        base.InitUi();

        string titleStr;

        // Any category not listed here gets the motor icon.
        if (ParamWindowBase.currentCategory == "cm_custom") titleStr = "cm";
        else if (ParamWindowBase.currentCategory == "rcustom") titleStr = "smart";
        else if (ParamWindowBase.currentCategory == "pcustom") titleStr = "player";
        else titleStr = "motor";

        titleIcon.SetSprite(titleStr);
        GUIMainBase.RescaleSquare(titleIcon, DeviceVariableWindow.subTitleIconSize);

        DefaultParamUi();

        // The type can only be changed when the platform version string is exactly 2.0. Otherwise
        // the popup keeps whatever SetParamUi or DefaultParamUi selected.
        typeWindow.IsEnabled = (TSKCommon.PlatformVersion == "2.0");

        string[] varList = TSKCommon.getVarList();

        idPopupWindow.items.Clear();
        idPopupWindow.items.AddRange(varList);

        addressPopupWindow.items.Clear();
        addressPopupWindow.items.AddRange(varList);
    }

    protected override void SetParamUi()
    {
        // Parameters from another category, or a missing type, ID or address, reset every control
        // instead of filling some of them.
        if (CategoryIsNotMatch || Param1IsEmpty || Param2IsEmpty || Param3IsEmpty)
        {
            DefaultParamUi();
            return;
        }

        // Only data types 0 to 2 are accepted. An unknown name makes IndexOf return -1 and goes to
        // the default, as does index 3 or higher.
        int idx = System.Array.IndexOf(TSK.TYPE.Datatypes, Param1String);
        switch (idx)
        {
            case 0:
            case 1:
            case 2:
                string idStr = Param2String;
                string addressStr = Param3String;

                _SetTypePopup(idx);
                _SetIdInputText(idStr);
                _SetAddressInputText(addressStr);
                break;
            default:
                DefaultParamUi();
                break;
        }
    }

    protected override void DefaultParamUi()
    {
        // The default is type index 1, ID 1 and address 0. For cm_custom, rcustom and pcustom,
        // _SetIdInputText then replaces the ID.
        _SetTypePopup(1);
        _SetIdInputText(1.ToString());
        _SetAddressInputText(0.ToString());
    }

    void _SetTypePopup(int index)
    {
        // An out-of-range index selects entry 1, the same type as the default.
        if (index > -1 && index < typeWindow.items.Count)
        {
            typeWindow.selection = typeWindow.items[index];
        }
        else
        {
            typeWindow.selection = typeWindow.items[1];
        }
    }

    void _SetIdInputText(string idText)
    {
        if (String.IsNullOrEmpty(idText))
        {
            idText = 1.ToString();
        }

        // Controller and smart categories ignore the given ID, show the fixed controllerIdStr or
        // smartIdStr, and lock both the field and its popup. Every other category unlocks them.
        if (ParamWindowBase.currentCategory == "cm_custom")
        {
            idText = controllerIdStr;
            idInput.IsEnabled = false;
            idPopupWindow.popupButton.IsEnabled = false;
        }
        else if (ParamWindowBase.currentCategory == "rcustom" || ParamWindowBase.currentCategory == "pcustom")
        {
            idText = smartIdStr;
            idInput.IsEnabled = false;
            idPopupWindow.popupButton.IsEnabled = false;
        }
        else
        {
            idInput.IsEnabled = true;
            idPopupWindow.popupButton.IsEnabled = true;
        }

        idInput.text = idText;
        idInput.defaultText = idText;
    }

    void _SetAddressInputText(string addressText)
    {
        if (String.IsNullOrEmpty(addressText))
        {
            addressText = 0.ToString();
        }

        addressInput.text = addressText;
        addressInput.defaultText = addressText;
    }
}
