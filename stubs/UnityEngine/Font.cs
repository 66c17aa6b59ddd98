// Part of the Unity engine stand-in (Unity cannot run here): Font, a dynamic font (no glyph textures here).
namespace UnityEngine
{
	public class Font : Object
	{
		public delegate void FontTextureRebuildCallback();

		public FontTextureRebuildCallback textureRebuildCallback { get; set; }

		/// <summary>
		/// This body is empty; Unity adds the requested characters to the font's texture here.
		/// </summary>
		public void RequestCharactersInTexture(string characters, int size = 0) {}
	}
}
