using UnityEngine;

//Plays the sounds of the user interface through the AudioSource beside it; the scene has one.
public class UIAudioManager : MonoBehaviour
{
	public enum SoundType
	{
		Notice,
		Warning,
	}

	public class SoundOption
	{
		public AudioClip clip;
		public float volume = 1f;
	}

	protected static UIAudioManager _Instance;

	//a clip for each SoundType, in its order
	public AudioClip[] sounds;

	private void Awake()
	{
		_Instance = this;
	}

	public static void PlaySound(SoundType type)
	{
		if (_Instance != null)
			_PlaySound(_Instance, new SoundOption { clip = _Instance.sounds[(int)type] });
	}

	protected static void _PlaySound(UIAudioManager manager, SoundOption option)
	{
		manager.GetComponent<AudioSource>().PlayOneShot(option.clip, option.volume);
	}
}
