/// <summary>
/// Declares a parameterless callback and EventMask, a flags enum of four input bits whose named
/// combinations are bitwise ORs of them, e.g. Hover_Press is 0x3.
/// </summary>
public delegate void Task();

[System.Flags]
public enum EventMask : int
{
    None = 0x0,
    Hover = 0x1,
    Press = 0x2,
    Scroll = 0x4,
    Drag = 0x8,

    Hover_Press = 0x3,
    Hover_Scroll = 0x5,
    Hover_Drag = 0x9,
    Press_Scroll = 0x6,
    Press_Drag = 0xA,
    Scroll_Drag = 0xC,

    Hover_Press_Scroll = 0x7,
    Press_Scroll_Drag = 0xE,
    Scroll_Drag_Hover = 0xD,

    All = 0xF,
}
