/*
 * Checks the byte framing the downloaders use and the display text for parameter tokens. Fixed
 * packets are compared with their own trailing CRC, and stuffing is added and then removed to give
 * the original packet back. A ping is sent through a pseudo-terminal, and a status written back on
 * its master end must be parsed into controllerPing. The text tests call UIString members directly
 * with the numbers a token carries.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

//DYNAMIXEL Protocol 2.0 framing as the downloaders send it, and the texts the source view shows for parameter tokens.
public class PacketAndTextTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test gets the English texts its expected
	/// strings are written in.
	/// </summary>
	public PacketAndTextTests()
	{
		Localization.Instance.InitializeData();
		Localization.Instance.ChangeLanguage("English");
	}

	/// <summary>
	/// The CRC is the packet's last two bytes read back as one word.
	/// </summary>
	private static ushort Crc(byte[] packet)
	{
		return Dynamixel.makeWord(packet[packet.Length - 2], packet[packet.Length - 1]);
	}

	[Fact]
	public void TheFixedPacketsCarryTheCrcOfTheirBytes()
	{
		// Each packet's CRC is computed from 0 over every byte but the last two, and it must equal
		// the word stored there.
		foreach (byte[] packet in new[] { TaskPacketCommander.ping, TaskPacketCommander.bootloader, TaskPacketCommander.playMode })
			Assert.Equal(Crc(packet), Dynamixel.UpdateCRC(0, packet, packet.Length - 2));
	}

	[Fact]
	public void StuffingAddsAnFdAfterAHeaderInTheParametersAndRemovingItGivesThePacketBack()
	{
		//WRITE to ID 1, address 0x0010: FF FF FD 01; LEN 9 (instruction, address, 4 data, CRC)
		byte[] plain = { 0xFF, 0xFF, 0xFD, 0x00, 0x01, 0x09, 0x00, 0x03, 0x10, 0x00, 0xFF, 0xFF, 0xFD, 0x01, 0xAA, 0xBB };
		byte[] packet = (byte[])plain.Clone();

		// Only the FF FF FD inside the parameters gets an extra FD, and the length field rises by
		// that one byte, from 0x09 to 0x0A.
		Dynamixel.AddStuffing(ref packet);
		Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFD, 0x00, 0x01, 0x0A, 0x00, 0x03, 0x10, 0x00, 0xFF, 0xFF, 0xFD, 0xFD, 0x01, 0xAA, 0xBB }, packet);

		Dynamixel.RemoveStuffing(ref packet);
		Assert.Equal(plain, packet);

		// The ping has no such sequence after its header, so stuffing leaves it unchanged.
		byte[] ping = (byte[])TaskPacketCommander.ping.Clone();
		Dynamixel.AddStuffing(ref ping);
		Assert.Equal(TaskPacketCommander.ping, ping);
	}

	private static byte[] ReadFrom(Stream stream, int count)
	{
		// The blocking read runs on a worker task, so a missing write fails the test after five
		// seconds instead of hanging it.
		System.Threading.Tasks.Task<byte[]> read = System.Threading.Tasks.Task.Run(() => { byte[] bytes = new byte[count]; stream.ReadExactly(bytes); return bytes; });
		Assert.True(read.Wait(5000), "nothing written to the line");
		return read.Result;
	}

	//The controller's end of the line is the master of a pseudo-terminal; the program opens its other end as a serial port.
	[Fact]
	public void PingingTheControllerSendsThePingPacketAndReadsItsModelFromTheStatus()
	{
		string port;
		using FileStream line = PseudoTerminal.Open(out port);
		PlatformPluginsManager platform = new GameObject("Platform").AddComponent<PlatformPluginsManager>();
		CoroutineBool connected = new CoroutineBool();
		CoroutineCommResult result = new CoroutineCommResult();
		try
		{
			// The connect coroutine gets up to ten frames to open the port.
			platform.StartCoroutine(platform.RequestConnectBluetooth(port, connected));
			for (int i = 0; i < 10 && !connected.data; i++)
				PlayerLoop.Step();
			Assert.True(connected.data);

			platform.StartCoroutine(PlatformPluginsManager.bluetooth.PingController(result));
			// The bytes read from the master must be exactly the ping packet.
			Assert.Equal(TaskPacketCommander.ping, ReadFrom(line, TaskPacketCommander.ping.Length));

			//status of ID 200: no error, model 0x0190, firmware 42
			line.Write(new byte[] { 0xFF, 0xFF, 0xFD, 0x00, 0xC8, 0x07, 0x00, 0x55, 0x00, 0x90, 0x01, 0x2A, 0xEB, 0xDA });
			line.Flush();
			// The loop polls up to 200 rounds of 2 ms each, stepping frames until the status is
			// parsed and controllerPing gets a nonzero id.
			for (int i = 0; i < 200 && BluetoothBase.controllerPing.id == 0; i++)
			{
				Thread.Sleep(2);
				PlayerLoop.Step();
			}
		}
		finally
		{
			// Disconnecting and destroying the platform object happen in finally, so a failed
			// assertion leaves no open port or object behind for later tests.
			platform.StartCoroutine(PlatformPluginsManager.bluetooth.DoDisconnect());
			UnityEngine.Object.DestroyImmediate(platform.gameObject);
		}

		// The assertions come after cleanup; model 0x0190 shows as 400.
		Assert.Equal(COMM_RESULT.RX_SUCCESS, result.data);
		Assert.Equal("ID:200 Model:400 Firmware:42", BluetoothBase.controllerPing.ToString());
	}

	//Each form as UITaskSource._SetParam2 asks UIString for it (the kind of the token names the member)
	[Fact]
	public void EachParameterKindShowsItsText()
	{
		Assert.Equal("0.640 sec", UIString.Time.Timer(int.Parse("5")));                       //timer_num
		Assert.Equal("Melody", UIString.Time.BuzzerTime(int.Parse("255")));                   //buzzertime_num
		Assert.Equal("1.5 sec", UIString.Time.BuzzerTime(int.Parse("15")));
		// 300 and 1324 both show the amount 300, in opposite directions.
		Assert.Equal("CCW 300", UIString.Value.Direction(long.Parse("300")));                  //dir_num
		Assert.Equal("CW 300", UIString.Value.Direction(long.Parse("1324")));
		Assert.Equal("U+R+Start", UIString.Flag.Button(int.Parse("25")));                      //button_num
		Assert.Equal("None", UIString.Flag.Button(int.Parse("0")));
		Assert.Equal("D+L+1+6", UIString.Flag.RC100(int.Parse("538")));                        //rc100_num
		Assert.Equal("Guitar, Octave 4, G", UIString.Instrument.Default(long.Parse("197640"))); //playinst_num
		Assert.Equal("[Position:Row 2, column 3],[Item:7],[Size:2],[Color:Red]",
			UIString.Screen.Default("scrpos4_num", long.Parse("50464520")));                      //scrpos4_num: 8 | 7 << 8 | 2 << 16 | 3 << 24
		Assert.Equal("[Position:Do not show]", UIString.Screen.Default("scrpos1_num", 0));
		Assert.Equal("[Position:Row 1, column 1],[Item:b],[Size:3],[Color:Orange]", UIString.Screen.Custom("1,b,3,4")); //scrpos0_num
	}

	[Fact]
	public void APackedConstantPartIsANumberOrAVariable()
	{
		// Part 1 is " b " with spaces, and it reads back as b without them.
		string[] parts = Tool.SplitComma("1, b ,3,4");
		long n;
		string text;
		// A numeric part returns true with its value and text; a part that is not a number returns
		// false and gives only its text.
		Assert.True(UIString.TryParseParam(parts, 0, out n, out text));
		Assert.Equal((1L, "1"), (n, text));
		Assert.False(UIString.TryParseParam(parts, 1, out n, out text));
		Assert.Equal("b", text);
	}
}
