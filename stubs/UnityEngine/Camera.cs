// Part of the Unity engine stand-in (Unity cannot run here): Camera, with no renderer (Render draws nothing); maps points by its orthographic size.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private float orthographicSizeField = 1f;

		public float orthographicSize { get { return orthographicSizeField; } set { orthographicSizeField = value; } }

		public RenderTexture targetTexture { get; set; }

		public void Render() {}

		// Viewport (0..1) to world, for an orthographic camera at the camera's position.
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float aspect = (float)Screen.width / Screen.height;
			return transform.position + new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}
	}
}
