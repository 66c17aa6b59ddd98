/*
 * Abstract base for UI controls that runs in edit mode as well as play mode. It forwards Awake,
 * Start, Update and LateUpdate to abstract hooks, and runs a one-shot refresh whenever refreshNow
 * is set. Controls link into prev/next chains. Tab and Shift+Tab move the current entry of the
 * shared keyFocused stack along those chains, and fall back to controls shown over a dim window.
 * KeyInputProcessor turns a key's down, hold and up states into calls of its onProcess callback,
 * with auto-repeat while the key is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public abstract class UIControlBase : CachedComponentBase
{
    protected const float PressingThresholdTab = 0.5f;

    /// <summary>
    /// Hides things by shrinking their scale rather than deactivating them; converting the Vector2
    /// to a Vector3 leaves z at 0, giving (0.00001, 0.00001, 0).
    /// </summary>
    public static readonly Vector3 hideSizeVector = Vector2.one * 0.00001f;

    /// <summary>
    /// Awake subscribes _TabKeyProcess to this processor, so each press or auto-repeat it reports
    /// moves tab focus.
    /// </summary>
    public KeyInputProcessor tabKey = new KeyInputProcessor(KeyCode.Tab);

    public KeyInputProcessor arrowUpKey = new KeyInputProcessor(KeyCode.UpArrow);
    public KeyInputProcessor arrowDownKey = new KeyInputProcessor(KeyCode.DownArrow);
    public KeyInputProcessor arrowLeftKey = new KeyInputProcessor(KeyCode.LeftArrow);
    public KeyInputProcessor arrowRightKey = new KeyInputProcessor(KeyCode.RightArrow);
    public KeyInputProcessor pageUpKey = new KeyInputProcessor(KeyCode.PageUp);
    public KeyInputProcessor pageDownKey = new KeyInputProcessor(KeyCode.PageDown);

    public bool useArrowKey = true;
    public bool usePageKey = true;

    Transform _parent;

    /// <summary>
    /// Update clears this flag and calls OnRefresh once, so setting it again re-runs the refresh on
    /// the next enabled update.
    /// </summary>
    public bool refreshNow = false;
    /// <summary>
    /// When null, focus and open checks fall back to this control alone; in edit mode Refresh
    /// re-finds it from the transform.
    /// </summary>
    public Window window;
    public UISprite background;

    public bool useKeyFocus;
    /// <summary>
    /// Tab-order links: _TabForward follows next and _TabBackward follows prev, skipping controls
    /// that are closed or disabled.
    /// </summary>
    public UIControlBase prev;
    public UIControlBase next;

    /// <summary>
    /// Reads the parent once and caches it, so a later reparenting is not picked up while the
    /// cached value is non-null.
    /// </summary>
    public Transform Parent
    {
        get
        {
            if (_parent == null)
            {
                _parent = CachedTransform.parent;
            }
            return _parent;
        }
    }

    /// <summary>
    /// True when the camera's selected object is the background sprite's game object, or this
    /// control's own object when no background is set.
    /// </summary>
    public virtual bool IsFocused
    {
        get
        {
            if (background == null)
            {
                return UICamera.selectedObject == CachedGameObject;
            }
            else
            {
                return UICamera.selectedObject == background.CachedGameObject;
            }
        }
    }

    public virtual bool IsFocusedWindow
    {
        get
        {
            if (window == null)
                return IsFocused;
            else
                return window.IsFocused;
        }
    }

    public virtual bool IsEnabled
    {
        get
        {
            return enabled;
        }
    }

    /// <summary>
    /// Requires the control to be active in the hierarchy and, when a window is assigned, that
    /// window to be open as well.
    /// </summary>
    public virtual bool IsOpened
    {
        get
        {
            if (window == null)
                return CachedGameObject.activeInHierarchy;
            else
                return window.IsOpened && CachedGameObject.activeInHierarchy;
        }
    }

    /// <summary>
    /// Returns the x and y of the background's local scale, or of this transform's, dropping z in
    /// the Vector3-to-Vector2 conversion.
    /// </summary>
    public virtual Vector2 Size
    {
        get
        {
            if (background == null)
                return CachedTransform.localScale;
            else
                return background.CachedTransform.localScale;
        }
    }

    /// <summary>
    /// Adds the tab handler with +=, keeping any callback already on tabKey, then hands over to the
    /// subclass hook.
    /// </summary>
    protected void Awake()
    {
        tabKey.onProcess += _TabKeyProcess;

        OnAwake();
    }

    protected void Start()
    {
        OnStart();
    }

    /// <summary>
    /// A disabled component skips both the pending refresh and OnUpdate, so refreshNow stays set
    /// until the component is enabled again.
    /// </summary>
    protected void Update()
    {
        if (!enabled)
            return;

        if (refreshNow)
        {
            refreshNow = false;
            OnRefresh();
        }

        OnUpdate();
    }

    protected void LateUpdate()
    {
        OnLateUpdate();
    }

    protected abstract void OnAwake();

    protected abstract void OnStart();

    protected abstract void OnUpdate();

    protected abstract void OnLateUpdate();

    protected virtual void OnRefresh()
    {
        Refresh();
    }

    /// <summary>
    /// Re-enabling moves this control to the end of the key-focus stack through KeyLastFocus,
    /// provided IsEnabled, which subclasses may override, agrees.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        if (IsEnabled)
        {
            KeyLastFocus();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected virtual void OnDrawGizmos()
    {
    }

    /// <summary>
    /// Because of ExecuteInEditMode this also runs in the editor, where it re-resolves the owning
    /// window from the transform; during play it does nothing here.
    /// </summary>
    public virtual void Refresh()
    {
        if (!Application.isPlaying)
        {
            window = Window.FindWindow(CachedTransform);
        }
    }

    /// <summary>
    /// Both focus methods do nothing unless useKeyFocus is set; KeyFocus makes this control
    /// current, while KeyLastFocus only moves it to the end of the stack.
    /// </summary>
    public virtual void KeyFocus()
    {
        if (useKeyFocus)
        {
            ItemsRootFocuser.keyFocused.Current = this;
        }
    }

    public void KeyLastFocus()
    {
        if (useKeyFocus)
        {
            ItemsRootFocuser.keyFocused.MoveLast(this);
        }
    }

    protected virtual void _TabKeyProcess()
    {
        if (!GUIMainBase.IsPressShift)
        {
            _TabForward();
        }
        else
        {
            _TabBackward();
        }
    }

    /// <summary>
    /// Tries the direct next link, then later links along the next chain, then controls over the
    /// dim window, and finally keeps this control current with a warning. Example: A.next = B,
    /// B.next = C, B closed; Tab from A walks on to C and makes it current.
    /// </summary>
    protected void _TabForward()
    {
        DontOverlapStack<UIControlBase> stack = ItemsRootFocuser.keyFocused;

        bool found = false;

        if (next != null)
        {
            if (next.IsOpened && next.IsEnabled)
            {
                // Only the direct-next case reorders the stack, moving the old current entry to
                // the end before switching.
                stack.MoveLast(stack.Current);

                stack.Current = next;
                found = true;
            }
            else
            {
                var currentControl = next;
                // Walks on from next, which already failed the check, and stops at the first
                // control that is opened and enabled.
                while (currentControl.next != null)
                {
                    currentControl = currentControl.next;
                    if (currentControl.IsOpened && currentControl.IsEnabled)
                    {
                        stack.Current = currentControl;
                        found = true;
                        break;
                    }
                }
            }
        }

        if (found == false)
        {
            // DimWindow에 대한 처리
            stack.Next();
            Window.TrimDimWindow();

            List<UIControlBase> windows = stack.GetData()
                .FindAll(c => c.IsOpened && Window.IsOverTheDim(c) && c != this);

            if (windows != null && windows.Count > 0)
            {
                // Prefers the candidate chained directly after this one (its prev is this) and
                // walks its next chain for the first usable control.
                var win = windows.Find(c => c.prev == this);

                if (win != null)
                {
                    while (win != null)
                    {
                        if (win.IsOpened && win.IsEnabled)
                        {
                            stack.Current = win;
                            found = true;
                            break;
                        }
                        win = win.next;
                    }
                }
                else
                {
                    // Otherwise picks the first candidate whose prev is set but lies outside the
                    // candidate set, the head of a chain among them; a candidate with a null prev
                    // is never chosen here.
                    for (int i = 0; i < windows.Count; ++i)
                    {
                        if (windows[i].prev != null && !windows.Contains(windows[i].prev))
                        {
                            stack.Current = windows[i];
                            found = true;
                            break;
                        }
                    }
                }
            }

            if (found == false)
            {
                // Nothing usable was found, so focus stays on this control.
                stack.Current = this;
                Debug.LogWarning("Not FIND");
            }
        }

        //NOTE : tabkey를 누르고 방향키를 바로눌러서 이동할 수 있게끔 만들어주는 코드.
        UIItemsRootControl itemsRootControl =
            GUIMainBase.FindCurrentKeyFocus() as UIItemsRootControl;
        // Skipped when the control already has a pick, so an existing selection survives the tab;
        // otherwise the picks are reset and index 0 is selected.
        if (itemsRootControl != null && !itemsRootControl.IsPicked)
        {
            itemsRootControl.ResetPickedItems();
            itemsRootControl.Pick(0, SelectedState.Selected1, true);
        }
    }

    /// <summary>
    /// Mirror of _TabForward: it follows prev links, moves the old current entry to the front with
    /// MoveFirst, and steps the stack with Prev. Among the dim-window candidates it prefers the one
    /// whose next is this, then walks that one's prev chain.
    /// </summary>
    protected void _TabBackward()
    {
        DontOverlapStack<UIControlBase> stack = ItemsRootFocuser.keyFocused;

        bool found = false;

        if (prev != null)
        {
            if (prev.IsOpened && prev.IsEnabled)
            {
                stack.MoveFirst(stack.Current);

                stack.Current = prev;
                found = true;
            }
            else
            {
                var currentControl = prev;
                while (currentControl.prev != null)
                {
                    currentControl = currentControl.prev;
                    if (currentControl.IsOpened && currentControl.IsEnabled)
                    {
                        stack.Current = currentControl;
                        found = true;
                        break;
                    }
                }
            }
        }

        if (found == false)
        {
            // DimWindow에 대한 처리
            stack.Prev();
            Window.TrimDimWindow();

            List<UIControlBase> windows = stack.GetData()
                .FindAll(c => c.IsOpened && Window.IsOverTheDim(c) && c != this);

            if (windows != null && windows.Count > 0)
            {
                var win = windows.Find(c => c.next == this);


                if (win != null)
                {
                    while (win != null)
                    {
                        if (win.IsOpened && win.IsEnabled)
                        {
                            stack.Current = win;
                            found = true;
                            break;
                        }
                        win = win.prev;
                    }
                }
                else
                {
                    for (int i = 0; i < windows.Count; ++i)
                    {
                        // Chooses the first candidate whose next lies outside the candidate set,
                        // the tail of a chain among them.
                        if (windows[i].next != null && !windows.Contains(windows[i].next))
                        {
                            stack.Current = windows[i];
                            found = true;
                            break;
                        }
                    }
                }
            }

            if (found == false)
            {
                stack.Current = this;
                Debug.LogWarning("Not FIND");
            }
        }

        //NOTE : tabkey를 누르고 방향키를 바로눌러서 이동할 수 있게끔 만들어주는 코드.
        UIItemsRootControl itemsRootControl =
            GUIMainBase.FindCurrentKeyFocus() as UIItemsRootControl;
        if (itemsRootControl != null && !itemsRootControl.IsPicked)
        {
            itemsRootControl.ResetPickedItems();
            itemsRootControl.Pick(0, SelectedState.Selected1, true);
        }
    }

    /// <summary>
    /// Builds one line of name:O/X pairs, where O marks controls whose prev is this, and logs it as
    /// a warning.
    /// </summary>
    private void Log(List<UIControlBase> controls)
    {
        string str = string.Empty;
        foreach(var c in controls)
        {
            str += "(" + c.name + ":" + (c.prev == this ? "O" : "X") + "), ";
        }
        Debug.LogWarning(str);
    }
}

/// <summary>
/// Turns Unity key states into onProcess calls: once on key down, then repeatedly after the key has
/// been held past the threshold.
/// </summary>
public class KeyInputProcessor
{
    protected const float PressingThreshold = 0.5f;
    protected const float PressingThresholdStep = 0.05f;

    /// <summary>
    /// Static, so every processor shares one hold timer; while two keys are held, each processor's
    /// check adds its deltaTime to it.
    /// </summary>
    protected static float pressingTime = 0;

    protected KeyCode keyCode;
    public Action onProcess;

    public KeyInputProcessor(KeyCode keyCode)
    {
        this.keyCode = keyCode;
    }

    public KeyInputProcessor(KeyCode keyCode, Action onProcess)
    {
        this.keyCode = keyCode;
        this.onProcess = onProcess;
    }

    public void CheckPressKey()
    {
        var downKey = Input.GetKeyDown(keyCode);
        var upKey = Input.GetKeyUp(keyCode);
        var pressingKey = Input.GetKey(keyCode);

        // On the key-down frame GetKey is also true, so the timer gains deltaTime and is then
        // reset to 0 before the first call.
        if (downKey || upKey || pressingKey)
        {
            if (pressingKey)
            {
                pressingTime += Time.deltaTime;
            }

            if (downKey)
            {
                pressingTime = 0;

                if (onProcess != null)
                    onProcess();
            }

            // Auto-repeat: once the timer passes 0.5 s it fires and subtracts 0.05 s. At 60 fps a
            // timer of 0.51 drops to 0.46 and needs three frames of about 0.0167 s to pass 0.5
            // again, so repeats come roughly every 0.05 s.
            if (pressingTime > PressingThreshold && pressingTime - PressingThresholdStep > 0)
            {
                pressingTime -= PressingThresholdStep;
                if (onProcess != null)
                    onProcess();
            }

            // The release resets the timer after any repeat that fired in the same frame.
            if (upKey)
            {
                pressingTime = 0;
            }
        }
    }
}
