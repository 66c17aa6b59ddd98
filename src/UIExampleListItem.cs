/*
 * A list item whose tooltip is a title, subtitle and text preview shown through UIPreview; passing
 * null hides it.
 */
using UnityEngine;

public class UIExampleListItem : UIListItem3
{
    public PreviewItem preview;

    /// <summary>
    /// The text argument only chooses between show and hide; the stored preview and the live mouse
    /// position are used instead of its content and mousePos.
    /// </summary>
    protected override void TooltipProcess(string text, Vector2 mousePos)
    {
        if (text != null)
        {
            UIPreview.ShowText(CachedGameObject, preview, Input.mousePosition);
        }
        else
        {
            UIPreview.ShowText(CachedGameObject, null, Input.mousePosition);
        }
    }

    protected override void OnTooltip(bool show)
    {
        // Hover tooltips appear only on computer platforms.
        if (PlatformPluginsManager.IsComputer)
            UIPreview.ShowText(CachedGameObject, show ? preview : null, Input.mousePosition);
    }

    public void SetPreview(string title, string subTitle, string previewText)
    {
        // Created on first use, so later calls overwrite the fields in place.
        if (preview == null) preview = new PreviewItem();

        preview.title = title;
        preview.subTitle = subTitle;
        preview.previewText = previewText;
    }
}
