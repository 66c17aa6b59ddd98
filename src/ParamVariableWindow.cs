/*
 * Edits a single variable name written to param_2. The name is typed into inputVariable or chosen
 * from a popup of variables, whose selection is copied into the input by SelectProcess, and it
 * must pass CheckNameString before it is accepted. SetParamUi preselects Param1 when it is a known
 * variable, otherwise the first variable, and on desktop may move keyboard focus to the input.
 */
using UnityEngine;

public class ParamVariableWindow : ParamWindowBase {
    public UIInput inputVariable;
    public PopupListWindow variableWindow;
    
	public override void OnRegisterEvent(){
        base.OnRegisterEvent();
        
        variableWindow.OnRegisterEvent();
        
        variableWindow.onSelectionChange += SelectProcess;
        
        // A submit presses the parent's OK button only when Return or keypad Enter went down this
        // frame; other submits do nothing.
        inputVariable.onSubmit += (string text) => {
            if( Input.GetKeyDown( KeyCode.Return ) || Input.GetKeyDown( KeyCode.KeypadEnter ) ) {
                parentWindow.okButton.onClick.Invoke();
            }
        };
	}
	
	public override void OnLoadData(){
        base.OnLoadData();
        
        variableWindow.OnLoadData();
	}
	
	public override void DefaultKeyFocus() {
        inputVariable.KeyFocus();
    }
    
    public override void UpdateParam(){
        DeviceVariableWindow.returnParam[(int)DeviceVariableWindow.ParamIndex.param_2] = inputVariable.text;
    }
    
    public override bool CheckValidParameters() {
        if( TSKCommon.CheckNameString(inputVariable.text) ) {
            return true;
        } else {
            GUIMainBase.Log(GUIMainBase.LogType.Error, Localization.Instance.Get("msg_IncorrectName"), false);
            return false;
        }
    }
    
    protected override void InitUi() {
        base.InitUi();
        string[] varOption = TSKCommon.getVarList();
        variableWindow.items.Clear();
        variableWindow.items.AddRange(varOption);
    }
    
    protected override void DefaultParamUi() {
        variableWindow.selection = variableWindow.items.Count > 0 ? variableWindow.items[0] : string.Empty;
    }
    
    protected override void SetParamUi() {
        if( CategoryIsNotMatch || Param1IsEmpty ) {
            DefaultParamUi();
            _CheckMouseSelecting();
            return;
        }
        
        string param = Param1String;
        if( variableWindow.items.Contains(param) ) {
            variableWindow.selection = param;
        } else {
            // A Param1 that is not in the variable list falls back to the first variable, or to
            // empty text when there are no variables.
            variableWindow.selection = variableWindow.items.Count > 0 ? variableWindow.items[0] : string.Empty;
        }
        
        _CheckMouseSelecting();
    }
    
    void _CheckMouseSelecting() {
        // The input is focused and selected only on computer platforms, and only when the left
        // mouse button was released this frame.
        if( PlatformPluginsManager.IsComputer ) {
            if (Input.GetMouseButtonUp(0)) {
                inputVariable.KeyFocus();
                inputVariable.selected = true;
            }
        }
    }
    
    public override void Close() {
        base.Close();
        // Runs after the base close, leaving the input unselected for the next opening.
        inputVariable.selected = false;
    }
    
    void SelectProcess(string text) {
        // Both the text and the default text take the chosen variable.
        inputVariable.text = text;
        inputVariable.defaultText = text;
    }
}
