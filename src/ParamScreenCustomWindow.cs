/// <summary>
/// Edits a screen-custom setting made of four fields (position, item, size, color) and joins them
/// into one comma-separated param_2. Each field can be typed into an input or chosen from a popup
/// of variables. A popup choice reaches its paired input only through the _Set…InputText handlers,
/// and submitting or setting any input rebuilds the preview label from all four inputs. SetParamUi
/// reads a saved Param1 either as one packed integer or as a comma list in CustomIndex order, and
/// CheckValidParameters bounds each field before the value is accepted.
/// </summary>
public class ParamScreenCustomWindow : ParamWindowBase {
    public UIInput inputPosition;
    public PopupListWindow positionPopupList;
    public UIInput inputItem;
    public PopupListWindow itemPopupList;
    public UIInput inputSize;
    public PopupListWindow sizePopupList;
    public UIInput inputColor;
    public PopupListWindow colorPopupList;
    public UILabel previewLabel;
    
    public enum CustomIndex {
        Position,
        Item,
        Size,
        Color
    }
    
	public override void OnRegisterEvent(){
        base.OnRegisterEvent();
        
        positionPopupList.OnRegisterEvent();
        itemPopupList.OnRegisterEvent();
        sizePopupList.OnRegisterEvent();
        colorPopupList.OnRegisterEvent();
        
        positionPopupList.onSelectionChange += _SetPositionInputText;
        itemPopupList.onSelectionChange += _SetItemInputText;
        sizePopupList.onSelectionChange += _SetSizeInputText;
        colorPopupList.onSelectionChange += _SetColorInputText;
        
        inputPosition.onSubmit += _UpdatePreviewLabel;
        inputItem.onSubmit += _UpdatePreviewLabel;
        inputSize.onSubmit += _UpdatePreviewLabel;
        inputColor.onSubmit += _UpdatePreviewLabel;
	}
	
	public override void OnLoadData(){
        base.OnLoadData();
        
        positionPopupList.OnLoadData();
        itemPopupList.OnLoadData();
        sizePopupList.OnLoadData();
        colorPopupList.OnLoadData();
        
        possibleKeys = new string[]{"scrpos0_num"};
	}
	
	public override void DefaultKeyFocus() {
        inputPosition.KeyFocus();
    }
    
    public override void UpdateParam(){
        string t = inputPosition.text;
        // Fields are joined in CustomIndex order: inputs 3, 10, 2 and 1 give "3,10,2,1".
        t += string.Format(",{0}", inputItem.text);
        t += string.Format(",{0}", inputSize.text);
        t += string.Format(",{0}", inputColor.text);
        DeviceVariableWindow.returnParam[(int)DeviceVariableWindow.ParamIndex.param_2] = t;
    }
    
    public override bool CheckValidParameters() {
        bool result = true;
        
        // Each field has its own bound: position 0-25, item 0-200, size 0-255, color 0-9. All four
        // are checked, and any failure logs one error message.
        if( !TSKCommon.CheckNameOrNumberString(inputPosition.text, 0, 25) ) result = false;
        if( !TSKCommon.CheckNameOrNumberString(inputItem.text, 0, 200) ) result = false;
        if( !TSKCommon.CheckNameOrNumberString(inputSize.text, 0, 255) ) result = false;
        if( !TSKCommon.CheckNameOrNumberString(inputColor.text, 0, 9) ) result = false;
        if( !result ) GUIMainBase.Log(GUIMainBase.LogType.Error, Localization.Instance.Get("msg_IncorrectSmartCustomConst"), false);
        
        return result;
    }
    
    protected override void InitUi() {
        base.InitUi();
        string[] varOption = TSKCommon.getVarList();
        positionPopupList.items.Clear();
        itemPopupList.items.Clear();
        sizePopupList.items.Clear();
        colorPopupList.items.Clear();
        positionPopupList.items.AddRange(varOption);
        itemPopupList.items.AddRange(varOption);
        sizePopupList.items.AddRange(varOption);
        colorPopupList.items.AddRange(varOption);
    }
    
    protected override void SetParamUi() {
        if( CategoryIsNotMatch || Param1IsEmpty ) {
            DefaultParamUi();
            return;
        }
        
        string param = Param1String;
        int num;
        string[] strs = Tool.SplitComma(param);
        
        // A plain integer packs the fields one byte each, lowest byte first. For example, 16909060
        // (0x01020304) gives position 4, item 3, size 2 and color 1.
        if( int.TryParse(param, out num) ) {
            int t;
            t = num & 0xff;
            positionPopupList.selection = t.ToString();
            t = (num & 0xff00) >> 8;
            itemPopupList.selection = t.ToString();
            t = (num & 0xff0000) >> 16;
            sizePopupList.selection = t.ToString();
            // The color comes from the top eight bits.
            t = (int)(num & 0xff000000) >> 24;
            colorPopupList.selection = t.ToString();
        } else if( strs.Length > 0 ) {
            long valNum;
            string valStr;
            if( UIString.TryParseParam(strs, (int)CustomIndex.Position, out valNum, out valStr) ) {
                positionPopupList.selection = valStr;
            } else {
                positionPopupList.selection = valStr;
            }
            
            if( UIString.TryParseParam(strs, (int)CustomIndex.Item, out valNum, out valStr) ) {
                itemPopupList.selection = valStr;
            } else {
                itemPopupList.selection = valStr;
            }
            
            if( UIString.TryParseParam(strs, (int)CustomIndex.Size, out valNum, out valStr) ) {
                sizePopupList.selection = valStr;
            } else {
                sizePopupList.selection = valStr;
            }
            
            if( UIString.TryParseParam(strs, (int)CustomIndex.Color, out valNum, out valStr) ) {
                colorPopupList.selection = valStr;
            } else {
                colorPopupList.selection = valStr;
            }
        } else {
            DefaultParamUi();
        }
    }
    
    protected override void DefaultParamUi() {
        // Empty text in all four inputs also clears their default text and the preview values.
        _SetPositionInputText(string.Empty);
        _SetItemInputText(string.Empty);
        _SetSizeInputText(string.Empty);
        _SetColorInputText(string.Empty);
    }
    
    void _SetPositionInputText(string text) {
        inputPosition.text = text;
        inputPosition.defaultText = text;
        _UpdatePreviewLabel(text);
    }
    
    void _SetItemInputText(string text) {
        inputItem.text = text;
        inputItem.defaultText = text;
        _UpdatePreviewLabel(text);
    }
    
    void _SetSizeInputText(string text) {
        inputSize.text = text;
        inputSize.defaultText = text;
        _UpdatePreviewLabel(text);
    }
    
    void _SetColorInputText(string text) {
        inputColor.text = text;
        inputColor.defaultText = text;
        _UpdatePreviewLabel(text);
    }
    
    /// <summary>
    /// Ignores its argument and rebuilds the label from the current text of all four inputs, so any
    /// handler can call it after changing a single input.
    /// </summary>
    void _UpdatePreviewLabel(string text) {
        long valNum;
        string p;
        // A numeric position from 1 to 25 maps to PositionArray()[n-1], so "1" gives entry 0.
        // Other numbers show DoNotShowStr, and non-numeric text such as a variable name is shown
        // as typed.
        if( long.TryParse(inputPosition.text, out valNum) ) {
            if( valNum > 0 && valNum < 26 ) {
                p = UIString.Screen.PositionArray()[valNum-1];
            } else {
                p = UIString.Screen.DoNotShowStr;
            }
        } else {
            p = inputPosition.text;
        }
        
        long c;
        string u;
        if( long.TryParse(inputColor.text, out c) ) {
            // A color from 1 to 9 indexes ColorArray() directly, any other number uses entry 0,
            // and non-numeric text is shown as typed.
            if( c > 0 && c < 10 ) {
                u = UIString.Screen.ColorArray()[c];
            } else {
                u = UIString.Screen.ColorArray()[0];
            }
        } else {
            u = inputColor.text;
        }
        
        // Produces "[Position:p],[Item:i],[Size:s],[Color:c]" with the field names localized.
        previewLabel.text = string.Format(
            "[{0}:{4}],[{1}:{5}],[{2}:{6}],[{3}:{7}]",
            Localization.Instance.Get("Position"),
            Localization.Instance.Get("Item"),
            Localization.Instance.Get("Size"),
            Localization.Instance.Get("Color"),
            p, inputItem.text, inputSize.text, u
        );
    }
}
