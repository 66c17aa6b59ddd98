/*
 * Keeps the state of a controller with four direction and six number buttons as a bit mask and
 * sends it over Bluetooth. Direction and number bits are held separately, set by OR on press and
 * cleared by AND with a complement mask on release. CheckState combines them into keyValue and
 * reports a readable summary through onUpdateState when the value changes. Transmit sends the
 * combined value as a packet.
 */
using UnityEngine;

public static class RC100
{
    #region Define Type
    /// <summary>
    /// Each button is one bit: directions in bits 0–3 and numbers in bits 4–9; each Not value is
    /// 1023 minus one bit, e.g. NotUp = 1022, so ANDing with it clears only that button.
    /// </summary>
    public enum ButtonFlag : int
    {
        None        = 0,
        Up          = 1,
        Down        = 2,
        Left        = 4,
        Right       = 8,
        /// <summary>
        /// Diagonals are sums of two direction bits, e.g. UpLeft = 1 + 4 = 5.
        /// </summary>
        UpLeft      = 5,
        UpRight     = 9,
        DownLeft    = 6,
        DownRight   = 10,
        Num1        = 16,
        Num2        = 32,
        Num3        = 64,
        Num4        = 128,
        Num5        = 256,
        Num6        = 512,
        NotUp       = 1022,
        NotDown     = 1021,
        NotLeft     = 1019,
        NotRight    = 1015,
        NotNum1     = 1007,
        NotNum2     = 991,
        NotNum3     = 959,
        NotNum4     = 895,
        NotNum5     = 767,
        NotNum6     = 511,
    }
    #endregion
    #region Define Field
    private static int                  keyValue;
    /// <summary>
    /// Value last sent; Transmit uses it to send a single packet after all buttons are released.
    /// </summary>
    private static int                  _lastSentKeyValue;
    private static int                  directionKey;
    private static int                  numberKey;
    public static System.Action<string> onUpdateState;
    /// <summary>
    /// -1 matches no combined mask, so the first change check after it reports the state.
    /// </summary>
    private static int                  _prevKeyValue   = -1;

    private static readonly ButtonFlag[] _stateButtons  = {
        ButtonFlag.Up, ButtonFlag.Down, ButtonFlag.Left, ButtonFlag.Right,
        ButtonFlag.Num1, ButtonFlag.Num2, ButtonFlag.Num3, ButtonFlag.Num4, ButtonFlag.Num5, ButtonFlag.Num6
    };
    private static readonly string[]     _stateNames    = { "U", "D", "L", "R", "1", "2", "3", "4", "5", "6" };
    #endregion
    #region Control Method
    public static void Reset()
    {
        _prevKeyValue   = -1;
        keyValue        = 0;
        directionKey    = 0;
        numberKey       = 0;
        CheckState(true);
    }

    private static bool ContainButton(ButtonFlag button)
    {
        return (keyValue & (int)button) == (int)button;
    }

    private static void CheckState(bool forceUpdate = false)
    {
        // Example: Up and Num1 held give 1 | 16 = 17, reported as "U + 1" and 17 on two lines;
        // with nothing held the summary is "-".
        keyValue = directionKey | numberKey;
        if (forceUpdate == false && keyValue == _prevKeyValue)
            return;

        _prevKeyValue = keyValue;

        string state = string.Empty;
        for (int i = 0; i < _stateButtons.Length; ++i)
        {
            if (ContainButton(_stateButtons[i]) == false)
                continue;

            if (state.Length > 0)
                state += " + ";
            state += _stateNames[i];
        }

        if (onUpdateState != null)
            onUpdateState(string.Format("{0}\n{1}", string.IsNullOrEmpty(state) ? "-" : state, keyValue));
    }

    public static void DirectionOr(ButtonFlag buttonFlag)
    {
        directionKey |= (int)buttonFlag;
        CheckState(false);
    }

    public static void DirectionAnd(ButtonFlag buttonFlag)
    {
        directionKey &= (int)buttonFlag;
        CheckState(false);
    }

    public static void DirectionAssign(ButtonFlag buttonFlag)
    {
        directionKey = (int)buttonFlag;
        CheckState(false);
    }

    public static void NumberOr(ButtonFlag buttonFlag)
    {
        numberKey |= (int)buttonFlag;
        CheckState(false);
    }

    public static void NumberAnd(ButtonFlag buttonFlag)
    {
        numberKey &= (int)buttonFlag;
        CheckState(false);
    }

    public static bool Transmit()
    {
        if (PlatformPluginsManager.bluetooth.IsOpen() == false)
            return false;

        // A nonzero value is sent on every call; after release to 0 one zero packet is sent, then
        // nothing until a button is pressed again. Example: holding Up sends 1 each frame,
        // releasing it sends 0 once.
        if (keyValue > 0 || (_lastSentKeyValue != 0 && keyValue == 0))
        {
            _lastSentKeyValue = keyValue;
            BluetoothBase.MakeRC100Packet(keyValue);
            // A failed write logs a warning and returns false; _lastSentKeyValue has already been
            // updated by then.
            if (PlatformPluginsManager.bluetooth.WriteSafe(BluetoothBase.rc100Packet, BluetoothBase.rc100Packet.Length, false) == false)
            {
                Debug.LogWarning("포트이상");
                return false;
            }
        }
        return true;
    }
    #endregion
}
