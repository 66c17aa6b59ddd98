/*
 * Represents one line of a TSK script as a line state, a command and string parameters, parsed
 * from and written back to a space-separated line. The first token gives the line state, the
 * second the command, and the rest become parameters, except that a comment keeps its raw text.
 * Equals and GetHashCode let elements be compared by content.
 */
using System;
using System.Collections.Generic;

//The basic code element the TSK count with. TSK can convert this object to TSK file and convert TSK files to Element objects
[Serializable]
public class Element
{
	public TSKCommand.COMMAND command;
	
	private int _level				= 0;
	
	private int _realLineNumber		= -1;
	private int _virtualLineNumber	= -1;
	
	public TSKCommand.LINESTATE lineState	= TSKCommand.LINESTATE.BLANK;
	
	public List<string> paramList			= new List<string>();
	
	public int PrevLevel { get; private set; }
	public int Level
    {
        get
        {
            return _level;
        }
        set
        {
            // Each set stores the old value in PrevLevel, even when the new value is the same.
            PrevLevel	= _level;
            _level		= value;
        }
    }
	
	public int realLineNumber {
		get
		{
			return _realLineNumber;
		}
		set
        {
            _realLineNumber = value;
        }
	}
	public int virtualLineNumber {
		get
        {
            return _virtualLineNumber;
        }
		set
        {
            _virtualLineNumber = value;
        }
	}
	
	public Element() {}

	public Element(int lineNum, string str){
		realLineNumber = lineNum;
		fromString(str);
	}

	public Element(string str)
    {
        fromString(str);        
	}

	public void fromString(string str)
    {
		string[] s = str.Split(' ');
		if(s[0] != null) lineState = TSKCommand.getLineState(s[0]);
		if(s.Length > 1) command = TSKCommand.getCommand(s[1]);
		
		if(command == TSKCommand.COMMAND.COMMENT) //Enough
        {
			// Keeps everything after the first five characters, so the comment text keeps its
			// inner spaces; this throws if the line is shorter than five characters.
			paramList.Add(str.Substring(5));
		}
        else
        {
			// Repeated spaces produce empty parameters; for example, "A B  x" yields parameters ""
			// and "x".
			if(s.Length > 2) for(int i = 2; i < s.Length; i++)
			{
				paramList.Add(s[i]);
			}
		}
	}

	public string toString(){
		string ret = TSKCommand.getLineStateString(lineState) + " ";
		ret += TSKCommand.getCommandString(command);
		if(paramList.Count > 0)
     	for(int i = 0; i < paramList.Count; i++)
        {
			ret += " " + paramList[i];
		}
		return ret;
	}
	
	public void ReplaceParam(int index, string item)
    {
		// An index at or beyond the count is ignored, so this never adds a parameter.
		if(paramList.Count > index)
			paramList[index] = item;
	}
	
	public override bool Equals(object obj)
	{
		Element other = obj as Element;
		if (other == null)
			return false;
        // virtualLineNumber and PrevLevel take no part in equality.
        if (command == other.command
            && Level == other.Level
            && realLineNumber == other.realLineNumber
            && lineState == other.lineState
            && paramList.Count == other.paramList.Count)
        {
            for (int i = 0; i < paramList.Count; i++)
			{
				if (paramList[i] != other.paramList[i])
				{
					return false;
				}
			}
			return true;
        }
        return false;
	}

	public override int GetHashCode() {
		// Equal elements share a command, so they always share this hash.
		return (int)command;
	}
}
