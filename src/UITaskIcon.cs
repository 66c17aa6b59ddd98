/*
 * Icon-only task element. SetValue applies the element's sprite, color and size, makes the
 * background and collider a height-by-height square, and centres the element at xPos. The text
 * calls do nothing. Picking the parent line whitens the icon, and unpicking restores the color
 * saved in SetValue.
 */
using UnityEngine;

public class UITaskIcon : UITaskElement
{
    [SerializeField]
    private UISprite _icon;

    Color _idleColor;

    public override void SetIconActive(bool active)
    {
        // SetActive is called only when the state differs, while enabled is assigned every time.
        if (_icon.CachedGameObject.activeSelf != active)
        {
            _icon.CachedGameObject.SetActive(active);
        }
        _icon.enabled = active;
    }

    public override void SetTextActive(bool active)
    { }

    public override void SetValue(float xPos, TaskElement element)
    {
        // A null icon name hides the icon. clickable drives both the background and the collider.
        bool iconActive = element.icon != null;
        SetIconActive(iconActive);
        SetBackgroundActive(element.clickable);

        _icon.SetSprite(element.icon);
        _icon.color = element.iconColor;
        _idleColor = element.iconColor;
        GUIMainBase.RescaleSquare(_icon, element.iconSize);

        // The background and collider are always 28 by 28, whatever iconSize is.
        Vector3 backgroundSize = new Vector3(height, height, 1f);

        _icon.CachedTransform.localPosition = new Vector3(0f, 0f, -3f);
        background.CachedTransform.localScale = backgroundSize;

        BoxCollider boxCollider = collider as BoxCollider;
        if(boxCollider != null)
        {
            boxCollider.size = backgroundSize;
            boxCollider.enabled = element.clickable;
        }

        // With the 28-wide background, xPos 0 puts the centre at x 14.
        CachedTransform.localPosition = new Vector3(xPos + background.CachedTransform.localScale.x * 0.5f, 0f, -1f);
    }

    public override void OnPickParentLine()
    {
        base.OnPickParentLine();
        _icon.color = hilightTextColor;
    }

    public override void OnDepickParentLine()
    {
        base.OnDepickParentLine();
        _icon.color = _idleColor;
    }
}
