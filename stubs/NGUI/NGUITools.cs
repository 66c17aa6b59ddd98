// Part of the NGUI stand-in (the NGUI library is not available here): NGUITools, helpers for children, cameras and active state.
using UnityEngine;

public static class NGUITools
{
	// A copy of prefab under parent, at the parent's origin and layer.
	public static GameObject AddChild(Transform parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Transform t = go.transform;
		t.parent = parent;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.gameObject.layer;
		return go;
	}

	// The one UI camera draws every layer here.
	public static Camera FindCameraForLayer(int layer)
	{
		return UICamera.currentCamera;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}
}
