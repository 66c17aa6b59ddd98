using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//What the platform the program runs on offers: its kind, its ports and its file window
public class PlatformPluginsManager : SingletonBase<PlatformPluginsManager>
{
	private static BluetoothBase _bluetooth;

	public static bool IsWindows
	{
		get { return Application.platform == RuntimePlatform.WindowsPlayer; }
	}

	public static bool IsOSX
	{
		get { return Application.platform == RuntimePlatform.OSXPlayer; }
	}

	public static bool IsMobile
	{
		get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
	}

	public static bool IsComputer
	{
		get { return IsWindows || IsOSX; }
	}

	//the port the device menus connect to (the address part of a port list entry)
	public static string Selected { get; set; }

	public static bool IsNotSelectedPort
	{
		get { return string.IsNullOrEmpty(Selected); }
	}

	//the link to the controller: the serial ports of the system (a USB cable, or a Bluetooth module paired as a serial port)
	public static BluetoothBase bluetooth
	{
		get
		{
			if (_bluetooth == null)
				_bluetooth = new SerialPortConnection(Instance);
			return _bluetooth;
		}
	}

	public static bool IsBT110(string portInfo)
	{
		return portInfo.Contains("BT-110");
	}

	public static bool IsBT210(string portInfo)
	{
		return portInfo.Contains("BT-210");
	}

	//the in-program file browser of the scene
	public static IFileWindow GetFileWindow()
	{
		return GUIMainBase.Instance.fileWindow;
	}

	public bool debugNow;

	//a DYNAMIXEL packet tells the controller that it came over Bluetooth
	public bool bluetoothIndicator
	{
		get { return bluetooth.BluetoothType != BluetoothGeneration.None; }
	}

	//the port of the last download or connection
	public string recentAddress
	{
		get { return Configuration.GetValue("recentDevice"); }
	}

	//a search that finds devices one by one reports each "Name\nAddress" here
	public Action<string> onFindDeviceAction;

	//fills the port list: the recent device first, then the ports found
	public IEnumerator RequestSearchBluetooth()
	{
		string recent = recentAddress;
		List<string> ports = new List<string>();
		if (!string.IsNullOrEmpty(recent))
			ports.Add(SerialPortConnection.PortListEntry(recent));
		foreach (string port in bluetooth.DoSearchBluetooth(onFindDeviceAction))
		{
			if (port.SplitNewline()[1] != recent)
				ports.Add(port);
		}
		(GUIMainBase.Instance as TaskEditor).portWindow.LoadPortList(ports.ToArray());
		yield break;
	}

	//opens the port (closing the one open before)
	public IEnumerator RequestConnectBluetooth(string port, CoroutineBool succeed)
	{
		if (bluetooth.IsOpen())
			yield return StartCoroutine(bluetooth.DoDisconnect());
		yield return StartCoroutine(bluetooth.DoConnect(port, succeed));
		if (succeed.data)
			yield return StartCoroutine(bluetooth.WaitForInitialized());
	}

	public void ConnectedMessage(bool connected)
	{
		if (connected)
			GUIMainBase.Log(GUIMainBase.LogType.Notice, "msg_Connected");
		else
			GUIMainBase.Log(GUIMainBase.LogType.Error, "msg_FailedConnect");
	}
}
