/*
 * Relays input events from this button to rootButton using SendMessage, after the inherited
 * handling has run. Each event is relayed only when ignoreCallback is false and eventMask has the
 * matching flag set; by default every flag is set. DontRequireReceiver means rootButton need not
 * define a handler for the message.
 */
using UnityEngine;

public class UILocalButton : UICommonButton
{
    public bool ignoreCallback;
    public UIButtonBase rootButton;
    /// <summary>
    /// Defaults to All, so every event is relayed until some flags are cleared.
    /// </summary>
    public EventMask eventMask = EventMask.All;

    protected override void OnHover(bool hovered)
    {
        base.OnHover(hovered);

        // The base handling above still runs when ignoreCallback is set, so only the relaying is
        // switched off.
        if (ignoreCallback)
            return;

        // The test passes only if every bit of the Hover flag is set in the mask.
        if ((eventMask & EventMask.Hover) == EventMask.Hover)
        {
            rootButton.SendMessage("OnHover", hovered, SendMessageOptions.DontRequireReceiver);
        }
    }

    protected override void OnPress(bool pressed)
    {
        base.OnPress(pressed);

        if (ignoreCallback)
            return;

        if ((eventMask & EventMask.Press) == EventMask.Press)
        {
            rootButton.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
        }
    }

    protected override void OnClick()
    {
        base.OnClick();

        if (ignoreCallback)
            return;

        if ((eventMask & EventMask.Press) == EventMask.Press)
        {
            rootButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
    }

    protected override void OnDrag(Vector2 dragMount)
    {
        base.OnDrag(dragMount);

        if (ignoreCallback)
            return;

        if ((eventMask & EventMask.Drag) == EventMask.Drag)
        {
            rootButton.SendMessage("OnDrag", dragMount, SendMessageOptions.DontRequireReceiver);
        }
    }

    protected override void OnScroll(float mount)
    {
        base.OnScroll(mount);

        if (ignoreCallback)
            return;

        if ((eventMask & EventMask.Scroll) == EventMask.Scroll)
        {
            rootButton.SendMessage("OnScroll", mount, SendMessageOptions.DontRequireReceiver);
        }
    }
}
