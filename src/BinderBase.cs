/*
 * Abstract base that stores a UILabel and requires subclasses to supply DataString.
 */
using UnityEngine;

public abstract class BinderBase
{
    protected UILabel dataLabel;

    public abstract string DataString { get; }

    public BinderBase(UILabel dataLabel)
    {
        this.dataLabel = dataLabel;
    }
}
