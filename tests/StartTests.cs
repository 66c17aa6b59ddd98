using System.IO;
using System.Linq;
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
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	[Fact]
	public void ATaskOnTheCommandLineOpensInTheProgrammingTab()
	{
		string path = Path.Combine(Path.GetTempPath(), "direct.tskx");
		File.WriteAllText(path, "version 4.00\ncm_version 2.0\nplatform OpenCM7.0\no main\no begin\no load param_dest:var:a param_src:dec_num:1\no end\n");
		using (TestScene scene = new TestScene("RPlusTask", path))
		{
			Assert.Equal(new[] { "o main", "o begin", "o load param_dest:var:a param_src:dec_num:1", "o end" }, TSKCommon.srcList.Select(e => e.toString()));
			Assert.Equal(4, TaskEditor.Source.ItemCount);
			Assert.True(scene.editor.programWindow.IsOpened);
			Assert.False(scene.editor.homeWindow.IsOpened);
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}
}
