// Part of the Unity engine stand-in (Unity cannot run here): Texture, the base of images (size and filter only).
namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; set; }

		public int height { get; set; }

		public FilterMode filterMode { get; set; }
	}
}
