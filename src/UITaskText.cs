/*
 * Lays out one text element of a task line, sizing its background and collider to the label and
 * swapping its color when the parent line is picked.
 */
using UnityEngine;

public class UITaskText : UITaskElement
{
	[SerializeField]
	private UILabel _text;

	/// <summary>
	/// Keeps the element's own color so OnDepickParentLine can restore it after the highlight.
	/// </summary>
	private Color _idleColor;

	public override void SetIconActive(bool active)
	{
	}

	public override void SetTextActive(bool active)
	{
		if (_text.CachedGameObject.activeSelf != active)
		{
			_text.CachedGameObject.SetActive(active);
		}
		_text.enabled = active;
	}

	public override void SetValue(float xPos, TaskElement element)
	{
		bool isText = !string.IsNullOrEmpty(element.text);
		SetTextActive(isText);
		SetBackgroundActive(element.clickable);

		_text.text = element.text;
		_text.color = element.textColor;
		_idleColor = element.textColor;
		
		// Width is the rendered label width times its scale, plus fontMargin and clickMargin,
		// halved for non-clickable text; the element is then centred so its left edge sits at
		// xPos.
		float newLength = _text.relativeSize.x * _text.CachedTransform.localScale.y + fontMargin + (element.clickable ? clickMargin : clickMargin / 2);
		Vector3 colliderSize = new Vector3(newLength, height, 1f);
		_text.CachedTransform.localPosition = new Vector3(0, 0, -5);
		background.CachedTransform.localScale = colliderSize;
		
		BoxCollider collider = this.collider as BoxCollider;
		if (collider != null)
		{
			collider.size = colliderSize;
			collider.enabled = element.clickable;
		}
		
		CachedTransform.localPosition = new Vector3(xPos + background.CachedTransform.localScale.x * 0.5f, 0, -1);
	}

	public override void OnPickParentLine()
	{
		base.OnPickParentLine();
		_text.color = hilightTextColor;
	}

	public override void OnDepickParentLine()
	{
		base.OnDepickParentLine();
		_text.color = _idleColor;
	}
}
