/*
 * Suppresses warnings for the rest of the file and declares a callback signature carrying one
 * float.
 */
#pragma warning disable

using UnityEngine;

public delegate void ControlValueEvent(float value);
