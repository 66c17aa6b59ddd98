/*
 * Top frame of the editor. It wires the open and save buttons to the main editor, and on mobile it
 * toggles the panel buttons, the dim and the logo when the main tab changes. On computers Open and
 * Close defer to the base window. Elsewhere they slide the frame vertically with a coroutine
 * between openPosition and a closed position shifted for screen height. The animator field holds
 * the running coroutine and is null when idle, which lets Open and Close tell whether a slide is
 * under way.
 */
using UnityEngine;

using System.Collections;

public class TopFrameWindow : MainWindowBase
{
    public UITexture logo;
    public UICommonButton openPanelButton;
    public UICommonButton closePanelButton;
    public UICommonButton dimButton;
    public UICommonButton openButton;
    public UICommonButton saveButton;

    public Vector3 openPosition;
    public Vector3 closePosition;

    public Vector3 OpenedPosition { get { return openPosition; } }

    public Vector3 ClosedPosition
    {
        get
        {
            // Example: a manualHeight of 868 gives a delta of 100, so the closed y sits 100 below
            // closePosition.y; at 768 it is unchanged. UIRoot.list must not be empty.
            float heightDelta = UIRoot.list[0].manualHeight - 768;
            return new Vector3(closePosition.x,
                               closePosition.y - heightDelta,
                               closePosition.z);
        }
    }

    public override void OnRegisterEvent()
    {
        if (openButton != null)
        {
            openButton.onClick = GUIMain.OnClickOpen;
        }

        if (saveButton != null)
        {
            saveButton.onClick = GUIMain.OnClickSave;
        }

        // On mobile, the Programming tab shows the panel buttons and dim and hides the logo; any
        // other tab reverses this and reopens the frame.
        GUIMain.mainTab.onTab +=
            (int idx) =>
        {
            if (!PlatformPluginsManager.IsMobile)
                return;

            if (idx == (int)Index.MainTab.Programming)
            {
                openPanelButton.CachedGameObject.SetActive(true);

                if (closePanelButton != null)
                {
                    closePanelButton.CachedGameObject.SetActive(true);
                }

                dimButton.CachedGameObject.SetActive(true);
                logo.enabled = false;
            }
            else
            {
                openPanelButton.CachedGameObject.SetActive(false);

                if (closePanelButton != null)
                {
                    closePanelButton.CachedGameObject.SetActive(false);
                }

                dimButton.CachedGameObject.SetActive(false);
                logo.enabled = true;

                Open();
            }
        };
    }

    public override void OnLoadData()
    {
    }

    private IEnumerator animator;

    private IEnumerator Animation()
    {
        var currentState = IsOpened;
        var opened = OpenedPosition;
        var closed = ClosedPosition;
        // The target comes from the state when the slide starts: an open frame heads to the closed
        // position, and a closed one to the open position.
        var goal = currentState ? closed : opened;
        var notGoal = currentState ? opened : closed;
        // speed is the full signed distance, and each frame moves speed times deltaTime times 3
        // from the current position. Example: -300 at a deltaTime of 0.02 moves -18, so the whole
        // slide takes about a third of a second.
        var speed = goal.y - notGoal.y;

        while (true)
        {
            var delta = Mathf.Lerp(0, speed, RealDeltaTime.GetRealTimeDelta() * 3);
            CachedTransform.localPosition += Vector3.up * delta;

            // The loop stops once y reaches or passes the goal in the travel direction, and the
            // position then snaps exactly onto the goal.
            if (!currentState && CachedTransform.localPosition.y >= goal.y)
                break;

            if (currentState && CachedTransform.localPosition.y <= goal.y)
                break;

            yield return null;
        }

        CachedTransform.localPosition = goal;
        // The state flips only when the slide ends, so IsOpened reports the old state during the
        // animation.
        _isOpened = !currentState;
        animator = null;

        yield break;
    }

    public override void Open()
    {
        // for pc
        if (PlatformPluginsManager.IsComputer)
        {
            base.Open();
        }
        else
        {
            // A closed, idle frame starts sliding open. A call while an opening slide is already
            // running matches neither branch and does nothing.
            if (animator == null && !IsOpened)
            {
                animator = Animation();
                StartCoroutine(animator);
            }
            else if (animator != null && IsOpened)
            {
                Debug.Log("already opened!");
                StopCoroutine(animator);
                _isOpened = false;
                animator = Animation();
                StartCoroutine(animator);
            }

            if (dim != null)
            {
                Window.dimStack.Current = dim;
            }
        }
    }

    public override void Close()
    {
        // for pc
        if (PlatformPluginsManager.IsComputer)
        {
            base.Close();
        }
        else
        {
            // Same scheme as Open, reversed: an idle, open frame starts closing, and a running
            // opening slide is turned back toward the closed position.
            if (animator == null && IsOpened)
            {
                animator = Animation();
                StartCoroutine(animator);
            }
            else if (animator != null && !IsOpened)
            {
                Debug.Log("already closed!");

                StopCoroutine(animator);

                _isOpened = true;

                animator = Animation();

                StartCoroutine(animator);
            }

            // Removes every dim whose direct parent is this frame from the dim stack, walking
            // backward so removals do not skip entries.
            var dims = Window.dimStack.GetData();
            for (var i = dims.Count - 1; i >= 0; i--)
            {
                if (dims[i].CachedTransform.parent == this.CachedTransform)
                {
                    dims.Remove(dims[i]);
                }
            }
        }
    }

    public void SetFileName(string fileName)
    {
        // Does nothing when the open button or its label is missing.
        if (openButton == null || openButton.label == null)
        {
            return;
        }

        openButton.label.text = fileName;
    }
}
