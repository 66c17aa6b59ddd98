/*
 * Shows a text bubble sized to its label above a TaskObject and moves it with that object every
 * frame. The bubble destroys itself once the object stops being visible or the time given to
 * Speech runs out. A static counter gives each newly started bubble a larger Depth.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UISpeechBubble : UIControlBase
{
    /// <summary>
    /// Shared by all bubbles and raised by 2 each time one starts.
    /// </summary>
    private static int depth = 100;

    public UILabel label;
    public UISprite tap;

    public TaskObject taskObject;

    private float time;

    /// <summary>
    /// Stores the negated value. For example, Depth = 102 gives z -102 and background -102, with
    /// tap at -103 and label at -101.
    /// </summary>
    public int Depth
    {
        get
        {
            return -background.depth;
        }
        set
        {
            int val = -value;
            CachedTransform.localPosition = new Vector3(CachedTransform.localPosition.x,
                                                        CachedTransform.localPosition.y,
                                                        val);
            background.depth = val;
            tap.depth = val - 1;
            label.depth = val + 1;
        }
    }

    protected override void OnAwake()
    {
    }

    protected override void OnStart()
    {
        depth += 2;
        // time begins at 0, so the countdown ends after one frame unless Speech sets it first.
        Depth = depth;

        StartCoroutine(_AutoDestroy());
    }

    protected override void OnUpdate()
    {
        if (taskObject == null)
            return;

        if(taskObject.Visible)
        {
            float height = 100.0f;

            // At angle 0, dy is scaleY and dx is 0. At angle 90 they swap, so the bubble rises by
            // half the larger projected size plus 100.
            float angle = taskObject.Angle;
            float scaleY = taskObject.CachedTransform.localScale.y;
            // Takes the absolute x scale because mirrored objects have a negative x.
            float scaleX = taskObject.CachedTransform.localScale.x < 0 ? -taskObject.CachedTransform.localScale.x : taskObject.CachedTransform.localScale.x;

            float dy = Mathf.Cos(angle / 180.0f * Mathf.PI) * (scaleY);
            if (dy < 0) dy = -dy;

            float dx = Mathf.Cos((90 - angle) / 180.0f * Mathf.PI) * (scaleX);
            if (dx < 0) dx = -dx;

            CachedTransform.localPosition = new Vector3(taskObject.CachedTransform.localPosition.x,
                taskObject.CachedTransform.localPosition.y + Mathf.Max(dy, dx) * .5f + height,
                CachedTransform.localPosition.z);
        }
        else
        {
            GameObject.Destroy(CachedGameObject);
        }
    }

    protected override void OnLateUpdate()
    {
        
    }

    protected IEnumerator _AutoDestroy()
    {
        for (;;)
        {
            // Waits one frame before each decrement.
            yield return null;

            time -= Time.deltaTime;

            if (time <= 0)
                break;
        }

        // DestroyImmediate is used when not playing because Destroy cannot be used in edit mode.
        if (Application.isPlaying)
        {
            Destroy(CachedGameObject);
        }
        else
        {
            DestroyImmediate(CachedGameObject);
        }
    }

    public void Speech(string text, float time)
    {
        label.text = text;
        this.time = time;

        float labelScaleX = label.CachedTransform.localScale.x;
        Vector2 labelSize = label.relativeSize;
        // For example, a relativeSize of (4,1) at scale 20 gives (80,20). The background then
        // becomes (100,40), and the tap sits at y -20, the bottom edge.
        labelSize *= labelScaleX;

        background.CachedTransform.localScale = new Vector3(labelSize.x + labelScaleX,
                                                            labelSize.y + labelScaleX,
                                                            1);
        tap.CachedTransform.localPosition = new Vector3(0,
                                                        background.CachedTransform.localScale.y * -.5f,
                                                        1);
    }
}
