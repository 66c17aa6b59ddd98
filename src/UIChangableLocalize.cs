using UnityEngine;

//Localizes the label beside it when it is shown and when asked. The label's text is the key, unless it is
//the text this component put there; so setting the label's text gives it a new key.
public class UIChangableLocalize : MonoBehaviour
{
	private string _key;
	private string _shown;

	private void OnEnable()
	{
		Localize();
	}

	//a text set anew after it was shown is a new key
	private void Update()
	{
		if (GetComponent<UILabel>().text != _shown)
			Localize();
	}

	public void Localize()
	{
		UILabel label = GetComponent<UILabel>();
		if (label.text != _shown)
			_key = label.text;
		_shown = label.text = Localization.Localize(_key);
	}

	//forgets the key: the next Localize takes the label's text as it is then
	public void ResetKey()
	{
		_key = null;
		_shown = null;
	}

	//the message the item poolers send to the labels of an item going back to the pool
	private void ResetChangableKey()
	{
		ResetKey();
	}
}
