/*
 * Maps eight on-screen direction buttons to RC100 direction flags, on top of the number buttons
 * wired by RemoconSubWindow. Each press assigns its own direction, and each release assigns None.
 */
using UnityEngine;

public class RemoconButtonsWindow : RemoconSubWindow
{
    public UICommonButton upButton;
    public UICommonButton upLeftButton;
    public UICommonButton upRightButton;
    public UICommonButton downButton;
    public UICommonButton downLeftButton;
    public UICommonButton downRightButton;
    public UICommonButton leftButton;
    public UICommonButton rightButton;
    
    public override void OnLoadData()
    {
        base.OnLoadData();
    }

    public override void OnRegisterEvent()
    {
        // The base call wires the number buttons, so both sets of handlers act on the same RC100
        // state.
        base.OnRegisterEvent();

        // Directions are assigned rather than combined, so pressing a second button replaces the
        // first direction instead of adding to it.
        upButton.onPressDown += () =>
        {
            RC100.DirectionAssign(RC100.ButtonFlag.Up);
        };
        upLeftButton.onPressDown += () =>
        {
            RC100.DirectionAssign(RC100.ButtonFlag.UpLeft);
        };
        upRightButton.onPressDown += () =>
        {
            RC100.DirectionAssign(RC100.ButtonFlag.UpRight);
        };
        downButton.onPressDown += () =>
        {
            RC100.DirectionAssign(RC100.ButtonFlag.Down);
        };
        downLeftButton.onPressDown += () =>
        {
            RC100.DirectionAssign(RC100.ButtonFlag.DownLeft);
        };
        downRightButton.onPressDown += () =>
        {
            RC100.DirectionAssign(RC100.ButtonFlag.DownRight);
        };
        leftButton.onPressDown += () =>
        {
            RC100.DirectionAssign(RC100.ButtonFlag.Left);
        };
        rightButton.onPressDown += () =>
        {
            RC100.DirectionAssign(RC100.ButtonFlag.Right);
        };

        // Every release assigns None whichever button is still held, so letting go of one button
        // while another is pressed clears the direction until the next press.
        upButton.onPressUp += () =>
        {
            RC100.DirectionAssign(RC100.ButtonFlag.None);
        };
        upLeftButton.onPressUp += () =>
        {
            RC100.DirectionAssign(RC100.ButtonFlag.None);
        };
        upRightButton.onPressUp += () =>
        {
            RC100.DirectionAssign(RC100.ButtonFlag.None);
        };
        downButton.onPressUp += () =>
        {
            RC100.DirectionAssign(RC100.ButtonFlag.None);
        };
        downLeftButton.onPressUp += () =>
        {
            RC100.DirectionAssign(RC100.ButtonFlag.None);
        };
        downRightButton.onPressUp += () =>
        {
            RC100.DirectionAssign(RC100.ButtonFlag.None);
        };
        leftButton.onPressUp += () =>
        {
            RC100.DirectionAssign(RC100.ButtonFlag.None);
        };
        rightButton.onPressUp += () =>
        {
            RC100.DirectionAssign(RC100.ButtonFlag.None);
        };
    }
}
