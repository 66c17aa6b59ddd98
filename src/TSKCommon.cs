/*
 * Keeps the open task as shared static state: its lines in srcList, its platform with a change
 * callback, its version and its name. Reading a file strips the header and a trailing checksum,
 * stores the lines in srcList and numbers them. It then builds a TreeNode tree in which each
 * begin…end block, or a single unbraced line, hangs under the command it belongs to. The other
 * methods collect variable, function and label names from srcList and check typed names and
 * numbers.
 */
using System;
using System.IO;
using System.Collections.Generic;

//The task that is open: its lines, its controller, and the block tree built from the lines
public static class TSKCommon
{
	private static string _platform = string.Empty;

	public static List<Element> srcList = new List<Element>();

	public static string PlatformVersion = "2.0";

	public static string currentSourceName = string.Empty;

	public static Action onChangePlatform;

	public static string Platform
	{
		get
		{
			return _platform;
		}
		set
		{
			// The callback runs on every assignment, even when the value is unchanged; reading a
			// file and ClearSrc both assign.
			_platform = value;
			if (onChangePlatform != null) onChangePlatform();
		}
	}

	public static bool IsOpen
	{
		get
		{
			return srcList != null && srcList.Count > 0;
		}
	}

	//reads a task file: the header lines (version, cm_version, platform), then one line a statement
	public static TreeNode makeSrcTree(TextReader reader)
	{
		List<string> lines = new List<string>();
		string line;
		string version = "1.0";
		string platform = string.Empty;
		while ((line = reader.ReadLine()) != null)
		{
			line = line.TrimStart('\uFEFF');
			// Header lines count only before the first kept line. Once any line is kept, even a
			// blank one, a later header line is read as a statement. The version line's value is
			// dropped; "cm_version 1.2" gives "1.2", read after the first 11 characters.
			if (lines.Count == 0 && line.StartsWith("version ")) continue;
			if (lines.Count == 0 && line.StartsWith("cm_version ")) { version = line.Substring(11).Trim(); continue; }
			if (lines.Count == 0 && line.StartsWith("platform ")) { platform = line.Substring(9).Trim(); continue; }
			lines.Add(line);
		}
		//a .tsk ends with two checksum bytes
		if (lines.Count > 0 && lines[lines.Count - 1].Trim().Length > 0 && new Element(lines[lines.Count - 1]).command == TSKCommand.COMMAND.NONE)
		{
			// The last line is dropped when it is not blank and Element reads no command from it.
			// It is put back with its last one or two characters cut if that shorter text does
			// read as a command; if neither does, the line is lost.
			string last = lines[lines.Count - 1];
			lines.RemoveAt(lines.Count - 1);
			for (int cut = 1; cut <= 2 && cut < last.Length; cut++)
			{
				if (new Element(last.Substring(0, last.Length - cut)).command != TSKCommand.COMMAND.NONE)
				{
					lines.Add(last.Substring(0, last.Length - cut));
					break;
				}
			}
		}
		List<Element> list = lines.ConvertAll(line => new Element(line));
		PlatformVersion = version;
		// srcList is stored before Platform is set, so a handler of onChangePlatform sees the new
		// lines.
		srcList = list;
		Platform = platform;
		UpdateLineNumber(false);
		return makeSrcTree(list);
	}

	//the block tree: a block command holds its begin, its lines and its end; a command that may have a block and has no begin holds the one line after it
	public static TreeNode makeSrcTree(List<Element> list)
	{
		TreeNode root = new TreeNode(new Element());
		int i = 0;
		while (i < list.Count)
		{
			if (list[i].command == TSKCommand.COMMAND.BEGIN)
			{
				// A begin the statement parser left behind, such as one after a command that takes
				// no block, hangs on the last top-level node, or on the empty root at the start of
				// the list.
				i = _AddBlock(root.hasChild() ? root.getLastChild() : root, list, i);
			}
			else
			{
				i = _AddStatement(root, list, i);
			}
		}
		return root;
	}

	private static int _AddStatement(TreeNode parent, List<Element> list, int i)
	{
		TreeNode node = new TreeNode(list[i++]);
		parent.addChild(node);
		TSKCommand.COMMAND command = node.getElement().command;
		if (i < list.Count && list[i].command == TSKCommand.COMMAND.BEGIN
			&& (TSKCommand.canHaveBlock(command) || TSKCommand.mustHaveBlock(command)))
		{
			return _AddBlock(node, list, i);
		}
		// A command that can have a block but has no begin takes the next line as its body. This
		// works recursively, so "if, while, load" nests twice, and each such body gets an end
		// Element made here that is not in srcList.
		if (i < list.Count && list[i].command != TSKCommand.COMMAND.END && TSKCommand.canHaveBlock(command))
		{
			i = _AddStatement(node, list, i);
			node.addChild(new Element(TSKCommand.makeStmt(TSKCommand.COMMAND.END)));
		}
		return i;
	}

	//list[i] is a begin; the block ends with its end
	private static int _AddBlock(TreeNode owner, List<Element> list, int i)
	{
		// If there is no matching end, the block runs to the end of the list.
		owner.addChild(list[i++]);
		while (i < list.Count)
		{
			if (list[i].command == TSKCommand.COMMAND.END)
			{
				owner.addChild(list[i++]);
				break;
			}
			if (list[i].command == TSKCommand.COMMAND.BEGIN)
			{
				i = _AddBlock(owner.getLastChild(), list, i);
			}
			else
			{
				i = _AddStatement(owner, list, i);
			}
		}
		return i;
	}

	public static void UpdateLineNumber(bool updateLevel)
	{
		for (int i = 0; i < srcList.Count; i++)
		{
			srcList[i].realLineNumber = i + 1;
			srcList[i].virtualLineNumber = i + 1;
		}
		if (updateLevel)
		{
			makeSrcTree(srcList);
		}
	}

	public static void ClearSrc()
	{
		srcList = new List<Element>();
		currentSourceName = string.Empty;
		Platform = string.Empty;
	}

	public static void DefaultSrc()
	{
		srcList = new List<Element>();
		srcList.Add(new Element(TSKCommand.makeStmt(TSKCommand.COMMAND.MAIN)));
		srcList.Add(new Element(TSKCommand.makeStmt(TSKCommand.COMMAND.BEGIN)));
		srcList.Add(new Element());
		srcList.Add(new Element(TSKCommand.makeStmt(TSKCommand.COMMAND.END)));
		UpdateLineNumber(true);
	}

	//an editor always has a line to write on
	public static void MinimumSrc()
	{
		if (srcList.Count == 0)
		{
			srcList.Add(new Element());
		}
		UpdateLineNumber(true);
	}

	public static string[] getVarList()
	{
		List<string> names = new List<string>();
		foreach (Element e in srcList)
		{
			foreach (string param in e.paramList)
			{
				string[] tokens = param.Split(':');
				string name = null;
				// Example: "param_src:var:speed" gives speed and "param_var:i" gives i;
				// "param_src:?" has two tokens and is skipped. Names keep first-seen order with no
				// repeats.
				if ((tokens[0] == "param_dest" || tokens[0] == "param_src") && tokens.Length > 2 && tokens[1] == "var") name = tokens[2];
				else if (tokens[0] == "param_var") name = tokens[1];
				if (name != null && name != "?" && !names.Contains(name)) names.Add(name);
			}
		}
		return names.ToArray();
	}

	public static string[] getFunctionList()
	{
		return _GetNames(TSKCommand.COMMAND.FUNCTION);
	}

	public static string[] getLabelList()
	{
		return _GetNames(TSKCommand.COMMAND.LABEL);
	}

	private static string[] _GetNames(TSKCommand.COMMAND command)
	{
		List<string> names = new List<string>();
		foreach (Element e in srcList)
		{
			if (e.command == command && e.paramList.Count > 0)
			{
				string name = Tool.SplitColon(e.paramList[0])[1];
				// The name is the second field of the first parameter; "?" marks an unnamed one,
				// which is skipped.
				if (name != "?" && !names.Contains(name)) names.Add(name);
			}
		}
		return names.ToArray();
	}

	//a variable, function or label name: a letter or '_', then letters, digits or '_'
	public static bool CheckNameString(string text)
	{
		// char.IsLetter accepts any Unicode letter; "_a1" passes, while "1a" and the empty string
		// fail.
		if (string.IsNullOrEmpty(text) || !(char.IsLetter(text[0]) || text[0] == '_')) return false;
		foreach (char c in text)
		{
			if (!(char.IsLetterOrDigit(c) || c == '_')) return false;
		}
		return true;
	}

	public static bool CheckNumberString(string text)
	{
		return isNumber(text);
	}

	public static bool CheckNameOrNumberString(string text)
	{
		return CheckNameString(text) || isNumber(text);
	}

	public static bool CheckNameOrNumberString(string text, int min, int max)
	{
		long number;
		// Text that parses as a number is judged only by the inclusive range: with 0 and 255,
		// "300" fails and "speed" passes as a name.
		if (long.TryParse(text, out number)) return min <= number && number <= max;
		return CheckNameString(text);
	}

	public static bool isNumber(string text)
	{
		long number;
		// Accepts a leading sign and surrounding white space in the current culture; "5.0" and
		// values beyond the range of long fail.
		return long.TryParse(text, out number);
	}

	public static bool IsControllerCategory(string category)
	{
		return category == "cm" || category == "motion" || category == "aux";
	}

	public static bool IsDynamixelCategory(string category)
	{
		return category == "motor" || category == "motor2" || category == "motor3" || category == "motor4" || category == "s1" || category == "ir_array";
	}

	//devices the module item window edits: Dynamixel devices and the remote ones
	public static bool IsModuleCategory(string category)
	{
		return IsDynamixelCategory(category) || category == "smart" || category == "player";
	}
}
