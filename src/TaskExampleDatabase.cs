/*
 * Builds short preview text from example task scripts: each MakeComment overload reads lines from
 * a text asset or a UTF-8 file and passes each one to _AppendComment. That method classifies the
 * line through TSKCommand and appends width-trimmed comment text to a shared StringBuilder.
 * Reading stops at the first empty line, at the first other command, or once the comment count
 * passes the limit. _AppendComment needs preview set, since it measures text with that label's
 * font. GetLanguagePack picks a language pack by code.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text;
using Google2u;

[ExecuteInEditMode]
public class TaskExampleDatabase : SingletonBase<TaskExampleDatabase>
{
	public const string ellipsis = "...";

	public bool refresh = false;

	public string subPath = "BuiltInExample";

	public UIPreview preview;

	public string[] languageCode = { "en", "ko" };

	public string[] categoryNames = { "OLLO", "DREAM", "SMART", "DARWIN-MINI", "BIOLOID", "STEM", "PREMIUM", "GP" };

	public Texture2D[] categoryColorLogos;
	public Texture2D[] categoryWhiteLogos;
	/// <summary>
	/// The language pack's.
	/// </summary>
	public List<ExampleLanguagePack> languagePack = new List<ExampleLanguagePack>();

	/// <summary>
	/// Returns the line's command, which tells MakeComment whether to keep reading.
	/// </summary>
	TSKCommand.COMMAND _AppendComment(StringBuilder builder, string line) 
	{
		TSKCommand.COMMAND comm = TSKCommand.COMMAND.DUMMY;
		string[] words = line.Split (' ');

		// Blank lines add nothing and return DUMMY, so the caller keeps reading.
		if (string.IsNullOrEmpty(words[0]) || TSKCommand.getLineState(words[0]) == TSKCommand.LINESTATE.BLANK) 
		{
			return comm;
		}

		// A one-word line stays DUMMY, since the command comes from the second word.
		if (words.Length > 1) 
		{
			comm = TSKCommand.getCommand(words[1]);
		}

		if (comm == TSKCommand.COMMAND.COMMENT) 
		{
			// Text from character 16 onward is taken as the comment body.
			var commentValue = line.Substring(16);
			if (!string.IsNullOrEmpty(commentValue))
			{
				bool b = false;
				while (true)
				{
					// Characters are dropped from the end one at a time until the printed width is
					// at most 50; any trimming adds the ellipsis.
					if (preview.text.font.CalculatePrintedSize(commentValue, UIFont.SymbolStyle.Uncolored).x > 50)
					{
						commentValue = commentValue.Remove(commentValue.Length - 1);
						b = true;
					}
					else
						break;
				}
				if (b)
					commentValue = commentValue + ellipsis;
			}
			builder.Append(commentValue);
			builder.Append('\n');
			builder.Append('\n');
		}
		else if (comm != TSKCommand.COMMAND.COMMENT && builder.Length > 0 && builder[builder.Length - 1] == '\n') {
			builder.Remove(builder.Length - 1, 1);
		}
		return comm;
	}	

	public string MakeComment(TextAsset asset, int maxLineCount = 10)
	{
		StringReader r = new StringReader(asset.text);
		StringBuilder b = new StringBuilder();
		TSKCommand.COMMAND comm = TSKCommand.COMMAND.DUMMY;

		string line = string.Empty;
		int c = 0;
		// Reading also stops at the first empty line, since ReadLine returns an empty string for
		// it.
		while (!string.IsNullOrEmpty(line = r.ReadLine())) 
		{

			var words = line.Split (' ');
			//ref ver.
			if (words [0] == "version") {
				float ver = float.Parse (words [1].Replace (',', '.'));
			}

			comm = _AppendComment(b, line);
			switch (comm) 
			{
				case TSKCommand.COMMAND.COMMENT:
				case TSKCommand. COMMAND.DUMMY:
					if (comm == TSKCommand.COMMAND.COMMENT) 
						c++;
					// With the default 10, the 11th comment is already appended when this fires,
					// so the output is 11 comments followed by an ellipsis line.
					if (c > maxLineCount) 
					{
						b.AppendLine(ellipsis);
						break;
					}
					// Falling out of the switch reaches the break below, which ends the loop for
					// other commands or the limit.
					continue;
				default:
					break;
			}
			break;
		}
		r.Close();
		return b.ToString();
	}

	/// <summary>
	/// Gets the comment.
	/// </summary>
	/// <returns>The comment.</returns>
	/// <param name="path">Path.</param>
	/// <param name="maxLineCount">
	/// max comment lines count in source code.
	/// </param>
	public string MakeComment(string path, int maxLineCount = 10)
	{
		// A missing file returns empty, not the no-comment message.
		if (File.Exists (path) == false) {
			return string.Empty;
		}

		FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
		StreamReader r = new StreamReader(fs, Encoding.UTF8);
		StringBuilder b = new StringBuilder();
		TSKCommand.COMMAND comm = TSKCommand.COMMAND.DUMMY;

		string line = string.Empty;
		int c = 0;
		while (!string.IsNullOrEmpty(line = r.ReadLine())) 
		{
			comm = _AppendComment(b, line);
			switch (comm) 
			{
			case TSKCommand.COMMAND.COMMENT:
			case TSKCommand. COMMAND.DUMMY:
				if (comm == TSKCommand.COMMAND.COMMENT) 
					c++;
				if (c > maxLineCount) 
				{
					b.AppendLine(ellipsis);
					break;
				}
				continue;
			default:
				break;
			}
			break;
		}
		fs.Close();
		r.Close();
		string result = b.ToString();
		// A file with no leading comments gets the localized message padded by three spaces.
		if (string.IsNullOrEmpty(result)) 
		{
			b.Append("   ");
			b.Append(Localization.Instance.Get("msg_NoComment"));
			b.AppendLine("   ");
			result = b.ToString();
		}
		return result;
	}

	/// <summary>
	/// Gets the language pack.
	/// </summary>
	/// <returns>The language pack.</returns>
	/// <param name="languageCode">Language code.</param>
	public ExampleLanguagePack GetLanguagePack(string languageCode)
	{
		// Matching is an exact, case-sensitive Equals; with no match the first pack is used, so an
		// empty list throws.
		for (int i = 0, cnt = languagePack.Count; i < cnt; i++)
		{
			ExampleLanguagePack pair = languagePack[i];
			if (pair.languageCode.Equals(languageCode))
				return pair;
		}

		//return first of contained items
		return languagePack[0];
	}
}
