using System;
using UnityEngine;

//Keyboard shortcuts: each unit is a key, when it counts (down, held or up), the modifier keys that go with it,
//and the method it calls (functionName on the target's scripts). GUIMainBase runs those of its children.
public class Shortcut : MonoBehaviour
{
	[Serializable]
	public class Unit
	{
		public KeyCode key;
		public KeyOption keyOption = KeyOption.Down;
		public KeyCombine combineOption;
		public GameObject target;
		public string functionName;

		//a closed window is hidden and takes no message: its Open is called on it
		public void Run()
		{
			Window window = target.GetComponent<Window>();
			if (window != null && functionName == "Open")
				window.Open();
			else
				target.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
		}
	}

	public string shortcutName;
	public Unit[] units = new Unit[0];
}
