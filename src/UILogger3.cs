using UnityEngine;

//Shows the application's notices and errors as colored lines of a list, the newest in view
public class UILogger3 : MonoBehaviour
{
	private const int MaxLineCount = 100;

	public UIList3 list;

	public void Log(Color32 color, string tag, string message)
	{
		if (list.ItemCount >= MaxLineCount)
			list.Delete(0);

		DataListItem data = new DataListItem(1);
		data.attributes[0] = string.Format("[{0}] {1}", tag, message);
		UIItemBase item = list.AddItem();
		list.Bind(item.ItemIndex, data);
		if (item.label != null)
			item.label.color = color;

		list.UpdateItems(0, UIItemsRootControl.AutoFocus.None);
		list.FocusByFloatIndex(list.ItemCount);
	}
}
