using System;
using System.IO;

//The Open and Save file dialogs of Windows. There are no Windows dialogs here (no WinForms): this stand-in answers as a user
//who accepts the file the dialog proposes (the folder, name and extension it is given): Open takes it when it exists
//with one of the extensions, Save always; with no name proposed it is a cancel. A failure to build the path is a fail.
public static class DialogHelper
{
	public static void OpenOpenFileDialog(ref string directory, ref string name, ref string extension,
		Action<string> ok, Action<string> cancel, Action fail, string[] extensions)
	{
		_Answer(ref extension, directory, name, ok, cancel, fail, extensions, true);
	}

	public static void OpenSaveFileDialog(ref string directory, ref string name, ref string extension,
		Action<string> ok, Action<string> cancel, Action fail, string[] extensions)
	{
		_Answer(ref extension, directory, name, ok, cancel, fail, extensions, false);
	}

	private static void _Answer(ref string extension, string directory, string name,
		Action<string> ok, Action<string> cancel, Action fail, string[] extensions, bool mustExist)
	{
		if (Array.IndexOf(extensions, extension) < 0)
			extension = extensions[0];
		string path;
		try
		{
			path = Path.GetFullPath(Path.Combine(directory ?? string.Empty, name + "." + extension));
		}
		catch (Exception)
		{
			fail();
			return;
		}
		if (string.IsNullOrEmpty(name) || (mustExist && !File.Exists(path)))
			cancel(path);
		else
			ok(path);
	}
}
