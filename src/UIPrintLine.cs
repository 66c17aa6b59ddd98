/*
 * A numbered print row that holds a list of task element columns and destroys their game objects
 * when the columns are cleared.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPrintLine : CachedComponentBase
{
    public List<UITaskElement> items;
    public UISprite background;
    public UILabel index;
    public int lineNumber;
    public Transform root;

    public void SetItems(UITaskElement e)
    {
        items.Add(e);
    }

    public void SetIndex(int itemIndex, bool isContinue = false)
    {
        // Numbers shown are one-based, so itemIndex 0 shows "1". A continuation line leaves the
        // label blank but still stores lineNumber.
        lineNumber = itemIndex + 1;

        index.text = isContinue ? string.Empty : lineNumber.ToString();
    }

    public void ClearColumns()
    {
        // imax is read once, so the loop runs once per original item, and each pass removes the
        // last entry.
        for (int i = 0, imax = items.Count; i < imax; ++i)
        {
            _RemoveColumn();
        }
    }

    public void AddColumn(int columnIndex, UITaskElement item)
    {
        items.Add(item);
    }

    void _RemoveColumn()
    {
        UITaskElement elem = items[items.Count - 1];
        items.RemoveAt(items.Count - 1);
        // Null entries leave the list without anything being destroyed.
        if (elem == null)
        {
            return;
        }

        GameObject.DestroyImmediate(elem.CachedGameObject);
    }
}
