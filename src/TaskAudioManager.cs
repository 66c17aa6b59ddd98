/*
 * Plays a task melody, chosen by index from a serialized clip list, through the shared UI audio
 * instance at full volume.
 */
using System.Collections.Generic;
using UnityEngine;

public class TaskAudioManager : UIAudioManager
{
	public List<AudioClip> taskMelodyList = new List<AudioClip>();

	public static void PlayTaskMelody(int melodyIndex)
	{
		TaskAudioManager taskAudioManager = _Instance as TaskAudioManager;
		_PlaySound(taskAudioManager, new SoundOption
		{
			clip = taskAudioManager.taskMelodyList[melodyIndex],
			volume = 1.0f
		});
	}
}
