/*
 * Edits an unsigned integer parameter both as decimal text and as a row of toggle buttons, one per
 * bit, and keeps both views and the Binder value in step. Typing goes through _UpdateBinaryValue,
 * which parses the text, stores it in the binder and sets each toggle from its bit. Clicking a
 * toggle goes through _UpdateBitValue, which adds or subtracts that bit's weight and writes the
 * new number back into the field, which in turn refreshes the toggles. InitUi chooses a 16-bit
 * Word or 32-bit DWord range from the platform version; in Word mode the high toggles are hidden
 * and never refreshed.
 */
using UnityEngine;

public class ParamBinaryWindow : ParamConstantWindowBase
{
    #region Enums

    /// <summary>
    /// Word limits the value to 16 bits and DWord to 32.
    /// </summary>
    public enum BinaryType
    {
        Word, DWord
    }

    #endregion Enums

    #region Inner Classes

    public class Binder : BinderBase
    {
        private decimal _binary;

        public Binder(UILabel dataLabel) : base(dataLabel) { }

        public decimal Binary
        {
            get
            {
                return _binary;
            }
            set
            {
                _binary = value;
            }
        }

        public override string DataString
        {
            get
            {
                return _binary.ToString();
            }
        }
    }

    #endregion Inner Classes

    #region Inspector

    /// <summary>
    /// Low buttons map to bits 0 to 15 by index, and high buttons to bit 16 and upward.
    /// </summary>
    public UIToggleButton[] highBinaryButtons, lowBinaryButtons;
    public UINumericInputEx inputDecimal;
    public GameObject highBinaryPanel, lowBinaryPanel;

    #endregion Inspector

    #region Fields

    private BinaryType binaryType;

    #endregion Fields

    #region Base Override Methods

    public override void OnRegisterEvent()
    {
        base.OnRegisterEvent();

        inputDecimal.onSubmit += delegate(string text)
        {
            _UpdateBinaryValue(text);
            // Submitting also presses the parent OK button, but only when Return or keypad Enter
            // went down in this frame.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                parentWindow.okButton.onClick.Invoke();
            }
        };

        inputDecimal.onChange += _UpdateBinaryValue;
        inputDecimal.onCancel += delegate(string c)
        {
            // Cancelling restores the toggles and the binder from the field's default text.
            _UpdateBinaryValue(inputDecimal.defaultText);
        };

        for (int i = 0; i < highBinaryButtons.Length; i++)
        {
            // Copying the loop index gives each closure its own bit index instead of sharing the
            // final value of i.
            int toggleIndex = i;
            highBinaryButtons[toggleIndex].onClick += delegate
            {
                _UpdateBitValue(true, toggleIndex);
            };
        }
        for (int i = 0; i < lowBinaryButtons.Length; i++)
        {
            int toggleIndex = i;
            lowBinaryButtons[toggleIndex].onClick += delegate
            {
                _UpdateBitValue(false, toggleIndex);
            };
        }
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
        // Platform version 1.0 selects the 16-bit Word layout; every other version uses DWord.
        binaryType = TSKCommon.PlatformVersion == "1.0" ? BinaryType.Word : BinaryType.DWord;

        switch (binaryType)
        {
            case BinaryType.Word:
                highBinaryPanel.SetActive(false);
                inputDecimal.SetMinMax(0, ushort.MaxValue);
                break;

            case BinaryType.DWord:
                highBinaryPanel.SetActive(true);
                inputDecimal.SetMinMax(0, uint.MaxValue);
                break;

            default: break;
        }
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

    /// <summary>
    /// On a computer, a left mouse release in the same frame returns key focus and selection to the
    /// decimal field.
    /// </summary>
    private void _CheckMouseSelecting()
    {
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
        // The toggles and binder are rebuilt from the text the field shows after SetValue, not
        // from the value passed in.
        _UpdateBinaryValue(inputDecimal.text);
    }

    private void _UpdateBitValue(bool isHigh, int bitIndex)
    {
        inputDecimal.selected = false;

        // High button index 0 maps to ValueShift(16), so the two button rows never share a bit.
        decimal offset = ValueShift(isHigh ? bitIndex + 16 : bitIndex);
        decimal value = (binder as Binder).Binary;

        UIToggleButton toggleButton = isHigh ? highBinaryButtons[bitIndex] : lowBinaryButtons[bitIndex];

        toggleButton.IsChecked = !toggleButton.IsChecked;
        // The toggle is flipped first and its new state picks the sign, so checking a clear bit
        // adds its weight and unchecking a set bit removes exactly that weight.
        value = toggleButton.IsChecked ? value + offset : value - offset;

        _SetParamUi(value);
    }

    private void _UpdateBinaryValue(string valueStr)
    {
        decimal value = 0;
        // Text that does not parse leaves value at 0, so an empty field clears every toggle.
        decimal.TryParse(valueStr, out value);

        (binder as Binder).Binary = value;

        decimal bitBasis;

        for (int i = 0; i < lowBinaryButtons.Length; i++)
        {
            bitBasis = ValueShift(i);
            // Both sides are cast to long for the bitwise AND; a toggle is checked only when its
            // whole bit weight is present in the value.
            lowBinaryButtons[i].IsChecked = ((long)value & (long)bitBasis) == bitBasis;
        }

        // In Word mode the high toggles are left as they are, since their panel is hidden.
        if (binaryType == BinaryType.Word) return;

        for (int i = 0; i < highBinaryButtons.Length; i++)
        {
            bitBasis = ValueShift(i + 16);
            highBinaryButtons[i].IsChecked = ((long)value & (long)bitBasis) == bitBasis;
        }
    }

    #endregion UI
}
