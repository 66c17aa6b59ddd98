// Part of the NGUI stand-in (the NGUI library is not available here): UIFont, a font measured with a fixed glyph width (half the font size) and a line height of one font size.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { None, Uncolored, Colored }

	public Font dynamicFont;

	public Vector2 CalculatePrintedSize(string text, SymbolStyle symbolStyle)
	{
		return PrintedSize(text);
	}

	// Asks the dynamic font to hold the glyphs of the text (at its own size).
	public void Request(string text)
	{
		if (dynamicFont != null) dynamicFont.RequestCharactersInTexture(text, 0);
	}

	internal static Vector2 PrintedSize(string text)
	{
		int lines = 1, column = 0, widest = 0;
		foreach (char c in text)
		{
			if (c == '\n')
			{
				lines++;
				column = 0;
			}
			else if (++column > widest)
			{
				widest = column;
			}
		}
		return new Vector2(widest * 0.5f, lines);
	}
}
