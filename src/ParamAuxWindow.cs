/*
 * Lets the user pick an aux port and one of that port's control items, then writes the 1-based
 * port number and the item's index string into the shared return parameters. InitUi builds one tab
 * per aux port reported by HwProperty and caches each port's readable or writable control items in
 * _auxPortItems, keyed by tab index. Choosing a tab runs OnTabPort, which stores _portIndex,
 * rebuilds the list from the cache and picks the item matching Param2. SetParamUi restores a saved
 * choice by matching Param1 against tab labels and Param2 against item indexes, falling back to
 * the first enabled tab and the first item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ParamAuxWindow : ParamAddressItemWindowBase {
    public UITabButtonGroup portGroup;
    public UITabButton2[] portTabButtons;
    private int _portIndex;
    /// <summary>
    /// Keyed by tab index, the same index used for portTabButtons and portGroup.tabList. InitUi
    /// fills it with Add, so it must be empty before InitUi runs again, or Add throws on a repeated
    /// key.
    /// </summary>
    private Dictionary<int, List<HwMap.ControlItem>> _auxPortItems = new Dictionary<int, List<HwMap.ControlItem>>();
    
	public override void OnRegisterEvent(){
        base.OnRegisterEvent();
        portGroup.onTab += OnTabPort;
	}
	
	public override void OnLoadData(){
        base.OnLoadData();
	}
	
	public override void Close() {
        // clear TabButton state
        int idx = portGroup.GetCurrentTabIndex();
        if( idx != -1 ) {
            portGroup.Untab(idx);
        }
        // Clearing the cache lets the next InitUi add keys 0, 1, ... again without a duplicate-key
        // exception.
        if( Application.isPlaying ) {
            _auxPortItems.Clear();
        }
        base.Close();
    }
    
    public override void UpdateParam() {
        // Tabs are zero-based but the stored port number is one-based, so the first tab writes
        // "1".
        DeviceVariableWindow.returnParam[(int)DeviceVariableWindow.ParamIndex.param_2] = (_portIndex + 1).ToString();
        DeviceVariableWindow.returnParam[(int)DeviceVariableWindow.ParamIndex.param_3] = itemList.PickedLast.GetData<string>((int)ListItem.ItemIdx);
    }
    
    protected override void InitUi() {
        base.InitUi();
        
        List<HwMap.AuxPort> auxports = HwProperty.GetAuxPorts();
        portGroup.tabList.Clear();
        for( int i = 0; i < portTabButtons.Length; ++i ) {
            // Only the first auxports.Count buttons are added, in order, so tabList index i is
            // button index i, which FindTab and DefaultTab rely on. Buttons past the port count
            // are hidden and detached from the group.
            if( i < auxports.Count ) {
                // enable TabButton
                List<HwMap.ControlItem> ctItemList = FindAuxPortItems(auxports[i]);
                portTabButtons[i].CachedGameObject.SetActive(true);
                portGroup.tabList.Add(portTabButtons[i]);
                portTabButtons[i].tabGroup = portGroup;
                // A port with no usable items still shows its tab, but disabled, so DefaultTab
                // skips it.
                portTabButtons[i].IsEnabled = (ctItemList.Count > 0);
                _auxPortItems.Add(i, ctItemList);
            } else {
                // disable TabButton
                portTabButtons[i].CachedGameObject.SetActive(false);
                portTabButtons[i].tabGroup = null;
            }
        }
    }
    
    protected override void LoadItemList() {
        itemList.Clear();
        int itemListCount = 0;
        
        List<HwMap.ControlItem> ctItemList;
        // _portIndex has no cached list when it points past the last port. The list then falls
        // back to the first list the dictionary enumerates, or stays empty when there are no
        // ports.
        if( _auxPortItems.ContainsKey(_portIndex) ) {
            ctItemList = _auxPortItems[_portIndex];
        } else {
            if( _auxPortItems.Keys.Count > 0  ) {
                List<List<HwMap.ControlItem>> values = new List<List<HwMap.ControlItem>>(_auxPortItems.Values);
                ctItemList = values[0];
            } else {
                ctItemList = new List<HwMap.ControlItem>();
            }
        }
        
        for( int i = 0; i < ctItemList.Count; ++i ) {
            HwMap.ControlItem ctItem = ctItemList[i];
            
            DataListItem item = new DataListItem((int)ListItem.MaxNum);
            item.attributes[(int)ListItem.Icon] = ctItem.icon;
            item.attributes[(int)ListItem.Data] = ctItem.name;
            item.attributes[(int)ListItem.ItemIdx] = ctItem.itemidx;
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
        
        // FindTab returns -1 when no label matches, and DefaultTab then tabs the first enabled
        // port. The item list read below is the one that OnTabPort, registered on portGroup.onTab,
        // builds for the chosen port.
        int tabIdx = FindTab(Param1String);
        DefaultTab(tabIdx);
        string[] items = itemList.GetColumns<string>((int)ListItem.ItemIdx);
        // Param2 is matched against the ItemIdx column; an unknown index picks the first row.
        int itemIdx = Array.IndexOf<string>(items, Param2String);
        if( itemIdx < 0 || itemIdx > itemList.ItemCount ) {
            itemIdx = 0;
        }
        itemList.Pick(itemIdx, SelectedState.Selected1);
        itemList.AutoScroll();
    }
    
    protected override void DefaultParamUi() {
        DefaultTab(0);
        itemList.Pick(0, SelectedState.Selected1);
        itemList.AutoScroll();
    }
    
    void DefaultTab(int tabIdx) {
        // The requested index is used only if it is in range and its button is enabled and active.
        // Otherwise the first such button wins, and when there is none, no tab is selected.
        if( tabIdx < portTabButtons.Length && tabIdx > -1 && TabButtonIsEnable(tabIdx) ) {
            portGroup.Tab(tabIdx);
        } else {
            for( int i = 0; i < portTabButtons.Length; ++i ) {
                if( TabButtonIsEnable(i) ) {
                    portGroup.Tab(i);
                    break;
                }
            }
        }
    }
    
    bool TabButtonIsEnable(int tabIndex) {
        // Hidden buttons past the port count fail the activeSelf test even if IsEnabled was left
        // true.
        return portTabButtons[tabIndex].IsEnabled && portTabButtons[tabIndex].CachedGameObject.activeSelf;
    }
    
    List<HwMap.ControlItem> FindAuxPortItems(HwMap.AuxPort auxPort) {
        // auxPort.items is a comma-separated key list. A subgroup item is kept when its auxKey
        // equals one of those keys: keys "a,b" keep an item with auxKey "b". Only control items
        // that are readable or writable are returned.
        string[]auxKeys = Tool.SplitComma(auxPort.items);
        List<HwMap.ControlItem> result = new List<HwMap.ControlItem>();
        
        HwMap.SubGroup subgroup = HwProperty.FindSubGroup(currentSubCategory);
        foreach(HwMap.Item item in subgroup.items.Values) {
            if( Array.IndexOf(auxKeys, item.auxKey) < 0 ) {
                continue;
            }
            
            HwMap.ControlItem ctItem = HwProperty.FindCtItem(item.itemidx);
            if( ctItem.IsReadable || ctItem.IsWritable ) {
                result.Add(ctItem);
            }
        }
        
        return result;
    }
    
    void OnTabPort(int idx) {
        if( idx == -1 ) {
            // its clear tab idx, do nothing
            return;
        }
        
        _portIndex = idx;
        LoadItemList();
        _AutoPick();
    }
    
    void _AutoPick() {
        // With no usable Param2 the first row is picked. Otherwise the row whose ItemIdx equals
        // Param2String is picked, falling back to the first row when none matches.
        if( CategoryIsNotMatch || Param2IsEmpty ) {
            itemList.ResetPickedItems();
            if( itemList.ItemCount > 0 ) {
                itemList.Pick(0, SelectedState.Selected1, false);
            }
            return;
        }
        
        for( int i = 0; i < itemList.ItemCount; ++i ) {
            if( itemList.items[i].GetData<string>((int)ListItem.ItemIdx) == Param2String ) {
                itemList.Pick(i, SelectedState.Selected1, false);
                return;
            }
        }
        
        itemList.ResetPickedItems();
        if( itemList.ItemCount > 0 ) {
            itemList.Pick(0, SelectedState.Selected1, false);
        }
    }
    
    int FindTab(string value1Str) {
        // Compares the visible label text of each tab, so Param1 must equal a port label exactly.
        for( int i = 0; i < portGroup.tabList.Count; ++i ) {
            if( portGroup.tabList[i].label.text == value1Str ) {
                return i;
            }
        }
        return -1;
    }
}
