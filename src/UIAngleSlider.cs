using System;
using UnityEngine;

//A motor position: its value in bits (0 to Resolution - 1, the center Resolution / 2 is 0 degrees, the ends are
//-HalfMaxDegree and +HalfMaxDegree), shown in the numeric input (as bits or degrees, ExpressionType) and the slider.
//A value typed or slid calls onChangeAngle with the angle.
public class UIAngleSlider : CachedComponentBase
{
	public UINumericInputEx numericInput;
	public UISlider slider;
	public AngleSliderEvent onChangeAngle;

	private decimal _bits;
	private int _resolution = (int)MotorResolution.Bits10;
	private float _halfMaxDegree = 150f;
	private RPlus.Const.ExpressionType _expressionType = RPlus.Const.ExpressionType.Bits;

	public decimal Bits
	{
		get { return _bits; }
		set { _bits = Math.Max(0, Math.Min(_Max, Math.Round(value))); }
	}

	public MotorResolution Resolution
	{
		set { _resolution = (int)value; }
	}

	public float HalfMaxDegree
	{
		set { _halfMaxDegree = value; }
	}

	public RPlus.Const.ExpressionType ExpressionType
	{
		set { _expressionType = value; }
	}

	private float _Angle
	{
		get { return (float)(_bits - _Center) * _DegreePerBit; }
	}

	private decimal _Max
	{
		get { return _resolution - 1; }
	}

	private decimal _Center
	{
		get { return _resolution / 2; }
	}

	private float _DegreePerBit
	{
		get { return 2f * _halfMaxDegree / _resolution; }
	}

	private void Awake()
	{
		numericInput.onSubmit += text =>
		{
			decimal value;
			if (!decimal.TryParse(text, out value))
				return;
			_Change(_expressionType == RPlus.Const.ExpressionType.Bits ? value : _ToBits((float)value));
		};

		if (slider != null)
			slider.onValueChange += value => _Change((decimal)value * _Max);
	}

	public void SetCenter()
	{
		_Change(_Center);
	}

	public void SetPositive90()
	{
		_Change(_ToBits(90f));
	}

	public void SetNegative90()
	{
		_Change(_ToBits(-90f));
	}

	//the mirror position across the center
	public void SymmetricalizeY()
	{
		_Change(2 * _Center - _bits);
	}

	public void SetMin()
	{
		_Change(0);
	}

	public void SetMax()
	{
		_Change(_Max);
	}

	public void UpdateLabel()
	{
		bool bits = _expressionType == RPlus.Const.ExpressionType.Bits;
		numericInput.SetMinMax(bits ? 0 : (decimal)-_halfMaxDegree, bits ? _Max : (decimal)_halfMaxDegree);
		numericInput.SetValue(bits ? _bits : Math.Round((decimal)_Angle));

		if (slider != null)
		{
			slider.ignoreCallback = true;
			slider.sliderValue = (float)(_bits / _Max);
			slider.ignoreCallback = false;
		}
	}

	private decimal _ToBits(float angle)
	{
		return _Center + (decimal)(angle / _DegreePerBit);
	}

	private void _Change(decimal bits)
	{
		Bits = bits;
		UpdateLabel();
		if (onChangeAngle != null)
			onChangeAngle(_Angle);
	}
}
