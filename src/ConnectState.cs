/// <summary>
/// Connection states, with None set to zero, the default for an unassigned field.
/// </summary>
public enum ConnectState
{
    None = 0,
    Connecting,
    Waiting,
    Connected,
    Disconnected,
    LostConnection,
    Error,
}
