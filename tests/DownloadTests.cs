using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

//The download and the serial monitor through the program's scene, with the controller stand-in
//(stubs/Controller) answering on the master side of a pseudo-terminal whose slave the program opens as its serial port.
public class DownloadTests
{
	//the controller stand-in on a pseudo-terminal; Port is the end the program opens
	private sealed class Line : IDisposable
	{
		public readonly string Port;
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "rplustask-controller");
		public readonly ControllerDevice Device;
		private readonly StringWriter _log = new StringWriter();
		private readonly TextWriter _syncLog;
		private readonly FileStream _master;
		private readonly Thread _thread;

		public Line(string platform, string firmware)
		{
			_master = PseudoTerminal.Open(out Port);
			// An image left from an earlier run would let the File.Exists check in Download pass
			// without any download.
			if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
			// The device thread writes the log while the test reads it; Log locks this same
			// writer, as its writes do, so no read runs during a write.
			_syncLog = TextWriter.Synchronized(_log);
			Device = new ControllerDevice(_master, platform, firmware, Folder, _syncLog);
			// Background, so a device thread still blocked on the line never keeps the test
			// process from ending.
			_thread = new Thread(Device.Run) { IsBackground = true };
			_thread.Start();
			// No port is selected until the test picks one.
			PlatformPluginsManager.Selected = null;
		}

		//what the stand-in printed
		public string Log
		{
			get { lock (_syncLog) return _log.ToString(); }
		}

		public void Dispose()
		{
			//the program's end closes; opening and closing it once more wakes a stand-in that never saw it open
			IEnumerator disconnect = PlatformPluginsManager.bluetooth.DoDisconnect();
			// The disconnect coroutine runs to its end here, with no frames stepped.
			while (disconnect.MoveNext()) { }
			Device.Stop();
			// Stop alone may leave the thread blocked in a read; this open and close of the port's
			// end wakes it.
			PseudoTerminal.Touch(Port);
			// The wait is at most two seconds, and the master is closed only after it.
			_thread.Join(2000);
			_master.Dispose();
			PlatformPluginsManager.Selected = null;
			// Cleared so the next scene does not select this closed port at its start.
			Configuration.SetValue("recentDevice", string.Empty);
		}
	}

	//the system's serial ports as the program lists them: only the test's own, so a search probes no other terminal
	private sealed class OwnPorts : SerialPortConnection
	{
		private readonly string[] _ports;

		public OwnPorts(params string[] ports) : base(PlatformPluginsManager.Instance)
		{
			_ports = ports;
		}

		public override string[] DoSearchBluetooth(Action<string> action)
		{
			// Listed in the entry form the port list shows, which PickPort and the search match
			// against.
			return _ports.Select(SerialPortConnection.PortListEntry).ToArray();
		}
	}

	//frames, a little real time between them for the stand-in to answer, until done; at most seconds of game time
	private static void Until(TestScene scene, Func<bool> done, float seconds)
	{
		// Game time goes 0.05 s a frame: 20 s is at most 400 frames, each followed by 5 ms of real
		// time.
		for (float time = 0; time < seconds && !done(); time += 0.05f)
		{
			scene.Seconds(0.05f);
			Thread.Sleep(5);
		}
		// Fails if the condition is still false when the game time runs out.
		Assert.True(done());
	}

	//as a user does: the panel's port button opens the port list, the line's port is picked and OK pressed
	private static void PickPort(TestScene scene, DeviceMenuWindow panel, string port)
	{
		panel.portListButton.SendMessage("OnClick");
		// A frame for the port list window to open.
		scene.Seconds(0.1f);
		PortListWindow ports = scene.editor.portWindow;
		Assert.True(ports.IsOpened);
		// The row is found by its shown entry text, not by its position.
		ports.portList.Pick(Array.IndexOf(ports.portList.GetColumns<string>((int)Index.Port.Name), SerialPortConnection.PortListEntry(port)), SelectedState.Selected1);
		ports.okButton.SendMessage("OnClick");
		Assert.Equal(port, PlatformPluginsManager.Selected);
	}

	//the download panel's button; the image the controller saved is the compiled task padded to 63 bytes with FF, and its byte sum.
	//A firmware older than the controller needs is refused: no image.
	private static void Download(string version, string platform, string firmware, bool accepted = true)
	{
		using (Line line = new Line(platform, firmware))
		using (TestScene scene = TestScene.OnTask("download", version, platform, "o main", "o begin", "o load param_dest:var:a param_src:dec_num:5", "o end"))
		{
			DeviceDownloadMenuWindow panel = scene.editor.programWindow.downloadWindow;
			PickPort(scene, panel, line.Port);
			bool done = false;
			TaskCommanderBase.SelectCommander();
			// Set after SelectCommander, on the Current it chose.
			TaskCommanderBase.Current.onDownload = () => done = true;
			panel.downloadButton.SendMessage("OnClick");
			Until(scene, () => done, 20);
			// A refused firmware leaves no task.bin, and the test ends there.
			Assert.Equal(accepted, File.Exists(Path.Combine(line.Folder, "task.bin")));
			if (!accepted) return;

			List<byte> image = TSKCompiler.binList.ToList();
			Assert.NotEmpty(image);
			while (image.Count < 0x3F) image.Add(0xFF);
			// The sum covers the padding too and keeps only its low 8 bits: a sum of 0x1234 gives
			// 0x34.
			image.Add((byte)image.Sum(b => b));
			Assert.Equal(image, File.ReadAllBytes(Path.Combine(line.Folder, "task.bin")));
			Assert.Contains("the task runs", line.Log);
			Assert.Equal(line.Port, Configuration.GetValue("recentDevice"));
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	[Fact]
	public void ATaskIsDownloadedToAnOpenCM70WithPackets()
	{
		Download("2.0", "OpenCM7.0", "3");
	}

	[Fact]
	public void ATaskIsDownloadedToACM530WithStrings()
	{
		// 1.1968 is accepted on a CM-530; 1.19 below is not.
		Download("1.0", "CM-530", "1.1968");
		//read alike where the locale writes a decimal comma
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			Download("1.0", "CM-530", "1.19", false);
		}
		finally
		{
			// Restored so later tests run under the culture they started with.
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}

	//the port chosen before (the recentDevice setting); the monitor shows what the controller prints and sends RC-100 keys
	[Fact]
	public void TheSerialMonitorShowsTheControllersTextAndSendsItsKeys()
	{
		using (Line line = new Line("OpenCM7.0", "3"))
		{
			// Set before the scene is built: the scene selects the recent device at start, as the
			// next assertion checks.
			Configuration.SetValue("recentDevice", line.Port);
			using (TestScene scene = TestScene.OnTask("download", "2.0", "OpenCM7.0", "o main", "o begin", "o end"))
			{
				Assert.Equal(line.Port, PlatformPluginsManager.Selected);
				scene.editor.mainTab.Tab((int)Index.MainTab.Monitor);
				MonitoringWindow monitor = scene.editor.monitorWindow;
				DeviceTerminalMenuWindow terminal = monitor.communicationWindow;
				terminal.monitorButton.SendMessage("OnClick");
				// Nothing is sent until connected and the blocking window is gone.
				Until(scene, () => BluetoothBase.IsConnected && !terminal.blockingWindow.IsOpened, 5);
				scene.Seconds(0.1f);		//the monitor clears its screen and what came before, once connected

				line.Device.Send("hello robot\r\n");
				Until(scene, () => monitor.printList.GetColumns<string>((int)Index.MonitorLine.Content).Any(text => text.Contains("hello robot")), 5);
				//a word that comes in two reads is shown whole
				line.Device.Send("wor");
				// The first part already shows as a line of its own before the rest arrives.
				Until(scene, () => monitor.printList.GetColumns<string>((int)Index.MonitorLine.Content).Any(text => text.StartsWith("wor")), 5);
				line.Device.Send("ld\r\n");
				// The rest joins that line, so it reads world.
				Until(scene, () => monitor.printList.GetColumns<string>((int)Index.MonitorLine.Content).Any(text => text.StartsWith("world")), 5);

				monitor.directionUpBtn.SendMessage("OnPress", true);
				Until(scene, () => line.Log.Contains("RC-100: U"), 5);
				monitor.directionUpBtn.SendMessage("OnPress", false);
				Until(scene, () => line.Log.Contains("RC-100: none"), 5);
				Assert.DoesNotContain("Exception", scene.Log);
			}
		}
	}

	//on a phone the home window's remote connects to the chosen port and its buttons are RC-100 keys
	[Fact]
	public void ThePhoneRemoteSendsItsButtonsToTheController()
	{
		// Reset in finally so later tests do not run as Android.
		Environment.SetEnvironmentVariable("UNITY_PLATFORM", "Android");
		try
		{
			using (Line line = new Line("OpenCM7.0", "3"))
			{
				// Set before the scene so the remote connects to this port.
				Configuration.SetValue("recentDevice", line.Port);
				using (TestScene scene = new TestScene())
				{
					DeviceRemoconMenuWindow remote = scene.editor.homeWindow.remoconWindow;
					remote.remocon.SendMessage("OnClick");
					Until(scene, () => remote.remoconWindow.IsOpened, 5);
					Assert.True(BluetoothBase.IsConnected);
					RemoconButtonsWindow buttons = remote.remoconWindow.buttonsWindow;
					buttons.upButton.SendMessage("OnPress", true);
					Until(scene, () => line.Log.Contains("RC-100: U"), 5);
					Assert.Equal("U\n1", buttons.stateLabel.text);
					buttons.upButton.SendMessage("OnPress", false);
					Until(scene, () => line.Log.Contains("RC-100: none"), 5);
					Assert.DoesNotContain("Exception", scene.Log);
				}
			}
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
		}
	}

	//the search tries each listed port; the one where the controller answers is picked and kept as the recent device
	[Fact]
	public void AutoSearchPicksAndKeepsThePortWhereTheControllerAnswers()
	{
		string silent;
		// A second pseudo-terminal where nothing answers, listed first, so the search must pass
		// over it.
		using (FileStream master = PseudoTerminal.Open(out silent))
		using (Line line = new Line("OpenCM7.0", "3"))
		using (TestScene scene = TestScene.OnTask("download", "2.0", "OpenCM7.0", "o main", "o begin", "o end"))
		{
			Configuration.SetValue("recentDevice", string.Empty);
			// Replaces the private static _bluetooth so the search lists only these two ports.
			typeof(PlatformPluginsManager).GetField("_bluetooth", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new OwnPorts(silent, line.Port));
			scene.editor.programWindow.downloadWindow.portListButton.SendMessage("OnClick");
			PortListWindow ports = scene.editor.portWindow;
			// With no recent device the window starts on the first listed port, the silent one.
			Assert.Equal(SerialPortConnection.PortListEntry(silent), ports.GetCurrentPortInfo());
			ports.autoSearch.SendMessage("OnClick");
			// The window closes once a port answers.
			Until(scene, () => !ports.IsOpened, 20);
			Assert.Equal(line.Port, PlatformPluginsManager.Selected);
			Assert.Equal(line.Port, Configuration.GetValue("recentDevice"));
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}
}
