/*
 * Edits a signed integer parameter through one numeric field, copying each change, submit or
 * cancel into a Binder whose text becomes the returned second parameter. InitUi sets the allowed
 * range from the platform version and a whole-number display format. SetParamUi then loads the
 * existing first parameter, or zero. _UpdateDecimalValue is the single point where field text
 * becomes the stored value.
 */
using UnityEngine;
using System;

public class ParamDecimalWindow : ParamConstantWindowBase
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

    #endregion Inspector

    #region Base Override Methods

    public override void OnRegisterEvent()
    {
        base.OnRegisterEvent();

        inputDecimal.onSubmit += delegate(string text)
        {
            _UpdateDecimalValue(text);
            // The OK button is pressed on submit only if Return or keypad Enter went down this
            // frame; other submits just store the value.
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
        if (TSKCommon.PlatformVersion == "1.0")
        {
            // Version 1.0 allows -32767 to 65535; other versions allow int's minimum up to uint's
            // maximum.
            inputDecimal.SetMinMax(-short.MaxValue, ushort.MaxValue);
        }
        else
        {
            inputDecimal.SetMinMax(int.MinValue, uint.MaxValue);
        }
        // F0 is the .NET numeric format with no decimal places.
        inputDecimal.SetSubOption(1, "F0");
    }

    protected override void SetParamUi()
    {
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
        // On a computer, a left mouse release in the same frame as loading gives the field key
        // focus and selection.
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
        // The binder is set from the field's text after SetValue, so it holds what the field
        // shows.
        inputDecimal.SetValue(value);
        _UpdateDecimalValue(inputDecimal.text);
    }

    private void _UpdateDecimalValue(string valueStr)
    {
        decimal value = 0;
        // Text that does not parse stores 0.
        decimal.TryParse(valueStr, out value);

        (binder as Binder).Decimal = value;
    }

    #endregion UI
}
