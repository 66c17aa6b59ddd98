/*
 * Names operator and bracket icons used with text.
 */
using UnityEngine;

public enum TextIconType
{
    NOT_USE,
    /// <summary>
    /// None aliases NOT_USE, and both are zero, so parenthesis1 starts at 1.
    /// </summary>
    None = NOT_USE,
    parenthesis1,
    parenthesis2,
    bracket1,
    bracket2,
    load,
    equal,
    notEqual,
    bigger,
    biggerEqual,
    smaller,
    smallerEqual,
    and,
    and2,
    or,
    or2,
    plus,
    minus,
    product,
    division,
    percent,
}
