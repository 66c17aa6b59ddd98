// Part of the controller stand-in: the controller's side of the serial line, as the program's download and monitor code
// expect it. Every reply is made from what it received and its state (firmware or bootloader).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

public class ControllerDevice
{
	//DYNAMIXEL model numbers of the controllers that answer Protocol 2.0
	private static readonly Dictionary<string, int> _models = new Dictionary<string, int>
	{
		{ "CM-200", 370 }, { "CM-150", 380 }, { "CM-530", 390 }, { "OpenCM9.04", 400 }, { "OpenCM7.0", 420 }
	};
	private static readonly string[] _keyNames = { "U", "D", "L", "R", "1", "2", "3", "4", "5", "6" };
	private const int Id = 200;
	//milliseconds of silence that end a packet, an image of no given length or a CM-100 chunk
	private const int Gap = 300;

	private readonly Stream _line;
	private readonly string _platform;
	private readonly string _firmware;
	private readonly string _folder;
	private readonly TextWriter _log;
	private readonly BlockingCollection<byte> _received = new BlockingCollection<byte>();
	private readonly CancellationTokenSource _stop = new CancellationTokenSource();
	private readonly StringBuilder _command = new StringBuilder();

	private bool _bootloader;
	private bool _midLine;
	private int _previous;
	private int _keys;

	//line: the controller's end of the serial line; log: where it prints what it receives and does
	public ControllerDevice(Stream line, string platform, string firmware, string folder, TextWriter log)
	{
		_line = line;
		_platform = platform;
		_firmware = firmware;
		_folder = folder;
		_log = log;
	}

	//answers until Stop
	public void Run()
	{
		new Thread(_Read) { IsBackground = true }.Start();
		try
		{
			while (true)
				_Handle((byte)_Next(Timeout.Infinite));
		}
		catch (OperationCanceledException)
		{
		}
	}

	public void Stop()
	{
		_stop.Cancel();
	}

	public void Send(string text)
	{
		_Send(Encoding.ASCII.GetBytes(text));
	}

	//a line with no one at its other end reads as closed: it is tried again until Stop
	private void _Read()
	{
		byte[] buffer = new byte[4096];
		while (!_stop.IsCancellationRequested)
		{
			int count;
			try
			{
				count = _line.Read(buffer, 0, buffer.Length);
			}
			catch (IOException)
			{
				count = 0;
			}
			if (count <= 0)
				Thread.Sleep(20);
			for (int i = 0; i < count; i++)
				_received.Add(buffer[i]);
		}
	}

	//the next byte received within milliseconds, or -1
	private int _Next(int milliseconds)
	{
		byte b;
		return _received.TryTake(out b, milliseconds, _stop.Token) ? b : -1;
	}

	//up to count bytes: the first within first milliseconds, each next within gap
	private byte[] _Take(int count, int first, int gap)
	{
		List<byte> bytes = new List<byte>();
		while (bytes.Count < count)
		{
			int b = _Next(bytes.Count == 0 ? first : gap);
			if (b < 0)
				break;
			bytes.Add((byte)b);
		}
		return bytes.ToArray();
	}

	private void _Send(byte[] bytes)
	{
		try
		{
			_line.Write(bytes, 0, bytes.Length);
			_line.Flush();
		}
		catch (IOException e)
		{
			_Note("not sent: " + e.Message);
		}
	}

	private void _Note(string text)
	{
		if (_midLine)
			_log.WriteLine();
		_log.WriteLine("[" + _platform + "] " + text);
		_midLine = false;
	}

	private void _Print(string text)
	{
		_log.Write(text);
		_midLine = !text.EndsWith("\n");
	}

	private void _Handle(byte b)
	{
		if (b == '#')
		{
			//'#' held as the controller starts keeps it in its bootloader; the CM-100's bootloader names itself once a run
			if (!_bootloader)
				_Note("bootloader");
			_bootloader = true;
			if (_platform == "CM-100" && _previous != '#')
				Send("\r\n[" + _platform.Replace("-", "") + ":" + _firmware + "]");
		}
		else if (_bootloader)
			_Bootloader(b);
		else
			_Firmware(b);
		_previous = b;
	}

	//the firmware: DYNAMIXEL packets, RC-100 frames, the version asked by 'v'; other text is printed as the serial monitor
	private void _Firmware(byte b)
	{
		if (b == 0xFF)
			_Frame();
		else if (b == 'v')
			Send("{[" + _platform + ":" + _firmware + "]}");
		else if (b >= ' ' && b < 0x7F || b == '\r' || b == '\n' || b == '\t')
			_Print(((char)b).ToString());
		else if (b != 0)		//0 is the monitor's keep-alive
			_Print(string.Format("<{0:X2}>", b));
	}

	//after FF: FF FD starts a DYNAMIXEL 2.0 packet, 55 an RC-100 frame
	private void _Frame()
	{
		int second = _Next(Gap);
		if (second == 0x55)
		{
			_RC100();
			return;
		}
		int third = second == 0xFF ? _Next(Gap) : -1;
		if (third == 0xFD)
		{
			_Packet();
			return;
		}
		_Print("<FF>");
		if (second == 0xFF)
		{
			_Print("<FF>");
			second = third;
		}
		if (second >= 0)
			_Firmware((byte)second);
	}

	//FF 55 L ~L H ~H: the keys pressed; a change is printed with the keys' names
	private void _RC100()
	{
		byte[] frame = _Take(4, Gap, Gap);
		if (frame.Length < 4 || (byte)~frame[0] != frame[1] || (byte)~frame[2] != frame[3])
		{
			_Note("bad RC-100 frame");
			return;
		}
		int keys = frame[0] | frame[2] << 8;
		if (keys == _keys)
			return;
		_keys = keys;
		List<string> names = new List<string>();
		for (int i = 0; i < _keyNames.Length; i++)
		{
			if ((keys & 1 << i) != 0)
				names.Add(_keyNames[i]);
		}
		_Note("RC-100: " + (names.Count == 0 ? "none" : string.Join("+", names)));
	}

	//FF FF FD, reserved, ID, LEN (2), instruction, parameters, CRC (2); LEN counts from the instruction to the CRC
	private void _Packet()
	{
		byte[] head = _Take(4, Gap, Gap);
		int length = head.Length < 4 ? 0 : head[2] | head[3] << 8;
		byte[] rest = _Take(length, Gap, Gap);
		if (length < 3 || rest.Length < length)
		{
			_Note("packet cut short");
			return;
		}
		List<byte> packet = new List<byte> { 0xFF, 0xFF, 0xFD };
		packet.AddRange(head);
		packet.AddRange(rest);
		if (_Crc(packet, packet.Count - 2) != (rest[length - 2] | rest[length - 1] << 8))
		{
			_Note("packet with a wrong CRC");
			return;
		}
		int id = head[1];
		byte instruction = rest[0];
		if (id != Id && id != 0xFE || !_models.ContainsKey(_platform))
			return;
		if (instruction == 0x01)
		{
			_Note("PING");
			int model = _models[_platform];
			_Status(0, (byte)model, (byte)(model >> 8), (byte)double.Parse(_firmware, CultureInfo.InvariantCulture));
		}
		else if (instruction == 0x03 && length >= 6)
		{
			int address = rest[1] | rest[2] << 8;
			_Note("WRITE address " + address + " = " + rest[3]);
			if (id == Id)
				_Status(0);
			//address 21, the controller mode: 4 is the bootloader (1 play, 2 manager are the firmware)
			if (address == 21 && rest[3] == 4)
			{
				_bootloader = true;
				_Note("bootloader");
			}
		}
		else if (id == Id)
			_Status(0x02);		//instruction error
	}

	//a status packet of this controller: instruction 0x55, the error, the parameters
	private void _Status(byte error, params byte[] parameters)
	{
		int length = parameters.Length + 4;
		List<byte> packet = new List<byte> { 0xFF, 0xFF, 0xFD, 0x00, Id, (byte)length, (byte)(length >> 8), 0x55, error };
		packet.AddRange(parameters);
		int crc = _Crc(packet, packet.Count);
		packet.Add((byte)crc);
		packet.Add((byte)(crc >> 8));
		_Send(packet.ToArray());
	}

	//CRC-16 of Protocol 2.0: polynomial 0x8005, not reflected, starting at 0
	private static int _Crc(List<byte> data, int count)
	{
		int crc = 0;
		for (int i = 0; i < count; i++)
		{
			crc ^= data[i] << 8;
			for (int bit = 0; bit < 8; bit++)
				crc = (crc & 0x8000) != 0 ? (crc << 1 ^ 0x8005) & 0xFFFF : crc << 1 & 0xFFFF;
		}
		return crc;
	}

	//the bootloader: command lines, and 'Z' that starts a CM-100 download
	private void _Bootloader(byte b)
	{
		if (b == 'Z' && _platform == "CM-100" && _command.Length == 0)
			_LoadChunks();
		else if (b == '\n')
		{
			string command = _command.ToString().Trim();
			_command.Clear();
			_Command(command);
		}
		else if (b >= ' ' && b < 0x7F)
			_command.Append((char)b);
	}

	private void _Command(string command)
	{
		if (command.Length > 0)
			_Note("> " + command);
		if (command.StartsWith("ld "))
			_Load(command.Split(' ', StringSplitOptions.RemoveEmptyEntries));
		else if (command == "go" || command == "G" || command == "GM" || command == "AT&GM")
		{
			_bootloader = false;
			_Note("the task runs");
		}
		else
			Send("\r\n-");
	}

	//ld <address> [<length>] (hex): "Ready", then the image, its last byte the sum of the others; it is saved
	private void _Load(string[] words)
	{
		int address;
		int length = -1;
		if (words.Length < 2 || !int.TryParse(words[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out address)
			|| words.Length > 2 && !int.TryParse(words[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out length))
		{
			Send("\r\nBad command\r\n-");
			return;
		}
		//the length the program gives for the image: one less on OpenCM9.04, 2048 more on CM-530
		int size = length < 0 ? int.MaxValue : _platform == "OpenCM9.04" ? length + 1 : _platform == "CM-530" ? length - 2048 : length;
		if (length >= 0)
			Send("Ready\r\n");
		byte[] image = _Take(size, 10000, length < 0 ? Gap : 2000);
		int sum = 0;
		for (int i = 0; i < image.Length - 1; i++)
			sum += image[i];
		if (image.Length < 2 || length >= 0 && image.Length != size || (byte)sum != image[image.Length - 1])
		{
			_Note("image of " + image.Length + " bytes at " + words[1] + " refused: its length or byte sum is wrong");
			Send("\r\nFail\r\n-");
			return;
		}
		_Save(image);
		Send("\r\nSuccess\r\n-");
	}

	//CM-100: chunks of up to 64 bytes and their byte sum, each answered "O:"; 'X' asks for the next one
	private void _LoadChunks()
	{
		List<byte> image = new List<byte>();
		while (true)
		{
			byte[] chunk = _Take(65, 5000, Gap);
			int sum = 0;
			for (int i = 0; i < chunk.Length - 1; i++)
				sum += chunk[i];
			if (chunk.Length < 2 || (byte)sum != chunk[chunk.Length - 1])
			{
				_Note("chunk of " + chunk.Length + " bytes refused: its byte sum is wrong");
				return;
			}
			image.AddRange(chunk[..^1]);
			Send("O:");
			int next = _Next(5000);
			if (next != 'X')
			{
				_Save(image.ToArray());
				if (next >= 0)
					_Handle((byte)next);
				return;
			}
		}
	}

	private void _Save(byte[] image)
	{
		Directory.CreateDirectory(_folder);
		string path = Path.Combine(_folder, "task.bin");
		File.WriteAllBytes(path, image);
		_Note("saved the task, " + image.Length + " bytes, to " + path);
	}
}
