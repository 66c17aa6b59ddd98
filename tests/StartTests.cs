/*
 * Builds the scene in code and checks two things: the program shows the home window at start, and
 * a task given on the command line opens straight in the programming tab.
 */
using UnityEngine;
using Xunit;

//The start: the scene built in code, stepped through Awake, Start and its first seconds
public class StartTests
{
	[Fact]
	public void TheProgramStartsOnTheHomeWindow()
	{
		using (TestScene scene = new TestScene())
		{
			Assert.True(scene.editor.homeWindow.IsOpened);
			Assert.False(scene.editor.progressWindow.IsOpened);

			// Quitting first asks for confirmation, and Escape closes the confirm window without
			// quitting.
			scene.editor.SendMessage("OnClickQuit");
			Assert.Equal("Quit R+Task?", scene.editor.confirmWindow.textViewer.label.text);
			TestScene.Keys(KeyCode.Escape);
			Assert.False(scene.editor.confirmWindow.IsOpened);
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	[Fact]
	public void ATaskOnTheCommandLineOpensInTheProgrammingTab()
	{
		string[] lines = { "o main", "o begin", "o load param_dest:var:a param_src:dec_num:1", "o end" };
		// The task has four lines, so the list holds four rows.
		using (TestScene scene = TestScene.OnTask("direct", "2.0", "OpenCM7.0", lines))
		{
			Assert.Equal(lines, TestScene.Source());
			Assert.Equal(4, TaskEditor.Source.ItemCount);
			Assert.True(scene.editor.programWindow.IsOpened);
			Assert.False(scene.editor.homeWindow.IsOpened);
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}
}
