/*
 * Fills the inherited item list from the current sub-category's control items, selects the row
 * that matches the first parameter, and writes the picked item index into returnParam as param_2.
 * InitUi builds the list, and SetParamUi then looks up rows by item index. When the category does
 * not match or the parameter is not a number, SetParamUi falls back to the first row.
 */
using System;

public class ParamControllerItemWindow : ParamAddressItemWindowBase {
    public override void OnRegisterEvent(){
        base.OnRegisterEvent();
	}
	
	public override void OnLoadData(){
        base.OnLoadData();
	}
	
	public override void UpdateParam() {
        // Reads the item index string from the last picked row, so a row must have been picked
        // before this runs.
        DeviceVariableWindow.returnParam[(int)DeviceVariableWindow.ParamIndex.param_2] = itemList.PickedLast.GetData<string>((int)ListItem.ItemIdx);
    }
    
    protected override void InitUi() {
        base.InitUi();
        
        LoadItemList();
    }
    
    protected override void LoadItemList() {
        itemList.Clear();
        int itemListCount = 0;
        
        HwMap.SubGroup subgroup = HwProperty.FindSubGroup(currentSubCategory);
        foreach( string itemIdx in subgroup.items.Keys ) {
            HwMap.ControlItem ctItem = HwProperty.FindCtItem(itemIdx);
            // Items that are neither readable nor writable get no row, so row positions can differ
            // from the sub-group's key order.
            if( !ctItem.IsReadable && !ctItem.IsWritable ) {
                continue;
            }
            
            HwMap.Item mapitem = HwProperty.FindControllerItem(ctItem.itemidx);
            DataListItem item = new DataListItem((int)ListItem.MaxNum);
            item.attributes[(int)ListItem.Icon] = ctItem.icon;
            item.attributes[(int)ListItem.Data] = ctItem.name;
            item.attributes[(int)ListItem.ItemIdx] = ctItem.itemidx;
            item.attributes[(int)ListItem.Address] = mapitem.address;
            UIItemBase listItem = itemList.AddItem();
            // itemListCount goes up only for rows that are added, which keeps each bound index
            // equal to its AddItem position.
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
        
        string[] items = itemList.GetColumns<string>((int)ListItem.ItemIdx);
        // IndexOf returns -1 when no row has Param1String as its item index, for example an item
        // skipped above, and that case picks row 0.
        int itemIdx = Array.IndexOf<string>(items, Param1String);
        if( itemIdx < 0 || itemIdx > itemList.ItemCount ) {
            itemIdx = 0;
        }
        itemList.Pick(itemIdx, SelectedState.Selected1, false);
        itemList.AutoScroll();
    }
    
    protected override void DefaultParamUi() {
        itemList.Pick(0, SelectedState.Selected1, false);
        itemList.AutoScroll();
    }
}
