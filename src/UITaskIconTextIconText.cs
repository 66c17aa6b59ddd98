/*
 * Displays two icon-and-text pairs side by side as one task cell. The first pair is laid out from
 * the left edge and the second from the right edge. SetValue expects a TaskDualElement; any other
 * type becomes null through the as-cast and fails on first access. Each text's colour is saved so
 * it can be restored after the parent line's highlight ends.
 */
using UnityEngine;

public class UITaskIconTextIconText : UITaskElement
{
    [SerializeField]
    private UILabel _text;
    [SerializeField]
    private UISprite _icon;
    [SerializeField]
    private UILabel _text2;
    [SerializeField]
    private UISprite _icon2;

    [SerializeField]
    private UISprite _background2;
    
    Color _idleColor;
    Color _idleColor2;

    public void SetBackground2Active(bool active)
	{
		_background2.CachedGameObject.SetActive(active);
		_background2.enabled = active;
	}

    public void SetIconActive2(bool active)
    {
        if (_icon2.CachedGameObject.activeSelf != active)
        {
            _icon2.CachedGameObject.SetActive(active);
        }
        _icon2.enabled = active;
    }

    public void SetTextActive2(bool active)
    {
        if (_text2.CachedGameObject.activeSelf != active)
        {
            _text2.CachedGameObject.SetActive(active);
        }
        _text2.enabled = active;
    }

    public override void SetBackgroundActive(bool active)
	{
        base.SetBackgroundActive(active);
		SetBackground2Active(active);
    }
    
    public override void SetIconActive(bool active)
    {
        if (_icon.CachedGameObject.activeSelf != active)
        {
            _icon.CachedGameObject.SetActive(active);
        }
        _icon.enabled = active;
    }

    public override void SetTextActive(bool active)
    { 
        if (_text.CachedGameObject.activeSelf != active)
        {
            _text.CachedGameObject.SetActive(active);
        }
        _text.enabled = active;
    }

    /// <summary>
    /// Visibility of each part is decided before layout: a text shows only when non-empty, and an
    /// icon only when set.
    /// </summary>
    public override void SetValue(float xPos, TaskElement element)
    {
        TaskDualElement dualElement = element as TaskDualElement;
        SetTextActive(!string.IsNullOrEmpty(dualElement.text));
        SetTextActive2(!string.IsNullOrEmpty(dualElement.text2));
        SetIconActive(dualElement.icon != null);
        SetIconActive2(dualElement.icon2 != null);
        SetBackgroundActive(element.clickable);

        _icon.SetSprite(dualElement.icon);
        _icon2.SetSprite(dualElement.icon2);
        _icon.color = dualElement.iconColor;
        _icon2.color = dualElement.iconColor2;
        GUIMainBase.RescaleSquare(_icon, element.iconSize);
        GUIMainBase.RescaleSquare(_icon2, element.iconSize);

        _text.text = dualElement.text;
        _text2.text = dualElement.text2;
        _text.color = dualElement.textColor;
        _text2.color = dualElement.textColor2;
        _idleColor = dualElement.textColor;
        _idleColor2 = dualElement.textColor2;

        // Each width is the label's relative width times its vertical scale, plus fontMargin.
        float textSize = _text.relativeSize.x * _text.CachedTransform.localScale.y + fontMargin;
        float textSize2 = _text2.relativeSize.x * _text2.CachedTransform.localScale.y + fontMargin;

        // The margin is applied twice, once per pair. For example, text widths 100 and 60,
        // iconSize 30 and clickable clickMargin 20 give 100 + 60 + 60 + 40 = 260.
        Vector3 backgroundSize = new Vector3(
            textSize + textSize2 + element.iconSize * 2 + (dualElement.clickable == true ? clickMargin : clickMargin / 2) * 2,
            height, 1f);

        _icon.CachedTransform.localPosition = new Vector3(-(backgroundSize.x - height) * 0.5f, 0f, -3f);
        // The double negative places the text to the right of the first icon. With width 260,
        // height 40 and fontMargin 10, the icon sits at -110 and the text at -110 + (40 + 100 -
        // 10) / 2 = -45.
        _text.CachedTransform.localPosition = new Vector3(_icon.CachedTransform.localPosition.x - (height + textSize - fontMargin) * -0.5f, 0f, -5f);
        // Right-aligns the second text: (260 - 60 - 10) / 2 = 95.
        _text2.CachedTransform.localPosition = new Vector3((backgroundSize.x - textSize2 - fontMargin) * 0.5f, 0f, -5f);
        // Puts the second icon to the left of the second text: 95 - (40 + 60) / 2 = 45.
        _icon2.CachedTransform.localPosition = new Vector3(_text2.CachedTransform.localPosition.x - (height + textSize2) * 0.5f, 0f, -3f);
        background.CachedTransform.localScale = backgroundSize;
		_background2.CachedTransform.localScale = backgroundSize;

        BoxCollider boxCollider = collider as BoxCollider;
        if (boxCollider != null)
        {
            boxCollider.size = backgroundSize;
            boxCollider.enabled = dualElement.clickable;
        }
        
        // Adding half the width puts the cell's left edge at xPos.
        CachedTransform.localPosition = new Vector3(xPos + background.CachedTransform.localScale.x * 0.5f, 0f, -1f);
    }

    public override void OnPickParentLine()
    {
        base.OnPickParentLine();
        _text.color = hilightTextColor;
        _text2.color = hilightTextColor;
		SetBackground2Active(false);
    }

    public override void OnDepickParentLine()
    {
        base.OnDepickParentLine();
        _text.color = _idleColor;
        _text2.color = _idleColor2;
		// Unlike the single-pair cell, depicking here re-shows the second background without
		// checking whether the cell is clickable.
		SetBackground2Active(true);
    }
}
