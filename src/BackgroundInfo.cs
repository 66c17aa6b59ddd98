/*
 * Turns a background sprite on only while newDepth is at most end and parentIndex is at least
 * start; end defaults to int.MaxValue, which leaves no upper limit.
 */
using UnityEngine;

public class BackgroundInfo
{
    public int start;
    public int end = int.MaxValue;
    public UISprite background;
    public int depth;

    public void Check(int newDepth, int parentIndex)
    {
        background.CachedGameObject.SetActive(newDepth <= end && parentIndex >= start);
    }   
}
