//A row of the line numbers beside the task source (its UISlaveList); a press on it tells that the line was picked by its number
public class UIIndexItem : UIListItem3
{
}
