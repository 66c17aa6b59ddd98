/*
 * Lists the serial and Bluetooth ports the app can connect to, lets the user pick one, and pushes
 * the choice to the remote-control, download and terminal windows and to
 * PlatformPluginsManager.Selected. Each row holds a type label and a port string. The second
 * newline-separated line of that string is the address used for selection, duplicate checks,
 * saving and auto-search. Searches start on Open, on refresh and after a filter change; Bluetooth
 * results arrive one at a time through OnFindedBluetooth, while LoadPortList and ReloadPortList
 * rebuild the whole list. Closing the window, including by double-picking a row, runs ChangePort
 * so the picked row becomes the selected port.
 */
using UnityEngine;
using System;

public class PortListWindow : SubWindowBase
{
    public DeviceRemoconMenuWindow remoconWindow;
    public DeviceDownloadMenuWindow downloadWindow;
    public DeviceTerminalMenuWindow communicationWindow;

    public UIList3 portList;
    public UICommonButton autoSearch;
    public UICommonButton refresh;
    public UICommonButton filter;
    public UILabel supportedBle;
    public UILabel supportedClassic;

    /// <summary>
    /// When true, the next found device whose address equals the recent address is picked; each
    /// search request sets it, and it is cleared once that match is handled.
    /// </summary>
    public bool autoSelectOption;
    /// <summary>
    /// When true together with autoSelectOption, picking the recent device also opens a connect
    /// confirmation; only SearchPortAndAutoConnect turns it on.
    /// </summary>
    public bool autoConnectOption;

    /// <summary>
    /// The filter lives in the filter button's label text, so the displayed text and the value used
    /// for matching are the same string.
    /// </summary>
    public string FilterText
    {
        get
        {
            return filter.label.text;
        }
        private set
        {
            filter.label.text = value;
        }
    }

    public override void OnRegisterEvent()
    {
        // ChangePort runs on every close, so closing by double-pick, by auto-search or by any
        // other route applies the picked row as the selected port.
        onClose += ChangePort;
        refresh.onClick = OnClickSearchPort;
        portList.onDoublePick += item =>
        {
            Close();
        };

        if (PlatformPluginsManager.IsMobile)
        {
            // On mobile the saved filter is restored, or "??" when none was saved; that
            // placeholder fails IsValidFilter until two real characters are entered.
            string recentFilterText = Configuration.GetValue("filterText");
            FilterText = string.IsNullOrEmpty(recentFilterText) ? "??" : recentFilterText;
            filter.onClick = OnClickChangeFilter;
        }

        if (PlatformPluginsManager.IsComputer && autoSearch != null)
        {
            autoSearch.onClick = AutoSearch;
        }

        if (PlatformPluginsManager.IsMobile || PlatformPluginsManager.IsOSX)
        {
            // Found-device strings from the platform plugin reach OnFindedBluetooth on mobile and
            // macOS only.
            PlatformPluginsManager.Instance.onFindDeviceAction = OnFindedBluetooth;
        }
    }

    public override void OnLoadData()
    {
        _LoadDefaultPortName();
    }

    public override void Open()
    {
        base.Open();

        // Searching is skipped outside play mode, so opening the window in the editor starts no
        // Bluetooth request.
        if (Application.isPlaying)
        {
            OnClickSearchPort();
        }
    }

    /// <param name="findedDeviceInfo">Name\nAddress. So, It will be split.</param>
    public void OnFindedBluetooth(string findedDeviceInfo)
    {
        // A device is added only if no row already contains its address and its uppercased text
        // ends with the filter; SetFilter stores the filter uppercase, so the suffix match ignores
        // the device's letter case.
        if (Exist(findedDeviceInfo) == false &&
            findedDeviceInfo.ToUpper().EndsWith(FilterText))
        {
            AddPort(new PortInfo() { portType = PortInfo.PortType.Searched_Bluetooth, portName = findedDeviceInfo });
        }

        // The recent-address check runs for every found device, added or not, so a device already
        // in the list can still be auto-picked.
        if (autoSelectOption)
        {
            // Takes the second line of "Name\nAddress", so the incoming string must contain a
            // newline.
            string info = findedDeviceInfo.SplitNewline()[1];
            if (PlatformPluginsManager.Instance.recentAddress == info)
            {
                int rowCount = portList.ItemCount;
                // Scans rows in order and picks the first whose stored address line equals the
                // recent address.
                for (int i = 0; i < rowCount; i++)
                {
                    UIItemBase item = portList.items[i];
                    string port = item.GetData<string>((int)Index.Port.Name).SplitNewline()[1];
                    if (info == port)
                    {
                        portList.Pick(item, SelectedState.Selected1);
                        portList.AutoScroll();

                        if (autoConnectOption)
                        {
                            Debug.LogWarning("@@ AUTO CONNECT RECENTLY DEVICE");
                            // Any open prompt, such as the filter editor, is closed before the
                            // confirmation is shown.
                            if (GUIMain.promptWindow.IsOpened)
                            {
                                GUIMain.promptWindow.Close();
                            }
                            GUIMain.confirmWindow.textViewer.Text = "Connect to a recently connected device?";
                            GUIMain.confirmWindow.onCancel = null;
                            GUIMain.confirmWindow.onOK = () =>
                            {
                            };
                            GUIMain.confirmWindow.Open();
                        }

                        // Both flags are cleared after the first match, so later results from the
                        // same search neither re-pick nor re-prompt.
                        autoConnectOption = false;
                        autoSelectOption = false;
                        break;
                    }
                }
            }
        }
    }

    public void OnClickSearchPort()
    {
        Debug.LogWarning("OnClickSearchPort");

        // A manual search re-arms auto-pick of the recent device but never auto-connect.
        autoSelectOption = true;
        autoConnectOption = false;

        GUIMain.StartCoroutine(PlatformPluginsManager.Instance.RequestSearchBluetooth());
    }

    /// <summary>
    /// Computer-only path: refreshes the list, then hands the current port names to the task
    /// commander, whose AutoSearchAsync reports back through _AutoSearchPortMessage.
    /// </summary>
    public void AutoSearch()
    {
        OnClickSearchPort();

        TaskCommanderBase.SelectCommander();
        TaskCommanderBase.Current.onAutoSearchPort = _AutoSearchPortMessage;
        // GetPorts is read right after the search coroutine starts, so it reflects the rows
        // present at that moment.
        GUIMain.StartCoroutine(TaskCommanderBase.Current.AutoSearchAsync(GetPorts()));
    }

    public void SavePortName()
    {
        // Stores only the address line of the picked row under "recentDevice"; nothing is saved
        // when the picked row's data cannot be read.
        string realPortInfo = GetCurrentPortInfo();
        if (string.IsNullOrEmpty(realPortInfo) == false)
        {
            Configuration.SetValue("recentDevice", GetPortName(realPortInfo));
        }
    }

    private void _LoadDefaultPortName()
    {
        // The saved device is applied only when no port is selected yet, so an existing selection
        // is not overwritten on load.
        if (PlatformPluginsManager.IsNotSelectedPort)
        {
            UpdateSelected(Configuration.GetValue("recentDevice"));
        }
    }

    public void ChangePort()
    {
        // With no row picked, the selection is cleared by passing an empty string.
        string port = portList.IsPicked ? GetPortName(GetCurrentPortInfo()) : string.Empty;
        UpdateSelected(port);
    }

    /// <summary>
    /// Applies a port string to the device windows' buttons and to PlatformPluginsManager.Selected,
    /// and closes an open Bluetooth link first when the port changes.
    /// </summary>
    public void UpdateSelected(string port)
    {
        if (PlatformPluginsManager.IsMobile)
        {
            string originalPortInfo = port;
            string deviceText = Localization.Instance.Get("Device");
            // On mobile, an address that splits on '-', '.' or ':' into six or more parts is
            // reformatted: for "AA:BB:CC:DD:EE:FF" and kind K, port becomes "K\nAABBCC\nDDEEFF"
            // and deviceText becomes "K\nAABBCC - DDEEFF". Shorter inputs, including the empty
            // string, pass through unchanged with the localized "Device" text.
            string[] originalInfo = originalPortInfo.Split(new char[] { '-', '.', ':' });
            if (originalInfo.Length >= 6)
            {
                string kind;

                // The kind is decided from the unformatted string; anything not recognised as
                // BT-110 or BT-210 is labelled BT-410.
                if (PlatformPluginsManager.IsBT110(originalPortInfo))
                {
                    kind = "BT-110";
                }
                else if (PlatformPluginsManager.IsBT210(originalPortInfo))
                {
                    kind = "BT-210";
                }
                else
                {
                    kind = "BT-410";
                }

                port = string.Format("{0}\n{1}{2}{3}\n{4}{5}{6}", kind,
                                                                    originalInfo[0], originalInfo[1], originalInfo[2],
                                                                    originalInfo[3], originalInfo[4], originalInfo[5]);

                deviceText = string.Format("{0}\n{1}{2}{3} - {4}{5}{6}", kind,
                                                                    originalInfo[0], originalInfo[1], originalInfo[2],
                                                                    originalInfo[3], originalInfo[4], originalInfo[5]);
            }

            remoconWindow.portListButton.label.text = port;
            remoconWindow.portListButton2.label.text = deviceText;

            downloadWindow.portListButton.label.text = port;
            communicationWindow.portListButton.label.text = port;
        }
        else
        {
            // Other platforms leave the remote-control window's buttons untouched and show the
            // port string as given.
            downloadWindow.portListButton.label.text = port;
            communicationWindow.portListButton.label.text = port;
        }

        // disconnect previous bluetooth
        if (PlatformPluginsManager.Selected != port &&
            PlatformPluginsManager.bluetooth.IsOpen())
        {
            // The comparison uses the already reformatted port, the same form that Selected is
            // given below; the disconnect runs as a coroutine, so Selected changes before it
            // finishes.
            GUIMain.StartCoroutine(communicationWindow.DisconnectPortAsync());
        }

        PlatformPluginsManager.Selected = port;
    }

    private void _AutoSearchPortMessage(string portName)
    {
        Debug.Log("Found port : " + portName);
        // An empty name means auto-search found nothing; the error is logged and the window stays
        // open.
        if (string.IsNullOrEmpty(portName))
        {
            GUIMainBase.Log(GUIMainBase.LogType.Error, "msg_NotFoundController");
            return;
        }

        string[] portArray = GetPorts();
        // GetPorts returns names in row order, so the array index is the row index to pick.
        int index = Array.IndexOf(portArray, portName);
        portList.Pick(index, SelectedState.Selected1);

        // The found port is saved before Close, whose ChangePort handler then applies it as the
        // selection.
        SavePortName();

        GUIMainBase.Log(GUIMainBase.LogType.Notice, Localization.Instance.Get("msg_FoundController") + "\n" + portName);

        Close();
    }

    public string[] GetPorts()
    {
        // Each entry is the second line of a row's stored port string, in row order.
        string[] ports = new string[portList.ItemCount];
        for (int i = 0; i < portList.ItemCount; i++)
        {
            ports[i] = GetPortName(portList.items[i].GetData<string>((int)Index.Port.Name));
        }
        return ports;
    }

    public string GetCurrentPortInfo()
    {
        // When nothing is picked, a new search is started, and the read below still runs on
        // whatever PickedLast holds.
        if (portList.IsPicked == false)
        {
            OnClickSearchPort();
        }

        try
        {
            // Any exception while reading the picked row yields null instead.
            return portList.PickedLast.GetData<string>((int)Index.Port.Name);
        }
        catch (Exception)
        {

        }
        return null;
    }

    public string GetPortName(string portInfo)
    {
        // Returns the second newline-separated part, so "BT-410\nAABBCC\nDDEEFF" gives "AABBCC";
        // the input needs at least one newline.
        return portInfo.Split(new char[] { '\n' })[1];
    }

    public void ReloadPortList()
    {
        // Moves the recent device's row to the top, relabels it as recently used and picks it;
        // nothing changes when that row is absent or already first.
        int recentDevicePortRowIndex = portList.items.IndexOf(_FindRecentPortItem());
        Debug.LogWarning("ReloadPortList : " + recentDevicePortRowIndex);
        if (recentDevicePortRowIndex > -1 && recentDevicePortRowIndex != 0)
        {
            // Both columns are copied before Clear so the rows can be rebuilt from them.
            string[] stateColumn = portList.GetColumns<string>((int)Index.Port.Type);
            string[] portColumn = portList.GetColumns<string>((int)Index.Port.Name);
            int rowIndex = 0;

            portList.Clear();

            DataListItem item = new DataListItem((int)Index.Port.Count);
            item.attributes[(int)Index.Port.Type] = _GetPortStateString(PortInfo.PortType.Recently_Device);
            item.attributes[(int)Index.Port.Name] = portColumn[recentDevicePortRowIndex];
            
            portList.AddItem();
            portList.Bind(rowIndex, item);
            rowIndex++;

            // The remaining rows keep their order without the moved one, so rows [A, B, C] with C
            // recent become [C, A, B].
            for (int i = 0, max = stateColumn.Length; i < max; i++)
            {
                if (i == recentDevicePortRowIndex)
                {
                    continue;
                }

                // The old first row carried the recently-used label, so it is relabelled BT-410
                // when its text contains "BT-410" and searched Bluetooth otherwise.
                if (i == 0)
                {
                    stateColumn[i] = _GetPortStateString(portColumn[i].Contains("BT-410") ?
                        PortInfo.PortType.BT_410 : PortInfo.PortType.Searched_Bluetooth);
                }
                
                item = new DataListItem((int)Index.Port.Count);
                item.attributes[(int)Index.Port.Type] = stateColumn[i];
                item.attributes[(int)Index.Port.Name] = portColumn[i];
                portList.AddItem();
                portList.Bind(rowIndex, item);
                rowIndex++;
            }
            // Rows are refreshed after binding, and row 0, now the recent device, is picked.
            portList.UpdateItems(0, UIItemsRootControl.AutoFocus.None);
            if (portList.ItemCount > 0)
            {
                portList.Pick(0, SelectedState.Selected1);
                portList.AutoScroll();
            }
        }
    }

    /// <summary>
    /// Rebuilds the list from raw port strings; a null array leaves it empty.
    /// </summary>
    public void LoadPortList(string[] ports)
    {
        portList.Clear();

        if(ports == null)
        {
            return;
        }

        // The first entry of ports is typed Recently_Device whatever its name matches; later
        // entries are classified by substring, and unknown names fall back to serial with a
        // warning.
        PortInfo[] info = new PortInfo[ports.Length];
        for (int i = 0, max = ports.Length; i < max; i++)
        {
            PortInfo.PortType type;
            if (ports[i].Contains("COM") || ports[i].Contains("serial") || ports[i].Contains("USB") || ports[i].Contains("SPPDev"))
            {
                Debug.LogWarning("Serial : " + ports[i]);
                type = i == 0 ? PortInfo.PortType.Recently_Device : PortInfo.PortType.Serial;
            }
            else if (ports[i].Contains("BT-110") || ports[i].Contains("BT-210") || ports[i].Contains("BT-410"))
            {
                type = i == 0 ? PortInfo.PortType.Recently_Device : PortInfo.PortType.Searched_Bluetooth;
            }
            else
            {
                Debug.LogWarning("UnknownType : " + ports[i]);
                type = i == 0 ? PortInfo.PortType.Recently_Device : PortInfo.PortType.Serial;
            }
            info[i] = new PortInfo() { portType = type, portName = ports[i]};
        }
        
        for (int i = 0, max = info.Length; i < max; i++)
        {
            DataListItem item = new DataListItem((int)Index.Port.Count);
            item.attributes[(int)Index.Port.Type] = _GetPortStateString(info[i].portType);
            item.attributes[(int)Index.Port.Name] = info[i].portName;
            portList.AddItem();
            portList.Bind(i, item);
        }

        portList.UpdateItems(0, UIItemsRootControl.AutoFocus.None);
        
        // Picks the row whose address line equals the recent address, otherwise the first row; an
        // empty list stays unpicked.
        UIItemBase recentItem = _FindRecentPortItem();
        if (recentItem != null)
        {
            portList.Pick(recentItem, SelectedState.Selected1, true);
            portList.AutoScroll();
        }
        else if (portList.ItemCount > 0)
        {
            portList.Pick(0, SelectedState.Selected1, true);
            portList.AutoScroll();
        }

        if (PlatformPluginsManager.IsWindows)
        {
            // Only an empty array reaches this error, since a null array returned earlier.
            if (ports == null || ports.Length == 0)
            {
                GUIMainBase.Log(GUIMainBase.LogType.Error, "Can not find a serial port.");
            }
        }
    }

    /// <summary>
    /// The port type's enum name is the localization key for the type column text.
    /// </summary>
    private string _GetPortStateString(PortInfo.PortType portType)
    {
        return Localization.Instance.Get(portType.ToString());
    }

    /// <summary>
    /// Returns the first row whose second line equals the recent address, or null when none does.
    /// </summary>
    private UIItemBase _FindRecentPortItem()
    {
        UIItemBase selectedItem = null;

        int rowCount = portList.ItemCount;
        for (int i = 0; i < rowCount; i++)
        {
            UIItemBase item = portList.items[i];
            string port = item.GetData<string>((int)Index.Port.Name).SplitNewline()[1];
            if (PlatformPluginsManager.Instance.recentAddress == port)
            {
                selectedItem = item;
                break;
            }
        }

        return selectedItem;
    }

    public bool Exist(string portName)
    {
        // True when any row's name column contains the address line of portName; because this is a
        // substring test, an address inside a longer row text also counts.
        string[] data = portName.SplitNewline();
        string[] columns = portList.GetColumns<string>((int)Index.Port.Name);
        for (int i = 0; i < columns.Length; i++)
        {
            if (columns[i].Contains(data[1]))
            {
                return true;
            }
        }
        return false;
    }

    public void AddPort(PortInfo port)
    {
        // Appends one row, binds it to the last index and refreshes the list, without picking or
        // scrolling.
        DataListItem item = new DataListItem((int)Index.Port.Count);
        item.attributes[(int)Index.Port.Type] = _GetPortStateString(port.portType);
        item.attributes[(int)Index.Port.Name] = port.portName;

        portList.AddItem();
        portList.Bind(portList.ItemCount - 1, item);
        portList.UpdateItems(0, UIItemsRootControl.AutoFocus.None);
    }

    public void SetFilter(string filterText)
    {
        // Uppercases the input and pads it with '?' to at least two characters, so "a" becomes
        // "A?" and "" becomes "??"; longer input is kept whole. The result is both shown and
        // saved.
        string recentFilterText = filterText.ToUpper();
        while (recentFilterText.Length < 2)
        {
            recentFilterText += "?";
        }
        FilterText = recentFilterText;
        Configuration.SetValue("filterText", recentFilterText);
    }

    public bool IsValidFilter()
    {
        // Off mobile any filter is accepted; on mobile it must be exactly two characters with no
        // '?', so padded and default filters fail.
        if (PlatformPluginsManager.IsMobile == false)
        {
            return true;
        }

        if(FilterText.Contains("?"))
        {
            return false;
        }

        if(FilterText.Length != 2)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Works like a manual search but also arms auto-connect, so finding the recent device opens
    /// the connect confirmation.
    /// </summary>
    public void SearchPortAndAutoConnect()
    {
        autoSelectOption = true;
        autoConnectOption = true;

        GUIMain.StartCoroutine(PlatformPluginsManager.Instance.RequestSearchBluetooth());
    }

    public void OnClickChangeFilter()
    {
        // Ignored unless the window is open and the filter button is enabled.
        if (IsOpened == false)
        {
            return;
        }

        if (filter.IsEnabled == false)
        {
            return;
        }

        // Editing the filter cancels any pending auto-connect; on OK the new filter is stored and
        // a fresh search starts.
        autoConnectOption = false;
        GUIMain.promptWindow.textEditor.SetText(FilterText, 2);
        GUIMain.promptWindow.textViewer.Text = "Please enter the last 2 digits (number/letter) of the Bluetooth to search for.";
        GUIMain.promptWindow.Open();
        GUIMain.promptWindow.onCancel = null;
        GUIMain.promptWindow.onOK = () =>
        {
            SetFilter(GUIMain.promptWindow.textEditor.Text);
            OnClickSearchPort();
        };
    }
}
