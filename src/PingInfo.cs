//What a DYNAMIXEL device answers to PING: its ID, model number and firmware version
public class PingInfo
{
	public byte id;
	public ushort modelNumber;
	public byte firmwareVersion;

	public override string ToString()
	{
		return string.Format("ID:{0} Model:{1} Firmware:{2}", id, modelNumber, firmwareVersion);
	}
}
