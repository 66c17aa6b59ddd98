/*
 * Drives the open task's editor the way a user would, through simulated clicks on its rows and key
 * chords, then checks TaskEditor.Source's picked items and the task's source lines. Each test
 * opens its own TestScene in a using block, so the scene is disposed even when an assertion fails.
 * TaskEditor.Source, TSKCommon.srcList, the system clipboard, the configuration and the HOME
 * variable are shared static state, and each test sets up the part it uses. The last two tests
 * point the file window at temporary folders instead of an open task.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

//Editing the open task's lines as the programming tab does: clicks on rows, keys through GUIMainBase
public class EditingTests
{
	/// <summary>
	/// Five lines, indexes 0 to 4: main, its begin, two loads and the end, so index 2 is the first
	/// load and index 3 the second.
	/// </summary>
	private static readonly string[] lines = {
		"o main", "o begin", "o load param_dest:var:a param_src:dec_num:1", "o load param_dest:var:b param_src:dec_num:2", "o end",
	};

	private static TestScene Open()
	{
		// Every test starts from these same five lines on the OpenCM7.0 platform with version 2.0.
		return TestScene.OnTask("editing", "2.0", "OpenCM7.0", lines);
	}

	/// <summary>
	/// Held keys are pressed and a frame is stepped before OnClick, so they are down when the click
	/// runs. They are released and another frame is stepped, so the next click starts with no
	/// modifier.
	/// </summary>
	private static void Click(int line, params KeyCode[] held)
	{
		foreach (KeyCode key in held) PlayerLoop.PressKey(key);
		PlayerLoop.Step();
		TaskEditor.Source.items[line].SendMessage("OnClick");
		foreach (KeyCode key in held) PlayerLoop.ReleaseKey(key);
		PlayerLoop.Step();
	}

	[Fact]
	public void ClicksPickALineARangeOrOneMore()
	{
		using (TestScene scene = Open())
		{
			Click(1);
			Click(3, KeyCode.LeftShift);
			// The picked set is sorted before comparing, so only membership is checked; a
			// shift-click from 1 to 3 also takes the line between them.
			Assert.Equal(new[] { 1, 2, 3 }, TaskEditor.Source.PickedItems.Select(i => i.ItemIndex).OrderBy(i => i));
			Assert.Equal(3, TaskEditor.Source.PickedLast.ItemIndex);

			// A control-click on 2, already inside the range, takes it out and leaves 1 and 3.
			Click(2, KeyCode.LeftControl);
			Assert.Equal(new[] { 1, 3 }, TaskEditor.Source.PickedItems.Select(i => i.ItemIndex).OrderBy(i => i));
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	//the keys that the context menu names, on the line picked by its number; a new task's lines all in view
	[Fact]
	public void TheMenuKeysEditTheLinePickedByItsNumber()
	{
		using (TestScene scene = Open())
		{
			TaskEditor.Source.indexList.items[2].SendMessage("OnClick");
			Assert.Equal(2, TaskEditor.Source.PickedLast.ItemIndex);
			TestScene.Keys(KeyCode.LeftControl, KeyCode.E);
			Assert.Equal("x load param_dest:var:a param_src:dec_num:1", TestScene.Source()[2]);
			TestScene.Keys(KeyCode.Delete);
			Assert.Equal(new[] { "o main", "o begin", "o load param_dest:var:b param_src:dec_num:2", "o end" }, TestScene.Source());
			// Backspace leaves a blank line at index 2 instead of removing it.
			TestScene.Keys(KeyCode.Backspace);
			Assert.Equal(TSKCommand.LINESTATE.BLANK, TSKCommon.srcList[2].lineState);

			scene.editor.OnClickNewFile();
			scene.editor.confirmWindow.okButton.SendMessage("OnClick");
			scene.editor.controllerWindow.okButton.SendMessage("OnClick");
			TaskEditor.Source.Pick(2, SelectedState.Selected1);
			// Sixteen presses of Space take the new task to 20 rows, and every row must still be
			// active in the hierarchy.
			for (int i = 0; i < 16; i++) TestScene.Keys(KeyCode.Space);
			Assert.Equal(20, TaskEditor.Source.ItemCount);
			Assert.All(TaskEditor.Source.items, line => Assert.True(line.CachedGameObject.activeInHierarchy));
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	[Fact]
	public void UndoRestoresTheLinesAndRedoRepeatsTheChange()
	{
		using (TestScene scene = Open())
		{
			Click(2);
			// DeleteLine is called directly, not through a key, and undo must still bring the line
			// back in both the source and the list's rows.
			TaskEditor.Source.DeleteLine();
			Assert.Equal(lines.Length - 1, TSKCommon.srcList.Count);

			TestScene.Keys(KeyCode.LeftControl, KeyCode.Z);
			Assert.Equal(lines, TestScene.Source());
			Assert.Equal(lines.Length, TaskEditor.Source.ItemCount);

			// Control+Shift+Z redoes the deletion, leaving every line but index 2.
			TestScene.Keys(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Z);
			Assert.Equal(lines.Where((l, i) => i != 2), TestScene.Source());
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	[Fact]
	public void CopiedLinesArePastedOverThePickedLine()
	{
		using (TestScene scene = Open())
		{
			Click(2);
			Click(3, KeyCode.LeftShift);
			TestScene.Keys(KeyCode.LeftControl, KeyCode.C);
			Assert.Equal(TaskEditor.Source.copiedFormat, ClipboardHelper.GetFormat());

			Click(4);
			TestScene.Keys(KeyCode.LeftControl, KeyCode.V);
			// The two copied loads land at indexes 4 and 5, right after the originals; only the
			// first six lines are compared.
			Assert.Equal(lines.Take(4).Concat(lines.Skip(2).Take(2)).Concat(lines.Skip(5)), TestScene.Source().Take(6));

			Click(2);
			TestScene.Keys(KeyCode.LeftControl, KeyCode.X);
			Assert.Equal(lines[3], TestScene.Source()[2]);

			//the lines of a copy are pasted, a copied block among them is passed over
			string line = "o load param_dest:var:c param_src:dec_num:3";
			// The clipboard is written by hand in the copy's format: the format header, then one
			// entry per line, each ended by a newline.
			GUIUtility.systemCopyBuffer = TaskEditor.Source.copiedFormat + "\nLine(@)" + line + "\nBlock(@)" + line + "\n";
			Click(2);
			TestScene.Keys(KeyCode.LeftControl, KeyCode.V);
			Assert.Equal(new[] { line, lines[2] }, TestScene.Source().Skip(2).Take(2));
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	[Fact]
	public void TheFileWindowListsFoldersAndTaskFilesAndOpensThePickedOne()
	{
		string folder = Path.Combine(Path.GetTempPath(), "rplustask-files");
		// Leftovers from an earlier run are removed first, so the listing holds only the entries
		// made here.
		if (Directory.Exists(folder)) Directory.Delete(folder, true);
		Directory.CreateDirectory(Path.Combine(folder, "sub"));
		TestScene.WriteTask(Path.Combine(folder, "a.tskx"), "2.0", "OpenCM7.0", lines);
		File.WriteAllText(Path.Combine(folder, "b.txt"), "");
		Configuration.SetValue("dialogPathKey", folder);
		using (TestScene scene = new TestScene())
		{
			scene.editor.OnClickOpen();
			UIList3 files = scene.editor.fileWindow.fileList;
			// The listing shows the parent entry, the folder and then the task file; b.txt is left
			// out.
			Assert.Equal(new[] { "..", "sub", "a.tskx" }, files.GetColumns<string>(1));

			files.Pick(2, SelectedState.Selected1);
			scene.editor.fileWindow.okButton.SendMessage("OnClick");
			// A tenth of a second is run so the picked file has loaded before its lines are
			// checked.
			scene.Seconds(0.1f);
			Assert.Equal(lines, TestScene.Source());
			Assert.True(scene.editor.programWindow.IsOpened);
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	[Fact]
	public void WithoutADocumentsFolderTheFileWindowOpensInTheHomeFolder()
	{
		string home = Path.Combine(Path.GetTempPath(), "rplustask-home");
		if (Directory.Exists(home)) Directory.Delete(home, true);
		Directory.CreateDirectory(home);
		string before = System.Environment.GetEnvironmentVariable("HOME");
		System.Environment.SetEnvironmentVariable("HOME", home);
		// With dialogPathKey empty, the window falls back to HOME, which points here at a fresh
		// temporary folder.
		Configuration.SetValue("dialogPathKey", string.Empty);
		try
		{
			using (TestScene scene = new TestScene())
			{
				scene.editor.OnClickOpen();
				Assert.Equal(home, scene.editor.fileWindow.pathLabel.text);
				Assert.DoesNotContain("Exception", scene.Log);
			}
		}
		finally
		{
			// HOME is process-wide, so it is put back even when an assertion fails.
			System.Environment.SetEnvironmentVariable("HOME", before);
		}
	}
}
