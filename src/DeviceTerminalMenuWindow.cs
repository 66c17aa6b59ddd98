/*
 * Keeps a Bluetooth link to the device open while the monitor toggle is checked. Two coroutines
 * run on GUIMain: the monitor window's receive routine, and a monitor that polls every half
 * second, reconnecting when the port is closed and disconnecting when the link stops answering.
 * Every assignment to State updates the status label and opens the blocking window unless
 * connected. Closing the window or unchecking the toggle stops both routines and disconnects.
 */
using System.Collections;
using UnityEngine;

public class DeviceTerminalMenuWindow : DeviceMenuWindow
{
    public Window blockingWindow;

	public UIToggleButton monitorButton;
	public UILabel connectionStatusLabel;

	private ConnectState _state;

	/// <summary>
	/// Kept so a restart resumes the same enumerators and KillRoutine can stop them; null means the
	/// routine has not been created.
	/// </summary>
	private IEnumerator _monitorRoutine;
	private IEnumerator _receiveRoutine;

	private ConnectState State
	{
		get { return _state; }
		set
		{
            _state = value;

            if (_state == ConnectState.Connected && blockingWindow.IsOpened)
            {
                blockingWindow.Close();
            }

            if (_state != ConnectState.Connected && !blockingWindow.IsOpened)
            {
                blockingWindow.Open();
            }
            
            connectionStatusLabel.text = Localization.Instance.Get(_state.ToString());
		}
	}

	public override void OnRegisterEvent()
	{
		base.OnRegisterEvent();

        monitorButton.onCheck = OnCheckMonitorEnable;
	}

	public override void OnLoadData()
	{
		base.OnLoadData();
		State = ConnectState.Disconnected;
	}

	public override void Open()
	{
		base.Open();
		OnCheckMonitorEnable(monitorButton.IsChecked);
	}

	public override void Close()
	{
		base.Close();
		KillRoutine();
	}

    public void OnCheckMonitorEnable(bool isChecked)
    {
        if (isChecked)
        {
            StartRoutine();
        }
        else
        {
            KillRoutine();
        }
    }
	
	public void StartRoutine()
	{
		if (_monitorRoutine == null)
		{
			_monitorRoutine = _MonitorConnectionAsync();
		}

		GUIMain.StartCoroutine(_monitorRoutine);


		if (_receiveRoutine == null)
		{
			_receiveRoutine = GUIMain.monitorWindow.ReceiveRoutine();
		}

		GUIMain.StartCoroutine(_receiveRoutine);
	}
	
	public void KillRoutine()
	{
		if (_receiveRoutine != null)
		{
			GUIMain.StopCoroutine(_receiveRoutine);
			_receiveRoutine = null;
		}

		if (_monitorRoutine != null)
		{
			GUIMain.StopCoroutine(_monitorRoutine);
			_monitorRoutine = null;
			// The port is disconnected only if the monitor had been started; otherwise the state
			// is just reset, which also reopens the blocking window.
			GUIMain.StartCoroutine(DisconnectPortAsync());
		}
		else
		{
			State = ConnectState.Disconnected;
		}
	}
	
	private IEnumerator _MonitorConnectionAsync()
	{
		if (PlatformPluginsManager.bluetooth.IsOpen() && PlatformPluginsManager.bluetooth.CheckAlive())
		{
			State = ConnectState.Connected;
		}

		while (true)
		{
			if (PlatformPluginsManager.bluetooth.IsOpen() == false)
			{
				// 접속하고자 하는 장비가 선택된 포트가 없으면
				if (PlatformPluginsManager.IsNotSelectedPort)
				{
					// With no port chosen, the monitor gives up and opens the port picker instead
					// of retrying.
					monitorButton.IsChecked = false;
					GUIMain.portWindow.Open();
					yield break;
				}

				yield return GUIMain.StartCoroutine(_ConnectPortAsync());

				if (PlatformPluginsManager.bluetooth.IsOpen() && PlatformPluginsManager.bluetooth.CheckAlive())
				{
					GUIMain.monitorWindow.ClearScreen();
					GUIMain.portWindow.SavePortName();

					State = ConnectState.Connected;
				}
			}
			else
			{
				// An open port that fails the alive check counts as a lost link; after the
				// disconnect, the next pass finds the port closed and reconnects.
				if (PlatformPluginsManager.bluetooth.CheckAlive() == false)
				{
					State = ConnectState.LostConnection;
					yield return GUIMain.StartCoroutine(DisconnectPortAsync());
				}
			}

			yield return new WaitForSeconds(0.5f);
		}
	}

	private IEnumerator _ConnectPortAsync()
	{
		yield return new WaitForSeconds(0.05f);

		// 커넥팅 중
		State = ConnectState.Connecting;

		TaskCommanderBase.SelectCommander();

		CoroutineBool succeed = new CoroutineBool();
		yield return GUIMain.StartCoroutine(PlatformPluginsManager.Instance.RequestConnectBluetooth(PlatformPluginsManager.Selected, succeed));

		PlatformPluginsManager.Instance.ConnectedMessage(succeed.data);

		if (succeed.data)
		{
			State = ConnectState.Connected;
			// After a successful connect, the link is switched to 57600 baud.
			PlatformPluginsManager.bluetooth.ChangeBaudrate(57600);
		}
		else
		{
			if (monitorButton.IsChecked)
			{
				// The enclosing check already requires the toggle to be checked, so this always
				// sets Error.
				State = monitorButton.IsChecked ? ConnectState.Error : ConnectState.Disconnected;
			}
		}
	}

	public IEnumerator DisconnectPortAsync()
	{
		yield return new WaitForSeconds(0.05f);

		yield return GUIMain.StartCoroutine(PlatformPluginsManager.bluetooth.DoDisconnect());

		State = ConnectState.Disconnected;
	}
}
