/*
 * Edits a motor power parameter as a direction toggle plus a power from 0 to 1023, packed into one
 * number with the direction at weight 1024. The Binder keeps direction and power separately, and
 * its DataString combines them, refreshing the label on every change. _SetParamUi unpacks a stored
 * number the other way: it chooses CCW below 1024 and CW otherwise, and keeps only the low ten
 * bits as power.
 */
using UnityEngine;

public class ParamMotorPowerWindow : ParamConstantWindowBase
{
    #region Enums

    /// <summary>
    /// The order matters: each toggle's index in directionToggle is cast to this enum, so toggle 0
    /// is CCW and toggle 1 is CW.
    /// </summary>
    public enum MotorDirection
    {
        CCW, CW
    }

    #endregion Enums

    #region Inner Classes

    public class Binder : BinderBase
    {
        private MotorDirection _direction;
        private decimal _power;

        public Binder(UILabel dataLabel) : base(dataLabel) { }

        public MotorDirection Direction
        {
            get
            {
                return _direction;
            }
            set
            {
                _direction = value;
                dataLabel.text = DataString;
            }
        }

        public decimal Power
        {
            get
            {
                return _power;
            }
            set
            {
                _power = value;
                dataLabel.text = DataString;
            }
        }

        public override string DataString
        {
            get
            {
                // CW with power 300 gives 1 * 1024 + 300 = 1324, and CCW with power 300 gives 300.
                return (((int)_direction * 1024) + _power).ToString();
            }
        }
    }

    #endregion Inner Classes

    #region Inspector

    public UIToggleButton[] directionToggle;
    public UINumericInputEx inputPower;

    #endregion Inspector

    #region Base Override Methods

    public override void OnRegisterEvent()
    {
        base.OnRegisterEvent();

        for (int i = 0; i < directionToggle.Length; i++)
        {
            // A local copy gives each closure its own toggle.
            UIToggleButton toggle = directionToggle[i];
            toggle.onClick += delegate
            {
                // If the clicked toggle already reports itself checked, the handler returns and
                // the direction stays as it is.
                if (toggle.IsChecked) return;
                _UpdateDirectionValue(toggle);
            };
        }

        inputPower.onChange += _UpdatePowerValue;
        inputPower.onCancel += delegate(string text)
        {
            _UpdatePowerValue(inputPower.defaultText);
        };
    }
    
    public override void OnLoadData()
    {
        base.OnLoadData();
        binder = new Binder(dataLabel);
    }

    public override void DefaultKeyFocus()
    {
        inputPower.KeyFocus();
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
        inputPower.SetMinMax(0, 1023);
    }

    protected override void SetParamUi()
    {
        if (CategoryIsNotMatch || Param1IsNotNumber) DefaultParamUi();
        else _SetParamUi(Param1Number);
    }

    protected override void DefaultParamUi()
    {
        _SetParamUi(0);
    }

    protected void _SetParamUi(decimal value)
    {
        // Negative input is clamped to 0, so it reads as CCW with zero power.
        if (value < 0)
        {
            value = 0;
        }

        if (value < 1024)
        {
            _UpdateDirectionValue(directionToggle[0]);
        }
        else
        {
            // Masking keeps the low ten bits, so 1324 becomes power 300 with CW; any value of 1024
            // or more is read as CW, even above 2047.
            value = (long)value & 0x3FF;
            _UpdateDirectionValue(directionToggle[1]);
        }

        inputPower.SetValue(value);
        // Power is stored from the field's text after SetValue, so it follows the value the field
        // shows.
        _UpdatePowerValue(inputPower.text);
    }

    private void _UpdateDirectionValue(UIToggleButton directionButton)
    {
        for (int i = 0; i < directionToggle.Length; i++)
        {
            if (directionToggle[i] == directionButton)
            {
                (binder as Binder).Direction = (MotorDirection)i;
                // Only the matching toggle ends checked; if none matches, all are cleared and the
                // direction stays as it was.
                directionToggle[i].IsChecked = true;
            }
            else directionToggle[i].IsChecked = false;
        }
    }

    private void _UpdatePowerValue(string valueStr)
    {
        decimal value = 0;
        // Text that does not parse gives power 0.
        decimal.TryParse(valueStr, out value);

        (binder as Binder).Power = value;
    }

    #endregion UI
}
