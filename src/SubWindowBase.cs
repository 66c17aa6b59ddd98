/*
 * Base for sub windows that ties an optional tutorial popup to the window's open and close.
 * Opening shows the tutorial when allowed, and closing hides it. Subclasses supply event wiring
 * and data loading, and may override TutorialCondition to gate the tutorial.
 */
using UnityEngine;


public abstract class SubWindowBase : Window, ITutorialOperator
{
    private TaskEditor _guiMain;
    public TaskEditor GUIMain
    {
        get
        {
            // The lookup is cached, but it repeats on every access while the instance is not a
            // TaskEditor, since the cast then leaves the field null.
            if (_guiMain == null)
            {
                _guiMain = GUIMainBase.Instance as TaskEditor;
            }

            return _guiMain;
        }
    }

    public TutorialWindow tutorialWindow;
    private bool _tutorialHide;
    public bool TutorialHide
    {
        get { return _tutorialHide; }
        set
        {
            // Setting true hides the tutorial at once; setting false does not reshow it until
            // OpenTutorial runs again.
            _tutorialHide = value;
            if (value && tutorialWindow != null)
                tutorialWindow.Hide();
        }
    }

    public abstract void OnRegisterEvent();
    public abstract void OnLoadData();

    public override void Open()
    {
        // base.Open must run first, because OpenTutorial returns early unless IsOpened is true.
        base.Open();

        OpenTutorial();
    }

    public override void Close()
    {
        base.Close();

        CloseTutorial();
    }

    public virtual bool TutorialCondition()
    {
        return true;
    }

    public void OpenTutorial(Transform target = null)
    {
        if (IsOpened == false)
            return;

        if (tutorialWindow == null)
            return;

        if (TutorialHide)
        {
            tutorialWindow.Hide();
            return;
        }

        // An optional target moves the tutorial to the target's world x and y while keeping its
        // own z.
        if (target != null)
        {
            var pos = target.position;
            tutorialWindow.CachedTransform.position = new Vector3(pos.x, pos.y, tutorialWindow.CachedTransform.position.z);
        }

        if (TutorialCondition())
        {
            // The tutorial is hidden and shown again only when IsActiveDim returns false;
            // otherwise its current visibility is left as it is.
            if (IsActiveDim() == false)
            {
                tutorialWindow.Hide();
                tutorialWindow.Show();
            }
        }
        else
        {
            tutorialWindow.Hide();
        }

    }

    public void CloseTutorial()
    {
        if (tutorialWindow == null)
            return;

        tutorialWindow.Hide();
    }
}
