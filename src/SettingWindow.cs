/*
 * Binds the hotkey and tutorial toggles to saved configuration. Each toggle applies its effect and
 * stores its state as a string when it changes, then loads the saved value. Cancelling the window
 * clicks the home window's example button.
 */
using UnityEngine;

public class SettingWindow : SubWindowBase
{
	public UIToggleButton hotkeys;
	public UIToggleButton tutorials;

	public override void OnRegisterEvent()
	{
		if (hotkeys != null)
		{
		    // Plain assignment replaces any earlier handler, so registering twice does not stack
		    // handlers; the saving lambda is then chained on.
		    hotkeys.onCheck = UIShortcutLabel.SetActive;
            hotkeys.onCheck += (bool isChecked) =>
            {
                Configuration.SetValue("hotkeys", isChecked.ToString());
            };

		    hotkeys.IsChecked = Configuration.GetBool("hotkeys");
		}

        if (tutorials != null)
        {
            tutorials.onCheck = (bool isChecked) => { TaskEditor.IsTutorialMode = isChecked;};
			tutorials.onCheck += (bool isChecked) =>
            {
                Configuration.SetValue("tutorials", isChecked.ToString());
            };

            tutorials.IsChecked = Configuration.GetBool("tutorials");
        }

		// Uses += so existing cancel handlers are kept, which means each registration adds another
		// one.
		onCancel += () =>
		{
			GUIMain.homeWindow.exampleButton.onClick.Invoke();
		};
	}

	public override void OnLoadData()
	{
	}
}
