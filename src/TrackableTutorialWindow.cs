/*
 * Pins a tutorial window to a target transform and ends its animation once the target is missing
 * or inactive.
 */
using UnityEngine;

public class TrackableTutorialWindow : TutorialWindow
{
	public Transform target;

	public Vector3 offset = new Vector3(15f, -10f, 0f);

	protected override bool Process()
	{
		if (target && target.gameObject.activeInHierarchy)
		{
			if (target.gameObject.activeInHierarchy)
			{
				// Keeps the window's own z, then shifts it by offset in local space.
				CachedTransform.position = new Vector3(target.position.x, target.position.y, CachedTransform.position.z);
				CachedTransform.localPosition += offset;
			}
		}
		else
		{
			return true;
		}
		return false;
	}

	public override void Close()
	{
		base.Close();
		target = null;
	}
}
