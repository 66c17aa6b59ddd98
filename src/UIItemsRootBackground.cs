using UnityEngine;

//The hit area behind the items of a list: hover, press and wheel over the empty part go to the list
public class UIItemsRootBackground : MonoBehaviour
{
	public UIItemsRootControl itemsRootControl;

	private void OnHover(bool isOver)
	{
		itemsRootControl.OnHover(isOver);
	}

	private void OnPress(bool pressed)
	{
		itemsRootControl.OnPress(pressed);
	}

	private void OnScroll(float delta)
	{
		itemsRootControl.OnScroll(delta);
	}
}
