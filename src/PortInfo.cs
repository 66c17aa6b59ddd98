/// <summary>
/// Pairs a port name with the kind of connection; Serial is an alias of SerialPort.
/// </summary>
public class PortInfo
{
    public enum PortType
    {
        SerialPort,
        Serial = SerialPort,
        TCP_IP,
        Bonded_Bluetooth,
        Searched_Bluetooth,        
        Recently_Device,
        BT_410,
    }

    public PortType portType;
    public string portName;
}
