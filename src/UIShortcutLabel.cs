/*
 * Shows or hides every UIShortcutLabel in the scene by swapping its label's scale between the size
 * captured on first access and a near-zero vector.
 */
using UnityEngine;
using System.Collections.Generic;
using RPlus;

public class UIShortcutLabel : MonoBehaviour
{
    private Vector3 _cachedSize;

    private UILabel _cachedLabel;
    public UILabel CachedLabel
    {
        get 
        {
            // The first read captures the label's current scale, so if the label is already shrunk
            // at that moment, the shrunk scale becomes the size restored later.
            if (_cachedLabel == null)
            {
                _cachedLabel = GetComponent<UILabel>();
                _cachedSize = CachedLabel.CachedTransform.localScale;
            }
            return _cachedLabel;
        }
    }

    public static void SetActive(bool active)
    {
        List<UIShortcutLabel> labels = Helper.FindObjectsInScene<UIShortcutLabel>();

        if (active)
        {
            for (int i = 0, size = labels.Count; i < size; ++i)
            {
                labels[i].CachedLabel.CachedTransform.localScale = labels[i]._cachedSize;
            }
        }
        else
        {
            for (int i = 0, size = labels.Count; i < size; ++i)
            {
                labels[i].CachedLabel.CachedTransform.localScale = 
                    UIControlBase.hideSizeVector;
            }
        }
    }
}
