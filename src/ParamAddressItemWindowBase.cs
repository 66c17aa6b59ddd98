/// <summary>
/// Base for windows that choose an item from itemList: a pick shows the row's address in
/// addressLabel, if one is set, and its item index in dataLabel, and a double pick confirms with
/// OK.
/// </summary>
public abstract class ParamAddressItemWindowBase : ParamWindowBase {
    public UIList3 itemList;
    public UILabel addressLabel;
    
	public override void OnRegisterEvent(){
        base.OnRegisterEvent();
        itemList.onPick = item => {
            // Returns early when nothing is picked, because PickedLast is read next.
            if( !itemList.IsPicked ) {
                return;
            }
            
            DataListItem data = itemList.PickedLast.GetData();
            if( this.addressLabel != null) {
                addressLabel.text = (string)data.attributes[(int)ListItem.Address];
            }
            
            dataLabel.text = (string)data.attributes[(int)ListItem.ItemIdx];
        };
        
        itemList.onDoublePick += item => {
            OK();
        };
	}
	
	protected abstract void LoadItemList();
	
	public override void DefaultKeyFocus() {
        itemList.KeyFocus();
    }
}
