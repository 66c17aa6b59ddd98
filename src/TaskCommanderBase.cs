/*
 * Drives the download of a compiled task binary to a robot controller over the shared bluetooth
 * link, and scans ports to find which one answers as the expected controller. The public
 * coroutines AutoSearchAsync and DownloadTaskAsync first copy the platform name and protocol
 * version into static state, then run a fixed chain. That chain finds the controller, checks its
 * firmware against a per-name minimum, enters the bootloader, streams the binary in chunks and
 * then sends the end commands. The abstract FindController and EnterBootloader steps come from
 * subclasses, and SelectCommander picks which subclass instance is Current. Each step reports its
 * outcome through a CoroutineBool that the caller reads after yielding.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public abstract class TaskCommanderBase : MonoBehaviour
{
	/// <summary>
	/// Invoked once at the end of AutoSearchAsync with the first matching port name, or null when
	/// no port matched.
	/// </summary>
	public Action<string> onAutoSearchPort;
	/// <summary>
	/// Invoked at the end of every DownloadTaskAsync run, whether the download succeeded or failed.
	/// </summary>
	public Action onDownload;


	public static TaskCommanderBase Current
	{
		get;
		protected set;
	}
	/// <summary>
	/// Set from TSKCommon.Platform at the start of each search or download, and read by every
	/// per-controller switch below, so those switches only see the name captured when the run
	/// began.
	/// </summary>
	public static string DownloadControllerName
	{
		get;
		set;
	}
	protected static string _DownloadProtocolVersion
	{
		get;
		set;
	}
	/// <summary>
	/// Filled by the subclass while it finds the controller, and parsed as a number by
	/// _GetFirmwareVersion.
	/// </summary>
	protected static string _DownloadFirmwareVersion
	{
		get;
		set;
	}

	
	/// <summary>
	/// True only while DownloadStreamAsync runs inside DownloadTaskAsync, not during the search,
	/// version check or bootloader steps.
	/// </summary>
	public bool IsBusy
	{
		get;
		protected set;
	}

	private TaskEditor _guiMain;
	/// <summary>
	/// Looked up lazily and cached; if the instance is not a TaskEditor the cast gives null, so the
	/// lookup is repeated on the next access.
	/// </summary>
	public TaskEditor GUIMain
	{
		get
		{
			if(_guiMain == null)
			{
				_guiMain = GUIMainBase.Instance as TaskEditor;
			}
			return _guiMain;
		}
	}

	protected abstract IEnumerator FindController(CoroutineBool succeed);
	protected abstract IEnumerator EnterBootloader(CoroutineBool succeed);

	public static void SelectCommander()
	{
		// Only the exact version string "1.0" selects the string commander; "2.0" and every other
		// value select the packet commander.
		if(TSKCommon.PlatformVersion == "1.0")			Current = TaskStringCommander.Instance;
		else if(TSKCommon.PlatformVersion == "2.0")		Current = TaskPacketCommander.Instance;
		else											Current = TaskPacketCommander.Instance;
	}

	/// <summary>
	/// Tries each port in order and stops at the first one where both the connect and
	/// TryFindController succeed, disconnecting after each probe so the next port starts from a
	/// closed link.
	/// </summary>
	public IEnumerator AutoSearchAsync(string[] portNames)
	{
		DownloadControllerName = TSKCommon.Platform;
		_DownloadProtocolVersion = TSKCommon.PlatformVersion;
		
		GUIMain.progressWindow.SetText("Searching...", string.Empty);
		GUIMain.progressWindow.Open();

		string findedPort = null;

		for(int ix=0; ix<portNames.Length; ++ix)
		{
			// Progress counts ports already tried; with 4 ports, ix = 1 shows "25.0%" followed by
			// the port name.
			GUIMain.progressWindow.contentLabel.text = string.Format("{0:f1}%\n{1}", (float)ix / portNames.Length * 100, portNames[ix]);

			var succeed = new CoroutineBool();
			yield return StartCoroutine(PlatformPluginsManager.Instance.RequestConnectBluetooth(portNames[ix], succeed));
			if(succeed.data)
			{
				Debug.Log(portNames[ix] + ": O");

				var finded = new CoroutineBool();
				yield return StartCoroutine(TryFindController(finded));

				if(PlatformPluginsManager.bluetooth.IsOpen())
				{
					PlatformPluginsManager.bluetooth.DiscardInBuffer(true);
					yield return StartCoroutine(PlatformPluginsManager.bluetooth.DoDisconnect());
				}

				if(finded.data)
				{
					findedPort = portNames[ix];
					break;
				}
			}
		}

		GUIMain.progressWindow.Close();
		yield return StartCoroutine(PlatformPluginsManager.bluetooth.DoDisconnect());

		if(onAutoSearchPort != null)
		{
			onAutoSearchPort(findedPort);
		}
	}

	/// <summary>
	/// The steps run strictly in order: find the controller, compare firmware with the minimum,
	/// enter the bootloader, stream, end. A failure at any step logs a message and skips the rest,
	/// but the progress window is still closed and onDownload still fires.
	/// </summary>
	public IEnumerator DownloadTaskAsync()
	{
		DownloadControllerName = TSKCommon.Platform;
		_DownloadProtocolVersion = TSKCommon.PlatformVersion;
		
		GUIMain.progressWindow.SetText("Downloading...", string.Empty);
		GUIMain.progressWindow.Open();

		var finded = new CoroutineBool();
		yield return StartCoroutine(TryFindController(finded));

		if(finded.data)
		{
			double firmwareVersion = _GetFirmwareVersion();
			double mustVersion = _GetMustVersion();
			// The firmware version is only known after TryFindController, because the subclass
			// fills it while probing; for example "CM-150" needs at least 16.
			if(firmwareVersion >= mustVersion)
			{
				var entered = new CoroutineBool();
				yield return StartCoroutine(TryEnterBootloader(entered));
				if(entered.data)
				{
					IsBusy = true;

					var downloaded = new CoroutineBool();
					yield return StartCoroutine(DownloadStreamAsync(downloaded));

					if(downloaded.data)		GUIMainBase.Log(GUIMainBase.LogType.Notice, "msg_SucceedDownload", true);
					else					GUIMainBase.Log(GUIMainBase.LogType.Error, "msg_FailedDownload", true);

					// The port name is saved only after a download that succeeded.
					if(downloaded.data)		GUIMain.portWindow.SavePortName();

					IsBusy = false;
				}
				else
				{
					GUIMainBase.Log(GUIMainBase.LogType.Error, "msg_FailedDownload", true);
				}
			}
			else
			{
				GUIMainBase.Log(GUIMainBase.LogType.Error, string.Format(Localization.Instance.Get("msg_InvalidFirmwareVersion"), DownloadControllerName, firmwareVersion, mustVersion), false);
			}
		}
		else
		{
			GUIMainBase.Log(GUIMainBase.LogType.Error, "msg_NotFoundControllerInformation", false);
		}

		GUIMain.progressWindow.Close();

		if(onDownload != null)
		{
			onDownload();
		}
	}

	protected IEnumerator TryFindController(CoroutineBool succeed)
	{
		Debug.Log("TryFindController : " + DownloadControllerName + ":" + _DownloadProtocolVersion);
		yield return StartCoroutine(FindController(succeed));

		// On failure the link is sent "G" and closed, so a later attempt starts from a
		// disconnected link.
		if(!succeed.data)		yield return StartCoroutine(OnFailFindController());
		else					Debug.LogWarning("Download Task 2/4 : Finded Controller");
	}
	protected IEnumerator OnFailFindController()
	{
		// The 0.25 second wait happens only when the write went through, and the disconnect runs
		// either way while the link is open.
		if(PlatformPluginsManager.bluetooth.IsOpen())
		{
			if(PlatformPluginsManager.bluetooth.WriteLineSafe("G", true))
			{
				yield return new WaitForSeconds(0.25f);
			}
			yield return StartCoroutine(PlatformPluginsManager.bluetooth.DoDisconnect());
		}
	}

	protected IEnumerator TryEnterBootloader(CoroutineBool succeed)
	{
		yield return StartCoroutine(EnterBootloader(succeed));

		if(!succeed.data)		yield return StartCoroutine(OnFailEnterBootloader());
		else					Debug.LogWarning("Download Task 3/4 : Entered Bootloader");
	}
	/// <summary>
	/// Same cleanup as OnFailFindController, but it sends "app" instead of "G".
	/// </summary>
	protected IEnumerator OnFailEnterBootloader()
	{
		if(PlatformPluginsManager.bluetooth.IsOpen())
		{
			if(PlatformPluginsManager.bluetooth.WriteLineSafe("app", true))
			{
				yield return new WaitForSeconds(0.25f);
			}
			yield return StartCoroutine(PlatformPluginsManager.bluetooth.DoDisconnect());
		}
	}


	/// <summary>
	/// The image is built before any retry, so every attempt sends the same bytes. The loop runs at
	/// most 3 attempts and stops early once an attempt sets done; the end commands and disconnect
	/// run after the loop no matter how the attempts went.
	/// </summary>
	protected IEnumerator DownloadStreamAsync(CoroutineBool succeed)
	{
		// Padding is the last processing among image forming because it may binFile.length is odd and byteSum excepted last 1byte (8bit).
		byte[] taskBinary = TSKCompiler.binList.ToArray();
		// "CM-100" gets the raw binary, because its chunks carry their own sums, while every other
		// name gets padding and then one trailing sum byte. The padding must come first so that
		// the sum covers it.
		if(DownloadControllerName != "CM-100")
		{
			_AppendMinimumBinary(ref taskBinary);
			_AppendBytesum(ref taskBinary);
		}

		int total = taskBinary.Length;
		// This is the appended sum only when the name is not "CM-100"; otherwise it is just the
		// last byte of the task.
		int byteSum = taskBinary[taskBinary.Length-1];
		Debug.Log("Platform : " + DownloadControllerName + ", Length : " + total.ToString("X2") + ", ByteSum : " + byteSum.ToString("X2"));

		// retry while x 3
		for(int ix=0; ix<3; ++ix)
		{
			var done = new CoroutineBool();
			yield return StartCoroutine(_DownloadStreamProcess(taskBinary, done, succeed));

			// In _DownloadCM100Type a missing "O:" reply returns without setting done, which is
			// the case that leads to another attempt; a failed write sets done and stops the
			// retries.
			if(done.data)			break;

			Debug.LogWarning("Retry download. " + (ix+1));
		}

		Debug.LogWarning("Download Task 4/4 : Done Download " + succeed.data);
		yield return StartCoroutine(_EndDownloadStream(succeed));
		yield return StartCoroutine(PlatformPluginsManager.bluetooth.DoDisconnect());
	}
	private double _GetFirmwareVersion()
	{
		double ret = -1;

		// When the string is null or does not parse, TryParse sets ret to 0, so the -1 start value
		// is replaced and the result is 0.
		double.TryParse(_DownloadFirmwareVersion, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out ret);

		return ret;
	}
	private double _GetMustVersion()
	{
		// Unknown names get a minimum of 0, so they pass the version check and are rejected later
		// by the switch in _DownloadStreamProcess.
		switch(DownloadControllerName)
		{
			case "CM-150":	return 16;
			case "CM-200":	return 61;
			case "CM-5":	return 1.1968;
			case "CM-510":	return 1.1968;
			case "CM-530":	return 1.1968;
			case "CM-700":	return 1.1968;
			case "OpenCM9.04":	return 3;
			case "OpenCM7.0":	return 3;
			default:		return 0;
		}
	}
	/// <summary>
	/// Pads short images up to 0x3F (63) bytes with 0xFF; for example, a 10-byte task becomes 63
	/// bytes, and after _AppendBytesum it is 64. Longer images are left as they are.
	/// </summary>
	private void _AppendMinimumBinary(ref byte[] taskBinary)
	{
		int minimumBinaryLength = 0x3F;

		if(taskBinary.Length < minimumBinaryLength)
		{
			int originalLength = taskBinary.Length;
			Array.Resize(ref taskBinary, minimumBinaryLength);

			for(int ix=originalLength; ix<minimumBinaryLength; ++ix)
			{
				taskBinary[ix] = 0xFF;
			}
		}
	}
	/// <summary>
	/// Adds all bytes modulo 256 and appends the result as one extra byte; for example, {0xF0,
	/// 0x20} sums to 0x110, which is masked to 0x10, giving {0xF0, 0x20, 0x10}.
	/// </summary>
	private void _AppendBytesum(ref byte[] taskBinary)
	{
		int sum  = 0;
		for(int ix=0; ix<taskBinary.Length; ++ix)
		{
			sum += taskBinary[ix];
			sum &= 0xFF;
		}

		Array.Resize(ref taskBinary, taskBinary.Length + 1);

		taskBinary[taskBinary.Length-1] = (byte)(sum & 0xFF);
	}


	/// <summary>
	/// Clears stale input before each attempt, so replies left over from an earlier attempt are not
	/// mistaken for new ones.
	/// </summary>
	private IEnumerator _DownloadStreamProcess(byte[] taskBinary, CoroutineBool done, CoroutineBool succeed)
	{
		PlatformPluginsManager.bluetooth.DiscardInBuffer(true);

		switch(DownloadControllerName)
		{
			case "CM-100":														yield return StartCoroutine(_DownloadCM100Type(taskBinary, done, succeed));		break;
			case "CM-150":
			case "CM-200":
			case "CM-5":
			case "CM-510":
			case "CM-530":
			case "CM-700":
			case "OpenCM9.04":
			case "OpenCM7.0":													yield return StartCoroutine(_DownloadDefaultType(taskBinary, done, succeed));		break;
			default:															throw new NotImplementedException("_downloadPlatform : " + DownloadControllerName);
		}
	}
	/// <summary>
	/// Sends "Z", then streams 64-byte chunks, each followed by its own one-byte sum, and waits for
	/// "O:" after every chunk. Between chunks it sends "X" and clears the input. For example, a
	/// 150-byte task goes as chunks of 64, 64 and 22 bytes, that is 65, 65 and 23 bytes on the
	/// wire.
	/// </summary>
	private IEnumerator _DownloadCM100Type(byte[] taskBinary, CoroutineBool done, CoroutineBool succeed)
	{
		int progressValue = 0;
		
		if(!PlatformPluginsManager.bluetooth.WriteSafe("Z", true))									{ done.data = true;	yield break; }
		yield return new WaitForSeconds(0.1f);
		PlatformPluginsManager.bluetooth.DiscardInBuffer(true);
		
		int maxBufSize = 64;
		while(progressValue < taskBinary.Length)
		{
			GUIMain.progressWindow.contentLabel.text = string.Format("{0:f1}%", (float)progressValue / taskBinary.Length * 100);

			int bufSize = taskBinary.Length - progressValue >= maxBufSize ? maxBufSize : taskBinary.Length - progressValue;
			byte[] sendBuffer = new byte[bufSize+1];				// byteSum beside the new..
			byte byteSum = 0;
			for(int ix=0; ix<bufSize; ++ix)
			{
				sendBuffer[ix] = (byte)(taskBinary[progressValue+ix] & 0xFF);
				// Byte addition wraps modulo 256, so each chunk sum stays one byte.
				byteSum += sendBuffer[ix];
			}
			sendBuffer[sendBuffer.Length-1] = byteSum;

			if(!PlatformPluginsManager.bluetooth.WriteSafe(sendBuffer, sendBuffer.Length, false))	{ done.data = true;	yield break; }
			yield return new WaitForSeconds(0.02f);

			var rxCount = new CoroutineInt(){data=-1};
			yield return StartCoroutine(PlatformPluginsManager.bluetooth.ReadToAsync(null, rxCount, new string[]{"O:"}));
			// A missing acknowledgement returns without setting done, so DownloadStreamAsync tries
			// the whole image again.
			if(rxCount.data < 0)
			{
				succeed.data = false;
				yield break;
			}
			
			progressValue += bufSize;
			if(progressValue < taskBinary.Length)
			{
				if(!PlatformPluginsManager.bluetooth.WriteSafe("X", false))							{ done.data = true; yield break; }
				yield return new WaitForSeconds(0.1f);
				PlatformPluginsManager.bluetooth.DiscardInBuffer(false);
			}
		}
		
		yield return new WaitForSeconds(1);
		
		succeed.data = progressValue >= taskBinary.Length;
		if(succeed.data)	GUIMain.progressWindow.contentLabel.text = string.Format("100.0%");

		done.data = true;
	}
	/// <summary>
	/// Sends an empty line and the "ld" command, then streams the image in plain chunks with no
	/// per-chunk sum. Success is judged only by a "Success" reply read after the whole image has
	/// been sent.
	/// </summary>
	private IEnumerator _DownloadDefaultType(byte[] taskBinary, CoroutineBool done, CoroutineBool succeed)
	{
		int progressValue = 0;

		// wait for write
		if(!PlatformPluginsManager.bluetooth.WriteLineSafe(string.Empty, false))						{ done.data = true; yield break; }
		yield return new WaitForSeconds(0.1f);
		if(!PlatformPluginsManager.bluetooth.WriteSafe(_GetCommand(taskBinary), true))					{ done.data = true; yield break; }
		yield return new WaitForSeconds(0.1f);

		var response = new CoroutineBool();
		yield return StartCoroutine(_CheckCommandResponse(response));
		// The "Ready" result is only logged, and the stream is sent whether or not it arrived.
		if(response.data)		Debug.Log("Ready O");
		else					Debug.Log("Ready X");

		yield return new WaitForSeconds(1.0f);
		PlatformPluginsManager.bluetooth.DiscardInBuffer(true);

		// Chunks are 32 bytes on BLE and 256 bytes otherwise; for example, a 300-byte image over a
		// non-BLE link goes as 256 bytes and then 44 bytes.
		int maxBufSize = PlatformPluginsManager.bluetooth.BluetoothType == BluetoothGeneration.BLE ? 32 : 256;
		while(progressValue < taskBinary.Length)
		{
			GUIMain.progressWindow.contentLabel.text = string.Format("{0:f1}%", (float)progressValue / taskBinary.Length * 100);
			
			int bufSize = taskBinary.Length - progressValue >= maxBufSize ? maxBufSize : taskBinary.Length - progressValue;
			byte[] sendBuffer = new byte[bufSize];
			for(int ix=0; ix<bufSize; ++ix)
			{
				sendBuffer[ix] = (byte)(taskBinary[progressValue + ix] & 0xFF);
			}

			if(!PlatformPluginsManager.bluetooth.WriteSafe(sendBuffer, sendBuffer.Length, false))		{ done.data = true; yield break; }

			progressValue += bufSize;

			// On BLE the loop waits one frame between chunks; on other links the chunks are
			// written back to back.
			if(PlatformPluginsManager.bluetooth.BluetoothType == BluetoothGeneration.BLE)				yield return null;
		}

		yield return new WaitForSeconds(1.5f);

		if(progressValue >= taskBinary.Length)
		{
			var rxCount = new CoroutineInt(){data=-1};
			yield return StartCoroutine(PlatformPluginsManager.bluetooth.ReadToAsync(null, rxCount, new string[]{"Success"}));
			succeed.data = rxCount.data >= 0;
			if(succeed.data)	GUIMain.progressWindow.contentLabel.text = string.Format("100.0%");
		}

		done.data = true;
	}
	/// <summary>
	/// Numbers are written as lowercase hex; for example, "CM-200" with a 416-byte image gives "ld
	/// 800c000 1a0\n". "OpenCM9.04" sends the length minus one, "CM-530" sends the length plus
	/// 2048, and "CM-5", "CM-510" and "CM-700" send only the address.
	/// </summary>
	private string _GetCommand(byte[] taskBinary)
	{
		switch(DownloadControllerName)
		{
			case "CM-150":		return string.Format("ld {0:x} {1:x}\n", _GetDownloadAddress(), taskBinary.Length);
			case "CM-200":		return string.Format("ld {0:x} {1:x}\n", _GetDownloadAddress(), taskBinary.Length);
			case "OpenCM7.0":	return string.Format("ld {0:x} {1:x}\n", _GetDownloadAddress(), taskBinary.Length);
			case "OpenCM9.04":	return string.Format("ld {0:x} {1:x}\n", _GetDownloadAddress(), taskBinary.Length-1);
			case "CM-530":		return string.Format("ld {0:x} {1:x}\n", _GetDownloadAddress(), taskBinary.Length + 2048);
			case "CM-5":		return string.Format("ld {0:x}\n", _GetDownloadAddress());
			case "CM-510":		return string.Format("ld {0:x}\n", _GetDownloadAddress());
			case "CM-700":		return string.Format("ld {0:x}\n", _GetDownloadAddress());
			default:			throw new NotImplementedException("_downloadPlatform : " + DownloadControllerName);
		}
	}
	private int _GetDownloadAddress()
	{
		switch(DownloadControllerName)
		{
			case "CM-150":		return 0x800E800;	// 0x0800E800;
			case "CM-200":		return 0x800C000;	// 0x0800C000;
			case "OpenCM7.0":	return 0x800F000;	// 0x0800F000;
			case "CM-5":		return 0xC000;
			case "CM-510":		return 0x1A000;
			case "CM-530":		return 0x8023000;	// 0x08023000;
			case "CM-700":		return 0x1A000;
			case "OpenCM9.04":	return 0x800D800;	// 0x0800D800;
			default:			throw new KeyNotFoundException("" + DownloadControllerName);
		}
	}

	private IEnumerator _CheckCommandResponse(CoroutineBool succeed)
	{
		// These three names send no "Ready" reply to wait for, so they are reported as ready at
		// once.
		if(DownloadControllerName == "CM-5" || DownloadControllerName == "CM-510" || DownloadControllerName == "CM-700")
		{
			succeed.data = true;
			yield break;
		}

		
		var rxCount = new CoroutineInt(){data=-1};
		yield return StartCoroutine(PlatformPluginsManager.bluetooth.ReadToAsync(null, rxCount, new string[]{"Ready"}));
		succeed.data = rxCount.data >= 0;
	}
	/// <summary>
	/// The result is set to false while the end commands run, so any failed write exits with false
	/// even after a good stream. When every write goes through, or the name matches no case, the
	/// earlier result is put back.
	/// </summary>
	private IEnumerator _EndDownloadStream(CoroutineBool succeed)
	{
		bool prev = succeed.data;
		succeed.data = false;
		Debug.Log("EndDownloadStream : " + DownloadControllerName);



		switch(DownloadControllerName)
		{
			case "CM-100":
				yield return new WaitForSeconds(0.25f);
				if(!PlatformPluginsManager.bluetooth.WriteLineSafe("G", true))		yield break;
				yield return new WaitForSeconds(0.200f);
				break;
			case "CM-200":
			case "CM-530":
			case "CM-5":
			case "CM-510":
			case "CM-700":
				if(!PlatformPluginsManager.bluetooth.WriteLineSafe("app", true))	yield break;
				yield return new WaitForSeconds(0.25f);
				if(!PlatformPluginsManager.bluetooth.WriteLineSafe("go", true))		yield break;
				yield return new WaitForSeconds(0.200f);
				break;
			case "CM-150":
				// The packet-style ending with "GM", ping and playMode is used only when the
				// parsed firmware is 21 or higher; older firmware gets the same "app"/"go" lines
				// as "CM-200".
				if(_GetFirmwareVersion() >= 21)
				{
					yield return new WaitForSeconds(0.5f);
					if(!PlatformPluginsManager.bluetooth.WriteLineSafe("GM", true))	yield break;
					
					yield return new WaitForSeconds(0.5f);
					if(!PlatformPluginsManager.bluetooth.WriteLineSafe("GM", true))	yield break;
					
					GUIMain.progressWindow.SetText(Localization.Instance.Get("Run Task!"), string.Empty);
					yield return new WaitForSeconds(0.5f);
					if(!PlatformPluginsManager.bluetooth.WriteSafe(TaskPacketCommander.ping, TaskPacketCommander.ping.Length, true))
																					yield break;
					
					yield return new WaitForSeconds(0.5f);
					if(!PlatformPluginsManager.bluetooth.WriteSafe(TaskPacketCommander.playMode, TaskPacketCommander.playMode.Length, true))
																					yield break;
					
					yield return new WaitForSeconds(0.300f);
				}
				else
				{
					if(!PlatformPluginsManager.bluetooth.WriteLineSafe("app", true))	yield break;
					yield return new WaitForSeconds(0.25f);
					if(!PlatformPluginsManager.bluetooth.WriteLineSafe("go", true))	yield break;
					yield return new WaitForSeconds(0.200f);
				}
				break;
			case "OpenCM7.0":
			case "OpenCM9.04":

				yield return new WaitForSeconds(0.5f);
				if(!PlatformPluginsManager.bluetooth.WriteLineSafe("AT&GM", true))	yield break;
				// Over micro USB the link is reopened after "AT&GM" before playMode is sent.
				if(PlatformPluginsManager.bluetooth.isMicroUSB)
				{
					yield return StartCoroutine(PlatformPluginsManager.bluetooth.ReopenMagicString(false));
					yield return new WaitForSeconds(0.2f);
				}
				
				GUIMain.progressWindow.SetText(Localization.Instance.Get("Run Task!"), string.Empty);
				yield return new WaitForSeconds(1f);
				if(!PlatformPluginsManager.bluetooth.WriteSafe(TaskPacketCommander.playMode, TaskPacketCommander.playMode.Length, true))
																				yield break;
				
				yield return new WaitForSeconds(0.300f);
				break;
		}

		succeed.data = prev;
	}
}
