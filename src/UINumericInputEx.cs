/*
 * Numeric text field built on UIInput. FixText drops non-digit characters and leading zeros, and
 * each label refresh goes through CheckBoundary, which clamps the value to Min..Max and updates
 * subLabel in the format set by subLabelFormat. Arrow keys and press-and-hold buttons step the
 * value by one. While a button is held, the step repeats every frame once the hold has lasted
 * longer than _pressSpeed seconds. A range of 0 to 0 means unbounded, and then both clamping and
 * stepping are skipped.
 */
using System.Text;
using UnityEngine;

public class UINumericInputEx : UIInput
{
    [HideInInspector]
    public float subMultiplyFactor = 1;
    [HideInInspector]
    public string subFormat = "0";

    /// <summary>
    /// Hold time in seconds before stepping starts to repeat.
    /// </summary>
    protected float _pressSpeed = 0.15f;
    private decimal _maxValue;
    private decimal _minValue;
    public UILabel subLabel;
    public NumericUiType subLabelFormat;
    [HideInInspector]
    public float subMax;
    protected float _accumulatedTime;
    protected bool _increaseButtonPressed;
    protected bool _decreaseButtonPressed;

    public decimal Min
    {
        get { return _minValue; }
    }

    public decimal Max
    {
        get { return _maxValue; }
    }

    public decimal Length
    {
        get { return _maxValue - _minValue; }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (_increaseButtonPressed)
        {
            // Both held flags share one timer, so the timer is not reset between repeated steps;
            // it is reset only on release.
            _accumulatedTime += Time.deltaTime;
            if (_accumulatedTime > _pressSpeed)
            {
                ValueUp();
            }
        }

        if (_decreaseButtonPressed)
        {
            _accumulatedTime += Time.deltaTime;
            if (_accumulatedTime > _pressSpeed)
            {
                ValueDown();
            }
        }
    }

    protected override void OnAwake()
    {
        base.OnAwake();

        onSubmit += (text) => {
            // TryParse leaves 0 when the text fails to parse, so submitting bad text stores "0".
            // Submitting "007" stores "7".
            long val = 0;
            long.TryParse(text, out val);
            _text = val.ToString();
            _defaultText = _text;
            labelText = _text;
        };

        arrowUpKey.onProcess = ValueUp;
        arrowDownKey.onProcess = ValueDown;

    }

    protected override void OnInput(string input)
    {
        if (_doInit)
        {
            _Initialize();
        }


        input = RPlus.Helper.FilterNumeric(input);


        if (selected && enabled && NGUITools.GetActive(CachedGameObject))
        {
            // On Android and iOS this returns before any character is inserted or the label
            // refreshed.
            if (Application.platform == RuntimePlatform.Android)
                return;

            if (Application.platform == RuntimePlatform.IPhonePlayer)
                return;
            
            // Keep the selection
            if (UICamera.selectedObject != CachedGameObject)
            {
                UICamera.selectedObject = CachedGameObject;
            }


            for (int i = 0, imax = input.Length; i < imax; ++i)
            {
                char ch = input[i];

                if (ch == 8) // Backspace
                    continue;

                if (ch == '\r' || ch == '\n')
                {
                    // Only a multi-line label with control held accepts a new line
                    if (!label.multiLine || !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl))
                        return;

                    // When the whole text is selected, the validator sees an empty string, because
                    // the typed character replaces everything.
                    string text = mSelectionStart == 0 && mSelectionEnd == label.text.Length ? "" : _text;

                    if (validator != null)
                        ch = validator(text, ch);

                    if (ch == 0)
                        continue;

                    // A newline is never inserted itself; only a character that the validator
                    // changed gets in.
                    if (ch != '\n' && ch != '\r')
                        _text = _Insert(_text, ch.ToString(), ref mSelectionStart, ref mSelectionEnd);

                    SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
                    continue;
                }

                if (ch >= ' ')
                {
                    string text = mSelectionStart == 0 && mSelectionEnd == label.text.Length ? "" : _text;

                    if (validator != null)
                        ch = validator(text, ch);

                    if (ch == 0)
                        continue;

                    _text = _Insert(_text, ch.ToString(), ref mSelectionStart, ref mSelectionEnd);
                    SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
                    continue;
                }
            }
            _UpdateLabel();
        }
    }

    protected override void FixText(ref string text, ref int start, ref int end)
    {
        var fixedText = false;
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < text.Length; i++)
        {
            // Keeps digits, plus a sign only in the first position, so "1-2" becomes "12".
            if (char.IsNumber(text[i]) || (i == 0 && (text[i] == '+' || text[i] == '-')))
            {
                sb.Append(text[i]);
            }
            else
            {
                fixedText = true;
            }
        }
        text = sb.ToString();

        // Example: "-007" parses to "-7", and the differing length marks the text as fixed. A lone
        // "-" or "+" is not parsed.
        if (text.Length > 1)
        {
            var intFixedText = System.Numerics.BigInteger.Parse(text).ToString();
            if (text.Length != intFixedText.Length)
            {
                text = intFixedText;
                fixedText = true;
            }
        }

        if (fixedText == true)
        {
            // The caret moves to the end only when the text actually changed.
            start = text.Length;
            end = text.Length;
            _text = text;
            mSelectionStart = start;
            mSelectionEnd = end;
        }
    }


    public void SetMinMax(decimal min, decimal max)
    {
        _minValue = min;
        _maxValue = max;
    }

    private void CheckBoundary(string inputText)
    {
        if (_minValue == 0 && _maxValue == 0)
            return;

        var fixedBoundary = false;
        decimal value = 0;

        // Empty text and "-" are not flagged, so a sign can be typed first. Value then stays 0 and
        // is still clamped: with Min 5, empty text becomes "5".
        if (!decimal.TryParse(inputText, out value) && inputText != string.Empty && inputText != "-")
        {
            fixedBoundary = true;
        }

        if (value > _maxValue)
        {
            value = _maxValue;
            fixedBoundary = true;
        }
        else if (value < _minValue)
        {
            value = _minValue;
            fixedBoundary = true;
        }

        if (fixedBoundary)
        {
            _text = value.ToString();
            mSelectionStart = _text.Length;
            mSelectionEnd = _text.Length;
        }

        // subLabel always shows the clamped value, even when the text is unchanged.
        UpdateSubLabel(value);
    }

    protected override void _UpdateLabel()
    {
        // Clamping runs before the base refresh, so the label never shows an out-of-range value.
        CheckBoundary(_text);
        base._UpdateLabel();
    }

    protected override void DoReturn()
    {
        submited = true;
        selected = false;
        _UpdateLabel();
    }

    public void ValueUp()
    {
        if (_minValue == 0 && _maxValue == 0)
            return;

        decimal value = 0;
        // Stepping only happens when the current text parses; otherwise only the clamping refresh
        // runs. Example: with Max 10, "10" steps to 11 and is clamped back to 10.
        if (decimal.TryParse(_text, out value))
        {
            value ++;
            if (value > _maxValue)
                value = _maxValue;
            else if (value < _minValue)
                value = _minValue;
            var selection = value.ToString();
            mSelectionStart = selection.Length;
            mSelectionEnd = selection.Length;
            _text = selection;
            // defaultText follows the stepped value.
            defaultText = selection;
        }

        _UpdateLabel();
    }

    public void ValueDown()
    {
        if (_minValue == 0 && _maxValue == 0)
            return;

        decimal value = 0;
        if (decimal.TryParse(_text, out value))
        {
            value --;
            if (value > _maxValue)
                value = _maxValue;
            else if (value < _minValue)
                value = _minValue;
            var selection = value.ToString();
            mSelectionStart = selection.Length;
            mSelectionEnd = selection.Length;
            _text = selection;
            defaultText = selection;
        }

        _UpdateLabel();
    }

    public void UpdateSubLabel(decimal inputValue)
    {
        if (subLabel == null)
            return;

        string labelText;
        double outputValue;

        if (subMultiplyFactor == 1f)
        {
            // A factor of 1 skips the float multiplication.
            outputValue = (double)inputValue;
        }
        else
        {
            outputValue = (double)inputValue * subMultiplyFactor;
        }

        switch (subLabelFormat)
        {
            case NumericUiType.Time:
                // Example: 125 shows as "02:05"; any fraction is truncated.
                var totalSeconds = (long)outputValue;
                long minute = Mathf.FloorToInt(totalSeconds / 60f);
                long second = totalSeconds % 60;
                labelText = string.Format("{0:00}:{1:00}", minute, second);
                break;

            case NumericUiType.Degree:
                labelText = outputValue.ToString("0.00 d");
                break;

            case NumericUiType.Hex:
                // Example: 255 gives "000000FF", then "00 00 00 FF " with a trailing space.
                // Inserting from the end keeps the earlier positions valid.
                labelText = ((long)outputValue).ToString("X8");
                labelText = labelText.Insert(8, " ");
                labelText = labelText.Insert(6, " ");
                labelText = labelText.Insert(4, " ");
                labelText = labelText.Insert(2, " ");
                break;

            case NumericUiType.Percent:
                // Scaled against 1023: 512 shows as 50.05.
                labelText = ((outputValue / 1023.0) * 100.0).ToString("f2");
                break;

            case NumericUiType.Nothing:
                labelText = string.Empty;
                break;

            case NumericUiType.Decimal:
            default:
                // Only an upper cap applies; negative values pass through.
                if (outputValue > subMax)
                    outputValue = subMax;
                labelText = outputValue.ToString(subFormat);
                break;
        }

        subLabel.text = labelText;
    }

    public void PressIncreaseButton()
    {
        ValueUp();
        // One step happens at once; OnUpdate repeats it after the hold delay.
        _increaseButtonPressed = true;
    }


    public void ReleaseIncreaseButton()
    {
        _increaseButtonPressed = false;
        // Resets the shared hold timer, so the next press waits the full delay again.
        _accumulatedTime = 0f;
    }

    public void PressDecreaseButton()
    {
        ValueDown();
        _decreaseButtonPressed = true;
    }


    public void ReleaseDecreaseButton()
    {
        _decreaseButtonPressed = false;
        _accumulatedTime = 0f;
    }

    public void SetValue(decimal value)
    {
        defaultText = value.ToString();
        text = value.ToString();
        _UpdateLabel();
    }

    public void SetSubOption(float multiplyFactor, string strFormat)
    {
        // The default sub maximum is the factor times Max (0.1 × 1023 gives 102.3), so SetMinMax
        // must be called before this overload.
        SetSubOption(multiplyFactor, strFormat, multiplyFactor * (float)_maxValue);
    }

    public void SetSubOption(float multiplyFactor, string strFormat, float max)
    {
        subMultiplyFactor = multiplyFactor;
        subFormat = strFormat;
        subMax = max;
    }
}
