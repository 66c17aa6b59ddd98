// Part of the Unity engine stand-in (Unity cannot run here): Resources, loading of files under <dataPath>/**/Resources/ (text and data files as TextAsset).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		private static Object Load(string path, Type type)
		{
			foreach (string root in Roots())
			{
				string dir = Path.GetDirectoryName(Path.Combine(root, path));
				if (!Directory.Exists(dir)) continue;
				foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
				{
					Object asset = Asset(file, type);
					if (asset != null) return asset;
				}
			}
			return null;
		}

		// Every asset of the type in the folder at path and below it.
		public static Object[] LoadAll(string path, Type type)
		{
			var found = new List<Object>();
			foreach (string root in Roots())
			{
				string dir = Path.Combine(root, path);
				if (!Directory.Exists(dir)) continue;
				string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
				Array.Sort(files, StringComparer.Ordinal);
				foreach (string file in files)
				{
					Object asset = Asset(file, type);
					if (asset != null) found.Add(asset);
				}
			}
			return found.ToArray();
		}

		// The components of every live object, inactive ones too.
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return Array.ConvertAll(Object.FindObjectsOfType(typeof(T), true), o => (T)o);
		}

		private static IEnumerable<string> Roots()
		{
			if (!Directory.Exists(Application.dataPath)) return new string[0];
			return Directory.GetDirectories(Application.dataPath, "Resources", SearchOption.AllDirectories);
		}

		// Only text and data files are assets here (no images or sounds are shipped).
		private static Object Asset(string file, Type type)
		{
			if (file.EndsWith(".meta") || !type.IsAssignableFrom(typeof(TextAsset))) return null;
			return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
		}
	}
}
