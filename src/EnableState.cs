/// <summary>
/// Two-state enable flag; Enabled is zero, so it is the default value.
/// </summary>
public enum EnableState
{
    Enabled,
    Disabled,
}
