/*
 * A window with category and example lists that reports the chosen example's path through
 * OnOpenExample. Double-picking an item, or clicking open while the window is open, leads to
 * OpenExample once an item is picked.
 */
using UnityEngine;
using System;

public class UsersExamplesWindow : SubWindowBase
{
	public UIList3 exampleCategoryList;
	public UIList3 exampleTaskList;
	public UICommonButton confirmBtn;

	public Action<string> OnOpenExample;

	public override void OnLoadData()
	{
	}
	
	public override void OnRegisterEvent()
	{
	}

	private void OnPickExampleItemList(UIItemBase itembase)
	{
		if (!exampleTaskList.IsPicked)
			return;
	}

	private void OnDoublePickExampleItemList(UIItemBase itembase)
	{
		if (!exampleTaskList.IsPicked)
			return;

		OpenExample();
	}

	private void OnClickOpenExample()
	{
		if (!IsOpened)
			return;

		if (!exampleTaskList.IsPicked)
			return;

		OpenExample();
	}

	private void OpenExample()
	{
		// Reads the Path column (index 1) of the most recently picked row, so rows must store data
		// in the ExampleItemColumn order.
		string path = exampleTaskList.PickedLast.GetData<string>((int)ExampleItemColumn.Path);

		// With no subscriber, the path is dropped.
		if (OnOpenExample != null) OnOpenExample(path);
	}

	private enum CategoryItemColumn
	{
		Category = 0,
	}

	private enum ExampleItemColumn
	{
		Name = 0,
		Path,
	}
}
