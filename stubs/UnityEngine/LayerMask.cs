// Part of the Unity engine stand-in (Unity cannot run here): LayerMask, the named layers.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers, then the layer the project's settings defined (its TagManager is not here).
		private static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "2D GUI" };

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(layers, layerName);
		}
	}
}
