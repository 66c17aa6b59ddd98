/*
 * Selection popup with a text input and an add button above the list, so the user can type a new
 * value or pick a listed one. Awake records the input's distance from the list's top edge, and
 * SetSize keeps both the input and the button at that distance after resizing the list. SetItems
 * fills the list, puts the current value into the input and picks it when listed.
 */
using UnityEngine;

public class TextSelectionWindow : SelectionWindow {
    public UIInput textInput;
    public UICommonButton addButton;
    private float _textInputOffset;
    
    protected override void Awake() {
        // Measured as input y minus (list y plus half the list height), before any resize.
        _textInputOffset = textInput.CachedTransform.localPosition.y - list.CachedTransform.localPosition.y - list.background.CachedTransform.localScale.y / 2f;
        
        base.Awake();
	}
	
	public override void Open() {
        base.Open();
        textInput.KeyFocus();
    }
	
	public override void SetItems(string current, params string[] items) {
        _SetItems(items);
        
        // "?" shows the localized default name. Unlike the base class, a current value not found
        // in the items picks nothing.
        SetText(current == "?" ? Localization.Instance.Get("Default_name") : current);
        int selectedIndex = System.Array.IndexOf(items, current);
        if( selectedIndex >= 0 ) {
            list.Pick(selectedIndex, SelectedState.Selected1);
            list.AutoScroll();
        }
    }
    
    public override void SetSize(float width, float height) {
        base.SetSize(width, height);
        
        Transform tiTransform = textInput.CachedTransform;
        tiTransform.localPosition = new Vector3(tiTransform.localPosition.x, list.CachedTransform.localPosition.y + list.background.CachedTransform.localScale.y / 2f + _textInputOffset, tiTransform.localPosition.z);
        Transform btTransform = addButton.CachedTransform;
        // The button shares the input's y, so both move together with the list's top edge.
        btTransform.localPosition = new Vector3(btTransform.localPosition.x, list.CachedTransform.localPosition.y + list.background.CachedTransform.localScale.y / 2f + _textInputOffset, btTransform.localPosition.z);
    }
    
    public void SetText(string text, bool focusOnOff = true) {
        textInput.defaultText = text;
        textInput.text = text;
        textInput.selected = focusOnOff;
    }
}
