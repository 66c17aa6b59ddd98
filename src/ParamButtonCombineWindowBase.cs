/*
 * Turns a row of toggle buttons into a bit mask: button i stands for ValueShift(i), which is 2 to
 * the power i, and its checked state adds that amount to Value or takes it away. Value is shown in
 * dataLabel, and buttonLabel lists the texts of the checked buttons joined by "+". On open,
 * _SetParamUi decodes the first parameter into checked buttons. UpdateParam writes the total into
 * the second return slot.
 */
using System.Text;

public abstract class ParamButtonCombineWindowBase : ParamWindowBase
{
    public UIToggleButton[] buttons;
    public UILabel buttonLabel;

    protected string[] _buttonsText;
    private decimal _value;

    protected decimal Value
    {
        get
        {
            return _value;
        }

        set
        {
            _value = value;
            dataLabel.text = _value.ToString();
        }
    }

    public override void OnRegisterEvent()
    {
        for (int i = 0; i < buttons.Length; i++) {
            UIToggleButton button = buttons[i];
            // The loop variable of a for loop is shared by every iteration, so the per-iteration
            // copy is what lets each click handler toggle its own button rather than index
            // buttons.Length.
            int buttonIndex = i;
            button.onClick += () => {
                _HandleToggleButtons(buttonIndex);
            };
        }
    }

    public override void DefaultKeyFocus()
    {
        // Requires at least four buttons.
        buttons[3].KeyFocus();
    }

    public override void UpdateParam()
    {
        DeviceVariableWindow.returnParam[(int)DeviceVariableWindow.ParamIndex.param_2] = Value.ToString();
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
        for (int i = 0; i < buttons.Length; i++) {
            if (buttons[i].IsEnabled) {
                decimal comparisonValue = ValueShift(i);
                // Example: value 5 (binary 101) checks buttons 0 and 2 and adds 1 and then 4. A
                // disabled button stays unchecked even when its bit is set. Value is only added to
                // here, so InitUi must reset it to 0 first.
                if (((long)value & (long)comparisonValue) == comparisonValue) {
                    buttons[i].IsChecked = true;
                    Value += comparisonValue;
                }
            }
        }

        _UpdateCombineLabel();
    }

    private void _HandleToggleButtons(int idx)
    {
        if (idx > -1 && idx < buttons.Length) {
            buttons[idx].IsChecked = !buttons[idx].IsChecked;
            // The flip happens first, so checking button 2 adds 4 and unchecking it takes 4 away
            // again.
            var sign = buttons[idx].IsChecked ? 1 : -1;
            var shiftedValue = ValueShift(idx);
            Value += (sign * shiftedValue);
            _UpdateCombineLabel();
        }
    }

    protected virtual void _UpdateCombineLabel()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < buttons.Length; i++) {
            AppendButtonText(sb, i);
        }
        buttonLabel.text = sb.ToString();
    }

    protected void AppendButtonText(StringBuilder sb, int ix)
    {
        if (buttons[ix].IsChecked) {
            // "+" only separates entries, so a single checked button shows its text alone.
            if (sb.Length > 0)
                sb.Append("+");
            sb.Append(_buttonsText[ix]);
        }
    }
}
