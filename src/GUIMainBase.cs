/*
 * Base singleton for an application's main UI screen. It seals Unity's lifecycle hooks and routes
 * them into overridable steps: data and events on awake, UI loading on start, and a per-frame UI
 * update, with subclasses filling in OnAwakeEvent and OnLoadUI. Each frame it reads the modifier
 * keys into a shared static KeyCombine, forwards navigation and clipboard keys to the key-focused
 * control, and fires matching Shortcut units found among its children, while OnGUI turns Return
 * and Escape into focused-window button actions. Native open and save dialogs run on a
 * WinformThread whose callbacks only set fields and flags, which the main thread consumes later. A
 * quit request is intercepted until the user confirms, then a coroutine chain disconnects, tears
 * down threads and exits.
 */
using UnityEngine;
using System.Collections;
using System;

public abstract class GUIMainBase : SingletonBase<GUIMainBase>
{
    /// <summary>
    /// Tags passed with each entry to the logger or the toast in Log.
    /// </summary>
    private const string _noticeTag = "Notice";
    private const string _errorTag = "Error";

    /// <summary>
    /// Outcome of the last open or save dialog; None means nothing is pending, and OnUpdateUI
    /// resets it to None after reporting.
    /// </summary>
    public enum LogState
    {
        None = 0,
        Success,
        Fail,
        Cancel
    }

    public enum LogType
    {
        Notice,
        Error
    }

    /// <summary>
    /// Inserted into the quit and update-notification messages through string.Format.
    /// </summary>
    public string applicationName = "application name is null";

    /// <summary>
    /// Fonts whose dynamic textures are refreshed on rebuild in OnAwake and fed the localized
    /// strings when the language changes.
    /// </summary>
    public UIFont[] uiFonts;
    public Transform poolRoot;

    public Window dimWindow;
    public UIProgressWindow progressWindow;
    public UIConfirmWindow confirmWindow;
    public UIConfirmWindow messageWindow;
    public UIPromptWindow promptWindow;
    public UIFileWindow fileWindow;
    public UIContextMenuWindow contextMenuWindow;
    public UILogger3 logger;

    /// <summary>
    /// While false, OnApplicationQuit cancels the quit and asks for confirmation; _Quit sets it
    /// true before exiting.
    /// </summary>
    public bool allowQuitting;

    #region Fields
    /// <summary>
    /// Name without extension, directory and absolute path of the current file, kept in step by
    /// SetFilePath; the dialog thread also writes them through ref parameters.
    /// </summary>
    [SerializeField]
    protected string _fileName = string.Empty;
    [SerializeField]
    protected string _fileDirectory = string.Empty;
    [SerializeField]
    protected string _fileFullPath = string.Empty;
    protected string _prevFileFullPath = string.Empty;
    /// <summary>
    /// Extension without its dot, for example "html"; passed by ref to both dialogs.
    /// </summary>
    [SerializeField]
    protected string _selectedExtension = string.Empty;
    
    /// <summary>
    /// Latches that make one press fire its handler once, even when several KeyDown events arrive
    /// before the matching KeyUp.
    /// </summary>
    private bool _isReturnKeyDown = false;
    private bool _isEscapeKeyDown = false;

    /// <summary>
    /// Written by dialog callbacks on the dialog thread, then reported and cleared on the main
    /// thread in OnUpdateUI.
    /// </summary>
    protected LogState _openLog = LogState.None;
    protected LogState _saveLog = LogState.None;

    /// <summary>
    /// Filled lazily by _Shortcuts; an empty array counts as unfilled, so the child search repeats
    /// on every access while no Shortcut exists.
    /// </summary>
    protected Shortcut[] _cachedShortcuts;

    /// <summary>
    /// Set in OnAwake when a file path came from the command line, so subclasses can open that
    /// file.
    /// </summary>
    protected bool _directlyLoading = false;

    /// <summary>
    /// Runs the native file dialogs off the main thread; created by _InitializeDialogThread and
    /// killed in OnQuitUI.
    /// </summary>
    private WinformThread _winformThread;

    /// <summary>
    /// Flags raised from the dialog thread and polled on the main thread: the first two by
    /// OnUpdateUI, the last three by _CheckAndAsyncAction, which clears each one it consumes.
    /// </summary>
    private bool _doUpdateDialogPath;
    private bool _doCloseDim;
    private bool _doStartAsyncMethod;
    private bool _doCancelAsyncMethod;
    private bool _doFailAsyncMethod;
    #endregion

    #region Display Properties
    /// <summary>
    /// True while the dim overlay or the progress window is open; keyboard handling in OnGUI and
    /// OnKey is skipped during that time.
    /// </summary>
    public bool IgnoredKey
    {
        get { return dimWindow.IsOpened || progressWindow.IsOpened; }
    }

    /// <summary>
    /// Modifier flags held this frame, rebuilt by OnKey and cleared in OnUpdate once no key is
    /// held. IsPressCtrl and the like test single bits, while shortcut and clipboard matching
    /// compares the whole value.
    /// </summary>
    public static KeyCombine CurrentKeyCombine
    {
        get; private set;
    }

    /// <summary>
    /// True on the press frame, the release frame and every frame in between.
    /// </summary>
    public static bool IsMouseLeft
    {
        get { return Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0) || Input.GetMouseButton(0); }
    }

    public static bool IsMouseRight
    {
        get { return Input.GetMouseButtonDown(1) || Input.GetMouseButtonUp(1) || Input.GetMouseButton(1); }
    }

    /// <summary>
    /// Snapshot taken in OnKey, so it keeps its last value on frames where OnKey returns early.
    /// </summary>
    public static bool IsPressMouseLeft
    {
        get; private set;
    }

    public static bool IsPressMouseRight
    {
        get; private set;
    }

    public static bool IsPressCtrl
    {
        get { return (CurrentKeyCombine & KeyCombine.Ctrl) == KeyCombine.Ctrl; }
    }

    public static bool IsPressShift
    {
        get { return (CurrentKeyCombine & KeyCombine.Shift) == KeyCombine.Shift; }
    }

    public static bool IsPressAlt
    {
        get { return (CurrentKeyCombine & KeyCombine.Alt) == KeyCombine.Alt; }
    }

    /// <summary>
    /// Return and keypad Enter count as the same key in these three properties.
    /// </summary>
    public static bool IsDownReturnKey
    {
        get { return Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter); }
    }

    public static bool IsPressReturnKey
    {
        get { return Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter); }
    }

    public static bool IsUpReturnKey
    {
        get { return Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter); }
    }

    protected Shortcut[] _Shortcuts
    {
        get
        {
            if (_cachedShortcuts == null || _cachedShortcuts.Length == 0)
                _cachedShortcuts = GetComponentsInChildren<Shortcut>();
            return _cachedShortcuts;
        }
    }
    #endregion

    #region Function
    #region Control
    //폰트 텍스쳐 재로드 꼼수 때문에 override를 막아버리자.
    protected sealed override void OnAwake()
    {
        // Flips on every call, so the character request runs only on alternate calls: the first
        // call requests, the second skips, the third requests, and so on.
        bool forcedFullTexture = true;
        // Font Texture는 기기마다 다를 수 있으므로 가변 텍스쳐를 사용.
        Font.FontTextureRebuildCallback onFontTextureRebuild = () =>
        {
            if (forcedFullTexture)
                for (int i = 0; i < uiFonts.Length; i++)
                    uiFonts[i].dynamicFont.RequestCharactersInTexture("|", Mathf.Min(SystemInfo.maxTextureSize, 2048)); // 전체 글자를 리프레쉬 합니다.

            forcedFullTexture = !forcedFullTexture;
            Debug.Log("[Initialize 2] Rebuild font texture! " + forcedFullTexture);
        };

        // Runs once up front, so the fonts are filled before any rebuild and the flag is false
        // afterwards.
        onFontTextureRebuild();
        for (int i = 0; i < uiFonts.Length; i++)
        {
            // Assigning null first drops any earlier handlers, so each font keeps only this
            // callback.
            uiFonts[i].dynamicFont.textureRebuildCallback = null;
            uiFonts[i].dynamicFont.textureRebuildCallback += onFontTextureRebuild;
        }

        base.OnAwake(); // Singleton이라서

        #region Direct Load
        // Argument 0 is the executable; a second argument is taken as the file to load directly,
        // and any further arguments are ignored.
        string[] args = Environment.GetCommandLineArgs();
        
        if (args.Length > 1)
        {
            string path = args[1];
            SetFilePath(path);
            
            Debug.LogWarning("DIRECT LOAD : " + _fileFullPath);
            _directlyLoading = true;
        }
        #endregion

        // OnAwakeData runs before OnAwakeEvent, so event wiring can rely on localization having
        // been initialized.
        OnAwakeData();    //데이터 할당 or 초기화
        OnAwakeEvent();   //이벤트 연결
    }

    protected sealed override void OnStart()
    {
        base.OnStart();
        
        // OnLoadUI runs to completion, then OnLoadUIAsync runs up to its first yield before
        // OnStartUI is called.
        OnLoadUI();
        StartCoroutine(OnLoadUIAsync());
        OnStartUI();
    }

    protected sealed override void OnUpdate()
    {
        base.OnUpdate();
        
        // Dialog-thread flags are consumed before this frame's input is read.
        OnUpdateUI();
        OnKey();

        // Also clears a combination left over from before OnKey returned early, once every key has
        // been released.
        if (!Input.anyKey && !Input.anyKeyDown)
            CurrentKeyCombine = KeyCombine.None;
    }

    /// <summary>
    /// Can be called several times per frame, once per GUI event; Return and Escape are handled
    /// here rather than in OnKey.
    /// </summary>
    protected virtual void OnGUI()
    {
        // Latches are reset here because a KeyUp arriving during this period is never seen, and a
        // latch left set would swallow the next press.
        if (IgnoredKey || UIInput.current != null)
        {
            _isReturnKeyDown = false;
            _isEscapeKeyDown = false;
            return;
        }

        var currEvent = Event.current;

        if (currEvent != null && currEvent.isKey)
        {
            if (currEvent.keyCode == KeyCode.Return)
            {
                if (_isReturnKeyDown == false && currEvent.type == EventType.KeyDown)
                {
                    _isReturnKeyDown = true;
                    OnKeyDownReturn();
                }
                if (currEvent.type == EventType.KeyUp)
                    _isReturnKeyDown = false;
            }

            if (currEvent.keyCode == KeyCode.Escape)
            {
                if (_isEscapeKeyDown == false && currEvent.type == EventType.KeyDown)
                {
                    _isEscapeKeyDown = true;
                    OnKeyDownEscape();
                }
                if (currEvent.type == EventType.KeyUp)
                    _isEscapeKeyDown = false;
            }
        }
    }

    /// <summary>
    /// Rebuilds the modifier snapshot, routes navigation and clipboard keys to the focused control,
    /// then runs the matching shortcut units.
    /// </summary>
    protected virtual void OnKey()
    {
        if (IgnoredKey || UICamera.inputHasFocus)
            return;

        IsPressMouseLeft = Input.GetMouseButton(0);
        IsPressMouseRight = Input.GetMouseButton(1);

        CurrentKeyCombine = KeyCombine.None;
        if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
            CurrentKeyCombine |= KeyCombine.Alt;
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            CurrentKeyCombine |= KeyCombine.Ctrl;
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            CurrentKeyCombine |= KeyCombine.Shift;

        bool wasAll = Input.GetKeyDown(KeyCode.A);
        bool wasCopy = Input.GetKeyDown(KeyCode.C);
        bool wasCut = Input.GetKeyDown(KeyCode.X);
        bool wasPaste = Input.GetKeyDown(KeyCode.V);
        bool wasUndo = Input.GetKeyDown(KeyCode.Z);

        if (IgnoredKey == false)
        {
            // The focused control may be either subclass or neither; each cast gives null for
            // kinds that don't match.
            UIControlBase itemsRootControl = FindCurrentKeyFocus();
            var itemsRoot = itemsRootControl as UIItemsRootBase;
            var itemsControl = itemsRootControl as UIItemsRootControl;

            if (itemsRootControl != null)
            {
                itemsRootControl.tabKey.CheckPressKey();

                // Arrow keys are checked only while some key is down or held, whereas tab is
                // checked on every frame.
                if (Input.anyKeyDown || Input.anyKey)
                {
                    itemsRootControl.arrowUpKey.CheckPressKey();
                    itemsRootControl.arrowDownKey.CheckPressKey();
                    itemsRootControl.arrowLeftKey.CheckPressKey();
                    itemsRootControl.arrowRightKey.CheckPressKey();
                }

                if (itemsRoot != null)
                {
                    // Page keys exist only on items-root controls. Select-all below requires
                    // exactly Ctrl, so Ctrl+Shift+A does not pick all.
                    itemsRoot.pageUpKey.CheckPressKey();
                    itemsRoot.pageDownKey.CheckPressKey();

                    // multipick
                    if (itemsRoot.useMultiPicker && CurrentKeyCombine == KeyCombine.Ctrl && wasAll == true)
                        itemsRoot.PickAll();
                }

                //copy paste
                if (itemsControl != null && itemsControl.useCopyPaste)
                {
                    if (CurrentKeyCombine == KeyCombine.Ctrl && wasCopy == true)
                        itemsControl.OnCopy();
                    if (CurrentKeyCombine == KeyCombine.Ctrl && wasCut == true)
                        itemsControl.OnCut();

                    // Exact matching of the combination separates undo (Ctrl+Z) from redo
                    // (Ctrl+Shift+Z).
                    if (CurrentKeyCombine == KeyCombine.Ctrl && wasUndo == true)
                        itemsControl.OnUndo();
                    if (CurrentKeyCombine == KeyCombine.Ctrl_Shift && wasUndo == true)
                        itemsControl.OnRedo();
                }
            }

            // Paste targets the control recorded at copy time, not the current focus, so it runs
            // even with no key focus and regardless of the focused control's useCopyPaste.
            if (CurrentKeyCombine == KeyCombine.Ctrl && wasPaste == true && ClipboardHelper.IsCopied)
            {
                itemsControl = UIItemsRootControl.CopiedFocus;
                if (itemsControl != null)
                    itemsControl.OnPaste();
            }


            // A unit is tested only when its modifier set equals the current one exactly;
            // keyOption picks the down frame, held state or up frame, and None never runs.
            foreach (Shortcut shortcut in _Shortcuts)
            {
                foreach (Shortcut.Unit unit in shortcut.units)
                {
                    if (unit.combineOption != CurrentKeyCombine)
                        continue;

                    bool doRun = false;
                    switch (unit.keyOption)
                    {
                        case KeyOption.None: break;
                        case KeyOption.Down: doRun = Input.GetKeyDown(unit.key); break;
                        case KeyOption.Press: doRun = Input.GetKey(unit.key); break;
                        case KeyOption.Up: doRun = Input.GetKeyUp(unit.key); break;
                        default: Debug.LogError("싱글턴되었습니다. " + shortcut.shortcutName + ":" + unit.key); break;
                    }

                    if (doRun == true)
                        unit.Run();
                }
            }
        }

    }
    #endregion

    #region Key event
    /// <summary>
    /// Escape clicks the focused cancel button when its window is open; it is ignored while a
    /// UIInput is selected, so text fields keep Escape.
    /// </summary>
    protected void OnKeyDownEscape()
    {
        if (UICamera.selectedObject != null && UICamera.selectedObject.GetComponent<UIInput>() != null) return;

        UICommonButton focusedCancelButton = Window.FocusedCancelButton;
        if (focusedCancelButton != null)
        {
            if (focusedCancelButton.window.IsOpened)
            {
                if (focusedCancelButton.onClick != null)
                    focusedCancelButton.onClick();
            }
            else
            {
                // Repeats the lookup by calling itself when the focused button's window is closed.
                OnKeyDownEscape();
            }
        }
    }

    /// <summary>
    /// Return goes first to the key-focused control; only when there is none does it press the
    /// focused window's OK button.
    /// </summary>
    protected void OnKeyDownReturn()
    {
        var currEvent = Event.current;

        // Shift+Return in a multiline editor is not handled here, so the editor can receive it.
        if (UITextEditor.FocusedTextEditor != null && UITextEditor.FocusedTextEditor.multiline && currEvent != null && currEvent.shift)
        {
            Debug.Log("MULTI LINE");
            return;
        }

        if (UICamera.selectedObject != null && UICamera.selectedObject.GetComponent<UIInput>() != null) return;

        // A focus stop yields null even when the focus stack holds entries, as in
        // FindCurrentKeyFocus; unlike that method, disabled or closed entries are not pruned here.
        UIControlBase control = ItemsRootFocuser.focuserStop ? null : ItemsRootFocuser.keyFocused.Current;
        if (control != null)
        {
            // Marks the GUI event as used, so later OnGUI handlers skip it.
            currEvent.Use();

            if (control is UIItemsRootControl)
            {
                var controlRoot = (UIItemsRootControl)control;

                // On a list, Return acts like a double-click on the last picked item.
                var item = controlRoot == null ? null : controlRoot.PickedLast;
                if (control != null && item != null && item.onDoubleClick != null)
                {
                    Debug.Log("3. Return key Down ");
                    controlRoot.Pick(item, SelectedState.Selected1, true); // focus설정만하고 선택은 공백인 경우에 대비하여 이미 선택된거는 다시 리턴 방아쇠쏘기 위해 강제 설정.
                    controlRoot.AutoScroll();
                    item.onDoubleClick();
                }
            }
            else if (control is UIInput)
            {
                ((UIInput)control).selected = true;
            }
            else
            {
                // DontRequireReceiver keeps controls without an OnClick method from raising an
                // error.
                control.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver); // focuser로 판단된 건 OnClick을 유추하여 실행하자.
                Debug.Log("4. Return key Down ");
            }
        }
        else
        {
            UICommonButton focusedOKButton = Window.FocusedOkButton;
            if (focusedOKButton != null)
            {
                // Fires only when its window is open, it has a handler and it is enabled; a
                // disabled button in an open window does nothing.
                if (focusedOKButton.window.IsOpened && focusedOKButton.onClick != null && focusedOKButton.IsEnabled)
                {
                    Debug.Log("1. Return key Down ");
                    focusedOKButton.onClick();
                }
                else if (!focusedOKButton.window.IsOpened)
                {
                    Debug.Log("2. Return key Down ");
                    OnKeyDownReturn();
                }
            }


        }
    }
    #endregion

    #region Override-able

    protected virtual void OnAwakeData()
    {
        // A stored ISO 639-1 code in the Language setting takes precedence; otherwise the OS
        // language name is used, for example SystemLanguage.English gives "English".
        string curLang = Configuration.GetValue("Language");
        string systemLanguage = string.IsNullOrEmpty(curLang) ? Application.systemLanguage.ToString() : Localization.ConvertIso639_1ToSystemLanguage(curLang);

        Debug.Log("[Initialize 2] SystemLanguage : " + systemLanguage);

        // On each language change, every localized string is passed to every UI font's Request;
        // the handler is assigned before InitializeData and ChangeLanguage run.
        Localization.Instance.onChangeLanguage = lang =>
        {
            foreach (string text in Localization.Instance.data)
            {
                for (int i = 0; i < uiFonts.Length; i++)
                    uiFonts[i].Request(text);
            }
        };

        Localization.Instance.InitializeData();
        Localization.Instance.ChangeLanguage(systemLanguage);
    }

    protected abstract void OnAwakeEvent();

    /// <summary>
    /// Keeps the progress window up for about 0.1 seconds; overrides can do real loading between
    /// Open and Close.
    /// </summary>
    protected virtual IEnumerator OnLoadUIAsync()
    {
        progressWindow.SetText("Loading UI...", string.Empty);
        progressWindow.Open();

        yield return new WaitForSeconds(0.1f);

        progressWindow.Close();        
    }

    protected abstract void OnLoadUI();

    /// <summary>
    /// Restores the last dialog directory unless a command-line path already set one in OnAwake.
    /// </summary>
    protected virtual void OnStartUI()
    {
        _ResetFileDialogPath();
    }

    /// <summary>
    /// Main-thread side of the dialog flags: saves the last dialog directory, closes the dim
    /// overlay and reports open or save failures, while success and cancel stay silent.
    /// </summary>
    protected virtual void OnUpdateUI()
    {
        if (_doUpdateDialogPath == true)
        {
            _doUpdateDialogPath = false;
            // The same key is read back by _ResetFileDialogPath at start.
            PlayerPrefs.SetString("task2dialogPathKey", _fileDirectory);
        }

        if (_doCloseDim)
        {
            _doCloseDim = false;
            dimWindow.Close();
        }

        if (_openLog != LogState.None)
        {
            switch (_openLog)
            {
                case LogState.Success: break;
                case LogState.Fail: Log(LogType.Error, "msg_FailedOpen"); break;
                case LogState.Cancel: break;
            }
            _openLog = LogState.None;
        }

        if (_saveLog != LogState.None)
        {
            switch (_saveLog)
            {
                case LogState.Success: break;
                case LogState.Fail: Log(LogType.Error, "msg_FailedSave"); break;
                case LogState.Cancel: break;
            }
            _saveLog = LogState.None;
        }
    }

    /// <summary>
    /// The first quit request is cancelled and turned into a confirmation; the real exit comes
    /// through _Quit after allowQuitting is set.
    /// </summary>
    protected sealed override void OnApplicationQuit()
    {
        base.OnApplicationQuit();

        if (allowQuitting == false)
        {
            Application.CancelQuit();
            OnClickQuit();
        }
        else
        {
            OnQuitUI();
        }
    }

    protected virtual void OnQuitUI()
    {
        /**
         * Mono Thread와 Native Thread는 다른 스레드이다.
         * Mono Thread가 종료한다고 Native Thread가 종료된다는 보장이 없다.
         * 원도우 인스턴스가 남아 있으면 프로그램이 종료되지 않고 멈출 수 있으므로 스레드를 정리하고 프로세스를 종료한다.
         **/
        _KillWinformThread();

        #region 스레드 강제 종료
        System.Diagnostics.ProcessThreadCollection threadCollection = System.Diagnostics.Process.GetCurrentProcess().Threads;
        foreach (System.Diagnostics.ProcessThread thread in threadCollection)
            thread.Dispose();

        // Kill ends the process at once, without waiting for a normal shutdown.
        System.Diagnostics.Process.GetCurrentProcess().Kill();
        #endregion
    }
    #endregion

    #region Library
    /// <summary>
    /// Splits a path into its parts; null or empty clears name, directory and full path but keeps
    /// _selectedExtension. For example, "docs/a.txt" gives name "a", directory "docs", extension
    /// "txt" and a full path resolved against the working directory.
    /// </summary>
    protected void SetFilePath(string fullPath)
    {
        if (String.IsNullOrEmpty(fullPath))
        {
            _fileName = string.Empty;
            _fileDirectory = string.Empty;
            _fileFullPath = string.Empty;
        }
        else
        {
            _fileName = System.IO.Path.GetFileNameWithoutExtension(fullPath);
            _fileDirectory = System.IO.Path.GetDirectoryName(fullPath);
            _fileFullPath = System.IO.Path.GetFullPath(fullPath);
            _selectedExtension = System.IO.Path.GetExtension(_fileFullPath).Replace(".", string.Empty);  //example: "initialPage.html"->"html"
        }
    }

    /// <summary>
    /// First step of the quit chain; the base does nothing, and overrides can yield until their
    /// connections are closed.
    /// </summary>
    protected virtual IEnumerator _DisconnectAsync()
    {
        yield break;
    }

    /// <summary>
    /// Clears any earlier cancel handler and sets OK to _Quit, so cancelling runs nothing from here
    /// and the app keeps running.
    /// </summary>
    protected virtual void OnClickQuit()
    {
        confirmWindow.textViewer.Text = string.Format(Localization.Instance.Get("msg_Quit"), applicationName);
        confirmWindow.onCancel = null;
        confirmWindow.onOK = _Quit;
        confirmWindow.Open();
    }

    /// <summary>
    /// allowQuitting is set first so the later quit request passes OnApplicationQuit; then prefs
    /// are saved and disconnect, OnQuitUI and Application.Quit are chained with 0.1 s pauses.
    /// </summary>
    protected void _Quit()
    {
        allowQuitting = true;
        PlayerPrefs.Save();

        new CoroutineRunner(this)
            .Add(_DisconnectAsync())
            .AddDelay(0.1f)
            .Add(OnQuitUI)
            .AddDelay(0.1f)
            .Add(Application.Quit)
            .RunCoroutine();
    }

    /// <summary>
    /// Opens the progress window and waits 0.5 s before loading the level; the window is not closed
    /// here.
    /// </summary>
    public virtual void LoadLevelAsync(int level)
    {
        progressWindow.SetText("Loading UI...", string.Empty);
        progressWindow.Open();
        
        new CoroutineRunner(this)
            .AddDelay(0.5f)
            .AddLoadLevel(level)
            .RunCoroutine();
    }

    public virtual void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    /// <summary>
    /// Scales the sprite so its longer side equals height and its UV aspect is kept. For example,
    /// UV 0.2 wide and 0.4 high gives aspect 0.5 and scale (height*0.5, height); 0.4 by 0.2 gives
    /// aspect 2 and (height, height/2). A zero UV height is replaced by 0.0001.
    /// </summary>
    public static void RescaleSquare(UISprite sprite, float height)
    {
        float aspect = sprite.outerUV.width / (sprite.outerUV.height > 0 ? sprite.outerUV.height : 0.0001f);
        if (aspect <= 1f)
        {
            sprite.CachedTransform.localScale = new Vector3(height * aspect, height, sprite.CachedTransform.localScale.z);
        }
        else
        {
            sprite.CachedTransform.localScale = new Vector3(height, height / aspect, sprite.CachedTransform.localScale.z);
        }
    }

    /// <summary>
    /// Returns the top of the key-focus stack, removing disabled or closed controls until a live
    /// one is on top. It returns null when focus is stopped or the stack is empty; if RemoveCurrent
    /// reports false, the disabled or closed control itself is returned.
    /// </summary>
    static public UIControlBase FindCurrentKeyFocus()
    {
        DontOverlapStack<UIControlBase> list = ItemsRootFocuser.keyFocused;
        UIControlBase control = null;
        while (true)
        {
            control = ItemsRootFocuser.focuserStop ? null : list.Current; // 문서 스톱에 의해 stack이 채워져 있어도 응답없음을 응답함.
            if (control != null)
            {
                if (control.enabled == false || control.IsOpened == false)
                {
                    if (list.RemoveCurrent())   //제거 후 재검색해야함.
                        continue;
                    else
                        break;
                }
                else break;
            }
            else break;
        }

        return control;
    }

    #region Check Update
    /// <summary>
    /// Checks at most once a day: a stored time less than a full day old returns early, for example
    /// 23 hours gives Days 0. A missing or unparsable time counts as due, and the time is recorded
    /// whatever the result.
    /// </summary>
    protected void AutoCheckForUpdates()
    {
        string lastString = Configuration.GetValue("LastUpdateCheckTime");
        DateTime lastTime;
        DateTime currTime = DateTime.Now;

        if (DateTime.TryParse(lastString, out lastTime))
        {
            var gap = currTime - lastTime;
            var gapDay = gap.Days;

            if (gapDay < 1)
                return;
        }

        UpdateCheck.Instance.CheckUpdate();
        Configuration.SetValue("LastUpdateCheckTime", currTime.ToString());

        if (UpdateCheck.Instance.UpdateState == UpdateCheck.UpdateCondition.UpdateAvailable)
        {
            confirmWindow.textViewer.Text = string.Format(Localization.Instance.Get("msg_UpdateNotification"), applicationName);
            confirmWindow.onOK = null;
            confirmWindow.onOK += 
            () =>
                {
                    if (!Application.isEditor)
                        UpdateCheck.Instance.ExecuteUpdate();
                    else
                        Debug.Log("Start Update");
                };
            confirmWindow.onCancel = null;
            // An already open dialog is not reopened; only its label is localized again.
            if (confirmWindow.IsOpened == false)
                confirmWindow.Open();
            else
                confirmWindow.textViewer.label.GetComponent<UIChangableLocalize>().Localize();
        }
    }

    /// <summary>
    /// Manual check: uses the confirm window when an update is available and the message window
    /// otherwise. Unlike AutoCheckForUpdates, it records no check time and leaves onCancel as it
    /// was.
    /// </summary>
    protected void CheckForUpdates()
    {
        UpdateCheck.Instance.CheckUpdate();

        string messageCode = string.Empty;

        switch (UpdateCheck.Instance.UpdateState)
        {
            case UpdateCheck.UpdateCondition.UpdateAvailable:
                confirmWindow.textViewer.Text = string.Format(Localization.Instance.Get("msg_UpdateNotification"), applicationName);
                confirmWindow.onOK = null;
                confirmWindow.onOK += 
                () =>
                    {
                        if (!Application.isEditor)
                            UpdateCheck.Instance.ExecuteUpdate();
                        else                        
                            Debug.Log("Start Update");
                        
                    };
                if (confirmWindow.IsOpened == false)
                    confirmWindow.Open();
                return;

            case UpdateCheck.UpdateCondition.NoUpdate:
                messageCode = "msg_AlreadyLatestVersion";
                break;

            case UpdateCheck.UpdateCondition.NotExistUpdator:
                messageCode = "msg_FailedCheckUpdate";
                break;

            default:
                messageCode = "msg_FailedCheckUpdate";
                break;
        }

        messageWindow.titleText.text = "Confirm";
        // The message key is set as the text without Localization.Get, unlike the confirm message
        // above.
        messageWindow.textViewer.Text = messageCode;
        messageWindow.Open();
    }
    #endregion

    /// <summary>
    /// Registers an open task and a save task for each key/extension pair on a new WinformThread,
    /// then starts it. The dialog callbacks only store the chosen path and raise flags, leaving UI
    /// work to OnUpdateUI and _CheckAndAsyncAction on the main thread.
    /// </summary>
    protected void _InitializeDialogThread(params WinformThread.KeyExtensionPair[] keps)
    {
        _winformThread = new WinformThread();
        foreach (var kep in keps)
        {
            var extensions = kep.extensions;

            _winformThread.taskList.Add(kep.openKey, new WinformThread.Task()
            {
                onOpenDialog = () => 
                {
                    DialogHelper.OpenOpenFileDialog(
                        ref _fileDirectory, 
                        ref _fileName, 
                        ref _selectedExtension,
                        (filePath) => { _fileFullPath = filePath; _doStartAsyncMethod = true; _openLog = LogState.Success; },
                        (filePath) => { _doCancelAsyncMethod = true; _openLog = LogState.Cancel; },
                        () => { _doFailAsyncMethod = true; _openLog = LogState.Fail; },
                        extensions);
                    // Both flags are consumed by OnUpdateUI on the main thread, which closes the
                    // dim overlay and saves the directory.
                    _doCloseDim = true;
                    _doUpdateDialogPath = true;
                },
            });

            // Only the pair's first extension is offered for saving, so each pair needs at least
            // one extension.
            _winformThread.taskList.Add(kep.saveKey, new WinformThread.Task()
            {
                onOpenDialog = () => 
                {
                    DialogHelper.OpenSaveFileDialog(
                        ref _fileDirectory, 
                        ref _fileName, 
                        ref _selectedExtension,
                        (filePath) => { _fileFullPath = filePath; _doStartAsyncMethod = true; _saveLog = LogState.Success; },
                        (filePath) => { _doCancelAsyncMethod = true; _saveLog = LogState.Cancel; },
                        () => { _doFailAsyncMethod = true; _saveLog = LogState.Fail; },
                        new string[] { extensions[0] });
                    _doCloseDim = true;
                    _doUpdateDialogPath = true;
                }
            });
        }
        _winformThread.StartDialogThread();
    }

    protected void _KillWinformThread()
    {
        if (_winformThread != null)
        {
            _winformThread.Kill();   // 모노스레드 종료시 스레드도 강제 종료 됩니다.
            // Clearing the field makes a second call do nothing.
            _winformThread = null;
        }
    }

    /// <summary>
    /// Dims the UI, which makes IgnoredKey true through dimWindow.IsOpened, shows the dialog task
    /// registered under key and starts waiting for its outcome; key must have been registered by
    /// _InitializeDialogThread.
    /// </summary>
    protected void _OpenWinform(string key, System.Action okAction, System.Action cancelAction)
    {
        dimWindow.Open();
        _winformThread.taskList[key].OpenDialog();

        StartCoroutine(_CheckAndAsyncAction(okAction, cancelAction));
    }

    /// <summary>
    /// Polls once per frame until one of the three flags is raised, then runs okAction on success
    /// or cancelAction on cancel. A failure runs neither action and is reported by OnUpdateUI
    /// through _openLog or _saveLog; each flag is cleared as it is consumed, so the next dialog
    /// starts fresh.
    /// </summary>
    IEnumerator _CheckAndAsyncAction(System.Action okAction, System.Action cancelAction)
    {
        while (_doStartAsyncMethod == false && _doCancelAsyncMethod == false && _doFailAsyncMethod == false)
        {
            yield return null;
        }

        if (_doStartAsyncMethod == true)
        {
            _doStartAsyncMethod = false;
            if (okAction != null) okAction();
        }
        
        if (_doCancelAsyncMethod == true)
        {
            _doCancelAsyncMethod = false;
            if (cancelAction != null) cancelAction();
        }
            
        if (_doFailAsyncMethod == true)
        {
            _doFailAsyncMethod = false;
        }
    }

    private void _ResetFileDialogPath()
    {
        // GetString returns an empty string when the key was never saved.
        if (string.IsNullOrEmpty(_fileDirectory))
            _fileDirectory = PlayerPrefs.GetString("task2dialogPathKey");
    }
    #endregion
    #endregion
    
    /// <summary>
    /// Treats message as a localization key. The text goes to the in-scene logger if one is set,
    /// otherwise to a one-second toast, and both paths play a notice or warning sound by type;
    /// centerAlignment affects only the toast.
    /// </summary>
    public static void Log(LogType type, string message, bool centerAlignment = true)
    {
        message = Localization.Instance.Get(message);
        
        var logger = GUIMainBase.Instance.logger;
        if (logger == null)
        {
            switch (type)
            {
                case LogType.Notice:
                    UIToastWindow.Option(centerAlignment);
                    UIToastWindow.MakeToast(_noticeLogColor, _noticeTag, message, 1f);
                    UIAudioManager.PlaySound(UIAudioManager.SoundType.Notice);
                    break;

                case LogType.Error:
                    UIToastWindow.Option(centerAlignment);
                    UIToastWindow.MakeToast(_errorLogColor, _errorTag, message, 1f);
                    UIAudioManager.PlaySound(UIAudioManager.SoundType.Warning);
                    break;
            }
        }
        else
        {
            switch (type)
            {
                case LogType.Notice:
                    logger.Log(_noticeLogColor, _noticeTag, message);
                    UIAudioManager.PlaySound(UIAudioManager.SoundType.Notice);
                    break;

                case LogType.Error:
                    logger.Log(_errorLogColor, _errorTag, message);
                    UIAudioManager.PlaySound(UIAudioManager.SoundType.Warning);
                    break;
            }
        }        
    }
    
    /// <summary>
    /// Does nothing when no logger is assigned, since toasts keep no list to clear.
    /// </summary>
    public static void ClearLog()
    {
        var logger = GUIMainBase.Instance.logger;
        if (logger != null)
            logger.list.Clear();
    }

    /// <summary>
    /// Opaque colors for notice and error entries, used by both the logger and the toast paths.
    /// </summary>
    private static readonly Color32 _noticeLogColor = new Color32(0x00, 0xFF, 0x37, 0xFF);
    private static readonly Color32 _errorLogColor = new Color32(0xFF, 0x37, 0x00, 0xFF);
}
