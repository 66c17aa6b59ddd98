/*
 * Window of five controller-button toggles, labelled R, L, D, U and Start, whose selection is
 * written as one string into a label.
 */
using System.Text;

public class ParamControllerButtonWindow : ParamButtonCombineWindowBase
{
    public override void OnLoadData()
    {
        this._buttonsText = new string[] { "R", "L", "D", "U", "Start" };
    }

    protected override void InitUi()
    {
        base.InitUi();
        for (var i = 0; i < buttons.Length; i++) {
            buttons[i].IsChecked = false;
            // On the CM-700 platform the four direction buttons are disabled, while Start (index
            // 4) stays enabled everywhere.
            buttons[i].IsEnabled = (i < 4) ? (TSKCommon.Platform != "CM-700") : true;
        }

        Value = 0;
        buttonLabel.text = string.Empty;
    }

    protected override void _UpdateCombineLabel()
    {
        StringBuilder stringBuilder = new StringBuilder();

        // Indices 3, 2, 1, 0, 4 give U, D, L, R, Start order rather than array order.
        AppendButtonText(stringBuilder, 3);
        AppendButtonText(stringBuilder, 2);
        AppendButtonText(stringBuilder, 1);
        AppendButtonText(stringBuilder, 0);
        AppendButtonText(stringBuilder, 4);

        buttonLabel.text = stringBuilder.ToString();
    }
}
