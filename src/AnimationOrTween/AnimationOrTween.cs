/*
 * Declares a tutorial interface, plus enums for playback direction, disable and enable conditions,
 * and input triggers, with no logic of their own.
 */
using UnityEngine;

public interface ITutorialOperator
{
    bool TutorialHide { get; set; }
    bool TutorialCondition();

    void OpenTutorial(Transform target = null);
    void CloseTutorial();
}

namespace AnimationOrTween
{
    public enum Direction
    {
        /// <summary>
        /// Reverse is -1, so Toggle is 0 and Forward is 1.
        /// </summary>
        Reverse = -1,
        Toggle,
        Forward,
    }

    public enum DisableCondition
    {
        /// <summary>
        /// As in Direction, the -1 start makes DoNotDisable 0 and DisableAfterForward 1.
        /// </summary>
        DisableAfterReverse = -1,
        DoNotDisable,
        DisableAfterForward,
    }

    public enum EnableCondition
    {
        DoNothing,
        EnableThenPlay,
    }

    public enum Trigger
    {
        OnClick,
        OnHover,
        OnPress,
        OnHoverTrue,
        OnHoverFalse,
        OnPressTrue,
        OnPressFalse,
        OnActivate,
        OnActivateTrue,
        OnActivateFalse,
        OnDoubleClick,
        OnSelect,
        OnSelectTrue,
        OnSelectFalse,
    }
}
