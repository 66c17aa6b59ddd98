// Part of the NGUI stand-in (the NGUI library is not available here): UISlider, a value from 0 to 1 that calls onValueChange when it changes.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(float val);

	public OnValueChange onValueChange;
	// While true, setting sliderValue does not call onValueChange.
	public bool ignoreCallback;

	[SerializeField]
	private float _value = 1f;

	public float sliderValue
	{
		get { return _value; }
		set
		{
			value = Mathf.Clamp01(value);
			if (_value == value) return;
			_value = value;
			if (!ignoreCallback && onValueChange != null) onValueChange(value);
		}
	}
}
