/*
 * Runs whole editor workflows through a TestScene: each test builds the scene, sometimes started
 * on a task file written to the temporary folder, acts through the same window methods, button
 * clicks and key presses the program uses, and steps frames so that deferred work runs. Results
 * are read back from the open task's lines, from the files written and from the captured console
 * log, and most tests end by checking that the log holds no "Exception". The tests share static
 * state (the open task, Configuration values, temporary files), and several that change a
 * preference or an environment variable put it back in a finally block.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

//The editor's workflows, started where the program starts them
public class WorkflowTests
{
	[Fact]
	public void ANewTaskAsksForItsControllerAndWritesAnInstructionWithAVariable()
	{
		using (TestScene scene = new TestScene())
		{
			TaskEditor editor = scene.editor;
			// A new task starts as four lines: main, begin, one blank line and end.
			editor.OnClickNewFile();
			// Seconds(0.1f) steps 6 frames (0.1 × 60, truncated to int).
			scene.Seconds(0.1f);
			Assert.True(editor.programWindow.IsOpened);
			Assert.Equal(new[] { "o main", "o begin", " ", "o end" }, TestScene.Source());

			ControllerWindow controller = editor.controllerWindow;
			Assert.True(controller.IsOpened);
			// The row is found by its name column rather than by a fixed position, so the test
			// does not depend on the list's order.
			controller.controllerList.Pick(controller.controllerList.GetColumns<string>((int)Index.Controller.Name).ToList().IndexOf("CM-530"), SelectedState.Selected1);
			controller.versionTab.Tab((int)Index.ControllerVersion.Ver1);
			controller.okButton.SendMessage("OnClick");
			scene.Seconds(0.1f);
			Assert.Equal("CM-530", TSKCommon.Platform);
			Assert.Equal("1.0", TSKCommon.PlatformVersion);

			WorkspaceWindow workspace = editor.programWindow.workspaceWindow;
			TaskEditor.Source.Pick(2, SelectedState.Selected1);
			workspace.InsertInstructionOnDoubleClick("load");
			scene.Seconds(0.1f);
			Assert.Equal("o load param_dest:? param_src:?", TestScene.Source()[2]);

			// EditBlock opens the operand window for the focused block, which the result shows to
			// be param_dest.
			workspace.EditBlock();
			scene.Seconds(0.1f);
			DeviceVariableWindow operand = editor.programWindow.deviceVariableWindow;
			Assert.True(operand.IsOpened);
			operand.categoryList.Pick(operand.categoryList.GetColumns<string>((int)Index.ParameterCate.Key).ToList().IndexOf("var"), SelectedState.Selected1);
			scene.Seconds(0.1f);
			ParamVariableWindow variable = (ParamVariableWindow)operand.currentWindow;
			variable.inputVariable.text = "speed";
			operand.okButton.SendMessage("OnClick");
			scene.Seconds(0.1f);
			Assert.Equal("o load param_dest:var:speed param_src:?", TestScene.Source()[2]);
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	[Fact]
	public void ATaskSavedUnderANameIsOpenedAgainFromTheRecentList()
	{
		string folder = Path.Combine(Path.GetTempPath(), "rplustask-save");
		// The folder is emptied first, so the saved file and the recent list's entry both come
		// from this run.
		if (Directory.Exists(folder)) Directory.Delete(folder, true);
		Directory.CreateDirectory(folder);
		Configuration.SetValue("dialogPathKey", folder);
		using (TestScene scene = new TestScene())
		{
			TaskEditor editor = scene.editor;
			//a language without a folder for one of the categories has the others
			ExampleLanguagePack pack = new ExampleLanguagePack("en", "BuiltInExample", new[] { "BIOLOID", "MINI" }, new Texture2D[2], new Texture2D[2]);
			// Of the two product names, only the first has a category.
			Assert.Equal(new[] { "BIOLOID" }, pack.categories.Select(c => c.productName));
			editor.OnClickExampleTab();
			BuiltInExamplesWindow examples = editor.homeWindow.builtInExampleWindow;
			// The example is picked by position in each of the three lists.
			examples.exampleCategoryList.Pick(1, SelectedState.Selected1);
			examples.exampleLevelList.Pick(0, SelectedState.Selected1);
			examples.exampleTaskList.Pick(0, SelectedState.Selected1);
			examples.confirmBtn.SendMessage("OnClick");
			scene.Seconds(0.1f);
			Assert.True(editor.programWindow.IsOpened);
			Assert.Equal("CM-530", TSKCommon.Platform);
			string[] example = TestScene.Source();

			editor.OnClickSave();
			editor.fileWindow.nameInput.text = "mine";
			editor.fileWindow.okButton.SendMessage("OnClick");
			scene.Seconds(0.1f);
			string saved = Path.Combine(folder, "mine.tskx");
			// The saved file is the three header lines the save format writes, the version from
			// the picked example's platform among them, followed by the example's lines unchanged.
			Assert.Equal(new[] { "version 4.00", "cm_version 1.0", "platform CM-530" }.Concat(example), File.ReadAllLines(saved));

			editor.OnClickClose();
			// Closing asks first; its OK leaves no task open and shows the home window again.
			editor.confirmWindow.okButton.SendMessage("OnClick");
			scene.Seconds(0.1f);
			Assert.False(TSKCommon.IsOpen);
			Assert.True(editor.homeWindow.IsOpened);

			editor.OnClickRecentlyTab();
			RecentProjectWindow recent = editor.homeWindow.recentProjectWindow;
			// Row 0 of the recent list is, as the assertion below shows, the file saved just
			// before.
			recent.recentFileList.Pick(0, SelectedState.Selected1);
			recent.confirmButton.SendMessage("OnClick");
			scene.Seconds(0.1f);
			Assert.Equal(example, TestScene.Source());
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	[Fact]
	public void CheckingTheTaskCompilesItAndListsItsErrors()
	{
		using (TestScene scene = new TestScene())
		{
			TaskEditor editor = scene.editor;
			editor.OnClickNewFile();
			// OK without a choice accepts the controller window's default controller.
			editor.controllerWindow.okButton.SendMessage("OnClick");
			TaskEditor.Source.Pick(2, SelectedState.Selected1);
			editor.programWindow.workspaceWindow.InsertInstructionOnDoubleClick("load");
			ErrorOutLineWindow check = editor.programWindow.errorWindow;
			// Opening the Error tab checks the task at once; the load with "?" operands gives one
			// error.
			editor.programWindow.outlineTabGroup.Tab((int)Index.OutlineTab.Error);
			scene.Seconds(0.1f);
			Assert.Equal("Bad!", check.resultTitleLabel.text);
			Assert.Equal(new[] { 3 }, check.resultList.GetColumns<int>((int)Index.Error.LineNumber));
			Assert.True(check.IsOpened);

			TSKCommon.srcList[2] = new Element("o load param_dest:var:a param_src:dec_num:1");
			check.checkRuleButton.SendMessage("OnClick");
			scene.Seconds(0.1f);
			Assert.Equal("Good!", check.resultTitleLabel.text);
			// The count is the variables used against the platform's limit; the task now uses one,
			// a.
			Assert.Equal("1/" + HwProperty.GetTaskLimit().max_num_of_var, check.variableCountLabel.text);
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	/// <summary>
	/// Opens job.tskx in the temporary folder; the tests that save read that file back.
	/// </summary>
	private static TestScene OpenTask(params string[] lines)
	{
		return TestScene.OnTask("job", "2.0", "OpenCM7.0", lines);
	}

	[Fact]
	public void AVariableIsListedAndRenamedWhereverItIsUsed()
	{
		using (TestScene scene = OpenTask("o main", "o begin", "o load param_dest:var:count param_src:dec_num:1",
			"o compute param_dest:var:total param_src:var:total aop:+ param_src:var:count", "o end"))
		{
			ProgrammingWindow program = scene.editor.programWindow;
			program.outlineTabGroup.Tab((int)Index.OutlineTab.Variable);
			VariableOutLineWindow variables = program.variableWindow;
			// total is used twice in the compute line but listed once.
			Assert.Equal(new[] { "count", "total" }, variables.outlineList.GetColumns<string>((int)Index.Variable.Name));

			variables.outlineList.Pick(0, SelectedState.Selected1);
			variables.replaceButton.SendMessage("OnClick");
			variables.replaceWindow.replaceInput.text = "step";
			variables.replaceWindow.okButton.SendMessage("OnClick");
			scene.Seconds(0.1f);
			// Renaming replaces the variable in every line where it appears, as destination and as
			// source.
			Assert.Equal("o load param_dest:var:step param_src:dec_num:1", TestScene.Source()[2]);
			Assert.Equal("o compute param_dest:var:total param_src:var:total aop:+ param_src:var:step", TestScene.Source()[3]);
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	//the item lists of the operand window: a controller item, and a Dynamixel item with the ID picked in its popup
	[Fact]
	public void AControllerItemAndADynamixelItemWithItsIdArePickedForTheOperands()
	{
		using (TestScene scene = TestScene.OnTask("items", "1.0", "CM-530", "o main", "o begin", "o load param_dest:? param_src:?", "o end"))
		{
			DeviceVariableWindow operand = scene.editor.programWindow.deviceVariableWindow;
			System.Func<int, string, ParamAddressItemWindowBase> open = (block, category) =>
			{
				Focus(2, block);
				scene.editor.programWindow.workspaceWindow.EditBlock();
				operand.categoryList.Pick(operand.categoryList.GetColumns<string>((int)Index.ParameterCate.Key).ToList().IndexOf(category), SelectedState.Selected1);
				scene.Seconds(0.1f);
				return (ParamAddressItemWindowBase)operand.currentWindow;
			};
			ParamAddressItemWindowBase controller = open(1, "cm");
			//the rows show the names their keys give
			Assert.Equal("Controller", operand.categoryList.items.First(row => row.GetData<string>((int)Index.ParameterCate.Key) == "cm").label.text);
			UIItemBase led = controller.itemList.items.First(row => row.label.text == "LED");
			Assert.Equal("led", led.GetRowWidget((int)ListItem.Icon).spriteName);
			led.SendMessage("OnClick");
			operand.okButton.SendMessage("OnClick");
			scene.Seconds(0.1f);
			// The item's number, not its label, is what the line stores.
			Assert.Equal("o load param_dest:cm:1005 param_src:?", TestScene.Source()[2]);

			ParamModuleItemWindow motor = (ParamModuleItemWindow)open(2, "motor");
			motor.idPopupList.popupButton.SendMessage("OnClick");
			Assert.True(motor.idPopupList.listWindow.IsOpened);
			// Picking an ID in the popup closes the popup's list; the ID is written between the
			// category and the item number.
			motor.idPopupList.popupList.items.First(row => row.label.text == "3").SendMessage("OnClick");
			Assert.False(motor.idPopupList.listWindow.IsOpened);
			motor.itemList.items.First(row => row.label.text == "LED").SendMessage("OnClick");
			operand.okButton.SendMessage("OnClick");
			scene.Seconds(0.1f);
			Assert.Equal("o load param_dest:cm:1005 param_src:motor:3:2002", TestScene.Source()[2]);
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	[Fact]
	public void AFunctionIsCalledFromTheOutlineRenamedAndTextIsFound()
	{
		using (TestScene scene = OpenTask("o main", "o begin", " ", "o end", "o function faddr_src:blink", "o begin", "o end"))
		{
			ProgrammingWindow program = scene.editor.programWindow;
			TaskEditor.Source.Pick(2, SelectedState.Selected1);
			program.outlineTabGroup.Tab((int)Index.OutlineTab.Function);
			Assert.Equal(new[] { "blink" }, program.functionWindow.outlineList.GetColumns<string>((int)Index.Function.Name));
			program.functionWindow.outlineList.Pick(0, SelectedState.Selected1);
			program.functionWindow.insertButton.SendMessage("OnClick");
			scene.Seconds(0.1f);
			Assert.Equal("o call faddr_dest:blink", TestScene.Source()[2]);

			program.functionWindow.replaceButton.SendMessage("OnClick");
			program.functionWindow.replaceWindow.replaceInput.text = "flash";
			program.functionWindow.replaceWindow.okButton.SendMessage("OnClick");
			scene.Seconds(0.1f);
			// Renaming a function changes both its definition and each call to it.
			Assert.Equal("o call faddr_dest:flash", TestScene.Source()[2]);
			Assert.Equal("o function faddr_src:flash", TestScene.Source()[4]);

			program.outlineTabGroup.Tab((int)Index.OutlineTab.Search);
			program.searchWindow.searchInput.text = "flash";
			program.searchWindow.findButton.SendMessage("OnClick");
			scene.Seconds(0.1f);
			// The search reports 1-based line numbers, so srcList indices 2 and 4 come out as 3
			// and 5.
			Assert.Equal(new[] { 3, 5 }, program.searchWindow.resultList.GetColumns<int>((int)Index.Result.LineNumber));
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	[Fact]
	public void EscapeAndReturnAnswerTheQuestionAndCtrlSSaves()
	{
		using (TestScene scene = OpenTask("o main", "o begin", "o end"))
		{
			TaskEditor editor = scene.editor;
			editor.OnClickNewFile();
			Assert.True(editor.confirmWindow.IsOpened);
			Assert.Equal("Close the current task? Changes that are not saved will be lost.", editor.confirmWindow.textViewer.label.text);
			// Keys presses Escape in one frame and releases it in the next; Escape cancels the
			// question and leaves the task's three lines as they were.
			TestScene.Keys(KeyCode.Escape);
			Assert.False(editor.confirmWindow.IsOpened);
			Assert.Equal(3, TSKCommon.srcList.Count);

			TSKCommon.srcList.Insert(2, new Element("o exit"));
			// Ctrl+S saves to the open file's own path without a file dialog, and Single checks
			// that exactly one toast is shown.
			TestScene.Keys(KeyCode.LeftControl, KeyCode.S);
			Assert.Contains("o exit", File.ReadAllLines(Path.Combine(Path.GetTempPath(), "job.tskx")));
			Assert.Equal("Saved.", UnityEngine.Object.FindObjectsOfType<UIToastWindow>().Single().label.text);

			editor.OnClickNewFile();
			// Return answers yes, so the task is replaced by the four-line skeleton of a new task.
			TestScene.Keys(KeyCode.Return);
			Assert.False(editor.confirmWindow.IsOpened);
			Assert.Equal(new[] { "o main", "o begin", " ", "o end" }, TestScene.Source());

			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	[Fact]
	public void TheListingIsExportedAsTextAndAsPictureOnTheDesktop()
	{
		string home = Path.Combine(Path.GetTempPath(), "rplustask-home");
		Directory.CreateDirectory(Path.Combine(home, "Desktop"));
		string before = System.Environment.GetEnvironmentVariable("HOME");
		// HOME is pointed at a temporary folder so the export lands on its Desktop rather than the
		// user's; the finally block restores it.
		System.Environment.SetEnvironmentVariable("HOME", home);
		try
		{
			using (TestScene scene = OpenTask("o main", "o begin", "o load param_dest:var:a param_src:dec_num:7", "o end"))
			{
				PrintDocumentWindow print = scene.editor.programWindow.printWindow;
				TestScene.Keys(KeyCode.LeftControl, KeyCode.P);
				Assert.True(print.IsOpened);
				// Toggle 1 chooses the text export, as the .txt file read below shows.
				print.typeToggleButtons[1].SendMessage("OnClick");
				print.okButton.SendMessage("OnClick");
				// One second is 60 frames, to give the export time to write its file.
				scene.Seconds(1.0f);
				string[] text = File.ReadAllLines(Path.Combine(home, "Desktop", "NORSALIO", "job", "job.txt"));
				Assert.Equal("  [OpenCM7.0] - job.tskx", text[0]);
				// One header line comes before the four source lines, so the load at srcList index
				// 2 is text[3].
				Assert.Equal(5, text.Length);
				Assert.Contains("a", text[3]);
				Assert.Contains("7", text[3]);

				// The window is opened again, because its OK closed it.
				print.Open();
				print.typeToggleButtons[0].SendMessage("OnClick");
				print.okButton.SendMessage("OnClick");
				scene.Seconds(1.0f);
				byte[] png = File.ReadAllBytes(Path.Combine(home, "Desktop", "NORSALIO", "job", "job.png"));
				// A PNG file starts with these four signature bytes.
				Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
				//the listing is shown in a folder window where the platform has explorer.exe
				Assert.All(scene.Log.Split('\n').Where(l => l.StartsWith("Exception:")), l => Assert.Contains("Win32Exception", l));
			}
		}
		finally
		{
			System.Environment.SetEnvironmentVariable("HOME", before);
		}
	}

	//a page of the picture ends before a line whose wrapped rest would pass its last row; the next page begins with it
	[Fact]
	public void APageOfTheListingsPictureEndsBeforeALineThatWrapsPastIt()
	{
		// Thirty comparisons joined by && make an if line long enough to wrap over several rows.
		string condition = string.Join(" rop:&& ", Enumerable.Range(0, 30).Select(k => "param_src:var:variable" + k + " lop:== param_src:dec_num:" + k));
		string load = "o load param_dest:var:a param_src:dec_num:1";
		using (TestScene scene = OpenTask(new[] { "o main", "o begin" }.Concat(Enumerable.Repeat(load, 45)).Concat(new[] { "o if " + condition + " rop:then", load, "o end" }).ToArray()))
		{
			SourceImageCaptureWindow capture = scene.editor.printTargetWindow;
			// The first page stops before the if line and returns 47, the index where the next
			// page starts.
			Assert.Equal(47, capture.LoadTaskSourceImage(0));
			// One frame is stepped so the page's printed lines are built before they are counted.
			PlayerLoop.Step();
			// The highest printed line number is 47, the last load at index 46, so the if line is
			// not on this page.
			Assert.Equal(47, capture.itemRoot.GetComponentsInChildren<UIPrintLine>(true).Max(line => line.lineNumber));
		}
	}

	[Fact]
	public void TheContextMenuOfARightClickedLineDisablesAndClearsIt()
	{
		using (TestScene scene = OpenTask("o main", "o begin", "o load param_dest:var:a param_src:dec_num:1", "o end"))
		{
			UIContextMenuWindow menu = scene.editor.contextMenuWindow;
			System.Action<string> run = name => menu.GetComponentsInChildren<UICommonButton>().First(b => b.label.text == name).SendMessage("OnClick");
			// Holding mouse button 1 while the row is clicked makes the click a right click, which
			// opens the context menu.
			PlayerLoop.PressMouse(1);
			PlayerLoop.Step();
			TaskEditor.Source.items[2].SendMessage("OnClick");
			PlayerLoop.ReleaseMouse(1);
			scene.Seconds(0.1f);
			Assert.True(menu.IsOpened);
			System.Func<string, UILabel> key = name => menu.GetComponentsInChildren<UICommonButton>().First(b => b.label.text == name).GetComponentsInChildren<UIShortcutLabel>().Single().CachedLabel;
			Assert.Equal("Ctrl+E", key("Enable/Disable").text);
			run("Enable/Disable");
			Assert.False(menu.IsOpened);
			// Enable/Disable turns the line's leading o into x, and running an item closes the
			// menu.
			Assert.Equal("x load param_dest:var:a param_src:dec_num:1", TestScene.Source()[2]);

			scene.editor.programWindow.workspaceWindow.OpenContextMenu();
			run("Clear Line");
			Assert.Equal(TSKCommand.LINESTATE.BLANK, TSKCommon.srcList[2].lineState);

			//the preferences' hotkeys box shows or hides the keys
			UIToggleButton hotkeys = scene.editor.homeWindow.settingWindow.hotkeys;
			// The setting is first flipped and then set back, so both states are checked and the
			// preference ends as it began.
			foreach (bool shown in new[] { !hotkeys.IsChecked, hotkeys.IsChecked })
			{
				hotkeys.IsChecked = shown;
				scene.editor.programWindow.workspaceWindow.OpenContextMenu();
				// A hidden shortcut label is shrunk to hideSizeVector; a shown one is larger.
				Assert.Equal(shown, key("Delete Line").CachedTransform.localScale.x > UIControlBase.hideSizeVector.x);
			}
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	[Fact]
	public void TheRC100OperandWindowShowsTheButtonsOfTheLinesValue()
	{
		using (TestScene scene = OpenTask("o main", "o begin", "o if param_src:cm:1010 lop:== param_src:rc100_num:17 rop:then", "o load param_dest:cm:1002 param_src:dec_num:5", "o end"))
		{
			TaskEditor.Source.Pick(2, SelectedState.Selected1);
			// Block 4 of the if line is its rc100 operand, so the window opens on the line's value
			// 17.
			Focus(2, 4);
			DeviceVariableWindow operand = scene.editor.programWindow.deviceVariableWindow;
			scene.editor.programWindow.workspaceWindow.EditBlock();
			scene.Seconds(0.1f);
			ParamRC100ButtonWindow rc100 = (ParamRC100ButtonWindow)operand.currentWindow;
			Assert.Equal(new[] { true, false, false, false, true, false }, rc100.buttons.Take(6).Select(b => b.IsChecked));
			// Cancel leaves the line unchanged.
			operand.cancelButton.SendMessage("OnClick");

			//the timer window is set for the category picked, not the one the line holds
			TaskEditor.Source.Pick(3, SelectedState.Selected1);
			Focus(3, 2);
			scene.editor.programWindow.workspaceWindow.EditBlock();
			// The load's source is 5, but the timer category is picked anyway.
			operand.categoryList.Pick(operand.categoryList.GetColumns<string>((int)Index.ParameterCate.Key).ToList().IndexOf("timer_num"), SelectedState.Selected1);
			scene.Seconds(0.1f);
			ParamTimerWindow timer = (ParamTimerWindow)operand.currentWindow;
			Assert.Equal(UIString.Time.SecondStr, timer.timerUnitLabel.text);
			Assert.False(timer.specialMelodyButton.CachedGameObject.activeSelf);
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	[Fact]
	public void HotkeysSavedOffHideTheContextMenusKeysAtTheNextStart()
	{
		// The preference is saved before the scene starts, so the scene reads it at startup; the
		// finally block turns it back on for the tests after.
		Configuration.SetValue("hotkeys", bool.FalseString);
		try
		{
			using (TestScene scene = OpenTask("o main", "o begin", "o end"))
			{
				scene.editor.programWindow.workspaceWindow.OpenContextMenu();
				// With hotkeys off, every shortcut label in the menu is shrunk to hideSizeVector.
				Assert.All(scene.editor.contextMenuWindow.GetComponentsInChildren<UIShortcutLabel>(), key => Assert.Equal(UIControlBase.hideSizeVector, key.CachedLabel.CachedTransform.localScale));
			}
		}
		finally
		{
			Configuration.SetValue("hotkeys", bool.TrueString);
		}
	}

	//the block of a line as a click on it focuses it
	private static void Focus(int line, int block)
	{
		// A line's items can hold nulls, so those are skipped while looking for the block with
		// that index; the step that follows lets the focus change take effect.
		UITaskSource.MoveFocus((TaskEditor.Source.items[line] as UITaskLine).items.First(e => e != null && e.BlockIndex == block), false);
		PlayerLoop.Step();
	}

	[Fact]
	public void AStatementAndItsOperatorsAreChangedACallLeadsToItsFunctionAndItIsRenamed()
	{
		using (TestScene scene = OpenTask("o main", "o begin", "o if param_src:var:a lop:== param_src:dec_num:1 rop:then", "o call faddr_dest:f", "o end",
			"o function faddr_src:f", "o begin", "o end"))
		{
			WorkspaceWindow workspace = scene.editor.programWindow.workspaceWindow;
			// Block 0 of the if line is its statement word, which opens selectionWindow1; the
			// change to while keeps the operands.
			Focus(2, 0);
			workspace.EditBlock();
			Assert.True(workspace.selectionWindow1.IsOpened);
			workspace.selectionWindow1.list.Pick(workspace.selectionWindow1.list.GetColumns<string>((int)Index.Selection.Content).ToList().IndexOf(TSKCommand.getUiText(TSKCommand.COMMAND.WHILE)), SelectedState.Selected1);
			workspace.selectionWindow1.okButton.SendMessage("OnClick");
			scene.Seconds(0.1f);
			Assert.Equal("o while param_src:var:a lop:== param_src:dec_num:1 rop:then", TestScene.Source()[2]);

			// Operators are chosen in selectionWindow2; block 3 is the comparison and block 5 the
			// joining operator.
			System.Action<int, string> choose = (block, word) =>
			{
				Focus(2, block);
				workspace.EditBlock();
				workspace.selectionWindow2.list.Pick(workspace.selectionWindow2.list.GetColumns<string>((int)Index.Selection.Content).ToList().IndexOf(word), SelectedState.Selected1);
				workspace.selectionWindow2.okButton.SendMessage("OnClick");
				scene.Seconds(0.1f);
			};
			choose(3, "!=");
			choose(5, "&&");
			// Choosing && in place of then adds a second comparison with "?" operands and moves
			// then after it.
			Assert.Equal("o while param_src:var:a lop:!= param_src:dec_num:1 rop:&& param_src:? lop:== param_src:? rop:then", TestScene.Source()[2]);

			Focus(3, 1);
			// Block 1 of the call line is the function name, and going to its definition focuses
			// srcList index 5, the function line.
			workspace.GoToDefinition();
			PlayerLoop.Step();
			Assert.Equal(5, UITaskSource.FocusedLine);

			Focus(5, 1);
			workspace.EditBlock();
			Assert.True(workspace.textEditWindow.IsOpened);
			workspace.textEditWindow.textInput.text = "blink";
			workspace.textEditWindow.okButton.SendMessage("OnClick");
			scene.Seconds(0.1f);
			// Only the definition is checked here, as it is the line that was edited.
			Assert.Equal("o function faddr_src:blink", TestScene.Source()[5]);
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	[Fact]
	public void PreferencesAreAppliedAtTheNextStartAndTheAboutPageOpensTheHomepage()
	{
		// The first scene turns tutorials off with one click, and the second checks that the
		// change was saved.
		Configuration.SetValue("tutorials", bool.TrueString);
		using (TestScene scene = new TestScene())
		{
			HomeWindow home = scene.editor.homeWindow;
			home.preferencesButton.SendMessage("OnClick");
			Assert.True(home.settingWindow.IsOpened);
			home.settingWindow.tutorials.SendMessage("OnClick");
			Assert.DoesNotContain("Exception", scene.Log);
		}
		using (TestScene scene = new TestScene())
		{
			HomeWindow home = scene.editor.homeWindow;
			home.preferencesButton.SendMessage("OnClick");
			Assert.False(home.settingWindow.tutorials.IsChecked);
			home.aboutButton.SendMessage("OnClick");
			Assert.True(home.aboutWindow.IsOpened);
			// Opening About closes the preferences; the tutorial hint stays shut because tutorials
			// are off.
			Assert.False(home.settingWindow.IsOpened);
			Assert.False(home.aboutWindow.tutorialWindow.IsOpened);
			home.aboutWindow.homepageButton.SendMessage("OnClick");
			// The homepage button only logs an OpenURL line, which the test reads.
			Assert.Contains("OpenURL: http://www.norsalio.com", scene.Log);
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	[Fact]
	public void ATutorialHintPlaysItsRepeatsWhenThePreferencesTurnTutorialsOn()
	{
		Configuration.SetValue("tutorials", bool.FalseString);
		using (TestScene scene = new TestScene())
		{
			HomeWindow home = scene.editor.homeWindow;
			home.preferencesButton.SendMessage("OnClick");
			// The click turns tutorials on, so the About page opens its tutorial hint.
			home.settingWindow.tutorials.SendMessage("OnClick");
			home.aboutButton.SendMessage("OnClick");
			Assert.True(home.aboutWindow.tutorialWindow.IsOpened);
			// 2.5 seconds is 150 frames, and by then the hint has closed by itself.
			scene.Seconds(2.5f);
			Assert.False(home.aboutWindow.tutorialWindow.IsOpened);
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	[Fact]
	public void SavingAsOverAnotherFileAndCancellingKeepsTheOpenFileAndItsName()
	{
		// This file already exists, so saving as "other" has to ask before overwriting it.
		TestScene.WriteTask(Path.Combine(Path.GetTempPath(), "other.tskx"), "2.0", "OpenCM7.0", "o main", "o begin", "o end");
		Configuration.SetValue("dialogPathKey", Path.GetTempPath());
		using (TestScene scene = OpenTask("o main", "o begin", "o end"))
		{
			TaskEditor editor = scene.editor;
			editor.OnClickSaveAs();
			editor.fileWindow.nameInput.text = "other";
			editor.fileWindow.okButton.SendMessage("OnClick");
			Assert.True(editor.confirmWindow.IsOpened);
			// Cancelling the overwrite keeps job.tskx as the open file, so the plain Save below
			// writes there and the title keeps its name.
			editor.confirmWindow.cancelButton.SendMessage("OnClick");

			TSKCommon.srcList.Insert(2, new Element("o exit"));
			editor.OnClickSave();
			Assert.Contains("o exit", File.ReadAllLines(Path.Combine(Path.GetTempPath(), "job.tskx")));
			Assert.Equal("job.tskx", editor.topWindow.openButton.label.text);
			Assert.DoesNotContain("Exception", scene.Log);
		}
	}

	//on Windows the file dialogs run on their own thread; the stand-in of the dialog accepts the file it proposes
	[Fact]
	public void OnWindowsSavingAsOverTheOpenFileAsksFirst()
	{
		// This environment variable makes the scene run as on Windows, where the file dialog has
		// its own thread.
		System.Environment.SetEnvironmentVariable("UNITY_PLATFORM", "WindowsPlayer");
		try
		{
			using (TestScene scene = OpenTask("o main", "o begin", "o end"))
			{
				TaskEditor editor = scene.editor;
				TSKCommon.srcList.Insert(2, new Element("o exit"));
				editor.OnClickSaveAs();
				// The dialog answers from another thread, so the loop waits up to 300 frames,
				// sleeping 1 ms each, until the overwrite question opens.
				for (int frames = 0; frames < 300 && !editor.confirmWindow.IsOpened; frames++)
				{
					PlayerLoop.Step();
					System.Threading.Thread.Sleep(1);
				}
				Assert.True(editor.confirmWindow.IsOpened);
				// The file proposed is the open job.tskx, so confirming the overwrite writes the
				// added line there.
				editor.confirmWindow.okButton.SendMessage("OnClick");
				Assert.Contains("o exit", File.ReadAllLines(Path.Combine(Path.GetTempPath(), "job.tskx")));
				Assert.DoesNotContain("Exception", scene.Log);
			}
		}
		finally
		{
			// Cleared in finally, so the tests that follow run on the default platform again.
			System.Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
		}
	}
}
