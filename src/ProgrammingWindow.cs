/*
 * Hosts the program editor and its child windows, forwarding OnRegisterEvent and OnLoadData to
 * each of them. Registration wires the optional cut, copy and paste buttons to TaskEditor.Source
 * and re-evaluates their enabled state whenever something is picked, cut, copied or pasted.
 * Opening any outline window narrows the editor's view range, and closing it restores the range
 * and deselects the matching tab. Open creates a default task source when none is open and shows
 * the controller window, which can switch to the instruction outline once.
 */
using System;
using UnityEngine;

public class ProgrammingWindow : MainWindowBase
{
    #region Define Field
    public WorkspaceWindow          workspaceWindow;
    public DeviceVariableWindow     deviceVariableWindow;
    public UITabButtonGroup         outlineTabGroup;

    public InstructionOutLineWindow instructionWindow;
    public VariableOutLineWindow    variableWindow;
    public FunctionOutLineWindow    functionWindow;
    public FindOutLineWindow        searchWindow;
    public ErrorOutLineWindow       errorWindow;

    public ReplaceItemWindow        replaceWindow;
    public DeviceDownloadMenuWindow            downloadWindow;
    public PrintDocumentWindow      printWindow;
    
    public UILabel                  controllerLabel;
    
    public UICommonButton   undoButton;
    public UICommonButton   redoButton;
    public UICommonButton   cutButton;
    public UICommonButton   copyButton;
    public UICommonButton   pasteButton;
    #endregion
    #region Control Method
    public override void OnRegisterEvent()
    {
        workspaceWindow.OnRegisterEvent();
        deviceVariableWindow.OnRegisterEvent();
        instructionWindow.OnRegisterEvent();
        variableWindow.OnRegisterEvent();
        functionWindow.OnRegisterEvent();
        searchWindow.OnRegisterEvent();
        errorWindow.OnRegisterEvent();
        replaceWindow.OnRegisterEvent();
        downloadWindow.OnRegisterEvent();
        printWindow.OnRegisterEvent();

        // Each button is optional; whether it exists is captured once here and reused by the
        // handlers below, so a button assigned after registration is neither wired nor updated.
        bool cutButtonEnable                = cutButton != null;
        bool copyButtonEnable               = copyButton != null;
        bool pasteButtonEnable              = pasteButton != null;
        if (cutButtonEnable)
            cutButton.onClick               = TaskEditor.Source.OnCut;
        if (copyButtonEnable)
            copyButton.onClick              = TaskEditor.Source.OnCopy;
        if (pasteButtonEnable)
            pasteButton.onClick             = TaskEditor.Source.OnPaste;
        
        // Cut and copy are enabled whenever something is picked; paste also needs the clipboard's
        // current format to equal the format TaskEditor.Source last copied.
        Action checkButtonEnable = () => {
            bool isPicked                   = TaskEditor.Source.IsPicked;
            string format                   = ClipboardHelper.GetFormat();
            
            if (cutButtonEnable)
                cutButton.IsEnabled         = isPicked;
            if (copyButtonEnable)
                copyButton.IsEnabled        = isPicked;
            if (pasteButtonEnable)
                pasteButton.IsEnabled       = (isPicked && format == TaskEditor.Source.copiedFormat);
        };
        
        // Button state is refreshed only through these events, so when none of the buttons exist
        // nothing subscribes.
        if (cutButtonEnable || copyButtonEnable || pasteButtonEnable)
        {
            TaskEditor.Source.onPick        += (item) => {  checkButtonEnable();    };
            
            TaskEditor.Source.onCopy        += checkButtonEnable;
            TaskEditor.Source.onCut         += checkButtonEnable;
            TaskEditor.Source.onPaste       += checkButtonEnable;
        }

        
        // Closing an outline window calls ChangeViewRange(true) and deselects its own tab, found
        // by its Index.OutlineTab value; the open handlers below call ChangeViewRange(false).
        instructionWindow.onClose            = () =>
        {
            TaskEditor.Source.ChangeViewRange(true);
            outlineTabGroup.tabList[(int)Index.OutlineTab.Instruction].SelectedState = SelectedState.Deselected;
        };
        
        variableWindow.onClose              = () =>
        {
            TaskEditor.Source.ChangeViewRange(true);
            outlineTabGroup.tabList[(int)Index.OutlineTab.Variable].SelectedState = SelectedState.Deselected;
        };
        
        functionWindow.onClose              = () =>
        {
            TaskEditor.Source.ChangeViewRange(true);
            outlineTabGroup.tabList[(int)Index.OutlineTab.Function].SelectedState = SelectedState.Deselected;
        };
        
        searchWindow.onClose                = () =>
        {
            TaskEditor.Source.ChangeViewRange(true);
            outlineTabGroup.tabList[(int)Index.OutlineTab.Search].SelectedState = SelectedState.Deselected;
        };
        
        errorWindow.onClose                 = () =>
        {
            TaskEditor.Source.ChangeViewRange(true);
            outlineTabGroup.tabList[(int)Index.OutlineTab.Error].SelectedState = SelectedState.Deselected;
        };
        
        instructionWindow.onOpen             = () =>
        {
            TaskEditor.Source.ChangeViewRange(false);
        };
        
        variableWindow.onOpen               = () =>
        {
            TaskEditor.Source.ChangeViewRange(false);
        };
        
        functionWindow.onOpen               = () =>
        {
            TaskEditor.Source.ChangeViewRange(false);
        };
        
        searchWindow.onOpen                 = () =>
        {
            TaskEditor.Source.ChangeViewRange(false);
        };
        
        errorWindow.onOpen                  = () =>
        {
            TaskEditor.Source.ChangeViewRange(false);
        };
        
    }
    public override void OnLoadData()
    {
        // Each child window loads its own data, in the same order as registration.
        workspaceWindow.OnLoadData();
        deviceVariableWindow.OnLoadData();
        instructionWindow.OnLoadData();
        variableWindow.OnLoadData();
        functionWindow.OnLoadData();
        searchWindow.OnLoadData();
        errorWindow.OnLoadData();
        replaceWindow.OnLoadData();
        downloadWindow.OnLoadData();
        printWindow.OnLoadData();
    }
    
    public override void Open()
    {
        base.Open();

        // Runs only in play mode when no task source is open: a default source is created and
        // loaded into the workspace.
        if (Application.isPlaying && (TSKCommon.IsOpen == false))
        {
            TSKCommon.DefaultSrc();
            GUIMain.programWindow.workspaceWindow.LoadTaskSource();
            
            // On mobile the top window is closed before the controller window opens.
            if (PlatformPluginsManager.IsMobile)
                GUIMain.topWindow.Close();
                
            GUIMain.controllerWindow.Open();
            // Confirming the controller window switches to the Instruction tab once; both OK and
            // Cancel clear onOK, so later confirmations do not switch tabs again.
            GUIMain.controllerWindow.onOK = () => {
                outlineTabGroup.Tab((int)Index.OutlineTab.Instruction);
                GUIMain.controllerWindow.onOK = null;
            };
            GUIMain.controllerWindow.onCancel = () => {
                GUIMain.controllerWindow.onOK = null;
            };
        }
    }
    
    public void UpdateController()
    {
        // Shows the platform followed by its version in parentheses.
        controllerLabel.text                = string.Format("{0} ({1})", TSKCommon.Platform, TSKCommon.PlatformVersion);
    }
    #endregion
}
