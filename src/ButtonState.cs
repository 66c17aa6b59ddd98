/// <summary>
/// Enums for pointer, selection and colour state; SelectedState.None equals Deselected, and both
/// are zero.
/// </summary>
public enum ButtonState
{
    Idle,
    MouseOvered,
    Pressed,
}

public enum SelectedState
{
    Deselected,
    None = Deselected,
    Selected1,
    Selected2,
}

public enum ColorState
{
    Disabled,
    Idle,
    Hovered,
    Pressed,
    Selected1,
    Selected2,
}
