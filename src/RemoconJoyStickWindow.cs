/*
 * Turns drags on an on-screen stick into one of eight RC100 directions. Pressing the stick or
 * either back button moves the handle to the touch point, dragging moves it by the touch motion
 * since the press, and releasing returns it to its resting position. Each move passes through
 * _ProcessJoystick, which clamps the handle and sends the direction.
 */
using UnityEngine;

public class RemoconJoyStickWindow : RemoconSubWindow
{
	public UICommonButton joystickButton;
	public UICommonButton joystickBackButton;
	public UICommonButton joystickBackButton1;

	private Vector3 _stickOrigin;

	private Vector3 _stickStartPosition;
	private Vector2 _startTouchPosition;

	private float _maxDistance = 150;
	private float _minDistance = 40;

	public override void OnLoadData()
	{
		base.OnLoadData();
		_stickOrigin = joystickButton.CachedTransform.localPosition;
	}

	public override void OnRegisterEvent()
	{
		base.OnRegisterEvent();

		// 껍데기에 마우스를 클릭하고 있는 순간 손잡이의 위치를 클릭한 지점으로 이동시키축 하고 스틱을 움직일 수 있도록 하는 작업
		joystickButton.onPressDown += () =>
		{
			Vector2 stickScreenPosition = RPlus.Helper.ConvertScreenPosition(joystickButton.CachedTransform.position);

			_startTouchPosition = UICamera.lastTouchPosition; // in screen
			// The touch's offset from the handle, in screen pixels, is divided by HeightScale to
			// get standard-screen units before it is added to the resting position.
			_stickStartPosition = _stickOrigin + (Vector3)(_startTouchPosition - stickScreenPosition) / ScreenResolution.HeightScale; // in standard screen
			joystickButton.CachedTransform.localPosition = _ProcessJoystick(_stickStartPosition);
		};

		// 스틱을 놓는 순간 손잡이의 위치를 처음 위치로 복귀시킵니다.
		joystickButton.onPressUp += () =>
		{
			joystickButton.CachedTransform.localPosition = _ProcessJoystick(_stickOrigin);
		};

		// 스틱을 움직일때 손잡이를 따라 움직이도록 하는 동작 처리
		joystickButton.onDrag += (Vector2 pos) =>
		{
			Vector3 motion = (UICamera.lastTouchPosition - _startTouchPosition) / ScreenResolution.HeightScale; // in standard screen

			Vector3 newPosition = _stickStartPosition + motion;
			joystickButton.CachedTransform.localPosition = _ProcessJoystick(newPosition);
		};

		// Adding the delegate copies the stick's handlers as they are now, so the back buttons
		// behave like the stick itself.
		joystickBackButton.onPressDown += joystickButton.onPressDown;
		joystickBackButton.onPressUp += joystickButton.onPressUp;
		joystickBackButton.onDrag += joystickButton.onDrag;

		joystickBackButton1.onPressDown += joystickButton.onPressDown;
		joystickBackButton1.onPressUp += joystickButton.onPressUp;
		joystickBackButton1.onDrag += joystickButton.onDrag;
	}

	public override void Open()
	{
		base.Open();
		joystickButton.CachedTransform.localPosition = _stickOrigin;
	}

	private Vector3 _ProcessJoystick(Vector3 newPosition)
	{
		// Length is taken before clamping, so the dead-zone test uses the raw distance. Beyond 150
		// the handle is pulled back to radius 150; within 40, no direction is sent.
		float length = newPosition.magnitude;

		if (length > _maxDistance)
			newPosition = newPosition.normalized * _maxDistance;

		if (length > _minDistance)
		{
			_CheckState(newPosition);
		}
		else
		{
			RC100.DirectionAssign(RC100.ButtonFlag.None);
		}

		return newPosition;
	}

	private void _CheckState(Vector3 position)
	{
		Vector3 direction = position.normalized;
		// The angle is mapped to 0–360 and split into 45-degree sectors starting at 15 degrees.
		// For example, a position of (0, 100) gives 90, which falls in 60–105 and maps to Up;
		// angles from 330 around to 15 map to Right.
		float value = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
		if (value < 0)
			value += 360;

		if (value >= 15 && value < 60)
		{
			RC100.DirectionAssign(RC100.ButtonFlag.UpRight);
		}
		else if (value >= 60 && value < 105)
		{
			RC100.DirectionAssign(RC100.ButtonFlag.Up);
		}
		else if (value >= 105 && value < 150)
		{
			RC100.DirectionAssign(RC100.ButtonFlag.UpLeft);
		}
		else if (value >= 150 && value < 195)
		{
			RC100.DirectionAssign(RC100.ButtonFlag.Left);
		}
		else if (value >= 195 && value < 240)
		{
			RC100.DirectionAssign(RC100.ButtonFlag.DownLeft);
		}
		else if (value >= 240 && value < 285)
		{
			RC100.DirectionAssign(RC100.ButtonFlag.Down);
		}
		else if (value >= 285 && value < 330)
		{
			RC100.DirectionAssign(RC100.ButtonFlag.DownRight);
		}
		else
		{
			RC100.DirectionAssign(RC100.ButtonFlag.Right);
		}
	}
}
