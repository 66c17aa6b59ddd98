/*
 * Edits a single time-like number whose range, sub-label settings and unit depend on the category,
 * configured in InitUi. The numeric input feeds _UpdateTimeValue on change, submit and cancel;
 * that method parses the text into the nested Binder, and UpdateParam writes the binder's string
 * to param_2. For buzzertime_num an extra toggle switches between 0 and the special value 255, and
 * the toggle is checked exactly while the value is 255.
 */
using UnityEngine;

public class ParamTimerWindow : ParamConstantWindowBase
{
    /// <summary>
    /// This value is the upper bound for several categories and, for buzzer time, the value the
    /// special melody toggle stands for.
    /// </summary>
    public const int specialMelodyTime = 255;

    public UIToggleButton specialMelodyButton;
    public UINumericInputEx inputTimer;
    public UILabel timerUnitLabel;

    /// <summary>
    /// Setting Time does not touch dataLabel.
    /// </summary>
    public class Binder : BinderBase
    {
        private decimal _time;

        public Binder(UILabel dataLabel) : base(dataLabel) { }

        public decimal Time
        {
            get { return _time; }
            set
            {
                _time = value;
            }
        }

        public override string DataString
        {
            get
            {
                return _time.ToString();
            }
        }
    }

    public override void OnRegisterEvent()
    {
        base.OnRegisterEvent();
        
        specialMelodyButton.onClick = _UpdateSpecialTimeValue;
        inputTimer.onSubmit += _UpdateTimeValue;
        inputTimer.onChange += _UpdateTimeValue;
        // Cancel re-parses defaultText rather than the cancelled text.
        inputTimer.onCancel += (text) =>
        {
            _UpdateTimeValue(inputTimer.defaultText);
        };
    }

    public override void OnLoadData()
    {
        base.OnLoadData();
        binder = new ParamTimerWindow.Binder(dataLabel);
    }

    public override void DefaultKeyFocus()
    {
        inputTimer.KeyFocus();
    }

    public override void UpdateParam()
    {
        DeviceVariableWindow.returnParam[(int)DeviceVariableWindow.ParamIndex.param_2] = binder.DataString;
    }

    public override bool CheckValidParameters()
    {
        // Only the number format is checked, and a failure logs nothing.
        if (TSKCommon.CheckNumberString(inputTimer.text))
        {
            return true;
        }
        return false;
    }

    protected override void InitUi()
    {
        base.InitUi();
        inputTimer.selected = false;
        // Each case sets the value range, the SetSubOption step and format, and the unit label.
        // Only buzzertime_num shows the special melody toggle. An unlisted category keeps the
        // previous settings.
        switch (ParamWindowBase.currentCategory)
        {
            case "timer_num":
                inputTimer.subLabelFormat = NumericUiType.Decimal;
                inputTimer.SetMinMax(0, specialMelodyTime);
                inputTimer.SetSubOption(0.128f, "F3");
                timerUnitLabel.text = UIString.Time.SecondStr;
                specialMelodyButton.CachedGameObject.SetActive(false);
                break;
            case "hrtimer_num":
                inputTimer.subLabelFormat = NumericUiType.Decimal;
                inputTimer.SetMinMax(0, 65535);
                inputTimer.SetSubOption(0.001f, "F3");
                timerUnitLabel.text = UIString.Time.SecondStr;
                specialMelodyButton.CachedGameObject.SetActive(false);
                break;
            case "buzzertime_num":
                inputTimer.subLabelFormat = NumericUiType.Decimal;
                inputTimer.SetMinMax(0, specialMelodyTime);
                inputTimer.SetSubOption(0.1f, "F1", 5);
                timerUnitLabel.text = UIString.Time.SecondStr;
                specialMelodyButton.CachedGameObject.SetActive(true);
                break;
            case "powersave_num":
                inputTimer.subLabelFormat = NumericUiType.Decimal;
                inputTimer.SetMinMax(0, specialMelodyTime);
                inputTimer.SetSubOption(1f, "F0");
                timerUnitLabel.text = UIString.Time.MinuteStr;
                specialMelodyButton.CachedGameObject.SetActive(false);
                break;
            case "smarttime_num":
                inputTimer.subLabelFormat = NumericUiType.Decimal;
                inputTimer.SetMinMax(0, 65535);
                inputTimer.SetSubOption(1f, "F1");
                timerUnitLabel.text = UIString.Time.SecondStr;
                specialMelodyButton.CachedGameObject.SetActive(false);
                break;
            case "curtime_num":
                inputTimer.subLabelFormat = NumericUiType.Time;
                // The range 0 to 1439 is one less than the number of minutes in a day, shown in
                // Time format with no unit.
                inputTimer.SetMinMax(0, 1439);
                inputTimer.SetSubOption(1f, "F0");
                timerUnitLabel.text = UIString.Time.Empty;
                specialMelodyButton.CachedGameObject.SetActive(false);
                break;
            case "vibtime_num":
                inputTimer.subLabelFormat = NumericUiType.Decimal;
                inputTimer.SetMinMax(0, specialMelodyTime);
                inputTimer.SetSubOption(0.01f, "F3");
                timerUnitLabel.text = UIString.Time.SecondStr;
                specialMelodyButton.CachedGameObject.SetActive(false);
                break;
        }
    }

    protected override void SetParamUi()
    {
        if (CategoryIsNotMatch || Param1IsNotNumber)
        {
            DefaultParamUi();
            return;
        }

        _SetParamUi(Param1Number);
    }

    protected override void DefaultParamUi()
    {
        _SetParamUi(0);
    }

    protected void _SetParamUi(decimal value)
    {
        // The value goes through the input first and is read back from its text, so the binder
        // holds whatever the input made of it.
        inputTimer.SetValue(value);

        _UpdateTimeValue(inputTimer.text);
    }

    private void _UpdateTimeValue(string valueStr)
    {
        decimal time = 0;
        // Text that does not parse leaves time at 0.
        decimal.TryParse(valueStr, out time);
        ((Binder)binder).Time = time;

        if (ParamWindowBase.currentCategory == "buzzertime_num")
        {
            specialMelodyButton.IsChecked = (time == specialMelodyTime);
        }
    }

    private void _UpdateSpecialTimeValue()
    {
        // The toggle flips first and the value follows it. _SetParamUi then calls
        // _UpdateTimeValue, which sets the toggle again from the resulting value.
        specialMelodyButton.IsChecked = !specialMelodyButton.IsChecked;

        if (specialMelodyButton.IsChecked)
        {
            _SetParamUi(specialMelodyTime);
        }
        else
        {
            _SetParamUi(0);
        }
    }
}
