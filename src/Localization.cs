using System;
using System.Collections.Generic;
using UnityEngine;

//The texts of the user interface. The table Resources/Localization/Texts is tab-separated: a header row
//"key" followed by ISO 639-1 codes, English first, then one row per key with its text in each language
//("\n" stands for a new line; an empty cell takes the English text).
public class Localization : SingletonBase<Localization>
{
	private static readonly string[] _systemLanguages = { "English", "Korean", "Japanese", "Chinese", "German", "French", "Spanish", "Italian", "Portuguese", "Russian", "Dutch" };
	private static readonly string[] _codes = { "en", "ko", "ja", "zh", "de", "fr", "es", "it", "pt", "ru", "nl" };

	public Action<string> onChangeLanguage;

	private string _currentLanguageCode = "en";
	public string currentLanguageCode
	{
		get { return _currentLanguageCode; }
		private set { _currentLanguageCode = value; }
	}

	private string[] _columns = new string[0];
	private List<string[]> _rows = new List<string[]>();
	private Dictionary<string, string> _texts = new Dictionary<string, string>();

	//The texts of the current language (the characters the fonts must hold).
	public IEnumerable<string> data { get { return _texts.Values; } }

	public void InitializeData()
	{
		_rows.Clear();
		string[] lines = Resources.Load<TextAsset>("Localization/Texts").text.Split('\n');
		_columns = lines[0].TrimEnd('\r').Split('\t');
		for (int i = 1; i < lines.Length; i++)
		{
			string line = lines[i].TrimEnd('\r');
			if (line.Length > 0)
				_rows.Add(line.Replace("\\n", "\n").Split('\t'));
		}
	}

	//Takes a UnityEngine.SystemLanguage name; a language the table lacks falls back to English.
	public void ChangeLanguage(string systemLanguage)
	{
		int lang = Array.IndexOf(_systemLanguages, systemLanguage);
		int column = lang < 0 ? -1 : Array.IndexOf(_columns, _codes[lang]);
		if (column < 1)
			column = 1;
		currentLanguageCode = _columns[column];

		_texts.Clear();
		foreach (string[] row in _rows)
			_texts[row[0]] = column < row.Length && row[column].Length > 0 ? row[column] : row[1];

		if (onChangeLanguage != null)
			onChangeLanguage(currentLanguageCode);
	}

	public string Get(string key)
	{
		string text;
		return key != null && _texts.TryGetValue(key, out text) ? text : key;
	}

	public static string Localize(string key)
	{
		return Instance.Get(key);
	}

	public static string ConvertIso639_1ToSystemLanguage(string code)
	{
		int i = Array.IndexOf(_codes, code);
		return i < 0 ? "English" : _systemLanguages[i];
	}
}
