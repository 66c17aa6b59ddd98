/*
 * Opens only in tutorial mode and hands an auto-closing coroutine to TutorialAnimator; Close stops
 * it through TutorialAnimator.Stop.
 */
using System.Collections;
using UnityEngine;

public class TutorialWindow : Window
{
	public int priority = 1;

	public int repeatCount = 2;

	public float speed = 1f;

	public bool endlessLoop;

	public Animator animator;

	protected float _length;

	public override void Open()
	{
		if (!TaskEditor.IsTutorialMode)
		{
			return;
		}
		base.Open();
		if (Application.isPlaying)
		{
			AnimatorOverrideController animatorOverrideController = new AnimatorOverrideController
			{
				runtimeAnimatorController = animator.runtimeAnimatorController
			};
			_length = animatorOverrideController.clips[0].originalClip.length;
			animator.speed = speed;
			TutorialAnimator.Run(this, _AutoCloser(), priority);
		}
	}

	public override void Close()
	{
		base.Close();
		TutorialAnimator.Stop(this);
	}

	protected IEnumerator _AutoCloser()
	{
		// Run time is the first clip's length times repeatCount divided by speed, less two frames;
		// for example, a 2 s clip with repeatCount 2 and speed 1 gives 4 s. The loop also ends
		// when a dim is active or Process returns true.
		float total = _length * repeatCount / speed;
		total -= Time.deltaTime * 2f;
		yield return null;
		while ((endlessLoop || total > 0f) && !Window.IsActiveDim())
		{
			if (Process())
			{
				break;
			}
			total -= Time.deltaTime;
			yield return null;
		}
		Close();
	}

	protected virtual bool Process()
	{
		return false;
	}

	public void Show()
	{
		if (!IsOpened)
		{
			Open();
		}
	}

	public void Hide()
	{
		if (IsOpened)
		{
			Close();
		}
	}
}
