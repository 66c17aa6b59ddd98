using UnityEngine;

//A text shown on a label, or edited in an input when it has one.
public class UITextEditor : MonoBehaviour
{
	public UILabel label;
	public UIInput input;
	public bool multiline;

	private int _maxLength;

	//the editor whose input has the keyboard, or null
	public static UITextEditor FocusedTextEditor
	{
		get
		{
			GameObject selected = UICamera.selectedObject;
			for (Transform t = selected == null ? null : selected.transform; t != null; t = t.parent)
			{
				UITextEditor editor = t.GetComponent<UITextEditor>();
				if (editor != null)
					return editor;
			}
			return null;
		}
	}

	//at most the length given to SetText
	public string Text
	{
		get
		{
			string text = input != null ? input.text : label.text;
			return _maxLength > 0 && text.Length > _maxLength ? text.Substring(0, _maxLength) : text;
		}
		set
		{
			if (input != null)
			{
				input.defaultText = value;
				input.text = value;
			}
			else
			{
				label.text = value;
			}
		}
	}

	public void SetText(string text, int maxLength)
	{
		_maxLength = maxLength;
		Text = text;
	}
}
