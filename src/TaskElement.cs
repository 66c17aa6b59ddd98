/*
 * Serializable data for one task-line element: an operator icon type, an icon name or text, their
 * colors, an icon size and a clickable flag. UIText decides the string shown on screen. The base
 * class maps an operator type to its symbol, and the dual variant joins two texts with a space.
 */
using UnityEngine;

[System.Serializable]
public class TaskElement
{
    public TextIconType textIcon;
    public string icon;
    public string text;
    public Color textColor;
    public bool clickable;

    /// <summary>
    /// These defaults are what UITaskIcon uses to tint and scale the icon sprite.
    /// </summary>
    public Color iconColor = Color.white;
    public float iconSize = 20f;
    public bool pickedParent;

    public virtual string UIText
    {
		get 
		{
			// None means plain text. Any other value becomes a symbol.
			if(textIcon != TextIconType.None)
			{
				switch(textIcon)
				{
					case TextIconType.parenthesis1 : 		return "(";
					case TextIconType.parenthesis2 : 		return ")";

					case TextIconType.bracket1	:			return "{";
					case TextIconType.bracket2	:			return "}";

					case TextIconType.load		: 			return "=";
					case TextIconType.equal		: 			return "==";
					case TextIconType.notEqual	: 			return "!=";
					case TextIconType.bigger	: 			return ">";
					case TextIconType.biggerEqual: 			return ">=";
					case TextIconType.smaller	: 			return "<";
					case TextIconType.smallerEqual:			return "<=";

					case TextIconType.and		:			return "&";
					case TextIconType.and2		:			return "&&";
					case TextIconType.or		:			return "|";
					case TextIconType.or2		:			return "||";

					case TextIconType.plus		: 			return "+";
					case TextIconType.minus		:			return "-";
					case TextIconType.product	: 			return "*";
					case TextIconType.division	: 			return "/";
					case TextIconType.percent	:			return "%";
				}

				// Enum values without a symbol in the switch show their own name.
				return textIcon.ToString();
			}

			return text;
		}
	}

    public TaskElement()
    { }
}

[System.Serializable]
public class TaskDualElement : TaskElement
{
    public string icon2;
    public string text2;
    public Color textColor2;

    public Color iconColor2 = Color.white;

    /// <summary>
    /// Unlike the base, this ignores textIcon entirely and works only with the two texts.
    /// </summary>
    public override string UIText
    {
        get {
            // Either text may be null. Both null gives null, and one null gives the other. For
            // example, "a" and "b" give "a b".
            if (text == null && text2 == null)
            {
                return null;
            }

            if (text == null)
            {
                return text2;
            }

            if (text2 == null)
            {
                return text;
            }

            return string.Format("{0} {1}", text, text2);
        }
    }

    public TaskDualElement()
    { }
}
