/*
 * Turns the task language's enums into text and back. A COMMAND, LINESTATE or PARAM is cast to int
 * and used as an index into a string array, and a word is turned back with Array.IndexOf, so each
 * array must keep its enum's order and length. makeStmt joins these words with the parameters that
 * _StmtParams lists, giving the text of a new line. canHaveBlock, mustHaveBlock and IsCondition
 * sort commands for the block-tree builder in TSKCommon.
 */
using System;

//The task language: commands, line states and parameters, and the words they are written with in a task file and shown with in the editor
public static class TSKCommand
{
	public enum COMMAND
	{
		NONE,
		DUMMY,
		MAIN,
		CALLBACK,
		FUNCTION,
		BEGIN,
		END,
		IF,
		ELSEIF,
		ELSE,
		WHILE,
		WHILE_1_,
		FOR,
		WAIT,
		LOAD,
		COMPUTE,
		CALL,
		JUMP,
		LABEL,
		BREAK,
		RETURN,
		EXIT,
		COMMENT
	}

	public enum LINESTATE
	{
		BLANK,
		ENABLE,
		DISABLE
	}

	public enum PARAM
	{
		PARAM_DEST,
		PARAM_SRC,
		PARAM_VAR,
		AOP,
		LOP,
		ROP,
		LADDR_SRC,
		LADDR_DEST,
		FADDR_SRC,
		FADDR_DEST,
		PARAM_TEXT
	}

	//file word of each COMMAND, in the enum's order
	private static readonly string[] commandStrings = {
		"", "", "main", "callback", "function", "begin", "end", "if", "elseif", "else", "while", "while(1)", "for", "wait",
		"load", "compute", "call", "jump", "label", "break", "return", "exit", "//"
	};

	//editor word of each COMMAND, in the enum's order
	private static readonly string[] uiTexts = {
		"", "", "START PROGRAM", "CALLBACK", "FUNCTION", "{", "}", "IF", "ELSE IF", "ELSE", "WHILE", "ENDLESS LOOP", "LOOP FOR", "WAIT WHILE",
		"LOAD", "COMPUTE", "CALL", "JUMP", "LABEL", "BREAK LOOP", "RETURN", "END PROGRAM", "//"
	};

	/// <summary>
	/// Line-state marks by LINESTATE index: BLANK has no mark, ENABLE is "o" and DISABLE is "x".
	/// </summary>
	private static readonly string[] lineStateStrings = { "", "o", "x" };

	/// <summary>
	/// Default text of each PARAM in the form "kind:value"; "?" marks a value not yet filled in,
	/// and the operator parameters start as "+", "==" and "then".
	/// </summary>
	private static readonly string[] paramStrings = {
		"param_dest:?", "param_src:?", "param_var:?", "aop:+", "lop:==", "rop:then", "laddr_src:?", "laddr_dest:?", "faddr_src:?", "faddr_dest:?", "param_text:"
	};

	//parameters a new statement starts with
	private static PARAM[] _StmtParams(COMMAND command)
	{
		switch (command)
		{
		case COMMAND.IF:
		case COMMAND.ELSEIF:
		case COMMAND.WHILE:
		case COMMAND.WAIT:
			// A condition is two sources around a comparison operator, followed by the rop word.
			// Commands not listed here, such as MAIN, BEGIN or BREAK, take no parameters.
			return new PARAM[] { PARAM.PARAM_SRC, PARAM.LOP, PARAM.PARAM_SRC, PARAM.ROP };
		case COMMAND.FOR:
			return new PARAM[] { PARAM.PARAM_VAR, PARAM.PARAM_SRC, PARAM.PARAM_SRC };
		case COMMAND.LOAD:
			return new PARAM[] { PARAM.PARAM_DEST, PARAM.PARAM_SRC };
		case COMMAND.COMPUTE:
			return new PARAM[] { PARAM.PARAM_DEST, PARAM.PARAM_SRC, PARAM.AOP, PARAM.PARAM_SRC };
		case COMMAND.CALL:
			return new PARAM[] { PARAM.FADDR_DEST };
		case COMMAND.JUMP:
			return new PARAM[] { PARAM.LADDR_DEST };
		case COMMAND.FUNCTION:
			return new PARAM[] { PARAM.FADDR_SRC };
		case COMMAND.LABEL:
			return new PARAM[] { PARAM.LADDR_SRC };
		case COMMAND.COMMENT:
			return new PARAM[] { PARAM.PARAM_TEXT };
		default:
			return new PARAM[0];
		}
	}

	public static LINESTATE getLineState(string s)
	{
		int index = Array.IndexOf(lineStateStrings, s);
		// Any unknown mark reads as BLANK, the same as an empty mark.
		return index < 0 ? LINESTATE.BLANK : (LINESTATE)index;
	}

	public static string getLineStateString(LINESTATE lineState)
	{
		return lineStateStrings[(int)lineState];
	}

	public static COMMAND getCommand(string s)
	{
		int index = Array.IndexOf(commandStrings, s);
		// An unknown word gives NONE. The empty word matches index 0 first, so it also gives NONE,
		// and DUMMY is never returned.
		return index < 0 ? COMMAND.NONE : (COMMAND)index;
	}

	public static string getCommandString(COMMAND command)
	{
		// Indexes the array directly, so a value outside the enum throws IndexOutOfRangeException.
		return commandStrings[(int)command];
	}

	public static string getUiText(COMMAND command)
	{
		return uiTexts[(int)command];
	}

	public static COMMAND getCommandByUiText(string s)
	{
		int index = Array.IndexOf(uiTexts, s);
		return index < 0 ? COMMAND.NONE : (COMMAND)index;
	}

	public static bool canHaveBlock(COMMAND command)
	{
		// WAIT is a condition but takes no block.
		return command == COMMAND.IF || command == COMMAND.ELSEIF || command == COMMAND.ELSE
			|| command == COMMAND.WHILE || command == COMMAND.WHILE_1_ || command == COMMAND.FOR;
	}

	public static bool canHaveBlock(string command)
	{
		return canHaveBlock(getCommand(command));
	}

	public static bool mustHaveBlock(COMMAND command)
	{
		return command == COMMAND.MAIN || command == COMMAND.CALLBACK || command == COMMAND.FUNCTION;
	}

	public static bool mustHaveBlock(string command)
	{
		return mustHaveBlock(getCommand(command));
	}

	public static bool IsCondition(COMMAND command)
	{
		// These are the commands whose parameters, in _StmtParams, start with a source, an
		// operator, a source and rop.
		return command == COMMAND.IF || command == COMMAND.ELSEIF || command == COMMAND.WHILE || command == COMMAND.WAIT;
	}

	//a whole enabled line of the command with its parameters undefined
	public static string makeStmt(COMMAND command)
	{
		string stmt = getLineStateString(LINESTATE.ENABLE) + " " + getCommandString(command);
		foreach (PARAM param in _StmtParams(command))
		{
			// Example: LOAD gives "o load param_dest:? param_src:?", BEGIN gives "o begin", and
			// NONE gives "o " with its empty word after the space.
			stmt += " " + makeParam(param);
		}
		return stmt;
	}

	public static string makeStmt(string command)
	{
		return makeStmt(getCommand(command));
	}

	public static string makeParam(PARAM param)
	{
		return paramStrings[(int)param];
	}
}
