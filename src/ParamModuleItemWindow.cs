/*
 * Lets the user pick a device ID and one control item of the current subcategory, writing both
 * into the shared return parameters. InitUi fills the ID popup with 0 through 252 plus a broadcast
 * entry, or locks it to smartIdStr for the "smart" and "player" categories, and then loads the
 * list. SetParamUi restores a saved ID from Param1 and a saved item from Param2, and UpdateParam
 * writes them back.
 */
using System;

public class ParamModuleItemWindow : ParamAddressItemWindowBase {
    public PopupListWindow idPopupList;
    
    const int _StartID = 0;
    /// <summary>
    /// IDs 0..252 inclusive give 253 numeric entries; 254 is kept for the broadcast entry added
    /// after them.
    /// </summary>
    const int _LastID = 252;
    
    public override void OnRegisterEvent(){
        base.OnRegisterEvent();
        idPopupList.OnRegisterEvent();
	}
	
	public override void OnLoadData(){
        base.OnLoadData();
        idPopupList.OnLoadData();
	}
	
	public override void UpdateParam() {
        // The broadcast label is stored as "254", which is the reverse of the mapping in
        // SetParamUi.
        string deviceIDStr = idPopupList.selection == UIString.BroadCastIDStr ? "254" : idPopupList.selection;
        DeviceVariableWindow.returnParam[(int)DeviceVariableWindow.ParamIndex.param_2] = deviceIDStr;
        string itemIDStr = itemList.PickedLast.GetData<string>((int)ListItem.ItemIdx);
        DeviceVariableWindow.returnParam[(int)DeviceVariableWindow.ParamIndex.param_3] = itemIDStr;
    }
    
    protected override void InitUi() {
        base.InitUi();
        
        if( currentCategory == "smart" || currentCategory == "player" ) {
            idPopupList.SetDisableItem(smartIdStr);
            idPopupList.IsEnabled = false;
        } else {
            idPopupList.IsEnabled = true;
            idPopupList.items.Clear();
            for (int i = _StartID; i <= _LastID; ++i) {
                idPopupList.items.Add(i.ToString());
            }
            idPopupList.items.Add(UIString.BroadCastIDStr);
        }
        
        LoadItemList();
    }
    
    protected override void LoadItemList() {
        itemList.Clear();
        int itemListCount = 0;
        
        HwMap.SubGroup subgroup = HwProperty.FindSubGroup(currentSubCategory);
        // Every readable or writable control item of the subgroup becomes a row, carrying its
        // device-map address in the Address column.
        foreach( string itemIdx in subgroup.items.Keys ) {
            HwMap.ControlItem ctItem = HwProperty.FindCtItem(itemIdx);
            if( !ctItem.IsReadable && !ctItem.IsWritable ) {
                continue;
            }
            
            HwMap.Item mapitem = HwProperty.FindDeviceItem(ctItem.itemidx);
            DataListItem item = new DataListItem((int)ListItem.MaxNum);
            item.attributes[(int)ListItem.Icon] = ctItem.icon;
            item.attributes[(int)ListItem.Data] = ctItem.name;
            item.attributes[(int)ListItem.ItemIdx] = ctItem.itemidx;
            item.attributes[(int)ListItem.Address] = mapitem.address;
            UIItemBase listItem = itemList.AddItem();
            itemList.Bind(itemListCount++, item);
            
            GUIMainBase.RescaleSquare(listItem.GetRowWidget((int)ListItem.Icon), DeviceVariableWindow.itemIconSize);
        }
        // update item
        itemList.UpdateItems(0, UIItemsRootControl.AutoFocus.None);
    }
    
    protected override void SetParamUi() {
        if( CategoryIsNotMatch || Param1IsNotNumber ) {
            DefaultParamUi();
            return;
        }
        
        if( currentCategory == "smart" || currentCategory == "player" ) {
            idPopupList.selection = smartIdStr;
        } else {
            decimal id = Param1Number;
            // A Param1 of 254 selects the broadcast entry. Any ID not in the popup, such as 300,
            // falls back to "1".
            string idString = id == 254 ? UIString.BroadCastIDStr : id.ToString();
            idPopupList.selection = idPopupList.items.Contains(idString) ? idString : (1).ToString();
        }
        
        // A non-numeric Param2 keeps the restored ID but picks the first item.
        if( Param2IsNotNumber ) {
            itemList.Pick(0, SelectedState.Selected1, false);
            itemList.AutoScroll();
            return;
        }
        
        string[] items = itemList.GetColumns<string>((int)ListItem.ItemIdx);
        int itemIdx = Array.IndexOf<string>(items, Param2String);
        // An item index not found in the list picks the first row.
        if( itemIdx < 0 || itemIdx > itemList.ItemCount ) {
            itemIdx = 0;
        }
        itemList.Pick(itemIdx, SelectedState.Selected1, false);
        itemList.AutoScroll();
    }
    
    protected override void DefaultParamUi() {
        // The smart and player categories always show smartIdStr; the others default to device ID
        // "1".
        idPopupList.selection = currentCategory == "smart" || currentCategory == "player" ? smartIdStr : "1";
        itemList.Pick(0, SelectedState.Selected1, false);
        itemList.AutoScroll();
    }
}
