// Part of the NGUI stand-in (the NGUI library is not available here): UIRoot, the root of a UI with the screen height its layout was made for.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	public int manualHeight = 768;

	private void Awake()
	{
		list.Add(this);
	}

	private void OnDestroy()
	{
		list.Remove(this);
	}
}
