// Part of the NGUI stand-in (the NGUI library is not available here): UILabel, a widget that keeps its text and measures it with UIFont's fixed glyph width.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField]
	private string _text = "";

	public UIFont font;
	public bool multiLine = true;
	public UIFont.SymbolStyle symbolStyle = UIFont.SymbolStyle.Uncolored;

	public string text
	{
		get { return _text; }
		set { _text = value ?? ""; }
	}

	// The printed size in units of the font size.
	public override Vector2 relativeSize
	{
		get { return _text.Length == 0 ? Vector2.one : UIFont.PrintedSize(_text); }
	}
}
