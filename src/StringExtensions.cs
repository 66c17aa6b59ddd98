//string helpers the port list uses
public static class StringExtensions
{
	//"Kind\nAddress" -> { "Kind", "Address" }
	public static string[] SplitNewline(this string text)
	{
		return text.Split('\n');
	}
}
