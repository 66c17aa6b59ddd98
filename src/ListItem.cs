//The columns of a row of the Param item lists (controller, module, motion and aux items)
public enum ListItem
{
	Icon,
	Data,
	ItemIdx,
	Address,
	ComboList,
	MaxNum,
}
