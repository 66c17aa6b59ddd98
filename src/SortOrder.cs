/// <summary>
/// Sort modes by direction and by key type (string, int or float), plus None.
/// </summary>
public enum SortOrder
{
    None,
    AscendingString,
    DesendingString,
    AscendingInt,
    DesendingInt,
    AscendingFloat,
    DesendingFloat,
}
