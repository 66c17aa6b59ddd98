using UnityEngine;

//The clipboard: Unity's system copy buffer. What is copied starts with a line that names its format;
//the content follows it.
public class ClipboardHelper
{
	public static bool IsCopied
	{
		get { return GUIUtility.systemCopyBuffer.Length > 0; }
	}

	public static void SetText(string text)
	{
		GUIUtility.systemCopyBuffer = text ?? string.Empty;
	}

	public static string GetFormat()
	{
		string text = GUIUtility.systemCopyBuffer;
		int end = text.IndexOf('\n');
		return end < 0 ? text : text.Substring(0, end);
	}

	public static string GetContent()
	{
		string text = GUIUtility.systemCopyBuffer;
		int end = text.IndexOf('\n');
		return end < 0 ? string.Empty : text.Substring(end + 1);
	}
}
