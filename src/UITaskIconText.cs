/*
 * Displays one icon and one text label as a task cell. SetValue shows or hides each part from the
 * TaskElement, sizes both backgrounds and the collider to fit, and places the cell so that its
 * left edge sits at the given x. Picking the parent line switches the text to the highlight colour
 * and hides the second background. Depicking restores the colour saved in SetValue.
 */
using UnityEngine;

public class UITaskIconText : UITaskElement
{
    [SerializeField]
    private UILabel _text;
    [SerializeField]
    private UISprite _icon;

    [SerializeField]
    private UISprite _background2;

    Color _idleTextColor;

    public override void SetBackgroundActive(bool active)
	{
        base.SetBackgroundActive(active);
		SetBackground2Active(active);
    }

    public void SetBackground2Active(bool active)
	{
		_background2.CachedGameObject.SetActive(active);
		_background2.enabled = active;
	}

    /// <summary>
    /// Toggles the GameObject only when its state actually changes, and always sets the component's
    /// enabled flag.
    /// </summary>
    public override void SetTextActive(bool active)
    { 
        if (_text.CachedGameObject.activeSelf != active)
        {
            _text.CachedGameObject.SetActive(active);
        }
        _text.enabled = active;
    }

    public override void SetIconActive(bool active)
    { 
        if (_icon.CachedGameObject.activeSelf != active)
        {
            _icon.CachedGameObject.SetActive(active);
        }
        _icon.enabled = active;
    }

    public override void SetValue(float xPos, TaskElement element)
    {
        bool textActive = !string.IsNullOrEmpty(element.text);
        bool iconActive = element.icon != null;
        SetTextActive(textActive);
        SetIconActive(iconActive);
        SetBackgroundActive(element.clickable);

        _icon.SetSprite(element.icon);
		_icon.color = element.iconColor;
        GUIMainBase.RescaleSquare(_icon, element.iconSize);

        _text.text = element.text;
        _text.color = element.textColor;
        // Kept so that OnDepickParentLine can restore the colour after a highlight.
        _idleTextColor = element.textColor;

        // Text width in local units is the label's relative width times its vertical scale, plus
        // fontMargin.
        float textSize = _text.relativeSize.x * _text.CachedTransform.localScale.y + fontMargin;

        // For example, textSize 100, iconSize 30 and clickMargin 20 give 150 when clickable and
        // 140 when not.
        Vector3 backgroundSize = new Vector3(
            textSize + element.iconSize + (element.clickable == true ? clickMargin : clickMargin/2),
            height, 1f);

        // Centres the icon half a height in from the left edge: width 150 and height 40 give x =
        // -55.
        _icon.CachedTransform.localPosition = new Vector3(-(backgroundSize.x - height) * 0.5f, 0f, -3f);
        _text.CachedTransform.localPosition = new Vector3(10f, 0f, -5f);
        background.CachedTransform.localScale = backgroundSize;
		_background2.CachedTransform.localScale = backgroundSize;

        BoxCollider boxCollider = collider as BoxCollider;
        if (boxCollider != null)
        {
            boxCollider.size = backgroundSize;
            boxCollider.enabled = element.clickable;
        }
        
        // The cell is centred on its origin, so adding half its width puts its left edge at xPos.
        CachedTransform.localPosition = new Vector3(xPos + background.CachedTransform.localScale.x * 0.5f, 0f, -1f);
	}

    public override void OnPickParentLine()
    {
        base.OnPickParentLine();
        _text.color = hilightTextColor;
		SetBackground2Active(false);
    }

    public override void OnDepickParentLine()
    {
        base.OnDepickParentLine();
        _text.color = _idleTextColor;
		// The second background comes back only if the main background is enabled.
		SetBackground2Active(background.enabled);
    }
}
