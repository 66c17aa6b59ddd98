using System;
using UnityEngine;

//Tells its control when the screen size changed, so that the control fits its view again
public class ResizableObject : MonoBehaviour
{
	public Action onResize;

	private int _width;
	private int _height;

	private void Awake()
	{
		Resize(false);
	}

	private void Update()
	{
		if (Screen.width != _width || Screen.height != _height)
			Resize(true);
	}

	//Takes the present size; with notify, onResize is called
	public void Resize(bool notify)
	{
		_width = Screen.width;
		_height = Screen.height;

		if (notify && onResize != null)
			onResize();
	}
}
