/*
 * Steers RC100 directions by tilting the device while the window is open, with landscape
 * autorotation turned off until the window closes.
 */
using UnityEngine;

public class RemoconSensorWindow : RemoconSubWindow
{
	private Vector3 prevSensorValue;

	public override void OnLoadData()
	{
		base.OnLoadData();
	}

	public override void OnRegisterEvent()
	{
		base.OnRegisterEvent();
	}

	public override void Open()
	{
		base.Open();

		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
	}

	public override void Close()
	{
		base.Close();

		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
	}

	protected override void Update()
	{
		base.Update();

		// 현재는 가로 모드 상태에서만 동작함. (Android, iOS
		if (IsOpened)
		{
			// Directions are cleared and rebuilt every frame, so a level device sends none. A tilt
			// beyond 0.2 on x or y sets one horizontal and one vertical flag, and the sign of z
			// reverses both mappings.
			RC100.DirectionAssign(RC100.ButtonFlag.None);

			Vector3 accelval = Input.acceleration;

			if (accelval.z < 0f)
			{
				if (accelval.x < -0.2f)
				{
					RC100.DirectionOr(RC100.ButtonFlag.Left);
				}
				else if (accelval.x > 0.2f)
				{
					RC100.DirectionOr(RC100.ButtonFlag.Right);
				}

				if (accelval.y > 0.2f)
				{
					RC100.DirectionOr(RC100.ButtonFlag.Up);
				}
				else if (accelval.y < -0.2f)
				{
					RC100.DirectionOr(RC100.ButtonFlag.Down);
				}
			}
			else if (accelval.z > 0f)
			{
				if (accelval.x < -0.2f)
				{
					RC100.DirectionOr(RC100.ButtonFlag.Right);
				}
				else if (accelval.x > 0.2f)
				{
					RC100.DirectionOr(RC100.ButtonFlag.Left);
				}

				if (accelval.y > 0.2f)
				{
					RC100.DirectionOr(RC100.ButtonFlag.Down);
				}
				else if (accelval.y < -0.2f)
				{
					RC100.DirectionOr(RC100.ButtonFlag.Up);
				}
			}
		}
	}
}
