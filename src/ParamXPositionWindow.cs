/*
 * Edits a horizontal position centred on 0, bounded by half the virtual screen width on either
 * side. The numeric input, a slider and the min, centre and max buttons all route through
 * _SetParamUi or _UpdateDecimalValue. These parse the input text into the nested Binder and move
 * the slider to match. SetParamUi falls back to 0 when the stored parameter is missing or not a
 * number.
 */
using UnityEngine;
using System;

public class ParamXPositionWindow : ParamConstantWindowBase
{
    public UINumericInputEx inputDecimal;
    public UISlider slider;
    public UICommonButton minButton;
    public UICommonButton maxButton;
    public UICommonButton centerButton;

    public class Binder : BinderBase
    {
        private decimal _decimal;

        public Binder(UILabel dataLabel) : base(dataLabel) { }

        public decimal Decimal
        {
            get { return _decimal; }
            set
            {
                _decimal = value;
            }
        }

        public override string DataString
        {
            get
            {
                return _decimal.ToString();
            }
        }
    }

    public override void OnRegisterEvent()
    {
        base.OnRegisterEvent();

        inputDecimal.onSubmit += (text) =>
        {
            _UpdateDecimalValue(text);
            // Enter on submit also presses the parent window's OK button; other submits only
            // update the value.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                parentWindow.okButton.onClick.Invoke();
            }
        };
        inputDecimal.onChange += _UpdateDecimalValue;
        inputDecimal.onCancel += (text) =>
        {
            _UpdateDecimalValue(inputDecimal.defaultText);
        };
        
        slider.onValueChange += (value) =>
        {
            // The slider fraction maps to Min + fraction * Length, rounded to a whole number. For
            // example, with Min -640 and Length 1280, a fraction of 0.75 gives 320.
            float position = value * (float)inputDecimal.Length;
            position += (float)inputDecimal.Min;
            _SetParamUi(Mathf.RoundToInt(position));
        };
        minButton.onClick = () =>
        {
            _SetParamUi(inputDecimal.Min);
        };
        centerButton.onClick = () =>
        {
            _SetParamUi(0);
        };
        maxButton.onClick = () =>
        {
            _SetParamUi(inputDecimal.Max);
        };
    }

    public override void OnLoadData()
    {
        base.OnLoadData();
        binder = new ParamXPositionWindow.Binder(dataLabel);
    }

    public override void DefaultKeyFocus()
    {
        inputDecimal.KeyFocus();
    }

    protected override void InitUi()
    {
        base.InitUi();
        Vector2 virtualSize = ScreenResolution.VirtualScreenSize;
        int screenWidth = TaskObjectBase.FloatToInt(virtualSize.x);
        // Integer halves: a width of 1280 gives -640 to 640.
        inputDecimal.SetMinMax(-screenWidth / 2, screenWidth / 2);
        inputDecimal.SetSubOption(1f, "F0");
    }

    protected override void SetParamUi()
    {
        if (CategoryIsNotMatch || Param1IsNotNumber)
        {
            DefaultParamUi();
            _CheckMouseSelecting();
            return;
        }

        _SetParamUi(Param1Number);
        _CheckMouseSelecting();
    }

    void _CheckMouseSelecting()
    {
        // On a computer, when the left mouse button is released in the same frame, the field gets
        // focus and its text is selected.
        if (PlatformPluginsManager.IsComputer && Input.GetMouseButtonUp(0))
        {
            inputDecimal.KeyFocus();
            inputDecimal.selected = true;
        }
    }

    protected override void DefaultParamUi()
    {
        _SetParamUi(0);
    }

    protected void _SetParamUi(decimal value)
    {
        inputDecimal.SetValue(value);

        _UpdateDecimalValue(inputDecimal.text);
    }

    private void _UpdateDecimalValue(string valueStr)
    {
        decimal value = 0;
        // Text that does not parse yields 0.
        decimal.TryParse(valueStr, out value);
        ((ParamXPositionWindow.Binder)binder).Decimal = value;

        if (inputDecimal.Length > 0)
        {
            // ignoreCallback keeps onValueChange quiet while the slider is moved to match, so the
            // move does not loop back into _SetParamUi. The Length check avoids dividing by zero.
            slider.ignoreCallback = true;
            slider.sliderValue = (float)(value - inputDecimal.Min) / (float)inputDecimal.Length;
            slider.ignoreCallback = false;
        }
    }
}
