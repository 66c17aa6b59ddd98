/*
 * A backdrop object that also serves as the input source: each UpdateEvent derives the scene
 * bounds from its own scale and samples mouse buttons, pointer position and accelerometer tilt
 * into integer properties. ResetEvent clears the per-frame flags and tilt but keeps the last
 * pointer position.
 */
using UnityEngine;

public class TaskScene : TaskObjectBase
{
    #region SCALE
    /// <summary>
    /// Width and Height read the transform scale, so the scene's size in units equals its local
    /// scale.
    /// </summary>
    public int Width
    {
        get
        {
            return FloatToInt(CachedTransform.localScale.x);
        }
    }

    public int Height
    {
        get
        {
            return FloatToInt(CachedTransform.localScale.y);
        }
    }
    #endregion

    #region POSITION
    public int Top { get; protected set; }
    public int Bottom { get; protected set; }
    public int Right { get; protected set; }
    public int Left { get; protected set; }
    #endregion

    #region SHAPE
    #region VISIBLE
    public override bool Visible
    {
        get
        {
            return CachedTexture.enabled && CachedCollider.enabled;
        }
        set
        {
            CachedTexture.enabled = value;
            CachedCollider.enabled = value;
        }
    }
    #endregion

    #region IMAGE
    public override int Image
    {
        get
        {
            return image;
        }
        set
        {
            if (image != value)
            {
                // Uses the same fallback to 0 as objects, but indexes bgImages and does no scale
                // refresh.
                image = (value < 0 || value >= TaskRunner.Instance.bgImages.Length) ? 0 : value;
                CachedTexture.mainTexture = TaskRunner.Instance.bgImages[image];
            }
        }
    }
    #endregion

    #region COLOR
    public override int Color
    {
        get
        {
            return color;
        }
        set
        {
            color = (value < 0 || value >= TaskRunner.Instance.colors.Length) ? 0 : value;
            CachedTexture.color = TaskRunner.Instance.colors[color];
        }
    }
    #endregion
    #endregion

    #region INPUT
    public bool AnyTouched { get; protected set; }
    public bool AnyPressed { get; protected set; }

    public int MouseX { get; protected set; }
    public int MouseY { get; protected set; }

    public int TiltX { get; protected set; }
    public int TiltY { get; protected set; }
    #endregion

    public override void ResetShape()
    {
        base.ResetShape();

        Sound = 0;
    }

    public override void ResetEvent()
    {
        base.ResetEvent();

        AnyTouched = false;
        AnyPressed = false;

        TiltX = 0;
        TiltY = 0;
    }

    public override void UpdateEvent()
    {
        base.UpdateEvent();

        // Bounds are centered on the origin: a Width of 800 gives Right 400 and Left -400.
        Right = FloatToInt(Width * 0.5f);
        Left = FloatToInt(Width * -0.5f);
        Top = FloatToInt(Height * 0.5f);
        Bottom = FloatToInt(Height * -0.5f);

        // AnyTouched is true only in a frame where a mouse button is released; AnyPressed is true
        // while any button is held.
        AnyTouched = Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(2);
        AnyPressed = Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2);

        // Screen coordinates are divided by HeightScale and shifted so that screen (0, 0) becomes
        // (Left, Bottom): with HeightScale 2, touch x 400 and Left -400, MouseX is -200.
        MouseX = FloatToInt(UICamera.lastTouchPosition.x / ScreenResolution.HeightScale + Left);
        MouseY = FloatToInt(UICamera.lastTouchPosition.y / ScreenResolution.HeightScale + Bottom);

        var tilt = Input.acceleration;

        // The sign of z decides which way x and y are scaled by 90, so z < 0 with x 0.5 gives
        // TiltX -45; when z is exactly 0, the values keep what ResetEvent last set, which is 0 in
        // the frame loop.
        if (tilt.z < 0)
        {
            TiltX = FloatToInt(tilt.x * -90f);
            TiltY = FloatToInt(tilt.y * -90f);
        }
        else if (tilt.z > 0)
        {
            TiltX = FloatToInt(tilt.x * 90f);
            TiltY = FloatToInt(tilt.y * 90f);
        }
    }
}
