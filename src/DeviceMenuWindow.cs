/*
 * Base menu window whose port list button opens the shared port window when clicked.
 */
using UnityEngine;


public abstract class DeviceMenuWindow : MainWindowBase
{
    public UICommonButton portListButton;

    public override void OnRegisterEvent()
    {
        portListButton.onClick += GUIMain.portWindow.Open;
    }

    public override void OnLoadData()
    {
        
    }
}
