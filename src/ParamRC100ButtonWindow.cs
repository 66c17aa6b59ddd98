/// <summary>
/// Ten buttons labelled U, D, R, L and 1 to 6; buttons 8 and 9 are enabled only for "rc100z_num",
/// which also moves the default focus from button 7 to button 9.
/// </summary>
public class ParamRC100ButtonWindow : ParamButtonCombineWindowBase
{
    public override void OnLoadData()
    {
        this._buttonsText = new string[] { "U", "D", "R", "L", "1", "2", "3", "4", "5", "6" };
    }

    public override void DefaultKeyFocus()
    {
        buttons[currentCategory == "rc100z_num" ? 9 : 7].KeyFocus();
    }

    protected override void InitUi()
    {
        base.InitUi();
        for (var i = 0; i < buttons.Length; i++) {
            buttons[i].IsChecked = false;
            buttons[i].IsEnabled = (i >= 8) ? (currentCategory == "rc100z_num") : true;
        }

        // Resets the total before SetParamUi adds the decoded bits.
        Value = 0;

        buttonLabel.text = string.Empty;
    }
}
