/*
 * Hosts the button, joystick and sensor remote-control panels and owns the Bluetooth link they
 * share. Opening first connects to the selected port and opens the window only on success. While
 * the window is open, RC100 state is sent each frame. A lost link or failed send triggers a single
 * automatic disconnect that closes the window and reopens the port list.
 */
using UnityEngine;
using System.Collections;

public class RemoconGroupWindow : SubWindowBase
{
    public RemoconButtonsWindow buttonsWindow;
    public RemoconJoyStickWindow joystickWindow;
    public RemoconSensorWindow sensorWindow;

    private bool _autoDisconnecting;

    public override void OnLoadData()
    {
        // Loading and event registration are forwarded to the three child panels.
        buttonsWindow.OnLoadData();
        joystickWindow.OnLoadData();
        sensorWindow.OnLoadData();
    }

    public override void OnRegisterEvent()
    {
        buttonsWindow.OnRegisterEvent();
        joystickWindow.OnRegisterEvent();
        sensorWindow.OnRegisterEvent();
    }

    public override void Open()
    {
        if (Application.isPlaying)
        {
            // base.Open is passed as the callback, so the window opens only after a successful
            // connection.
            GUIMain.StartCoroutine(ConnectPortAsync(base.Open));
        }
        else
        {
            base.Open();
        }
    }

    public override void Close()
    {
        base.Close();

        if (Application.isPlaying)
        {
            // The disconnect starts after the window has closed.
            GUIMain.StartCoroutine(DisconnectPortAsync());
        }
    }

    protected override void Update()
    {
        base.Update();

        if (Application.isPlaying == false ||
            IsOpened == false)
        {
            return;
        }

        bool isTransmitSuccess = true;
        if (BluetoothBase.IsConnected)
        {
            isTransmitSuccess = RC100.Transmit();
        }

        // _autoDisconnecting stops Update from starting a second disconnect while one is still
        // running.
        if ((BluetoothBase.IsConnected == false || isTransmitSuccess == false) && !_autoDisconnecting)
        {
            _autoDisconnecting = true;
            GUIMain.StartCoroutine(AutoDisconnect());
        }
    }

    private IEnumerator AutoDisconnect()
    {
        yield return GUIMain.StartCoroutine(DisconnectPortAsync());
        Close();
        _autoDisconnecting = false;
        // The port list is reopened so the user can choose a port again.
        GUIMain.portWindow.Open();
    }

    private IEnumerator ConnectPortAsync(System.Action action)
    {
        // With no selected port, the window is not opened and the port list is shown instead.
        if (string.IsNullOrEmpty(PlatformPluginsManager.Selected))
        {
            GUIMain.portWindow.Open();
            yield break;
        }

        GUIMain.progressWindow.SetText("Connecting...", string.Empty);
        GUIMain.progressWindow.Open();

        CoroutineBool succeed = new CoroutineBool();
        yield return GUIMain.StartCoroutine(PlatformPluginsManager.Instance.RequestConnectBluetooth(PlatformPluginsManager.Selected, succeed));
        PlatformPluginsManager.Instance.ConnectedMessage(succeed.data);
        if (succeed.data)
        {
            // After a successful connect, the baud rate is set to 57600 and the port is saved as
            // the recent device before the window opens.
            PlatformPluginsManager.bluetooth.ChangeBaudrate(57600);
            GUIMain.portWindow.SavePortName();
            if (action != null)
            {
                action.Invoke();
            }
        }
        else
        {
            Close();
        }
        GUIMain.progressWindow.Close();
    }

    private IEnumerator DisconnectPortAsync()
    {
        if (PlatformPluginsManager.bluetooth.IsOpen())
        {
            GUIMain.progressWindow.SetText("Disconnecting...", string.Empty);
            GUIMain.progressWindow.Open();
            // A 0.05 s wait follows opening the progress window, before the disconnect itself
            // runs.
            yield return new WaitForSeconds(0.05f);
            yield return GUIMain.StartCoroutine(PlatformPluginsManager.bluetooth.DoDisconnect());
            GUIMain.progressWindow.Close();
        }
    }
}
