/*
 * Shows text received over the Bluetooth port as a scrolling terminal, and lets on-screen buttons
 * or the keyboard drive the RC100 button state. ReceiveRoutine polls the port each frame and
 * passes each read to _SetText, which filters control characters and hands the rest to _AddText.
 * _AddText splits the text into display lines through _CalculateBorderAndSplitLine and binds them
 * into printList, dropping the oldest row through _CheckMaxLine. _lineIndex is shared by these
 * methods and names the list item that new text is appended to, so _InitializeTerminalUI must
 * create that first line before any text arrives. Button presses change RC100 flags, and Update
 * transmits them each frame while connected.
 */
using UnityEngine;
using System.Collections;

public class MonitoringWindow : MainWindowBase
{
    #region Define Field
    public UIMonitoringList     printList;
    public DeviceTerminalMenuWindow     communicationWindow;
    public UILabel              controllerLabel;
    public UILabel              rc100ValueLabel;
    
    public UICommonButton       clearScreenBtn;
    public UICommonButton       directionUpBtn;
    public UICommonButton       directionDownBtn;
    public UICommonButton       directionLeftBtn;
    public UICommonButton       directionRightBtn;
    public UICommonButton       num1Btn;
    public UICommonButton       num2Btn;
    public UICommonButton       num3Btn;
    public UICommonButton       num4Btn;
    public UICommonButton       num5Btn;
    public UICommonButton       num6Btn;

    /// <summary>
    /// Number of lines kept on screen; once _lineIndex reaches it, _CheckMaxLine deletes the oldest
    /// row before adding a new one.
    /// </summary>
    public int                  _maxLineCount   = 100;
    /// <summary>
    /// Nominal line width; only 97% of it is used as the wrap threshold, so 560 gives 543.
    /// </summary>
    public int                  maxLineWidth    = 560;
    
    /// <summary>
    /// Set while the scrollbar is moved and cleared when a drag finishes; text read in that time is
    /// consumed and dropped, not queued.
    /// </summary>
    private bool                _isPause;
    /// <summary>
    /// Index of the list item currently being appended to; _AddText leaves it on the last line it
    /// bound.
    /// </summary>
    private int                 _lineIndex;
    private UILabel             _targetLabel;
    private float               _targetLabelScale;
    private int                 _targetMaxWidth;
    #endregion
    #region Define Get
    /// <summary>
    /// Lazily cached label of the first list item, used only as the font and style reference for
    /// measuring text, so printList needs at least one item before the first measurement.
    /// </summary>
    private UILabel _TargetLabel
    {
        get
        {
            if (_targetLabel == null)
                return _targetLabel = printList.items[0].label;
            else
                return _targetLabel;
        }
    }
    
    /// <summary>
    /// Absolute x scale of the reference label, cached on first use; zero doubles as the
    /// not-yet-computed marker, so a real zero scale would be read again on every call.
    /// </summary>
    private float _TargetLabelScale
    {
        get
        {
            if (_targetLabelScale == 0)
                return _targetLabelScale = Mathf.Abs(_TargetLabel.CachedTransform.localScale.x);
            else
                return _targetLabelScale;
        }
    }
    
    /// <summary>
    /// Wrap threshold computed once from maxLineWidth: floor(560 × 0.97) = 543; changing
    /// maxLineWidth after the first read has no effect.
    /// </summary>
    private int _TargetMaxWidth
    {
        get
        {
            if (_targetMaxWidth == 0)
                return _targetMaxWidth = Mathf.FloorToInt(maxLineWidth * 0.97f);
            else
                return _targetMaxWidth;
        }
    }

    #endregion
    #region Control Method
    public override void OnLoadData()
    {
        communicationWindow.OnLoadData();
        // Resets the terminal so _AddText finds an existing line at index 0 to append to.
        _InitializeTerminalUI();
    }
    
    public override void OnRegisterEvent()
    {
        clearScreenBtn.onClick  = ClearScreen;
        
        // Any scrollbar movement pauses printing and only the end of a drag resumes it;
        // ReceiveRoutine discards incoming text while paused.
        printList.onScrollbar += (index) => {   _isPause = true;    };
        printList.scrollbar.onDragFinished += () => {   _isPause = false;   };
        
        communicationWindow.OnRegisterEvent();
        
        // A press ORs the button's bit into RC100's state and a release ANDs with the matching Not
        // mask to clear only that bit, so several buttons can be held at once.
        directionUpBtn.onPressDown      += () => {   RC100.DirectionOr(RC100.ButtonFlag.Up);       };
        directionDownBtn.onPressDown    += () => {   RC100.DirectionOr(RC100.ButtonFlag.Down);     };
        directionLeftBtn.onPressDown    += () => {   RC100.DirectionOr(RC100.ButtonFlag.Left);     };
        directionRightBtn.onPressDown   += () => {   RC100.DirectionOr(RC100.ButtonFlag.Right);    };
        
        num1Btn.onPressDown             += () => {   RC100.NumberOr(RC100.ButtonFlag.Num1);        };
        num2Btn.onPressDown             += () => {   RC100.NumberOr(RC100.ButtonFlag.Num2);        };
        num3Btn.onPressDown             += () => {   RC100.NumberOr(RC100.ButtonFlag.Num3);        };
        num4Btn.onPressDown             += () => {   RC100.NumberOr(RC100.ButtonFlag.Num4);        };
        num5Btn.onPressDown             += () => {   RC100.NumberOr(RC100.ButtonFlag.Num5);        };
        num6Btn.onPressDown             += () => {   RC100.NumberOr(RC100.ButtonFlag.Num6);        };
        

        directionUpBtn.onPressUp        += () => {   RC100.DirectionAnd(RC100.ButtonFlag.NotUp);   };
        directionDownBtn.onPressUp      += () => {   RC100.DirectionAnd(RC100.ButtonFlag.NotDown); };
        directionLeftBtn.onPressUp      += () => {   RC100.DirectionAnd(RC100.ButtonFlag.NotLeft); };
        directionRightBtn.onPressUp     += () => {   RC100.DirectionAnd(RC100.ButtonFlag.NotRight);};
        
        num1Btn.onPressUp               += () => {   RC100.NumberAnd(RC100.ButtonFlag.NotNum1);    };
        num2Btn.onPressUp               += () => {   RC100.NumberAnd(RC100.ButtonFlag.NotNum2);    };
        num3Btn.onPressUp               += () => {   RC100.NumberAnd(RC100.ButtonFlag.NotNum3);    };
        num4Btn.onPressUp               += () => {   RC100.NumberAnd(RC100.ButtonFlag.NotNum4);    };
        num5Btn.onPressUp               += () => {   RC100.NumberAnd(RC100.ButtonFlag.NotNum5);    };
        num6Btn.onPressUp               += () => {   RC100.NumberAnd(RC100.ButtonFlag.NotNum6);    };
    }
    
    public override void Open()
    {
        base.Open();
        
        // Each RC100 state change writes its summary to the label; Reset forces one report so the
        // label shows "-" and 0 at once.
        RC100.onUpdateState = (state) =>    {
            rc100ValueLabel.text =  state;
        };
        RC100.Reset();

        // In play mode with no task source open, a default source is created and loaded into the
        // workspace, then the controller window is opened.
        if (Application.isPlaying && (TSKCommon.IsOpen == false))
        {
            TSKCommon.DefaultSrc();
            GUIMain.programWindow.workspaceWindow.LoadTaskSource();
            GUIMain.controllerWindow.Open();
        }
    }

    protected override void Update()
    {
        base.Update();
        
        // In the editor, while closed, or while the blocking window is open, keyboard input is
        // ignored and nothing is transmitted.
        if (Application.isPlaying == false)
            return;
        
        if (IsOpened == false)
            return;
        
        if (communicationWindow.blockingWindow.IsOpened)
            return;
        
        _CheckKeyboard();
        // Transmit runs every frame while connected, so a held button is resent each frame.
        if(BluetoothBase.IsConnected)
            RC100.Transmit();
    }
    
    /// <summary>
    /// Maps the arrow keys and 1–6 onto the on-screen buttons by sending OnPress with true on key
    /// down and false on key up, so keyboard input goes through the buttons' own press handling
    /// instead of calling RC100 directly.
    /// </summary>
    private void _CheckKeyboard()
    {
        if (Input.GetKeyDown(KeyCode.UpArrow))
            directionUpBtn.SendMessage("OnPress", true);
        if (Input.GetKeyDown(KeyCode.DownArrow))
            directionDownBtn.SendMessage("OnPress", true);
        if (Input.GetKeyDown(KeyCode.LeftArrow))
            directionLeftBtn.SendMessage("OnPress", true);
        if (Input.GetKeyDown(KeyCode.RightArrow))
            directionRightBtn.SendMessage("OnPress", true);

        if (Input.GetKeyDown(KeyCode.Alpha1))
            num1Btn.SendMessage("OnPress", true);
        if (Input.GetKeyDown(KeyCode.Alpha2))
            num2Btn.SendMessage("OnPress", true);
        if (Input.GetKeyDown(KeyCode.Alpha3))
            num3Btn.SendMessage("OnPress", true);
        if (Input.GetKeyDown(KeyCode.Alpha4))
            num4Btn.SendMessage("OnPress", true);
        if (Input.GetKeyDown(KeyCode.Alpha5))
            num5Btn.SendMessage("OnPress", true);
        if (Input.GetKeyDown(KeyCode.Alpha6))
            num6Btn.SendMessage("OnPress", true);

        if (Input.GetKeyUp(KeyCode.UpArrow))
            directionUpBtn.SendMessage("OnPress", false);
        if (Input.GetKeyUp(KeyCode.DownArrow))
            directionDownBtn.SendMessage("OnPress", false);
        if (Input.GetKeyUp(KeyCode.LeftArrow))
            directionLeftBtn.SendMessage("OnPress", false);
        if (Input.GetKeyUp(KeyCode.RightArrow))
            directionRightBtn.SendMessage("OnPress", false);

        if (Input.GetKeyUp(KeyCode.Alpha1))
            num1Btn.SendMessage("OnPress", false);
        if (Input.GetKeyUp(KeyCode.Alpha2))
            num2Btn.SendMessage("OnPress", false);
        if (Input.GetKeyUp(KeyCode.Alpha3))
            num3Btn.SendMessage("OnPress", false);
        if (Input.GetKeyUp(KeyCode.Alpha4))
            num4Btn.SendMessage("OnPress", false);
        if (Input.GetKeyUp(KeyCode.Alpha5))
            num5Btn.SendMessage("OnPress", false);
        if (Input.GetKeyUp(KeyCode.Alpha6))
            num6Btn.SendMessage("OnPress", false);
    }
    
    /// <summary>
    /// Empties the list and binds one item with empty content at index 0, which the next _AddText
    /// extends; without it the first append has no line to read.
    /// </summary>
    private void _InitializeTerminalUI()
    {
        printList.Clear();
        _lineIndex = 0;
        var data = new DataListItem((int)Index.MonitorLine.Count);
        data.attributes[(int)Index.MonitorLine.Content]      = string.Empty;
        printList.AddItem();
        printList.Bind(_lineIndex, data);
        printList.UpdateItems(0, UIItemsRootControl.AutoFocus.None);
    }

    public void ClearScreen()
    {
        _InitializeTerminalUI();
        // Also discards unread bytes in the port buffer, so text already received does not
        // reappear after clearing.
        PlatformPluginsManager.bluetooth.DiscardInBuffer(false);
    }
    
    public void UpdateController()
    {
        // Shows the platform followed by its version in parentheses.
        string controllerText       = string.Format("{0} ({1})", TSKCommon.Platform, TSKCommon.PlatformVersion);
        controllerLabel.text        = controllerText;
    }
    
    /// <summary>
    /// Coroutine that runs while the window is open: each frame, if the port is open and has bytes
    /// waiting, it reads exactly that many into a CoroutineString and waits for that read to finish
    /// before printing.
    /// </summary>
    public IEnumerator ReceiveRoutine()
    {
        while(IsOpened)
        {
            if (PlatformPluginsManager.bluetooth.IsOpen())
            {
                var count = PlatformPluginsManager.bluetooth.BufferCount;
                if (count > 0)
                {
                    CoroutineString received = new CoroutineString();
                    yield return GUIMain.StartCoroutine(PlatformPluginsManager.bluetooth.ReadExistingStringAsync(received, count));
                    
                    // Text read while paused has already left the port, so it is lost rather than
                    // shown later.
                    if (_isPause == false && string.IsNullOrEmpty(received.data) == false)
                    {
                        _SetText(received.data);
                    }
                }
            }
            // Yielding once per pass keeps the loop to one poll per frame.
            yield return null;
        }
    }
    
    /// <summary>
    /// A chunk of exactly "!!" is answered with "!" and nothing is printed. Otherwise characters
    /// above 0x7F are dropped, backspace (8) erases the last kept character, tab, CR and LF are
    /// kept, and other control characters below space are dropped.
    /// </summary>
    private void _SetText(string inputData)
    {
        bool isRestart                      = false;
        
        //check isDeviceRequestRestart
        if (inputData.Length == 2)
        {
            if (inputData[0] == '!' && inputData[1] == '!')
            {
                PlatformPluginsManager.bluetooth.WriteSafe("!", true);
                isRestart               = true;
                return;
            }
        }
        
        if (isRestart == false)
        {
            int backCharCount = 0;
            var inputHeap = new System.Collections.Generic.List<char>();
            for(int i = 0; i < inputData.Length; ++i)
            {
                if (inputData[i] > 0x7F)
                    continue;
                
                if (inputData[i] == 8)
                {
                    // A backspace with nothing left to erase in this chunk is counted instead;
                    // e.g. "\b\bx" gives a count of 2 and text "x", while "ab\bc" gives "ac".
                    if (inputHeap.Count == 0)
                        ++backCharCount;
                    else
                        inputHeap.RemoveAt(inputHeap.Count - 1);
                }
                else if (inputData[i] == '\t' || inputData[i] == '\r' || inputData[i] == '\n')
                {
                    inputHeap.Add(inputData[i]);
                }
                else if (inputData[i] >= ' ')
                {
                    inputHeap.Add(inputData[i]);
                }
            }
            
            // Leftover backspaces go to _RemoveText before the new text is added.
            if (0 < backCharCount)
                _RemoveText(backCharCount);
            
            if (0 < inputHeap.Count)
            {
                string buildText = new string(inputHeap.ToArray());
                _AddText(buildText);
            }
        }
    }
    
    /// <summary>
    /// Tabs become four spaces and CRLF becomes one break, then the text is split on LF and CR. The
    /// first piece is appended to the current line and each later piece starts a new line, and any
    /// line may wrap into several rows. Example: current line "ab", input "c\nde": index 0 becomes
    /// "abc" and a new item "de" is bound at 1.
    /// </summary>
    private void _AddText(string inputData)
    {
        string[] inputLines                 = inputData.Replace("\t", "    ").Replace("\r\n","\n").Split(new char[]{ '\n', '\r'});
        var inputHeap                       = new System.Collections.Generic.List<string>(inputLines);
        var targetItem                      = (printList.ItemCount > _lineIndex) ? 
                                                printList.items[_lineIndex].GetData() : null;
        
        for (int i = 0; i < inputHeap.Count; ++i)
        {
            string printText                = (i == 0) ? ((string)targetItem.attributes[(int)Index.MonitorLine.Content]) + inputHeap[i] : inputHeap[i];
            var borderSplit                 = _CalculateBorderAndSplitLine(printText);
            
            for (int k = 0; k < borderSplit.Count; ++k)
            {
                // Only the very first chunk reuses the existing item; every other chunk gets a new
                // data item and a new list row through _CheckMaxLine, which may shift _lineIndex
                // down by one.
                if (!(i == 0 && k == 0 && targetItem != null))
                {
                    targetItem                  = new DataListItem((int)Index.MonitorLine.Count);
                    _CheckMaxLine();
                }
                
                targetItem.attributes[(int)Index.MonitorLine.Content]    = borderSplit[k];
                // The post-increment leaves _lineIndex one past the last bound line.
                printList.Bind(_lineIndex++, targetItem);
            }
        }
        // Steps back so _lineIndex names the last line, which the next call appends to; in the
        // example above it ends at 1. A trailing newline leaves an empty last line here, so the
        // next text starts on a fresh row.
        --_lineIndex;
        // Refreshes the list starting from its last item.
        printList.UpdateItems(printList.ItemCount - 1, UIItemsRootControl.AutoFocus.PickAndFocused);
    }
    
    private void _RemoveText(int removeCount)
    {
        Debug.LogWarning("removeCount : " + removeCount);
    }
    
    /// <summary>
    /// Measures the printed width with the reference label's font and style, scaled by its x scale;
    /// an empty string counts as width 1 without measuring. Text within 543 is returned as one
    /// line, while wider text is cut into fixed chunks of 90 characters on computers and 40
    /// elsewhere, whatever its measured width.
    /// </summary>
    private System.Collections.Generic.List<string> _CalculateBorderAndSplitLine(string inputData)
    {
        var newTempLines                    = new System.Collections.Generic.List<string>();
        var size                            = (string.IsNullOrEmpty(inputData)) ? Vector2.one : _TargetLabel.font.CalculatePrintedSize(inputData, _TargetLabel.symbolStyle);
        float borderX                       = (size.x) * _TargetLabelScale;
        
        if (borderX > _TargetMaxWidth)
        {
            var lineSplitCount              = PlatformPluginsManager.IsComputer ? 90 : 40;
            int count                       = 0;
            var dataLength                  = inputData.Length;
            // Example: 100 characters on a computer give 90 then 10; each chunk starts at count ×
            // lineSplitCount.
            while(dataLength > 0)
            {
                int remainLength            = Mathf.Min(lineSplitCount, dataLength);
                dataLength                 -= remainLength;
                newTempLines.Add(inputData.Substring(count * lineSplitCount, remainLength));
                
                ++count;
            }
        }
        else
        {
            newTempLines.Add(inputData);
        }
        return newTempLines;
    }
    
    /// <summary>
    /// At the limit the oldest row is deleted and _lineIndex moves down by one, so the row count
    /// stays at _maxLineCount. A new row is then appended and its label and background are
    /// registered with the panel.
    /// </summary>
    private void _CheckMaxLine()
    {
        if (_lineIndex >= _maxLineCount)
        {
            printList.Delete(0);
            --_lineIndex;
        }
        
        var item                            = printList.AddItem();
        printList.panel.AddWidgetProcess(item.label);
        printList.panel.AddWidgetProcess(item.background);
    }
    #endregion
}
