/*
 * Single-line text editor popup: submitting confirms through OK and cancelling closes through
 * Cancel. When CheckValid is set, the text must pass CheckNameString, or the edit is cancelled
 * with an error. SetWidth resizes the window while keeping the input margin captured in Awake.
 */
using UnityEngine;

public class TextEditWindow : Window {
    public UIInput textInput;
    public bool CheckValid { get; set; }
    private float _widthOffset;
    
    protected override void Awake() {
        // The margin between the window and input backgrounds is read as laid out, and SetWidth
        // keeps it.
        _widthOffset = background.CachedTransform.localScale.x - textInput.background.CachedTransform.localScale.x;
        
        textInput.onSubmit += (string text) => {
            Debug.Log("onSubmit : " + text);
            OK();
        };
        
        textInput.onCancel += (string text) => {
            Cancel();
        };
        
        base.Awake();
	}
	
	public override void Open() {
        base.Open();
    }
    
    protected override void OK() {
        // With CheckValid on, an invalid name logs an error and cancels instead of leaving the
        // window open.
        if( CheckValid ) {
            if( TSKCommon.CheckNameString(textInput.text) ) {
                base.OK();
            } else {
                GUIMainBase.Log(GUIMainBase.LogType.Error, Localization.Instance.Get("msg_IncorrectName"), false);
                Debug.Log("1:" + textInput.selected);
                Debug.Log("2:" + textInput.selected);
                Cancel();
            }
        } else {
            base.OK();
        }
    }
    
    public void SetText(string text, string emptyText = "") {
        textInput.emptyText = emptyText;
        textInput.defaultText = text;
        textInput.text = text;
        textInput.selected = true;
    }
    
    public void SetWidth(float width) {
        Transform bgTransform = background.CachedTransform;
        bgTransform.localScale = new Vector3(width, bgTransform.localScale.y, bgTransform.localScale.z);
        Transform tibgTransform = textInput.background.CachedTransform;
        // The input stays narrower than the window by the captured margin, and Reposite is called
        // after the scale changes.
        tibgTransform.localScale = new Vector3(width - _widthOffset, tibgTransform.localScale.y, tibgTransform.localScale.z);
        textInput.Reposite();
    }
    
    public void SetPosition(float xWorld, float yWorld) {
        // x is shifted right by half the background's world width, so a background centred on the
        // window starts at xWorld.
        CachedTransform.position = new Vector3(xWorld + background.CachedTransform.lossyScale.x / 2f, yWorld, CachedTransform.position.z);
    }
}
