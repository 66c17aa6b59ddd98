/*
 * Declares a callback signature that hands a single float angle to its listeners.
 */
using UnityEngine;

public delegate void AngleSliderEvent(float angle);
