/*
 * Supplies the packet-protocol versions of the two controller-specific steps that
 * TaskCommanderBase calls. FindController pings at fixed baud rates and accepts the controller
 * only when the reported model number matches the one listed for the current download name,
 * recording the firmware version for the later check. EnterBootloader sends the bootloader packet,
 * switches to 57600 baud and polls for a "-" prompt before sending "app". The static byte arrays
 * are the fixed packets sent here and by the base class when a download ends.
 */
using UnityEngine;
using System.Collections;


public class TaskPacketCommander : TaskCommanderBase
{
	public bool debugNow = false;

#region Singleton
	private static TaskPacketCommander _instance = null;

	public static readonly byte[] ping = { 0xFF, 0xFF, 0xFD, 0x00, 0xC8, 0x03, 0x00, 0x01, 0x3B, 0xFA };
	public static readonly byte[] reboot = { 0xFF, 0xFF, 0xFD, 0x00, 0xC8, 0x03, 0x00, 0x08, 0x0D, 0xFA };
	public static readonly byte[] rebootBroadcast = { 0xFF, 0xFF, 0xFD, 0x00, 0xFE, 0x03, 0x00, 0x08, 0x0D, 0xFA };
	public static readonly byte[] playMode = { 0xFF, 0xFF, 0xFD, 0x00, 0xC8, 0x06, 0x00, 0x03, 0x15, 0x00, 0x01, 0x4F, 0xA7 };
	public static readonly byte[] bootloader = { 0xFF, 0xFF, 0xFD, 0x00, 0xC8, 0x06, 0x00, 0x03, 0x15, 0x00, 0x04, 0x51, 0xA7 };

	/// <summary>
	/// Only finds an existing scene object and never creates one, so it logs an error and returns
	/// null when none is present.
	/// </summary>
	public static TaskPacketCommander Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(TaskPacketCommander)) as TaskPacketCommander;
				if(_instance == null)  
				{  
					Debug.LogError("Problem during the creation of " + typeof(TaskPacketCommander).ToString());
				}
			}
			return _instance;
		}
	}
#endregion

	
	protected override IEnumerator FindController(CoroutineBool succeed)
	{
		PlatformPluginsManager.bluetooth.SetReadTimeout(500);
		
		// Tries 57600 baud first; only "CM-150" also gets a second round of tries at 1900 baud.
		yield return StartCoroutine(_CheckController(succeed, 57600, 3));		if(succeed.data)		yield break;

		switch(DownloadControllerName)
		{
			case "CM-150":
				yield return StartCoroutine(_CheckController(succeed, 1900, 3));
				break;
		}
	}
	protected override IEnumerator EnterBootloader(CoroutineBool succeed)
	{
		if(PlatformPluginsManager.bluetooth.WriteSafe(bootloader, bootloader.Length, true))
		{
			// I don't know why.. USB Check it once more.. (USB only)
			if(PlatformPluginsManager.bluetooth.isMicroUSB && DownloadControllerName != "CM-150")
			{
				yield return StartCoroutine(PlatformPluginsManager.bluetooth.ReopenMagicString(false));
			}

			yield return new WaitForSeconds(0.1f);
			PlatformPluginsManager.bluetooth.ChangeBaudrate(57600);
			yield return new WaitForSeconds(0.5f);
			PlatformPluginsManager.bluetooth.DiscardInBuffer(true);

			// Polls up to 15 times; each round writes an empty line and reads until "-", with
			// about 0.05 seconds of waits per round plus the read time.
			for(int ix=0; ix<15; ++ix)
			{
				yield return new WaitForSeconds(0.025f);
				try
				{
					PlatformPluginsManager.bluetooth.WriteLine(string.Empty, true);
				}
				catch(System.Exception)
				{
					// An exception ends the coroutine without touching succeed, leaving whatever
					// value the caller set.
					yield break;
				}
				yield return new WaitForSeconds(0.025f);
				var retLength = new CoroutineInt(){data=-1};
				yield return StartCoroutine(PlatformPluginsManager.bluetooth.ReadToAsync(null, retLength, new string[]{"-"}));

				if(retLength.data >= 0)
				{
					if(!PlatformPluginsManager.bluetooth.WriteLineSafe("app", true))												yield break;
					yield return new WaitForSeconds(0.025f);
						
						
					succeed.data = true;
					yield break;
				}
			}
		}

		succeed.data = false;
	}



	/// <summary>
	/// Each try pings once and stops as soon as the model number matches; after tryCount tries
	/// without a match it reports false.
	/// </summary>
	private IEnumerator _CheckController(CoroutineBool succeed, int baudrate, int tryCount)
	{
		PlatformPluginsManager.bluetooth.ChangeBaudrate(baudrate);
		PlatformPluginsManager.bluetooth.DiscardInBuffer(true);

		int ix=0;
		while(ix < tryCount)
		{
			Debug.LogWarning("PING200 " + baudrate);
			var commResult = new CoroutineCommResult();
			yield return StartCoroutine(PlatformPluginsManager.bluetooth.PingController(commResult));

			var info = BluetoothBase.controllerPing;
			// Stored on every try, matched or not, so the version kept is from the last ping read.
			_DownloadFirmwareVersion = info.firmwareVersion.ToString();


			if(_CheckModelNumber(info.modelNumber))
			{
				Debug.LogWarning(info);

				succeed.data = true;
				yield break;
			}


			ix++;
		}
		succeed.data = false;
	}
	/// <summary>
	/// Only these five names can match; any other name always returns false, so FindController
	/// fails for it.
	/// </summary>
	private bool _CheckModelNumber(int model)
	{
		return	(DownloadControllerName == "CM-200" && model == 370)
				|| (DownloadControllerName == "CM-150" && model == 380)
				|| (DownloadControllerName == "CM-530" && model == 390)
				|| (DownloadControllerName == "OpenCM9.04" && model == 400)
				|| (DownloadControllerName == "OpenCM7.0" && model == 420);
	}
}
