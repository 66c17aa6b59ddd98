/// <summary>
/// Chooses how a numeric value is shown, from decimal and hex to time.
/// </summary>
public enum NumericUiType
{
    Decimal,
    Hex,
    Degree,
    Percent,
    Time,
    Nothing,
}
