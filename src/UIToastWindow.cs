using System.Collections;
using UnityEngine;

//A message that shows for a while on the label (a child) of the scene's toast, then goes; without a toast in the scene
//it goes to the console.
public class UIToastWindow : MonoBehaviour
{
	private static UIToastWindow _instance;
	private static bool _centerAlignment = true;

	public UILabel label;

	private IEnumerator _hiding;

	private void Awake()
	{
		_instance = this;
		label.CachedGameObject.SetActive(false);
	}

	//how the next toasts are aligned
	public static void Option(bool centerAlignment)
	{
		_centerAlignment = centerAlignment;
	}

	public static void MakeToast(Color32 color, string tag, string message, float seconds)
	{
		if (_instance == null)
		{
			Debug.Log(tag + ": " + message);
			return;
		}
		_instance._Show(color, message, seconds);
	}

	private void _Show(Color color, string message, float seconds)
	{
		label.pivot = _centerAlignment ? UIWidget.Pivot.Center : UIWidget.Pivot.Left;
		label.color = color;
		label.text = message;
		label.CachedGameObject.SetActive(true);
		if (_hiding != null)
			StopCoroutine(_hiding);
		_hiding = _Hide(seconds);
		StartCoroutine(_hiding);
	}

	private IEnumerator _Hide(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		label.CachedGameObject.SetActive(false);
		_hiding = null;
	}
}
