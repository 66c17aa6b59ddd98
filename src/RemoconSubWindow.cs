/*
 * Base for remote-control panels that turns six number buttons into RC100 number bits: a press
 * sets a bit and a release clears it. Buttons 5 and 6 can also latch: held for over 1.5 seconds,
 * the button is marked auto-pressed, its bit stays set after release, and the next press unlatches
 * it. Latch state shows as a toggle color and a notice, and both latches are cleared on Open and
 * Close. Open also routes RC100 state text to stateLabel and resets RC100.
 */
using UnityEngine;
using System.Collections;

public abstract class RemoconSubWindow : SubWindowBase
{
    /// <summary>
    /// Color keys for the latched and unlatched toggle colors.
    /// </summary>
    private const string autoPressOnColor = "main03";
    private const string autoPressOffColor = "main01";

    public RemoconGroupWindow groupWindow;

    public UILabel stateLabel;

    public UICommonButton number1Button;
    public UICommonButton number2Button;
    public UICommonButton number3Button;
    public UICommonButton number4Button;
    public UICommonButton number5Button;
    public UICommonButton number6Button;

    public ColorController toggle5Color;
    public ColorController toggle6Color;

    private bool _number5AutoPress;
    private bool _number6AutoPress;
    /// <summary>
    /// Setting the latch recolors the toggle and logs a localized notice when the button is active
    /// both itself and in the hierarchy; outside play mode only the field changes.
    /// </summary>
    protected bool Number5AutoPress
    {
        get { return _number5AutoPress; }
        set
        {
            _number5AutoPress = value;
            if (Application.isPlaying)
            {
                if (_number5AutoPress)
                {
                    toggle5Color.SetColorKey(autoPressOnColor);
                    if (number5Button.CachedGameObject.activeSelf &&
                        number5Button.CachedGameObject.activeInHierarchy)
                    {
                        GUIMainBase.Log(GUIMainBase.LogType.Notice,
                            Localization.Instance.Get("Auto-Pressing") + " : " +
                            Localization.Instance.Get("Num5"));
                    }
                }
                else
                {
                    toggle5Color.SetColorKey(autoPressOffColor);
                    if (number5Button.CachedGameObject.activeSelf &&
                        number5Button.CachedGameObject.activeInHierarchy)
                    {
                        GUIMainBase.Log(GUIMainBase.LogType.Notice,
                            Localization.Instance.Get("Manual-Pressing") + " : " +
                            Localization.Instance.Get("Num5"));
                    }
                }
            }
        }
    }
    protected bool Number6AutoPress
    {
        get { return _number6AutoPress; }
        set
        {
            _number6AutoPress = value;
            if (Application.isPlaying)
            {
                if (_number6AutoPress)
                {
                    toggle6Color.SetColorKey(autoPressOnColor);
                    if (number6Button.CachedGameObject.activeSelf &&
                        number6Button.CachedGameObject.activeInHierarchy)
                    {
                        GUIMainBase.Log(GUIMainBase.LogType.Notice,
                            Localization.Instance.Get("Auto-Pressing") + " : " +
                            Localization.Instance.Get("Num6"));
                    }
                }
                else
                {
                    toggle6Color.SetColorKey(autoPressOffColor);
                    if (number6Button.CachedGameObject.activeSelf &&
                        number6Button.CachedGameObject.activeInHierarchy)
                    {
                        GUIMainBase.Log(GUIMainBase.LogType.Notice,
                            Localization.Instance.Get("Manual-Pressing") + " : " +
                            Localization.Instance.Get("Num6"));
                    }
                }
            }
        }
    }

    public override void OnLoadData()
    {

    }

    public override void OnRegisterEvent()
    {
        // Numbers are added with OR on press and removed with AND of the inverse flag on release,
        // so several number buttons can be held at once.
        number1Button.onPressDown += () =>
        {
            RC100.NumberOr(RC100.ButtonFlag.Num1);
        };
        number2Button.onPressDown += () =>
        {
            RC100.NumberOr(RC100.ButtonFlag.Num2);
        };
        number3Button.onPressDown += () =>
        {
            RC100.NumberOr(RC100.ButtonFlag.Num3);
        };
        number4Button.onPressDown += () =>
        {
            RC100.NumberOr(RC100.ButtonFlag.Num4);
        };
        // Pressing a latched button first unlatches it; the bit is then set again and a new
        // long-press check starts.
        number5Button.onPressDown += () =>
        {
            if (Number5AutoPress)
            {
                Number5AutoPress = false;
            }
            RC100.NumberOr(RC100.ButtonFlag.Num5);
            StartCoroutine(CheckLongPressNumber5());
        };
        number6Button.onPressDown += () =>
        {
            if (Number6AutoPress)
            {
                Number6AutoPress = false;
            }
            RC100.NumberOr(RC100.ButtonFlag.Num6);
            StartCoroutine(CheckLongPressNumber6());
        };

        number1Button.onPressUp += () =>
        {
            RC100.NumberAnd(RC100.ButtonFlag.NotNum1);
        };
        number2Button.onPressUp += () =>
        {
            RC100.NumberAnd(RC100.ButtonFlag.NotNum2);
        };
        number3Button.onPressUp += () =>
        {
            RC100.NumberAnd(RC100.ButtonFlag.NotNum3);
        };
        number4Button.onPressUp += () =>
        {
            RC100.NumberAnd(RC100.ButtonFlag.NotNum4);
        };
        // Release clears the bit only when the button is not latched, so after a 2 s hold the
        // latch is on and Num5 stays set until the next press and release.
        number5Button.onPressUp += () =>
        {
            if (Number5AutoPress == false)
            {
                RC100.NumberAnd(RC100.ButtonFlag.NotNum5);
            }
        };
        number6Button.onPressUp += () =>
        {
            if (Number6AutoPress == false)
            {
                RC100.NumberAnd(RC100.ButtonFlag.NotNum6);
            }
        };
    }

    /// <summary>
    /// Waits one frame, then adds each frame's deltaTime while the button stays pressed; once the
    /// total passes 1.5 s it latches and stops. Releasing earlier ends the loop without latching.
    /// </summary>
    IEnumerator CheckLongPressNumber5()
    {
        yield return null;

        float accumulated = 0;
        while (number5Button.EventState == ButtonState.Pressed)
        {
            accumulated += Time.deltaTime;
            if (accumulated > 1.5f)
            {
                Number5AutoPress = true;
                yield break;
            }
            yield return null;
        }
    }
    IEnumerator CheckLongPressNumber6()
    {
        yield return null;

        float accumulated = 0;
        while (number6Button.EventState == ButtonState.Pressed)
        {
            accumulated += Time.deltaTime;
            if (accumulated > 1.5f)
            {
                Number6AutoPress = true;
                yield break;
            }
            yield return null;
        }
    }

    public override void Open()
    {
        // Latches are cleared before opening, so a panel never starts with a latched button.
        if (Number5AutoPress)
        {
            Number5AutoPress = false;
        }
        if (Number6AutoPress)
        {
            Number6AutoPress = false;
        }

        base.Open();

        // Each panel that opens replaces RC100's state callback with its own label.
        RC100.onUpdateState = (string state) =>
        {
            stateLabel.text = state;
        };
        RC100.Reset();
    }

    public override void Close()
    {
        base.Close();

        // Latches are cleared after closing; the property setter itself changes no RC100 bits.
        if (Number5AutoPress)
        {
            Number5AutoPress = false;
        }
        if (Number6AutoPress)
        {
            Number6AutoPress = false;
        }
    }
}
