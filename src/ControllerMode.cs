/// <summary>
/// Controller modes with the single-bit values 1, 2 and 4, so each mode has its own bit.
/// </summary>
public enum ControllerMode
{
    Play         = 0x01,
    Manager      = 0x02,
    Bootloader   = 0x04,
}
