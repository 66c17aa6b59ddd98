using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

//The program's scene as its start builds it, stepped frame by frame; what it logs is kept
public class TestScene : IDisposable
{
	private readonly TextWriter _console = Console.Out;
	private readonly StringWriter _log = new StringWriter();

	public readonly TaskEditor editor;

	//args as the command line gives them to GUIMainBase (the program's path first)
	public TestScene(params string[] args)
	{
		// Environment.GetCommandLineArgs reads this private field. With no args, the program's
		// path alone is given, as a start without arguments would have it.
		typeof(Environment).GetField("s_commandLineArgs", BindingFlags.NonPublic | BindingFlags.Static)
			.SetValue(null, args.Length > 0 ? args : new[] { "RPlusTask" });
		//what a new process starts with
		TSKCommon.onChangePlatform = null;
		TSKCommon.ClearSrc();
		TaskEditor.IsTutorialMode = true;
		// Set back to null, as a new process has them.
		typeof(Configuration).GetField("_values", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(PlatformPluginsManager).GetField("_bluetooth", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Window.dimStack.GetData().Clear();
		// Output is captured from here on, so what the start prints is in Log too. Dispose puts
		// the old writer back.
		Console.SetOut(_log);
		editor = Program.BuildScene();
		// 3 seconds at 60 frames a second is 180 frames.
		Seconds(3.0f);
	}

	//the program started on a task file of that name in the temporary folder
	public static TestScene OnTask(string name, string version, string platform, params string[] lines)
	{
		// The program's path comes first, and the task file is the one argument after it.
		return new TestScene("RPlusTask", WriteTask(Path.Combine(Path.GetTempPath(), name + ".tskx"), version, platform, lines));
	}

	//a task file in the save format
	public static string WriteTask(string path, string version, string platform, params string[] lines)
	{
		// The three header lines come before the task's own lines; every line ends with \n.
		File.WriteAllText(path, "version 4.00\ncm_version " + version + "\nplatform " + platform + "\n" + string.Join("\n", lines) + "\n");
		return path;
	}

	//the open task's lines as the save format writes them
	public static string[] Source()
	{
		return TSKCommon.srcList.Select(e => e.toString()).ToArray();
	}

	//the keys pressed together in a frame, released in the next
	public static void Keys(params KeyCode[] keys)
	{
		foreach (KeyCode key in keys) PlayerLoop.PressKey(key);
		// One frame with all the keys down, so a chord such as Ctrl+S is seen together.
		PlayerLoop.Step();
		foreach (KeyCode key in keys) PlayerLoop.ReleaseKey(key);
		PlayerLoop.Step();
	}

	public string Log
	{
		get { return _log.ToString(); }
	}

	public void Seconds(float seconds)
	{
		// At 60 frames a second, rounded down: 0.1 s is 6 frames and 2.5 s is 150.
		Frames((int)(seconds * 60));
	}

	public static void Frames(int frames)
	{
		for (; frames > 0; frames--)
		{
			PlayerLoop.Step();
		}
	}

	public void Dispose()
	{
		// Restored before the teardown, so what the teardown prints is not in Log.
		Console.SetOut(_console);
		Destroy(editor);
	}

	//the scene that a part of it belongs to, torn down
	public static void Destroy(Component part)
	{
		Transform root = part.transform;
		while (root.parent != null) root = root.parent;
		// The whole hierarchy goes, not only the part's object; the step lets a frame run with it
		// gone.
		UnityEngine.Object.DestroyImmediate(root.gameObject);
		PlayerLoop.Step();
	}
}
