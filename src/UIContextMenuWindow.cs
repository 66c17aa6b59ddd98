using System;
using System.Collections.Generic;
using UnityEngine;

//A menu of commands, one button a command from itemPrefab (an inactive template whose UIShortcutLabel shows
//the shortcut). A command without an action is disabled; clicking one closes the menu and runs it.
public class UIContextMenuWindow : Window
{
	public class Menu
	{
		public string name;
		public string shortcut;
		public Action action;
		//a gap after this command
		public bool separator;

		public Menu(string name, string shortcut, Action action, bool separator = false)
		{
			this.name = name;
			this.shortcut = shortcut;
			this.action = action;
			this.separator = separator;
		}
	}

	public UICommonButton itemPrefab;

	private readonly List<UICommonButton> _buttons = new List<UICommonButton>();

	public void SetMenu(Menu[] menu)
	{
		foreach (UICommonButton old in _buttons)
			Destroy(old.CachedGameObject);
		_buttons.Clear();

		float y = 0f;
		foreach (Menu item in menu)
		{
			UICommonButton button = NGUITools.AddChild(CachedTransform, itemPrefab.CachedGameObject).GetComponent<UICommonButton>();
			button.CachedGameObject.SetActive(true);
			button.CachedTransform.localPosition = new Vector3(0f, y, 0f);
			button.label.text = item.name;
			foreach (UIShortcutLabel shortcut in button.GetComponentsInChildren<UIShortcutLabel>(true))
				shortcut.CachedLabel.text = item.shortcut;

			Action action = item.action;
			button.onClick = () =>
			{
				Close();
				action();
			};
			button.IsEnabled = action != null;
			y -= button.Size.y * (item.separator ? 1.5f : 1f);
			_buttons.Add(button);
		}
	}
}
