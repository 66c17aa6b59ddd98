/*
 * Shows a list of strings in a popup sized to its content and placed next to an anchor point.
 * Awake records the margins between the window background and the list background. SetSize keeps
 * those margins while resizing the list and its scrollbar, and _SetItems sizes the window and then
 * fills the list. SetItems is the entry point: it calls _SetItems and then picks the current
 * value.
 */
using UnityEngine;

public class SelectionWindow : Window {
    public UIList3 list;
    public int viewMaxCount = 7;
    private float _widthOffset;
    private float _heightOffset;
    
    protected override void Awake() {
        // The margins are read from the scales as laid out, before any SetSize call, so SetSize
        // keeps the window background this much larger than the list.
        _widthOffset = background.CachedTransform.localScale.x - list.background.CachedTransform.localScale.x;
        _heightOffset = background.CachedTransform.localScale.y - list.background.CachedTransform.localScale.y;
        
        base.Awake();
	}
	
	protected void _SetItems(string[] items) {
        list.Clear();
        
        // The height shows at most viewMaxCount items spread over columnsCount columns: 10 items,
        // viewMaxCount 7 and 2 columns give ceil(7 / 2) = 4 rows. The width holds one item per
        // column.
        SetSize(
            list.ItemWidth * list.columnsCount,
            list.ItemHeight * Mathf.Ceil( (float)Mathf.Min(items.Length, viewMaxCount) / list.columnsCount )
        );
        
        list.Refresh();
        
        for (int i = 0; i < items.Length; ++i) {
            DataListItem listItem = new DataListItem((int)Index.Selection.Count);
            listItem.attributes[(int)Index.Selection.Content] = items[i];
            list.AddItem();
            list.Bind(i, listItem);
        }
        
        list.UpdateItems(0, UIItemsRootControl.AutoFocus.None);
    }
    
    public virtual void SetItems(string current, params string[] items) {
        _SetItems(items);
        
        int selectedIndex = System.Array.IndexOf(items, current);
        // A current value not found in the items picks the first item.
        list.Pick(selectedIndex >= 0 ? selectedIndex : 0, SelectedState.Selected1);
        list.AutoScroll();
    }
    
    public virtual void SetSize(float width, float height) {
        Transform bgTransform = background.CachedTransform;
        
        bgTransform.localScale = new Vector3(width + _widthOffset, height + _heightOffset, bgTransform.localScale.z);
        Transform lbgTransform = list.background.CachedTransform;
        lbgTransform.localScale = new Vector3(width, height, lbgTransform.localScale.z);
        Transform sbgtransform = list.scrollbar.background.CachedTransform;
        sbgtransform.localScale = new Vector3(sbgtransform.localScale.x, height, sbgtransform.localScale.z);
        Transform sftransform = list.scrollbar.foreground.CachedTransform;
        sftransform.localScale = new Vector3(sftransform.localScale.x, height, sftransform.localScale.z);
        Transform scrollbarTransform = list.scrollbar.CachedTransform;
        // The scrollbar's y is set to half the new height above the list's own y.
        scrollbarTransform.localPosition = new Vector3(scrollbarTransform.localPosition.x, height / 2.0f + list.CachedTransform.localPosition.y, scrollbarTransform.localPosition.z);
    }
    
    public void SetPosition(float xWorld, float yWorld, float width, float height) {
        // Anchors at or above y = 0 open the window downward and lower anchors open it upward,
        // offset by height plus half the background's world height. x moves left by width and
        // right by half the background's world width.
        if( yWorld >= 0 ) {
            CachedTransform.position = new Vector3(
                xWorld - width + background.CachedTransform.lossyScale.x / 2f, 
                yWorld - height - background.CachedTransform.lossyScale.y / 2f, 
                CachedTransform.position.z);
        } else {
            CachedTransform.position = new Vector3(
                xWorld - width + background.CachedTransform.lossyScale.x / 2f, 
                yWorld + height + background.CachedTransform.lossyScale.y / 2f, 
                CachedTransform.position.z);
        }
    }
}
