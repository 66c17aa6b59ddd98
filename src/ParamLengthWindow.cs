/*
 * Edits a length parameter from 0 to 2048 through a numeric field, a slider and min and max
 * buttons, with a Binder holding the value returned as the second parameter. Slider moves map the
 * slider position onto the field's range and pass the rounded result through _SetParamUi. Field
 * edits go through _UpdateDecimalValue, which stores the value and moves the slider back to match.
 * The slider's ignoreCallback flag is raised around that move so the slider's change event does
 * not feed the value back in.
 */
using UnityEngine;
using System;

public class ParamLengthWindow : ParamConstantWindowBase
{
    #region Inner Classes

    public class Binder : BinderBase
    {
        private decimal _decimal;

        public Binder(UILabel dataLabel) : base(dataLabel) { }

        public decimal Decimal
        {
            get
            {
                return _decimal;
            }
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

    #endregion Inner Classes

    #region Inspector

    public UINumericInputEx inputDecimal;
    public UISlider slider;
    public UICommonButton minButton, maxButton;

    #endregion Inspector

    #region Base Override Methods

    public override void OnRegisterEvent()
    {
        base.OnRegisterEvent();

        inputDecimal.onSubmit += delegate(string text)
        {
            _UpdateDecimalValue(text);
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                parentWindow.okButton.onClick.Invoke();
            }
        };

        inputDecimal.onChange += _UpdateDecimalValue;

        inputDecimal.onCancel += delegate(string text)
        {
            _UpdateDecimalValue(inputDecimal.defaultText);
        };

        slider.onValueChange += delegate(float value)
        {
            // With Min 0 and Length 2048, a slider value of 0.25 gives 512; RoundToInt then turns
            // any fractional result into a whole number.
            float val = value * (float)inputDecimal.Length;
            val += (float)inputDecimal.Min;
            _SetParamUi(Mathf.RoundToInt(val));
        };

        minButton.onClick = delegate()
        {
            // Both buttons go through _SetParamUi, so the field, binder and slider update
            // together.
            _SetParamUi(inputDecimal.Min);
        };

        maxButton.onClick = delegate()
        {
            _SetParamUi(inputDecimal.Max);
        };
    }

    public override void OnLoadData()
    {
        base.OnLoadData();
        binder = new Binder(dataLabel);
    }

    public override void DefaultKeyFocus()
    {
        inputDecimal.KeyFocus();
    }

    public override void UpdateParam()
    {
        DeviceVariableWindow.returnParam[(int)DeviceVariableWindow.ParamIndex.param_2] = binder.DataString;
    }

    #endregion Base Override Methods

    #region UI

    protected override void InitUi()
    {
        base.InitUi();
        inputDecimal.SetMinMax(0, 2048);
        inputDecimal.SetSubOption(1, "F0");
    }

    protected override void SetParamUi()
    {
        // The existing value is loaded only when the category matches and the first parameter is
        // numeric; otherwise the length starts at 0.
        if (CategoryIsNotMatch || Param1IsNotNumber)
        {
            DefaultParamUi();
            _CheckMouseSelecting();
        }
        else
        {
            _SetParamUi(Param1Number);
            _CheckMouseSelecting();
        }
    }

    private void _CheckMouseSelecting()
    {
        // On a computer, a left mouse release in this frame puts key focus and selection on the
        // field.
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
        // Text that does not parse stores 0.
        decimal.TryParse(valueStr, out value);

        (binder as Binder).Decimal = value;

        // Skipped when Length is zero or less, which would make the division below meaningless.
        if (inputDecimal.Length > 0)
        {
            slider.ignoreCallback = true;
            // This is the inverse of the slider handler: value 512 with Min 0 and Length 2048 sets
            // the slider to 0.25.
            slider.sliderValue = (float)(value - inputDecimal.Min) / (float)inputDecimal.Length;
            slider.ignoreCallback = false;
        }
    }

    #endregion UI
}
