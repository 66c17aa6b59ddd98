// Part of the Unity engine stand-in (Unity cannot run here): Random, random numbers.
namespace UnityEngine
{
	public static class Random
	{
		private static readonly System.Random random = new System.Random();

		// min inclusive, max exclusive.
		public static int Range(int min, int max)
		{
			return max <= min ? min : random.Next(min, max);
		}
	}
}
