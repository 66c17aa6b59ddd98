//A list that follows another, as the line numbers follow the task source: the master fills and scrolls it, and
//hover, press, picks, double clicks and the wheel on it go to the master (to its item of the same index).
public class UISlaveList : UIList3
{
	public UIList3 master;

	protected override void OnAwake()
	{
		base.OnAwake();
		onDoublePick = item =>
		{
			UIItemBase masterItem = master.items[item.ItemIndex];
			if (masterItem.onDoubleClick != null)
				masterItem.onDoubleClick();
		};
	}

	public override void PickProcess(UIItemBase item)
	{
		master.PickProcess(master.items[item.ItemIndex]);
	}

	public override void OnHover(bool isOver)
	{
		master.OnHover(isOver);
	}

	public override void OnPress(bool pressed)
	{
		master.OnPress(pressed);
	}

	public override void OnScroll(float delta)
	{
		master.OnScroll(delta);
	}
}
