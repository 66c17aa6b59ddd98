/*
 * Base for parameter editor windows nested under a DeviceVariableWindow. Awake runs OnLoadData and
 * then OnRegisterEvent, so event handlers can rely on loaded data. Open and RefreshWindow store
 * the parameter tokens and reset the static return list to parameterCount entries. They then call
 * InitUi and SetParamUi in that order, so a subclass builds its controls before it selects values
 * in them. currentCategory is static, so it is shared by every window of this kind.
 */
using System;

public abstract class ParamWindowBase : Window
{
    public enum DataType
    {
        BYTE = 0,
        WORD = 1,
        DWORD = 2
    }

    public enum InputType
    {
        ID = 0,
        Address = 1
    }

    public DeviceVariableWindow parentWindow;
    public UISprite titleIcon;
    public UILabel dataLabel;

    public const string defaultValueStr = "0";
    public const string defaultIdStr = "1";
    public const string smartIdStr = "100";
    public const string controllerIdStr = "200";

    public const int defaultValue = 0;
    public const int defaultId = 1;
    public static string currentCategory = null;
    public static string currentSubCategory;

    public string[] possibleKeys;
    public int parameterCount;
    protected string[] _currentParamToken;

    /// <summary>
    /// Missing tokens, or a token category that differs from the current one, count as a mismatch;
    /// subclasses then fall back to their default UI.
    /// </summary>
    protected bool CategoryIsNotMatch { get { return _currentParamToken == null || currentCategory != _currentParamToken[(int)Index.ParamParse.Category]; } }
    protected string Param1String { get { return _currentParamToken[(int)Index.ParamParse.Param1]; } }
    /// <summary>
    /// decimal.Parse throws on non-numeric text, which is why the SetParamUi overrides test
    /// Param1IsNotNumber before reading this.
    /// </summary>
    protected decimal Param1Number { get { return decimal.Parse(Param1String); } }
    protected bool Param1IsEmpty { get { return string.IsNullOrEmpty(Param1String); } }
    protected bool Param1IsNotNumber { get { decimal result; return !decimal.TryParse(Param1String, out result); } }
    protected string Param2String { get { return _currentParamToken[(int)Index.ParamParse.Param2]; } }
    protected decimal Param2Number { get { return decimal.Parse(Param2String); } }
    protected bool Param2IsEmpty { get { return string.IsNullOrEmpty(Param2String); } }
    protected bool Param2IsNotNumber { get { decimal result; return !decimal.TryParse(Param2String, out result); } }
    protected string Param3String { get { return _currentParamToken[(int)Index.ParamParse.Param3]; } }
    protected bool Param3IsEmpty { get { return string.IsNullOrEmpty(Param3String); } }

    /// <summary>
    /// Sealed so that subclasses hook in through OnLoadData and OnRegisterEvent, whose order stays
    /// fixed.
    /// </summary>
    protected override sealed void Awake()
    {
        base.Awake();
        OnLoadData();
        OnRegisterEvent();
    }

    public virtual void OnRegisterEvent()
    {
    }

    public virtual void OnLoadData()
    {
        // Overrides call the base so this lookup still happens; InitUi depends on parentWindow.
        parentWindow = FindWindow(CachedTransform.parent) as DeviceVariableWindow;
    }

    public void Open(string[] paramToken)
    {
        Open();
        _currentParamToken = paramToken;
        SetReturnParamInit(parameterCount);
        InitUi();
        SetParamUi();
    }

    public void RefreshWindow(string[] paramToken)
    {
        _currentParamToken = paramToken;
        SetReturnParamInit(parameterCount);
        InitUi();
        SetParamUi();
    }

    public abstract void DefaultKeyFocus();
    public abstract void UpdateParam();
    protected abstract void SetParamUi();
    protected abstract void DefaultParamUi();

    public virtual bool CheckValidParameters()
    {
        return true;
    }

    protected virtual void InitUi()
    {
        parentWindow.SetTitle(titleText, titleIcon);
    }

    protected void SetReturnParamInit(int size)
    {
        DeviceVariableWindow.returnParam.Clear();
        // Array.Resize pads with nulls or truncates, and creates a new array when the tokens are
        // null. Example: two tokens with parameterCount 4 gives two trailing nulls.
        Array.Resize(ref _currentParamToken, size);
        DeviceVariableWindow.returnParam.AddRange(_currentParamToken);
        // Slot 1 always holds the category, so parameterCount must be at least 2.
        DeviceVariableWindow.returnParam[1] = currentCategory;
    }

    public bool ContainsKey(string key)
    {
        // Array.Find returns null when no key matches, so IsNullOrEmpty gives false in that case.
        return !string.IsNullOrEmpty(Array.Find(possibleKeys, x => x.Equals(key)));
    }

    public static decimal ValueShift(int shift)
    {
        // ValueShift(3) is 8. A long shift count uses only its low six bits, so ValueShift(64) is
        // 1.
        return 1L << shift;
    }
}
