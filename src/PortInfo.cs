public class PortInfo
{
    public enum PortType
    {
        SerialPort,
        TCP_IP,
        Bonded_Bluetooth,
        Searched_Bluetooth,        
        Recently_Device,
    }

    public PortType portType;
    public string portName;
}
