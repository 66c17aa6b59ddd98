// Part of the Unity engine stand-in (Unity cannot run here): AudioSource, with no sound device: it records what it played.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		// The stand-in's record of the last clip played.
		public AudioClip lastPlayed { get; private set; }

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			lastPlayed = clip;
		}
	}
}
