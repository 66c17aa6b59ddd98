//The clipboard, kept by the process (the stand-in has no system clipboard). What is copied starts with
//a line that names its format; the content follows it.
public class ClipboardHelper
{
	private static string _text = string.Empty;

	public static bool IsCopied
	{
		get { return _text.Length > 0; }
	}

	public static void SetText(string text)
	{
		_text = text ?? string.Empty;
	}

	public static string GetFormat()
	{
		int end = _text.IndexOf('\n');
		return end < 0 ? _text : _text.Substring(0, end);
	}

	public static string GetContent()
	{
		int end = _text.IndexOf('\n');
		return end < 0 ? string.Empty : _text.Substring(end + 1);
	}
}
