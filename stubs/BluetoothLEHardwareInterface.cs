// Stand-in for the BLE plugin (the "Bluetooth LE for iOS/Android" Unity asset), which cannot run here: only its Log.
using UnityEngine;

public class BluetoothLEHardwareInterface
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}
}
