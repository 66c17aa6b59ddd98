using System.Collections.Generic;
using UnityEngine;

//Paints the widget beside it with a named color of the application's palette. While disabled it keeps the key
//but paints nothing; setting the key it has again paints nothing either (ResetColorKey first to repaint).
public class ColorController : MonoBehaviour
{
	private static readonly Dictionary<string, Color> _palette = new Dictionary<string, Color>
	{
		{ "main01", new Color(0.25f, 0.25f, 0.28f) },
		{ "main03", new Color(0.95f, 0.55f, 0.1f) },
		{ "green", new Color(0.2f, 0.7f, 0.2f) },
		{ "red", new Color(0.85f, 0.2f, 0.15f) },
		{ "Disabled", new Color(0.6f, 0.6f, 0.6f, 0.5f) },
		{ "Idle", new Color(1f, 1f, 1f) },
		{ "Hovered", new Color(0.85f, 0.92f, 1f) },
		{ "Pressed", new Color(0.6f, 0.75f, 0.9f) },
		{ "Selected1", new Color(0.95f, 0.55f, 0.1f) },
		{ "Selected2", new Color(0.95f, 0.75f, 0.4f) },
	};

	private string _colorKey;

	public string GetColorKey()
	{
		return _colorKey;
	}

	public void ResetColorKey()
	{
		_colorKey = null;
	}

	public void SetColorKey(string key)
	{
		if (key == _colorKey)
			return;
		_colorKey = key;
		UIWidget widget = GetComponent<UIWidget>();
		Color color;
		if (enabled && widget != null && key != null && _palette.TryGetValue(key, out color))
			widget.color = color;
	}
}
