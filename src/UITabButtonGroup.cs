using System;
using System.Collections.Generic;
using UnityEngine;

//Tabs of which one at most is selected: tabbing one opens its window and closes the windows of the others.
//onTab gets the index of the tab, or -1 when the tab is cleared.
public class UITabButtonGroup : MonoBehaviour
{
	public List<UITabButton2> tabList = new List<UITabButton2>();
	public Action<int> onTab;

	public void Tab(UITabButton2 tab)
	{
		Tab(tabList.IndexOf(tab));
	}

	public void Tab(int index)
	{
		for (int i = 0; i < tabList.Count; i++)
		{
			if (i != index)
				_Deselect(tabList[i]);
		}
		UITabButton2 tab = tabList[index];
		tab.SelectedState = SelectedState.Selected1;
		if (tab.targetWindow != null)
			tab.targetWindow.Open();
		if (onTab != null)
			onTab(index);
	}

	public void Untab(int index)
	{
		_Deselect(tabList[index]);
		if (onTab != null)
			onTab(-1);
	}

	public UITabButton2 GetCurrentTab()
	{
		int index = GetCurrentTabIndex();
		return index < 0 ? null : tabList[index];
	}

	public int GetCurrentTabIndex()
	{
		return tabList.FindIndex(tab => tab.SelectedState != SelectedState.Deselected);
	}

	private void _Deselect(UITabButton2 tab)
	{
		tab.SelectedState = SelectedState.Deselected;
		if (tab.targetWindow != null && tab.targetWindow.IsOpened)
			tab.targetWindow.Close();
	}
}
