/// <summary>
/// Window of seven toggles labelled 1 to 7; initialising unchecks all of them, zeroes Value and
/// empties the label, and default focus goes to button "1".
/// </summary>
public class ParamIRArrayWindow : ParamButtonCombineWindowBase
{
    public override void OnLoadData()
    {
        this._buttonsText = new string[] { "1", "2", "3", "4", "5", "6", "7" };
    }

    public override void DefaultKeyFocus()
    {
        buttons[0].KeyFocus();
    }

    protected override void InitUi()
    {
        base.InitUi();
        for (var i = 0; i < buttons.Length; i++)
        {
            buttons[i].IsChecked = false;
        }

        Value = 0;

        buttonLabel.text = string.Empty;
    }
}
