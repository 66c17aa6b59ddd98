/*
 * Declares modifier-key combinations and key phases.
 */
using System;
using UnityEngine;

[Flags]
public enum KeyCombine
{
    None = 0,
    Alt = 1,
    Ctrl = 10,
    Shift = 100,
    /// <summary>
    /// Each combination is the sum of its parts, e.g. Alt_Ctrl 11 is Alt 1 plus Ctrl 10.
    /// </summary>
    Alt_Ctrl = 11,
    Alt_Shift = 101,
    Ctrl_Shift = 110,
    Alt_Ctrl_Shift = 111,
}

public enum KeyOption
{
    None,
    Down,
    Press,
    Up,
}
