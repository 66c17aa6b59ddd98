/*
 * Switches the Unity mouse cursor between the system default and a custom texture, chosen from a
 * small enum whose extra names share values with its two real cases.
 */
using UnityEngine;


public static class TaskCursor {

    public enum CursorType {
        Default,
        Invalid,
        /// <summary>
        /// Aliases share underlying values, so Selectable hits the Default case and Disable and
        /// NoDrop hit Invalid.
        /// </summary>
        Selectable = Default,
        Disable = Invalid,
        NoDrop = Invalid
    }

    private static Vector2 _cursorOffset = Vector2.zero;

    public static Texture2D Image { get; set; }

    public static void SetMouseCursor (CursorType cursorType) {
        switch (cursorType) {
        case CursorType.Default:
            // A null texture restores the hardware default cursor.
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            break;

        case CursorType.Invalid:
            Cursor.SetCursor(Image, _cursorOffset, CursorMode.Auto);
            break;
        }
    }
}
