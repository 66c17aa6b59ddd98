using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using UnityEngine;

//The link to the controller over a serial port of the system (System.IO.Ports): a USB cable, a Bluetooth module paired
//as a serial port, or a pseudo-terminal. Reading never blocks: BufferCount moves what has arrived into readBuffer.
public class SerialPortConnection : BluetoothBase
{
	private SerialPort _port;
	private int _baudrate = 57600;
	private int _writeTimeout = 1000;

	public SerialPortConnection(MonoBehaviour mono) : base(mono)
	{
	}

	//a port list entry: "Kind\nAddress"
	public static string PortListEntry(string portName)
	{
		return "serial\n" + portName;
	}

	public override int WriteTimeout
	{
		get { return _writeTimeout; }
		set
		{
			_writeTimeout = value;
			if (_port != null)
				_port.WriteTimeout = value;
		}
	}

	//counted by the reading coroutines of BluetoothBase, frame by frame
	private int _readTimeout = 500;
	public override int ReadTimeout
	{
		get { return _readTimeout; }
		set { _readTimeout = value; }
	}

	public override int BufferCount
	{
		get
		{
			_Receive();
			return readBuffer.Count;
		}
	}

	public override bool IsSupportedBLE
	{
		get { return false; }
	}

	//a paired BT-110/BT-210 is a serial port of the system
	public override bool IsSupportedClassic
	{
		get { return true; }
	}

	public override void SetBluetoothEnable(bool enable, Action<string> action)
	{
		isEnabledBluetooth = enable;
	}

	//the serial ports of the system, the pseudo-terminals (/dev/pts/N) and the links to them (/dev/tty* made by socat's link=)
	public override string[] DoSearchBluetooth(Action<string> action)
	{
		List<string> names = new List<string>(SerialPort.GetPortNames());
		if (Directory.Exists("/dev/pts"))
		{
			foreach (string path in Directory.GetFiles("/dev/pts"))
			{
				int number;
				if (int.TryParse(Path.GetFileName(path), out number))
					names.Add(path);
			}
			foreach (string path in Directory.GetFiles("/dev", "tty*"))
			{
				if (new FileInfo(path).LinkTarget != null)
					names.Add(path);
			}
		}
		names.Sort(StringComparer.Ordinal);
		List<string> ports = new List<string>();
		foreach (string name in names)
		{
			if (!ports.Contains(PortListEntry(name)))
				ports.Add(PortListEntry(name));
		}
		return ports.ToArray();
	}

	//no DTR/RTS settings: the system raises them on open, and a pseudo-terminal refuses them
	public override IEnumerator DoConnect(string portName, CoroutineBool succeed)
	{
		_Close();
		try
		{
			_port = new SerialPort(portName, _baudrate);
			_port.WriteTimeout = _writeTimeout;
			_port.Open();
			isMicroUSB = portName.Contains("ttyACM") || portName.Contains("usbmodem");
			IsConnected = true;
			succeed.data = true;
		}
		catch (Exception e)
		{
			Debug.LogWarning("Connect " + portName + " : " + e.Message);
			_port = null;
			succeed.data = false;
		}
		yield break;
	}

	public override IEnumerator WaitForInitialized()
	{
		yield break;
	}

	public override IEnumerator DoDisconnect()
	{
		_Close();
		yield break;
	}

	public override bool IsOpen()
	{
		return _port != null && _port.IsOpen;
	}

	public override void Write(byte[] buffer, int count, bool debug = true)
	{
		if (!IsOpen())
			throw new IOException("The port is not open.");
		_port.Write(buffer, 0, count);
		if (debug)
			BluetoothLEHardwareInterface.Log("Write : " + GetLogString(buffer));
	}

	public override void Write(string data, bool debug = true)
	{
		byte[] bytes = GetBytes(data);
		Write(bytes, bytes.Length, false);
		if (debug)
			BluetoothLEHardwareInterface.Log("Write : " + data);
	}

	public override void WriteLine(string data, bool debug = true)
	{
		Write(data + "\n", debug);
	}

	public override void ChangeBaudrate(int baudrate)
	{
		_baudrate = baudrate;
		SetBaudrate(baudrate);
		if (!IsOpen())
			return;
		try
		{
			_port.BaudRate = baudrate;
		}
		catch (Exception e)
		{
			Debug.LogWarning("Baudrate " + baudrate + " : " + e.Message);
		}
	}

	//a USB controller that changes its mode restarts its USB link: the port is opened again once it is back.
	//(The magic-string reset, magicString true, is not asked for by any caller.)
	public override IEnumerator ReopenMagicString(bool magicString)
	{
		if (_port == null)
			yield break;
		string portName = _port.PortName;
		_Close();
		CoroutineBool opened = new CoroutineBool();
		for (int i = 0; i < 10 && !opened.data; i++)
		{
			yield return new WaitForSeconds(0.2f);
			yield return mono.StartCoroutine(DoConnect(portName, opened));
		}
	}

	private void _Receive()
	{
		if (!IsOpen())
			return;
		try
		{
			int count = _port.BytesToRead;
			if (count <= 0)
				return;
			byte[] bytes = new byte[count];
			count = _port.Read(bytes, 0, count);
			for (int i = 0; i < count; i++)
				readBuffer.Enqueue(bytes[i]);
		}
		catch (Exception e)
		{
			Debug.LogWarning("Receive : " + e.Message);
			_Close();
		}
	}

	private void _Close()
	{
		if (_port != null)
		{
			try
			{
				_port.Close();
			}
			catch (Exception e)
			{
				Debug.LogWarning("Close : " + e.Message);
			}
			_port = null;
		}
		readBuffer.Clear();
		IsConnected = false;
	}
}
