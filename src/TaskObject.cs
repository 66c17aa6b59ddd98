/*
 * A sprite-like actor whose integer shape properties map onto its cached texture, collider and
 * transform, looking images and colors up in TaskRunner's arrays. Scale is a percentage combined
 * with the texture size and the flip sign, so Image and Flip changes reapply it. Each frame
 * UpdateEvent clamps the position into the scene bounds and raises Edged, which stays set until
 * ResetEvent clears it.
 */
using UnityEngine;

public class TaskObject : TaskObjectBase
{
    #region SHAPE
    #region VISIBLE
    public override bool Visible
    {
        get
        {
            // Reports visible only when both the texture and the collider are enabled.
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
                // An index outside the images array falls back to 0, so the lookup below stays in
                // range.
                image = (value < 0 || value >= TaskRunner.Instance.images.Length) ? 0 : value;
                CachedTexture.mainTexture = TaskRunner.Instance.images[image];
                // Reapplying Scale resizes the transform to the new texture's width and height.
                Scale = Scale; // refresh scale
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
            // Unlike Image, the color is reapplied even when unchanged; out-of-range indices fall
            // back to 0.
            color = (value < 0 || value >= TaskRunner.Instance.colors.Length) ? 0 : value;
            CachedTexture.color = TaskRunner.Instance.colors[color];
        }
    }
    #endregion

    #region FLIP
    protected bool flip;

    public bool Flip
    {
        get
        {
            return flip;
        }
        set
        {
            if (flip != value)
            {
                flip = value;
                Scale = Scale; // refresh scale
            }
        }
    }
    #endregion

    #region MOVE
    public int Move
    {
        set
        {
            // Steps value units along Angle: Angle 90 and value 5 add about 0 to X and 5 to Y,
            // while Flip moves the same distance backwards.
            var radian = Angle / 180f * Mathf.PI;

            if (Flip == false)
            {
                PositionX += FloatToInt(Mathf.Cos(radian) * value);
                PositionY += FloatToInt(Mathf.Sin(radian) * value);
            }
            else
            {
                PositionX -= FloatToInt(Mathf.Cos(radian) * value);
                PositionY -= FloatToInt(Mathf.Sin(radian) * value);
            }
        }
    }
    #endregion

    #region POSITION
    public int PositionX
    {
        get
        {
            return FloatToInt(CachedTransform.localPosition.x);
        }
        set
        {
            CachedTransform.localPosition = new Vector3(value, CachedTransform.localPosition.y, CachedTransform.localPosition.z);
        }
    }

    public int PositionY
    {
        get
        {
            return FloatToInt(CachedTransform.localPosition.y);
        }
        set
        {
            CachedTransform.localPosition = new Vector3(CachedTransform.localPosition.x, value, CachedTransform.localPosition.z);
        }
    }

    public int Depth
    {
        get
        {
            return -CachedTexture.depth;
        }
        set
        {
            // Depth is stored negated: Depth 3 puts the transform at z -3 and the texture depth at
            // -3, and the getter negates it back to 3.
            var sortingOrder = -value;

            CachedTransform.localPosition = new Vector3(CachedTransform.localPosition.x, CachedTransform.localPosition.y, sortingOrder);
            CachedTexture.depth = sortingOrder;
        }
    }
    #endregion

    #region ANGLE
    public int Angle
    {
        get
        {
            return FloatToInt(CachedTransform.localRotation.eulerAngles.z);
        }
        set
        {
            CachedTransform.localRotation = Quaternion.Euler(0, 0, value);
        }
    }
    #endregion

    #region SCALE
    /// <summary>
    /// Percent of the texture size; ResetShape replaces this starting value with 100.
    /// </summary>
    protected int scale = 1;

    public int Scale
    {
        get
        {
            return scale;
        }
        set
        {
            scale = value;
            // A 64x32 texture at Scale 50 gives local scale (32, 16, 1), with x negated to -32
            // when flipped.
            CachedTransform.localScale = new Vector3((Flip ? -1 : 1) * CachedTexture.mainTexture.width * (scale * 0.01f),
                                                     CachedTexture.mainTexture.height * (scale * 0.01f),
                                                     1);
        }
    }
    #endregion

    #region TEXT
    protected string text = string.Empty;

    public string Text
    {
        get
        {
            return text;
        }
        set
        {
            text = value;

            // Null or empty text only stores the value and leaves any existing bubble as it is.
            if (string.IsNullOrEmpty(text) == false)
            {
                // The bubble is created once per object and reused for later texts.
                if (bubble == null)
                {
                    bubble = TaskRunner.GetBubbleInstance(this, text);
                }

                bubble.Speech(text, 200f);
            }
        }
    }

    protected UISpeechBubble bubble;
    #endregion
    #endregion

    #region EVENT
    public bool Edged { get; protected set; }
    #endregion

    public override void ResetShape()
    {
        base.ResetShape();

        Flip = false;
        Scale = 100;
        Angle = 0;
        PositionX = 0;
        PositionY = 0;
        Depth = 0;
    }

    public override void ResetEvent()
    {
        base.ResetEvent();

        Edged = false;
    }

    /// <summary>
    /// X and Y are clamped independently; leaving the scene on either axis pulls the object back
    /// onto that edge and sets Edged.
    /// </summary>
    public override void UpdateEvent()
    {
        var scene_right = TaskRunner.Instance.taskScene.Right;
        var scene_left = TaskRunner.Instance.taskScene.Left;
        var scene_top = TaskRunner.Instance.taskScene.Top;
        var scene_bottom = TaskRunner.Instance.taskScene.Bottom;

        if (PositionX > scene_right)
        {
            PositionX = scene_right;
            Edged = true;
        }
        else if (PositionX < scene_left)
        {
            PositionX = scene_left;
            Edged = true;
        }

        if (PositionY > scene_top)
        {
            PositionY = scene_top;
            Edged = true;
        }
        else if (PositionY < scene_bottom)
        {
            PositionY = scene_bottom;
            Edged = true;
        }
    }
}
