using UnityEngine;

//The time of the last frame, not scaled by the game's time scale (the stand-in's clock has no time scale).
public class RealDeltaTime
{
	public static float GetRealTimeDelta()
	{
		return Time.deltaTime;
	}
}
