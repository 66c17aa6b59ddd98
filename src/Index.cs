/*
 * Nests enums used as small integer positions. Many end with Count, whose value equals the number
 * of members before it (Controller.Count is 2), which suits sizing arrays or bounding loops.
 */
using System;
using UnityEngine;

public static class Index
{
    public enum Controller
    {
        Name,
        Product,

        Count,
    }

    public enum ControllerVersion
    {
        Ver1 = 0,
        Ver2 = 1,
    }

    public enum Instruction
    {
        Name,
        Command,

        Count,
    }

    /// <summary>
    /// MainTab has no Count; its three tabs take 0 to 2.
    /// </summary>
    public enum MainTab
    {
        Home,
        Programming,
        Monitor,
    }

    public enum MonitorLine
    {
        Content = 0,

        Count,
    }

    public enum OutlineTab
    {
        /// <summary>
        /// None is -1, so Instruction stays 0 and the tabs run 0 to 4; a default OutlineTab is
        /// therefore Instruction, not None.
        /// </summary>
        None = -1,
        Instruction,
        Variable,
        Function,
        Search,
        Error,
    }

    public enum ParameterCate
    {
        Icon = 0,
        Name,
        Key,
        Count,
    }

    public enum ParameterItem
    {
        Icon = 0,
        Name,
        ItemIndex,
        Address,
        Extra,

        /// <summary>
        /// Count is 5, one past Extra.
        /// </summary>
        Count,
    }

    public enum Popup
    {
        Content = 0,

        /// <summary>
        /// Count is 1, since Content is the only entry.
        /// </summary>
        Count
    }

    public enum Port
    {
        Type,
        Name,

        Count,
    }

    /// <summary>
    /// ParamParse has no Count; Type is 0 and Param3, the last member, is 4.
    /// </summary>
    public enum ParamParse
    {
        Type,
        Category,
        Param1,
        Param2,
        Param3,
    }

    public enum RecentlyPath
    {
        Name,

        Count,
    }

    public enum Result
    {
        LineNumber,
        Source,
        ResultElement,

        Count,
    }

    public enum Selection
    {
        Content = 0,

        Count,
    }

    public enum Function
    {
        Name,

        Count,
    }

    public enum Error
    {
        LineNumber = 0,
        Message,

        Count,
    }

    public enum ExampleCategory
    {
        ColorImage,
        WhiteImage,
        Data,

        Count,
    }

    public enum ExampleLevel
    {
        Name = 0,
        Data,

        Count,
    }

    public enum ExampleSource
    {
        Name = 0,
        Data,

        Count,
    }

    /// <summary>
    /// HomeSubTab has no Count; About, the last tab, is 3.
    /// </summary>
    public enum HomeSubTab
    {
        Example,
        Recently,
        Preferences,
        About,
    }

    public enum SourceContent
    {
        Elements,

        Count,
    }

    public enum Context
    {
        Name,
        ShortCut,
        ClickAction,

        Count,
    }

    public enum SourceIndex
    {
        Number = 0,

        Count,
    }

    public enum Variable
    {
        Name,

        Count,
    }

    public enum StateItem
    {
        Name = 0,

        Count,
    }
}
