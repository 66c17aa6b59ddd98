// Part of the Unity engine stand-in (Unity cannot run here): RenderTexture, a camera target (nothing is drawn into it here).
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		public static RenderTexture active { get; set; }
	}
}
