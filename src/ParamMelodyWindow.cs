/// <summary>
/// State window whose button plays the task melody for the last picked list item, with melody_num
/// as its only possible key.
/// </summary>
public class ParamMelodyWindow : ParamStateWindow
{
    public UICommonButton playMelodyButton;

    public override void OnRegisterEvent()
    {
        base.OnRegisterEvent();

        playMelodyButton.onClick = () => {
            TaskAudioManager.PlayTaskMelody(stateList.PickedLast.ItemIndex);
        };
    }

    public override void OnLoadData()
    {
        base.OnLoadData();
        possibleKeys = new string[] { "melody_num" };
    }
}
