// Part of the Unity engine stand-in (Unity cannot run here): TextAsset, a text or data file of the Resources folders.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			this.bytes = bytes;
		}

		public byte[] bytes { get; private set; }

		public string text
		{
			get { return new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); }
		}
	}
}
