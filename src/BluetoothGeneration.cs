/// <summary>
/// Selects which kind of Bluetooth is in use; None is zero, the default.
/// </summary>
public enum BluetoothGeneration
{
    None,
    Classic,
    BLE,
}
