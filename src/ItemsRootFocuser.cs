//The keyboard focus: the controls that had it, the one that has it on top.
public static class ItemsRootFocuser
{
	public static readonly DontOverlapStack<UIControlBase> keyFocused = new DontOverlapStack<UIControlBase>();

	//while a dim is shown, no control has the keyboard focus, whatever the stack holds
	public static bool focuserStop
	{
		get { return Window.IsActiveDim(); }
	}
}
