// Part of the NGUI stand-in (the NGUI library is not available here): UIPanel, which keeps the widgets it draws (nothing is drawn).
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	private readonly List<UIWidget> _widgets = new List<UIWidget>();

	public void AddWidgetProcess(UIWidget widget)
	{
		_widgets.RemoveAll(w => w == null);
		if (widget != null && !_widgets.Contains(widget)) _widgets.Add(widget);
	}
}
