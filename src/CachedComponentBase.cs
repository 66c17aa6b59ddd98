/*
 * Looks up transform and gameObject on first use, then returns the stored reference;
 * CachedGameObject fills its field through OnCachedGameObject, which can also be called alone to
 * fill it early.
 */
using UnityEngine;

//A component that keeps its Transform and GameObject at hand
public class CachedComponentBase : MonoBehaviour
{
	private Transform _cachedTransform;
	private GameObject _cachedGameObject;

	public Transform CachedTransform
	{
		get
		{
			if (_cachedTransform == null) _cachedTransform = transform;
			return _cachedTransform;
		}
	}

	public GameObject CachedGameObject
	{
		get
		{
			OnCachedGameObject();
			return _cachedGameObject;
		}
	}

	public void OnCachedGameObject()
	{
		if (_cachedGameObject == null) _cachedGameObject = gameObject;
	}

	protected virtual void OnEnable() {}

	protected virtual void OnDisable() {}
}
