// Part of the NGUI stand-in (the NGUI library is not available here): NGUIMath, the spring step used for smooth scrolling.
using System;

public static class NGUIMath
{
	// Moves from toward to as a spring of the given strength does in deltaTime (at most one second).
	public static float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		double steps = Math.Round(Math.Min(deltaTime, 1f) * 1000f);
		double left = Math.Pow(1.0 - Math.Min(0.001 * strength, 1.0), steps);
		return (float)(to + (from - to) * left);
	}
}
