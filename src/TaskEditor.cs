/*
 * Drives the task editor screen. It wires its child windows, creates, opens, closes and saves task
 * files, and exports the current task as text or as PNG pages. Loading reads a file or text asset
 * into TSKCommon's source tree, then refreshes the workspace and controller views. Saving writes a
 * version and platform header, then one line per TSKCommon.srcList element. Actions that would
 * discard an open task go through confirmWindow, whose onOK runs the action later; _UpdateFileName
 * records the path that a cancelled overwrite falls back to.
 */
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Task editor.
/// </summary>
public class TaskEditor : GUIMainBase
{
	/// <summary>
	/// Set in OnAwakeData from the programming window's workspace and read by other controls
	/// through this static property; it is null until then.
	/// </summary>
	public static UITaskSource Source { get; private set; }

	public static bool IsTutorialMode = true;

    public UITabButtonGroup mainTab;

	public HomeWindow homeWindow;

	public ProgrammingWindow programWindow;

	public MonitoringWindow monitorWindow;
	
	public ControllerWindow controllerWindow;

	public TopFrameWindow topWindow;

	public PortListWindow portWindow;

	public Window initWindow;

	public Camera printCamera;

	public SourceImageCaptureWindow printTargetWindow;

	protected override void OnAwakeData()
	{
		base.OnAwakeData();
		HwProperty.Initialize();

		// Later steps such as OnClickNewFile and _CloseTask call Source.Clear, so this assignment
		// must have run before them.
		Source = programWindow.workspaceWindow.source;
		Source.SetShowBox(true);
		Source.Initialize();
	}

	protected override void OnAwakeEvent()
	{
		homeWindow.OnRegisterEvent();

		programWindow.OnRegisterEvent();

		monitorWindow.OnRegisterEvent();

		controllerWindow.OnRegisterEvent();

		topWindow.OnRegisterEvent();

		portWindow.OnRegisterEvent();

		printTargetWindow.OnRegisterEvent();

		// Re-evaluates the Save and Close buttons whenever the platform changes, in addition to
		// the check at the end of OnLoadUI.
		TSKCommon.onChangePlatform += _CheckEnableButtons;

		// Registers one key pair for the native dialogs: _OpenWinform is later called with "Open"
		// or "Save", and both accept .tskx and .tsk.
		_InitializeDialogThread(new WinformThread.KeyExtensionPair[]
		{
	        new WinformThread.KeyExtensionPair
            {
	            openKey = "Open",
	            saveKey = "Save",
	            extensions = new string[] { "tskx", "tsk" }
	        }
		});
	}

	protected override void OnLoadUI()
	{
		homeWindow.OnLoadData();

		programWindow.OnLoadData();

		monitorWindow.OnLoadData();
		
		controllerWindow.OnLoadData();

		topWindow.OnLoadData();

		portWindow.OnLoadData();

		printTargetWindow.OnLoadData();

		// Runs after every window has loaded, so the buttons it toggles exist and match whether a
		// task is open.
		_CheckEnableButtons();
	}

	protected override IEnumerator OnLoadUIAsync()
	{
		progressWindow.SetText("Loading UI...", string.Empty);
		progressWindow.Open();

		if (initWindow != null)
		{
			initWindow.Open();
		}

		// The flag is cleared first so a direct launch load runs once; only .tskx or .tsk paths
		// are opened, and other extensions are ignored without updating the name label.
		if (_directlyLoading)
		{
			_directlyLoading = false;

			if(Path.GetExtension(_fileFullPath) == ".tskx" || Path.GetExtension(_fileFullPath) == ".tsk")
			{
				Log(LogType.Error, "---------------------------", true);				
				Log(LogType.Notice, "" + _fileName.Replace('\\', '/'), true);
				Log(LogType.Notice, "" + _fileDirectory.Replace('\\', '/'), true);
				Log(LogType.Notice, "" + _fileFullPath.Replace('\\', '/'), true);

				UnityEngine.Debug.Log("Directly Load : " + _fileFullPath);
				OpenTaskProcess(_fileFullPath);
			}
		}
		else
		{
			_UpdateFileName();
		}

		// The first launch waits 2.5 seconds and later ones wait 1 second, because the flag is
		// written as the string form of true only after the wait.
		string notFirst = Configuration.GetValue("NotFirst");
		yield return new WaitForSeconds(notFirst == bool.TrueString ? 1.0f : 2.5f);
		Configuration.SetValue("NotFirst", bool.TrueString);

		// Update checks are skipped on mobile; the progress window closes only after this step.
		if (!PlatformPluginsManager.IsMobile)
		{
			AutoCheckForUpdates();
		}

		progressWindow.Close();
	}

	protected override void OnQuitUI()
	{
		base.OnQuitUI();
		// The Bluetooth disconnect runs as a coroutine after the base quit handling.
		StartCoroutine(PlatformPluginsManager.bluetooth.DoDisconnect());
	}

	protected override void OnClickQuit()
    {
        // With a task open, OK quits the application on computers but only closes the task on
        // other platforms; with no task open, the base handler runs directly.
        System.Action close = () =>
        {
            if (PlatformPluginsManager.IsComputer)
            {
                _Quit();
            }
            else
            {
                _CloseTask();
            }
        };
        if (TSKCommon.IsOpen)
        {
            confirmWindow.textViewer.Text = "msg_CloseQuestion";
            confirmWindow.onCancel = null;
            confirmWindow.onOK = close;
            confirmWindow.Open();
        }
        else
        {
            base.OnClickQuit();
        }
	}

	private void _CheckEnableButtons()
	{
		bool isOpen = TSKCommon.IsOpen;
		homeWindow.closeProjectButton.IsEnabled = isOpen;
		homeWindow.saveProjectButton.IsEnabled = isOpen;
		homeWindow.saveAsProjectButton.IsEnabled = isOpen;
		// saveButton is tested through Unity's object conversion, so the top window may lack it.
		if (topWindow.saveButton)
		{
			topWindow.saveButton.IsEnabled = isOpen;
		}
	}

	/// <summary>
	/// Empties TSKCommon's source and the path but not the workspace view, which callers clear or
	/// reload themselves.
	/// </summary>
	private void _InitializeData()
	{
		TSKCommon.ClearSrc();
		SetFilePath(string.Empty);
	}

	public void OnClickHomeTab()
	{
		mainTab.Tab((int)Index.MainTab.Home);
	}

	/// <summary>
	/// Each sub-tab handler first switches to the Home main tab, then selects the matching button
	/// in the home window's own tab group.
	/// </summary>
	public void OnClickExampleTab()
	{
		mainTab.Tab((int)Index.MainTab.Home);
		homeWindow.exampleButton.tabGroup.Tab(homeWindow.exampleButton);
	}
	
	public void OnClickRecentlyTab()
	{
		mainTab.Tab((int)Index.MainTab.Home);
		homeWindow.recentlyButton.tabGroup.Tab(homeWindow.recentlyButton);
	}

	public void OnClickPreferenceTab()
	{
		mainTab.Tab((int)Index.MainTab.Home);
		homeWindow.preferencesButton.tabGroup.Tab(homeWindow.preferencesButton);
	}

	public void OnClickAboutTab()
	{
		mainTab.Tab((int)Index.MainTab.Home);
		homeWindow.aboutButton.tabGroup.Tab(homeWindow.aboutButton);
	}

	public void OnClickNewFile()
	{
        // The new task has no path after _InitializeData, so a later Save falls through to Save
        // As.
        System.Action newFile = () =>
        {
            _InitializeData();
            Source.Clear();
            _UpdateFileName();
            mainTab.Tab((int)Index.MainTab.Programming);
            if (PlatformPluginsManager.IsMobile)
            {
                topWindow.Close();
            }
        };

        if (TSKCommon.IsOpen)
        {
            confirmWindow.onCancel = null;
            confirmWindow.onOK = newFile;
            confirmWindow.textViewer.Text = "msg_CloseQuestion";
            confirmWindow.Open();
        }
        else
        {
            newFile();
        }
    }

	public void OnClickOpen()
    {
        // Windows uses the native dialog registered in OnAwakeEvent and opens whatever
        // _fileFullPath holds when its callback runs; mobile and macOS use the in-app file window;
        // other platforms do nothing.
        if (PlatformPluginsManager.IsWindows)
		{
            _OpenWinform("Open", () =>
            {
                OpenTaskProcess(_fileFullPath);
                dimWindow.Close();
            }, null);
        }
        else if (PlatformPluginsManager.IsMobile || PlatformPluginsManager.IsOSX)
        {
            IFileWindow fw = PlatformPluginsManager.GetFileWindow();
            fw.SetFileEndsWith(new string[] { ".tskx", ".tsk" });
            fw.SetFileIcons(new string[] { "Icon_TSKX", "Icon_TSK" });
            fw.SetSaveOrOpen(false);
            fw.SetCancelAction(null);
            fw.SetOkAction(() =>
            {
                // Only a chosen file is opened, and its folder is stored under dialogPathKey;
                // otherwise the window reopens with its save name cleared.
                if (fw.FileOrDirectory)
                {
                    string curPath = fw.CurrentOpenPath;
                    if (!string.IsNullOrEmpty(curPath))
                    {
                        OpenTaskProcess(curPath);
                        Configuration.SetValue("dialogPathKey", Path.GetDirectoryName(curPath));
                    }
                }
                else
                {
                    fw.CurrentSaveName = string.Empty;
                    fw.Open();
                }
            });
            fw.Open();
        }        
	}

	public void OnClickClose()
	{
        // With no task open there is nothing to confirm or close.
        if (!TSKCommon.IsOpen)
        {
            return;
        }

		confirmWindow.onCancel = null;
		confirmWindow.onOK = () =>
		{
			_CloseTask();
		};
		confirmWindow.textViewer.Text = "msg_CloseQuestion"; 
		confirmWindow.Open();
	}	

	/// <summary>
	/// Asks no confirmation itself; every caller shown does that before reaching it.
	/// </summary>
	private void _CloseTask()
	{
        _InitializeData();
        Source.Clear();
        mainTab.Tab((int)Index.MainTab.Home);
        _UpdateFileName();        
    }
	
	public void OnClickSave()
	{
		// An empty path or a legacy .tsk path goes through Save As, so "b.tsk" leads to the dialog
		// while "b.tskx" is written directly.
		if (string.IsNullOrEmpty(_fileFullPath) || _fileFullPath.EndsWith(".tsk"))
		{
			OnClickSaveAs();
		}
		else
		{
			_SaveProcess(false);
		}
	}

	public void OnClickSaveAs()
    {
        if (PlatformPluginsManager.IsWindows)
		{
            _OpenWinform("Save", () =>
            {
                _SaveProcess(true);
                dimWindow.Close();
            }, null);
        }
        else if (PlatformPluginsManager.IsMobile || PlatformPluginsManager.IsOSX)
        {
            IFileWindow fw = PlatformPluginsManager.GetFileWindow();
            fw.SetFileEndsWith(new string[] { ".tskx", ".tsk" });
            fw.SetFileIcons(new string[] { "Icon_TSKX", "Icon_TSK" });
            fw.SetSaveOrOpen(true);
            fw.SetCancelAction(null);
            fw.SetOkAction(() =>
            {
                // An empty save name reopens the dialog; a filled one stores the full path as the
                // current file before _SaveProcess(true) checks for an overwrite.
                if (!string.IsNullOrEmpty(fw.CurrentSaveName))
                {
                    string curPath = fw.CurrentSavePath;
                    if (!string.IsNullOrEmpty(curPath))
                    {
                        SetFilePath(Path.GetFullPath(curPath));
                        _SaveProcess(true);
                        Configuration.SetValue("dialogPathKey", Path.GetDirectoryName(curPath));
                    }
                }
                else
                {
                    fw.CurrentSaveName = string.Empty;
                    fw.Open();
                }
            });
            fw.Open();
        }
    }

	public void OnClickOpenExample(TextAsset asset)
	{
        // Examples come from a TextAsset, so no file path is set and a later Save falls through to
        // Save As.
        System.Action open = () =>
        {
            _InitializeData();
            _LoadProcess(asset);
            if (PlatformPluginsManager.IsMobile)
            {
                topWindow.Close();
            }
            _UpdateFileName();
        };

        if (!TSKCommon.IsOpen)
        {
            open();
        }
        else
        {
            confirmWindow.onCancel = null;
            confirmWindow.onOK = open;
            confirmWindow.textViewer.Text = "msg_CloseQuestion"; 
            confirmWindow.Open();
        }
	}

	public void OpenEmptyTask(string filePath)
	{
        // The first load returns at once if the file does not exist yet; the default source, a
        // fixed platform name and a fixed version are then written with _SaveProcess(false) and
        // read back, so the views show what was saved.
        System.Action open = () =>
        {
            _InitializeData();
            _LoadProcess(filePath);
            SetFilePath(filePath);
            _UpdateFileName();

            TSKCommon.DefaultSrc();
            TSKCommon.Platform = "OpenCM7.0";
            TSKCommon.PlatformVersion = "2.0";
            _SaveProcess(false);
            _LoadProcess(filePath);

            if (PlatformPluginsManager.IsMobile)
            {
                topWindow.Close();
            }
        };

        if (!TSKCommon.IsOpen)
        {
            open();
        }
        else
        {
            confirmWindow.onCancel = null;
            confirmWindow.onOK = open;
            confirmWindow.textViewer.Text = "msg_CloseQuestion"; 
            confirmWindow.Open();
        }
	}

    public void OpenTaskProcess(string filePath)
    {
        // The path is set after the load, so if _LoadProcess throws, the path stays empty as
        // _InitializeData left it.
        System.Action open = () =>
        {
            _InitializeData();
            _LoadProcess(filePath);
            if (PlatformPluginsManager.IsMobile)
            {
                topWindow.Close();
            }
            SetFilePath(filePath);
            _UpdateFileName();
        };

        if (!TSKCommon.IsOpen)
        {
            open();
        }
        else
        {
            confirmWindow.onCancel = null;
            confirmWindow.onOK = open;
            confirmWindow.textViewer.Text = "msg_CloseQuestion";
            confirmWindow.Open();
        }
    }

	private void _LoadProcess(string filePath)
	{
        // A missing file is skipped without any message.
        if (!File.Exists(filePath))
        {
            return;
        }
        UnityEngine.Debug.Log("Open Task File :" + filePath);

		FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        StreamReader sr = new StreamReader(fs, System.Text.Encoding.UTF8);
		// Only the file name is kept; ExportTXT and ExportPNG derive their output names from it.
		TSKCommon.currentSourceName = Path.GetFileName(filePath);

		try
		{
			_LoadSource(sr);
		}
		finally
		{
			fs.Close();
			sr.Close();
		}

		// Reached only when _LoadSource did not throw, so only loaded files enter the recent list.
		homeWindow.recentProjectWindow.ApplyRecentFile(filePath);
	}

	private void _LoadProcess(TextAsset asset)
    {
        if (asset == null)
        {
            return;
        }
		StringReader sr = new StringReader(asset.text);
        TSKCommon.currentSourceName = asset.name;
        
        _LoadSource(sr);
		sr.Close();
	}

	/// <summary>
	/// Parses the reader into TSKCommon's source tree, then reloads the workspace and refreshes
	/// both controller views, so these run only after the tree is rebuilt, before the Programming
	/// tab is shown.
	/// </summary>
	private void _LoadSource(TextReader tReader)
	{
        TSKCommon.makeSrcTree(tReader);
        programWindow.workspaceWindow.LoadTaskSource();
        programWindow.UpdateController();
        monitorWindow.UpdateController();
        mainTab.Tab((int)Index.MainTab.Programming);
    }

	private void _SaveProcess(bool saveAs)
	{
		if (string.IsNullOrEmpty(_fileFullPath))
        {
            return;
        }

        // A legacy path is switched before the existence check and the write, so "b.tsk" becomes
        // "b.tskx" and the .tsk file itself is left as it was.
        _fileFullPath = _fileFullPath.EndsWith(".tsk") ? _fileFullPath + "x" : _fileFullPath;
        UnityEngine.Debug.LogWarning(_fileFullPath);
        System.Action save = () =>
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Three header lines come first: the format version with two decimals, the
                // platform version and the platform name; each source element then follows on its
                // own line.
                sb.Append(string.Format("version {0:f2}\n", 4.0f));
                sb.Append(string.Format("cm_version {0}\n", TSKCommon.PlatformVersion));
                sb.Append(string.Format("platform {0}\n", TSKCommon.Platform));

                for (int n = 0; n < TSKCommon.srcList.Count; n++)
                {
                    sb.Append(TSKCommon.srcList[n].toString());
                    sb.Append("\n");
                }

                File.WriteAllText(_fileFullPath, sb.ToString(), System.Text.Encoding.UTF8);
            }
            catch (System.Exception e)
            {
                // On failure the method returns early, so the name label and the recent list are
                // not updated.
                UnityEngine.Debug.LogError(e.Message);
                Log(LogType.Error, "msg_FailedSave", true);
                return;
            }

            _UpdateFileName();

            homeWindow.recentProjectWindow.ApplyRecentFile(_fileFullPath);

            Log(LogType.Notice, "msg_SucceedSave", true);
        };
        // Only Save As asks before overwriting; cancelling restores _prevFileFullPath, the path
        // last recorded by _UpdateFileName.
        if (saveAs && File.Exists(_fileFullPath))
        {
            confirmWindow.onCancel = () =>
            {
                SetFilePath(_prevFileFullPath);
            };
            confirmWindow.onOK = save;
            confirmWindow.textViewer.Text = "msg_FileAlreadyExist";
            confirmWindow.Open();
        }
        else
        {
            save();
        }
    }

    private void _UpdateFileName()
    {
        // Shows the name with _selectedExtension, or nothing when there is no name, and records
        // the current path as the one a cancelled overwrite returns to.
        string fileName = string.IsNullOrEmpty(_fileName) ? string.Empty : string.Format("{0}.{1}", _fileName, _selectedExtension);
        topWindow.SetFileName(fileName);
        _prevFileFullPath = _fileFullPath;
    }

	private IEnumerator _MakeImageToPrint(List<Texture2D> printImages)
	{
		// LoadTaskSourceImage lays out a page starting at startIndex and returns where the next
		// page starts, or -1 after the last one; each page is rendered after the frame ends at a
		// fixed 1040 by 1520 size.
		int startIndex = 0;
		while (true)
		{
			startIndex = printTargetWindow.LoadTaskSourceImage(startIndex);

			yield return new WaitForEndOfFrame();

			RenderTexture rt = new RenderTexture(1040, 1520, 24);
			rt.filterMode = FilterMode.Point;
			Texture2D screenShot = new Texture2D(1040, 1520, TextureFormat.RGB24, false);

			printCamera.targetTexture = rt;
			printCamera.enabled = true;
			printCamera.Render();
			// ReadPixels copies from the active render texture, so rt is made active for the read;
			// the active texture and camera target are reset before rt is destroyed.
			RenderTexture.active = rt;

			screenShot.ReadPixels(new Rect(0, 0, 1040, 1520), 0, 0);

			printCamera.enabled = false;
			RenderTexture.active = null;
			printCamera.targetTexture = null;
			Destroy(rt);

			printImages.Add(screenShot);

			// The page that returned -1 is added before the loop ends, so the list holds at least
			// one image.
			if (startIndex == -1)
			{
				break;
			}
		}
	}

	private string _MakeTextToPrint()
	{
		string space = " ";

		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		// Index -1 writes the header with the platform and source name, Noname if empty; item
		// lines are numbered from 1 with a leading space below 10, so " 9 : " lines up with "10 :
		// ".
		for (int n = -1; n < Source.items.Count; n++)
		{
			if (n == -1)
			{
				sb.AppendLine(string.Format("  [{0}] - {1}", TSKCommon.Platform, string.IsNullOrEmpty(TSKCommon.currentSourceName) ? "Noname" : TSKCommon.currentSourceName));
			}
			else
			{
				sb.Append(string.Format("{0}{1} : ", (n < 9 ? space : string.Empty), (n + 1).ToString()));
				sb.AppendLine(Source.items[n].ToString());
			}
		}

		// Tabs are widened to four spaces.
		return sb.ToString().Replace("\t", "    ");
	}

	public IEnumerator ExportTXT()
	{
		progressWindow.SetText("Waiting...", string.Empty);
		progressWindow.Open();

		string desktop = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
		string fileName = Path.GetFileNameWithoutExtension(TSKCommon.currentSourceName);
		if (string.IsNullOrEmpty(fileName))
		{
			fileName = "Noname " + System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
		}
		// Output goes to a folder named after the source, inside a fixed folder on the desktop; an
		// unnamed task gets "Noname" plus a timestamp down to the second.
		string directory = Path.Combine(Path.Combine(desktop, "NORSALIO"), fileName);
		string path = Path.Combine(directory, fileName + ".txt");

		if (!Directory.Exists(directory))
		{
			Directory.CreateDirectory(directory);
		}

		File.WriteAllText(path, _MakeTextToPrint());

		yield return new WaitForSeconds(0.25f);

		progressWindow.Close();

		// Opens the output folder in explorer.exe after the progress window has closed.
		Process.Start("explorer.exe", directory);
	}

	public IEnumerator ExportPNG()
	{
		progressWindow.SetText("Waiting...", string.Empty);
		progressWindow.Open();

		List<Texture2D> printImages = new List<Texture2D>();
		List<byte[]> imageStream = new List<byte[]>();

		yield return StartCoroutine(_MakeImageToPrint(printImages));
		Log(LogType.Notice, Localization.Instance.Get("Images Total") + " : " + printImages.Count, true);

		string desktop = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
		string fileName = Path.GetFileNameWithoutExtension(TSKCommon.currentSourceName);
		if (string.IsNullOrEmpty(fileName))
		{
			fileName = "Noname " + System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
		}
		string directory = Path.Combine(Path.Combine(desktop, "NORSALIO"), fileName);

		if (!Directory.Exists(directory))
		{
			Directory.CreateDirectory(directory);
		}

		// Several pages are numbered from 1, as name_1.png and name_2.png, with a frame yielded
		// after each write; a single page is saved as name.png.
		if (printImages.Count > 1)
		{
			for (int n = 0; n < printImages.Count; n++)
			{
				string path = Path.Combine(directory, fileName + "_" + (n + 1) + ".png");
				byte[] bytes = printImages[n].EncodeToPNG();
				imageStream.Add(bytes);
				File.WriteAllBytes(path, bytes);

				yield return null;
			}
		}
		else
		{
			string path = Path.Combine(directory, fileName + ".png");
			byte[] bytes = printImages[0].EncodeToPNG();
			imageStream.Add(bytes);
			File.WriteAllBytes(path, bytes);
		}
		// The captured textures are destroyed once encoded, and the print window is cleared.
		foreach (Texture2D image in printImages) Destroy(image);
		printImages.Clear();

		printTargetWindow.ClearScreen();

		yield return new WaitForSeconds(0.25f);

		progressWindow.Close();

		Process.Start("explorer.exe", directory);
	}
}
