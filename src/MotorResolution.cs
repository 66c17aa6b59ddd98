/*
 * Each value is 2 raised to its bit count, e.g. Bits10 is 0x400, which is 1024.
 */
using UnityEngine;

public enum MotorResolution : int
{
    Bits9	= 0x200,
    Bits10	= 0x400,
    Bits11	= 0x800,
    Bits12	= 0x1000,
}
