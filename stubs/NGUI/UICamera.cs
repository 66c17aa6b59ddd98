// Part of the NGUI stand-in (the NGUI library is not available here): UICamera, NGUI's event camera: the selected object (told by OnSelect messages), the camera, the last touch and hit.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static Camera currentCamera;
	// Set by whoever stands for the ray cast (a driver or test): nothing is hit-tested here.
	public static RaycastHit lastHit;
	public static Vector2 lastTouchPosition;

	private static GameObject _selected;

	public static bool inputHasFocus
	{
		get { return _selected != null && _selected.GetComponent<UIInput>() != null; }
	}

	// Setting it sends OnSelect(false) to the object that had the selection and OnSelect(true) to the new one.
	public static GameObject selectedObject
	{
		get { return _selected; }
		set
		{
			if (_selected == value) return;
			GameObject old = _selected;
			_selected = value;
			if (old != null) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			if (value != null && _selected == value) value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void Awake()
	{
		currentCamera = GetComponent<Camera>();
	}

	private void Update()
	{
		lastTouchPosition = Input.mousePosition;
	}
}
