/*
 * Shows the home screen: it holds the example, user example, recent project, settings, about and
 * remote-control sub-windows and connects tab and footer buttons to handlers on the editor
 * singleton. OnRegisterEvent first passes registration down to each sub-window, then assigns the
 * click handlers. OnLoadData passes data loading to the same sub-windows, except the
 * remote-control window.
 */
using UnityEngine;

public class HomeWindow : MainWindowBase
{
	#region exposed MonoBehavior's members
	#region components
	public BuiltInExamplesWindow builtInExampleWindow;
	public UsersExamplesWindow usersExamplesWindow;
	public RecentProjectWindow recentProjectWindow;
	public SettingWindow settingWindow;
	public AboutWindow aboutWindow;
	public DeviceRemoconMenuWindow remoconWindow;
	#endregion

	#region tabs
	public UITabButton2 exampleButton;
	public UITabButton2 recentlyButton;	// for mobile
	public UITabButton2 preferencesButton;
	public UITabButton2 aboutButton;
	#endregion

	#region footers
	public UICommonButton newProjectButton;
	public UICommonButton openProjectButton;
	public UICommonButton closeProjectButton;
	public UICommonButton saveProjectButton;
	public UICommonButton saveAsProjectButton;
	#endregion 
	#endregion

	public override void OnRegisterEvent()
	{
		builtInExampleWindow.OnRegisterEvent();
		usersExamplesWindow.OnRegisterEvent();
		recentProjectWindow.OnRegisterEvent();
		settingWindow.OnRegisterEvent();
		aboutWindow.OnRegisterEvent();

		// tabs
		exampleButton.onClick = GUIMain.OnClickExampleTab;
		// This tab is optional and is null-checked, while every other button here is assumed to be
		// assigned.
		if (recentlyButton != null)
			recentlyButton.onClick = GUIMain.OnClickRecentlyTab;
		preferencesButton.onClick = GUIMain.OnClickPreferenceTab;
		aboutButton.onClick = GUIMain.OnClickAboutTab;
		
		// footer 
		newProjectButton.onClick = GUIMain.OnClickNewFile;
		openProjectButton.onClick = GUIMain.OnClickOpen;
		closeProjectButton.onClick = GUIMain.OnClickClose;
		saveProjectButton.onClick = GUIMain.OnClickSave;
		saveAsProjectButton.onClick = GUIMain.OnClickSaveAs;

		// Built-in examples open through the editor's example handler, while user examples go
		// straight to OpenTaskProcess.
		builtInExampleWindow.OnOpenExample = GUIMain.OnClickOpenExample;
		usersExamplesWindow.OnOpenExample = GUIMain.OpenTaskProcess;

		// The remote-control window is registered only on mobile, and OnLoadData never loads it.
		if (PlatformPluginsManager.IsMobile)
			remoconWindow.OnRegisterEvent();
	}

	#region implement IDataLoader Interface
	public override void OnLoadData()
	{
		builtInExampleWindow.OnLoadData();
		usersExamplesWindow.OnLoadData();
		recentProjectWindow.OnLoadData();
		settingWindow.OnLoadData();
		aboutWindow.OnLoadData();
	}
	#endregion 
}
