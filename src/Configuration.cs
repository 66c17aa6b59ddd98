using System.IO;
using System.Collections.Generic;
using UnityEngine;

//The user's settings: one "key=value" a line in a file in the data folder
public class Configuration
{
	private static Dictionary<string, string> _values;

	private static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "config.txt"); }
	}

	private static Dictionary<string, string> Values
	{
		get
		{
			if (_values == null)
			{
				_values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
				{
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int split = line.IndexOf('=');
						if (split > 0) _values[line.Substring(0, split)] = line.Substring(split + 1);
					}
				}
			}
			return _values;
		}
	}

	public static string GetValue(string key)
	{
		string value;
		return Values.TryGetValue(key, out value) ? value : string.Empty;
	}

	public static void SetValue(string key, string value)
	{
		Values[key] = value;
		List<string> lines = new List<string>();
		foreach (KeyValuePair<string, string> pair in Values)
		{
			lines.Add(pair.Key + "=" + pair.Value.Replace("\n", " "));
		}
		File.WriteAllLines(FilePath, lines);
	}

	//a setting never saved yet is on, as the program starts
	public static bool GetBool(string key)
	{
		bool value;
		return !bool.TryParse(GetValue(key), out value) || value;
	}
}
