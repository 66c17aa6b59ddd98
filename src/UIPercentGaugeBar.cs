/*
 * Drives a vertical gauge from a percentage, with an overflow segment for values past 100 and a
 * text label showing either the value or a fixed out-of-memory message.
 */
using System;
using UnityEngine;

public class UIPercentGaugeBar : UIControlBase
{
    public UISprite barBackground;
    public UISprite barForeground;
    public UISprite barForegroundOver;

    public UILabel valueLabel;

    [SerializeField]
    private float _cachedValue;

    [SerializeField]
    private int _cachedFloatingPoint;

    [SerializeField]
    private string _measure = string.Empty;

    [SerializeField]
    private float _maxOver = 10;

    public bool IsOutOfMemory
    {
        get;
        private set;
    }

    /// <summary>
    /// Serves as the denominator for both bar heights: 100 plus _maxOver, or 0.001 if that sum is
    /// not positive, which avoids division by zero.
    /// </summary>
    private float _FullSize
    {
        get
        {
            float v = 100.0f + _maxOver;
            return v > 0 ? v : 0.001f;
        }
    }

    /// <summary>
    /// Example with _maxOver 10 and percent 105: the value stays 105, the label shows the fixed
    /// message, the main bar gets 100/110 of the background height and the over bar gets 5/110.
    /// </summary>
    public void SetPercentGauge(float percent)
    {
        _cachedValue = Mathf.Clamp(percent, 0, 100 + _maxOver);

        if (_cachedValue > 100)
        {
            valueLabel.text = "Out of***Memory";
            IsOutOfMemory = true;
        }
        else
        {
            // With _cachedFloatingPoint 1 and _measure "%", a value of 42.37 formats as "42.4%".
            string format = "{0:f" + _cachedFloatingPoint + "}{1}";

            valueLabel.text = string.Format(format, _cachedValue, _measure);
            IsOutOfMemory = false;

        }

        barForeground.CachedTransform.localScale = new Vector3(
            barBackground.CachedTransform.localScale.x,
            barBackground.CachedTransform.localScale.y * 
                Mathf.Min(_cachedValue, 100) / 
                _FullSize,
            barBackground.CachedTransform.localScale.z);


        float overGauge = _cachedValue - 100;
        overGauge = overGauge < 0 ? 0 : overGauge;

        barForegroundOver.CachedTransform.localScale = new Vector3(
            barBackground.CachedTransform.localScale.x,
            barBackground.CachedTransform.localScale.y *  overGauge / _FullSize,
            barBackground.CachedTransform.localScale.z);
    }

    protected override void OnAwake()
    {
        
    }

    protected override void OnStart()
    {
        
    }

    protected override void OnUpdate()
    {
        
    }

    protected override void OnLateUpdate()
    {
        
    }

}
