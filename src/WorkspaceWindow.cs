/*
 * Lets the user edit a line-based program held in TSKCommon.srcList through the UITaskSource view.
 * It wires the view's pick and double-pick events, builds the context menu, and turns drags, drops
 * and double clicks from the variable, function and instruction outlines into new or changed
 * lines. Most edits follow one sequence: change the Element in srcList, redraw the affected rows
 * with PartialRedrawUI, push an undo snapshot, re-pick the line and auto-scroll. A line's params
 * are reached by block (column) numbers, and CheckBlockValid, _SubstituteVariable, EditBlock,
 * FindTaskElement and GetParamData share the per-command block-to-param layout, so changing a
 * layout means changing all of them. Field editors are selection or text windows opened over the
 * focused block, with a copy of that block shown on top until the window closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class WorkspaceWindow : SubWindowBase
{
	/// <summary> 현재 윈도우가 제어하는 TaskSource입니다. </summary>
	public UITaskSource source;
	
	/// <summary>
	/// The four editor windows are shared across edits, and each open assigns their onOK, onClose
	/// and list callbacks anew, so only the latest edit's handlers stay attached. selectionWindow1
	/// serves instruction and call/jump editing, selectionWindow2 operators, textSelectionWindow
	/// for-loop variables, and textEditWindow comment, function and label names.
	/// </summary>
	public TextEditWindow textEditWindow;
	public SelectionWindow selectionWindow1;
	public SelectionWindow selectionWindow2;
	public TextSelectionWindow textSelectionWindow;
	
	/// <summary>
	/// These shortcut buttons are wired in OnRegisterEvent and enabled in _CheckMenuButtonState
	/// only on mobile; on other platforms this class leaves them untouched.
	/// </summary>
	public UICommonButton insertLineButton;
	public UICommonButton deleteLineButton;
	public UICommonButton toggleEnableButton;
	public UICommonButton contextMenuButton;
	public UILabel selectedLineLabel;
	
	/// <summary>
	/// Instantiated by _CreateDragBackground as the backdrop of each drag preview, under the object
	/// being dragged.
	/// </summary>
	public GameObject backgroundPrefab;
	/// <summary>
	/// Handed to the shared TaskCursor in OnLoadData.
	/// </summary>
	public Texture2D cursorIcon;

	// 드래그 배경 크기에 추가할 픽셀 여백
	private static Vector2 backOffset = new Vector2(8,8);
	
	/// <summary>
	/// Subscribes to the view's pick and double-pick events and to the device-variable window's
	/// confirmation; on mobile the shortcut buttons call straight into UITaskSource.
	/// </summary>
	public override void OnRegisterEvent()
	{
		if (PlatformPluginsManager.IsMobile)
		{
			insertLineButton.onClick += source.InsertLine;
			deleteLineButton.onClick += source.DeleteLine;
			toggleEnableButton.onClick += source.ToggleEnable;
			contextMenuButton.onClick += OpenContextMenu;
		}

		// 라인 또는 블록 더블클릭
		source.onDoublePick += (UIItemBase item) =>
		{
			// A double click decides by focus: no focused block on a blank line opens the
			// instruction tab for inserting, a focused block on a line that is not disabled opens
			// that block's field editor, and anything else only logs the focus state.
			// OpenContextMenu applies the same two tests to its Insert Instruction and Edit Block
			// entries.
			UITaskLine line = item as UITaskLine;
			TSKCommand.LINESTATE lineState = TSKCommon.srcList[line.ItemIndex].lineState;
			
			if (UITaskSource.FocusedBlock == null && lineState == TSKCommand.LINESTATE.BLANK)
			{
				InsertBlock();
			}
			else if (UITaskSource.FocusedBlock != null && lineState != TSKCommand.LINESTATE.DISABLE)
			{
				EditBlock();
			}
			else
			{
				Debug.LogWarning("???? " + UITaskSource.FocusedBlock + ":"+UITaskSource.FocusedLine +":"+UITaskSource.FocusedColumn);
			}
		};

		// 라인 또는 블록 선택
		source.onPick += (item) => 
		{
			// LastClickIsLineOrIndex is raised only when the press did not come from the
			// line-number index and at most one line is picked; nothing in this class clears it.
			if ((UIButtonBase.lastPressed is UIIndexItem == false)
				&& source.PickedItems.Count <= 1)
			{
				UITaskSource.LastClickIsLineOrIndex = true;
			}

			UITaskLine line = item as UITaskLine;
			// The line reacts to its new selected state before the mobile buttons are re-evaluated
			// for the updated pick set.
			line.OnPickLine(line.SelectedState);
			_CheckMenuButtonState();

			// Tutorials appear only for a single picked line whose state is not None. A block
			// press points the block tutorial at that block, a press on an empty line points the
			// line tutorial at it, a press on a line with blocks points the block tutorial at the
			// focused column, and an index press shows the line-selection tutorial. Any other pick
			// set closes the tutorials.
			if (source.PickedItems.Count == 1 && source.PickedFirst.SelectedState != SelectedState.None)
			{
				UITaskLine pickedLine = null;
				if (UIButtonBase.lastPressed is UITaskElement)
				{
					UITaskElement elem = (UITaskElement)UIButtonBase.lastPressed;
					source.codeBlockTutorial.target = elem.CachedTransform;
					source.codeBlockTutorial.Show();
					pickedLine = elem.ParentLine;
				}
				else if (UIButtonBase.lastPressed is UITaskLine)
				{
					UITaskLine lineItem = (UITaskLine)UIButtonBase.lastPressed;
					if (lineItem.items.Count == 0)
					{
						source.codeLineTutorial.target = lineItem.CachedTransform;
						source.codeLineTutorial.Show();
					}
					else
					{
						// FocusedColumn is -1 with no focused block, so this guard skips the
						// tutorial then, and also when the column lies past the line's last block.
						int blockIndex = UITaskSource.FocusedColumn;
						if (blockIndex > -1 && line.items.Count > blockIndex)
						{
							source.codeBlockTutorial.target = line.items[blockIndex].CachedTransform;
							source.codeBlockTutorial.Show();
						}
					}
					pickedLine = lineItem;
				}
				else if(UIButtonBase.lastPressed is UIIndexItem)
				{
					source.selectLineTutorial.Show();
					pickedLine = source.PickedLast as UITaskLine;
				}

				// 변수 아웃라인 또는 함수 아웃라인
				if (pickedLine != null)
				{
					// A pick made by a block, line or index press closes any open outline or
					// result window.
					if (OutLineWindowBase.current != null && OutLineWindowBase.current.IsOpened)
					{
						OutLineWindowBase.current.Close();
					}
					
					if (ResultWindow.current != null && ResultWindow.current.IsOpened)
					{
						ResultWindow.current.Close();
					}
				}
			}
			else
			{
				source.CloseTutorial();
			}

			// 우측 더블클릭은 레이블선택에 포함되므로 팝업 닫아줌
			if (GUIMainBase.IsMouseRight && line.SelectedState == SelectedState.Selected1)
			{
				source.CloseTutorial();
				OpenContextMenu();
			}
			
			// 실시간으로 선택된 라인번호 출력
			bool insertedDash = false;	// 이어지는 라인번호 표시용
			// Trace for picked indexes 0,1,2,4, i.e. numbers 1,2,3,5: 1 starts a group; 2
			// continues it and appends "~"; 3 continues silently; 5 breaks the run, so the pending
			// end 3 is written, then ", 5", giving "1~3, 5". Starting from Int32.MinValue means
			// the first number can never look like a continuation, and MinValue+1 does not
			// overflow.
			int lastNumber = Int32.MinValue;
			StringBuilder builder = new StringBuilder();
			List<int> sortedIndexes = source.SortedPickedIndexes;
			builder.Append(Localization.Instance.Get("Selected Line") + " : ");
			for (int i = 0; i < sortedIndexes.Count; i++)
			{
				int number = sortedIndexes[i]+1;
				if (number != lastNumber + 1)
				{
					// A finished run's end is written only when a "~" was opened for it; a lone
					// number needs nothing more.
					if(insertedDash)
					builder.Append(lastNumber);
					
					if(i != 0) builder.Append(", ");
					
					builder.Append(number);
					insertedDash = false;
				}
				else
				{
					if(!insertedDash)
					builder.Append("~");
					// A run that reaches the last index writes its end at once, so indexes 0,1
					// give "1~2".
					if(i == sortedIndexes.Count-1)
					builder.Append(number);
					
					insertedDash = true;
				}
				lastNumber = number;
			}
			// With nothing picked the label shows only the localized prefix.
			selectedLineLabel.text = builder.ToString();
		};
		
		// 디바이스 변수 선택
		GUIMain.programWindow.deviceVariableWindow.onConfirmParam += (text) =>
		{
			// 라인 && 파라미터 번호 가져오기
			Debug.Log("2.onConfirmParam : " + text);
			
			// Precondition: a block must be focused, since its parent line names the element to
			// change; the param slot is read from the static
			// DeviceVariableWindow.targetParamIndex.
			int lineIndex = UITaskSource.FocusedBlock.ParentLine.ItemIndex;
			int paramIndex = DeviceVariableWindow.targetParamIndex;
			
			// 파라미터 교체
			Element data = TSKCommon.srcList[lineIndex];
			// The confirmed text replaces the whole param entry as given, whereas
			// _SubstituteVariable builds the "param_src:var:" prefix itself.
			data.paramList[paramIndex] = text;
			
			// 다시그림
			source.PartialRedrawUI(false, new List<int>{ lineIndex });
			// The undo snapshot is taken after the change and the redraw; the same redraw,
			// snapshot, pick and scroll sequence ends most edits in this class.
			source.PushUndoBuffer();
			source.Pick(lineIndex, SelectedState.Selected1, true);
			source.AutoScroll();
		};
	}

	private void _CheckMenuButtonState()
	{
		// Insert, delete and the menu button need only some picked line, but toggling needs at
		// least one picked line whose command is neither COMMENT nor NONE. A selection made only
		// of comments or empty commands leaves the toggle off.
		bool isPicked = source.IsPicked;
		bool canToggle = false;
		if (isPicked)
		{
			for (int i = 0; i < source.PickedItems.Count; i++)
			{
				var cmd = TSKCommon.srcList[source.PickedItems[i].ItemIndex].command;
				if (cmd != TSKCommand.COMMAND.COMMENT && cmd != TSKCommand.COMMAND.NONE)
				{
					canToggle = true;
					break;
				}
			}
		}
		
		if (PlatformPluginsManager.IsMobile)
		{
			insertLineButton.IsEnabled = isPicked;
			deleteLineButton.IsEnabled = isPicked;
			toggleEnableButton.IsEnabled = canToggle;
			contextMenuButton.IsEnabled = isPicked;
		}
	}

	public void OpenContextMenu()
	{
		// Without a picked line there is nothing to act on; the insert and edit rules below read
		// the state of the last picked line.
		if (!source.IsPicked)
			return;

		UIItemBase line = source.PickedLast;
		TSKCommand.LINESTATE state = TSKCommon.srcList[line.ItemIndex].lineState;

		// A null Action is passed for entries that should do nothing right now: redo or undo when
		// the buffer has no step, paste when the clipboard format differs from
		// source.copiedFormat, and insert or edit under the same rules as the double-click
		// handler. GoToDefinition is always passed.
		Action noAct = null;
		var redo = (source.CanRedo()) ? source.OnRedo : noAct;
		var undo = (source.CanUndo()) ? source.OnUndo : noAct;
		var paste = ClipboardHelper.GetFormat() == source.copiedFormat ? source.OnPaste : noAct;
		Action goDef = GoToDefinition;
		var ins = (UITaskSource.FocusedBlock == null && state == TSKCommand.LINESTATE.BLANK) ? InsertBlock : noAct;
		var edit = (UITaskSource.FocusedBlock != null && state != TSKCommand.LINESTATE.DISABLE) ? EditBlock : noAct;
		
		UIContextMenuWindow.Menu[] menu;
		// Desktop gets the full menu with shortcut hints; other platforms get only select all,
		// copy, cut and paste, with blank hint text.
		if (PlatformPluginsManager.IsComputer)
		{
			menu = new UIContextMenuWindow.Menu[]
			{
				new UIContextMenuWindow.Menu("Redo", "Ctrl+Shift+Z", redo),
				new UIContextMenuWindow.Menu("Undo", "Ctrl+Z", undo, true),
				new UIContextMenuWindow.Menu("Copy", "Ctrl+C", source.OnCopy),
				new UIContextMenuWindow.Menu("Cut", "Ctrl+X", source.OnCut),
				new UIContextMenuWindow.Menu("Paste", "Ctrl+V", paste, true),
				new UIContextMenuWindow.Menu("Go to Definition", "F12", goDef, true),
				new UIContextMenuWindow.Menu("Insert Line", "Space", source.InsertLine),
				new UIContextMenuWindow.Menu("Delete Line", "Delete", source.DeleteLine),
				new UIContextMenuWindow.Menu("Clear Line", "Backspace", source.ClearLine, true),
				new UIContextMenuWindow.Menu("Insert Instruction", "Enter", ins),
				new UIContextMenuWindow.Menu("Edit Block", "Enter", edit),
				new UIContextMenuWindow.Menu("Enable/Disable", "Ctrl+E", source.ToggleEnable),
				new UIContextMenuWindow.Menu("Select All", "Ctrl+A", source.PickAll),
			};
		}
		else
		{
			menu = new UIContextMenuWindow.Menu[]
			{
				new UIContextMenuWindow.Menu("Select All", " ", source.PickAll),
				new UIContextMenuWindow.Menu("Copy", " ", source.OnCopy),
				new UIContextMenuWindow.Menu("Cut", " ", source.OnCut),
				new UIContextMenuWindow.Menu("Paste", " ", paste)
			};
		}

		// The menu is set before Open, so the window opens with these entries.
		GUIMain.contextMenuWindow.SetMenu(menu);
		GUIMain.contextMenuWindow.Open();
	}

	public override void OnLoadData()
	{
		// Hands the inspector-set icon to the shared TaskCursor, whose cursor types
		// FollowBlockFocus switches between.
		TaskCursor.Image = cursorIcon;
	}

	/// <summary> 줄포커스 계산 </summary>
	public void FollowLineFocus()
	{
		// Reads UICamera's last raycast hit, so a hit with a collider must exist. The checks run
		// in order: a line picks itself, a block picks its parent line, and this view's own
		// background picks the last line; a hit on anything else changes nothing.
		GameObject hitColliderGO = UICamera.lastHit.collider.gameObject;

		UITaskLine hitTaskLine = hitColliderGO.GetComponent<UITaskLine>();
		if (hitTaskLine != null)
		{
			source.Pick(hitTaskLine, SelectedState.Selected1, true);
			return;
		}
		
		UITaskElement hitTaskElement = hitColliderGO.GetComponent<UITaskElement>();
		if (hitTaskElement != null)
		{
			source.Pick(hitTaskElement.ParentLine, SelectedState.Selected1, true);
			return;
		}

		UIItemsRootBackground hitBackground = hitColliderGO.GetComponent<UIItemsRootBackground>();
		if (hitBackground != null && hitBackground.itemsRootControl == source)
		{
			// A hit on the background below the rows picks the last row, e.g. ItemCount 10 picks
			// index 9.
			source.Pick(source.ItemCount-1, SelectedState.Selected1, true);
			return;
		}

	}

	/// <summary> 블록단위 포커스 계산 </summary>
	public void FollowBlockFocus()
	{
		GameObject hitColliderGO = UICamera.lastHit.collider.gameObject;

		UITaskElement hitTaskElement = hitColliderGO.GetComponent<UITaskElement>();
		if (hitTaskElement != null)
		{
			// Focus is cleared first and then set to the hit block's line and column, so a miss
			// leaves nothing focused.
			UITaskSource.OnDefocused();
			UITaskSource.OnFocused(hitTaskElement.ParentLine.ItemIndex, hitTaskElement.columnIndex, true);
		}
		else
		{
			UITaskSource.OnDefocused();
		}

		if (hitTaskElement != null)
		{
			int blockID = hitTaskElement.BlockIndex;

			// After OnFocused, FocusedLine is the hit block's line. A blank line accepts any
			// block; other lines accept only blocks that CheckBlockValid allows. For example,
			// block 4 on an IF line shows Selectable and block 3 shows Disable.
			Element element = TSKCommon.srcList[UITaskSource.FocusedLine];

			bool canFocus = element.lineState == TSKCommand.LINESTATE.BLANK || CheckBlockValid(element.command, blockID);

			TaskCursor.SetMouseCursor(canFocus ? TaskCursor.CursorType.Selectable : TaskCursor.CursorType.Disable);
		}
		else if (source.IsPicked)
		{
			// Away from any block, the cursor is reset to default only while lines are picked;
			// otherwise it is left as it was.
			TaskCursor.SetMouseCursor(TaskCursor.CursorType.Default);
		}
	}

	/// <summary>
	/// Tells whether a variable may be dropped onto a block, using the same layouts as
	/// _SubstituteVariable. IF, ELSEIF, WHILE and WAIT take even blocks from 2 (2, 4, 6...), LOAD
	/// takes 0 and 2, COMPUTE takes 0 and even blocks from 2, and FOR takes 2, 4 and 6. Any other
	/// command, or any odd block, gives false.
	/// </summary>
	public bool CheckBlockValid(TSKCommand.COMMAND command, int block)
	{
		int ropParamId = block % 2;
		bool validBlock = false;

		switch (command)
		{
			// 비교식 & 비교연산자 + 표시
			case TSKCommand.COMMAND.IF:
			case TSKCommand.COMMAND.ELSEIF:
			case TSKCommand.COMMAND.WHILE:
			case TSKCommand.COMMAND.WAIT:
				if (block >= 2 && ropParamId == 0)
					validBlock = true;
				break;
			case TSKCommand.COMMAND.LOAD:
				if (block == 0 || block == 2)
					validBlock = true;
				break;
			case TSKCommand.COMMAND.COMPUTE:
				if (block == 0 || (block >= 2 && ropParamId == 0))
					validBlock = true;
				break;
			case TSKCommand.COMMAND.FOR:
				if (block == 2 || block == 4 || block == 6)
					validBlock = true;
				break;
		}

		return validBlock;
	}

	/// <summary> 변수 파라미터를 블록에 끌어다 놓았을때 처리 </summary>
	public void CloneVariableBlock(UIItemBase item)
	{
		// Builds the drag preview for a variable: one variable-coloured element the size of its
		// own background, over a backdrop 8 larger in each direction, both placed under the
		// dragged object.
		string variableName = item.GetData<string>((int)Index.Variable.Name);
		
		// 컨텐츠
		UITaskElement element = source.CreateOrDequeueTaskElement(
			new TaskElement{text = variableName, textColor = TSK.COLOR.Variable});

		Transform back = _CreateDragBackground(new Vector3(element.background.CachedTransform.localScale.x,
															element.background.CachedTransform.localScale.y,1));
		Vector3 point = _GetPoint(back);

		element.CachedTransform.parent = back.parent;
		element.CachedTransform.localPosition = point;
	}

	/// <summary> 변수 파라미터를 블록에 끌어다 놓았을때 처리 </summary>
	public void SubstituteVariableOnDrop(UIItemBase item)
	{
		// Targets are checked in the same order as FollowLineFocus. A line gets a new LOAD line
		// through _ReplaceVariable, a block has that operand replaced through _SubstituteVariable,
		// and this view's background appends a LOAD line after the last row. Other hits do
		// nothing.
		string variableName = item.GetData<string>((int)Index.Variable.Name);
		
		GameObject hitColliderGO = UICamera.lastHit.collider.gameObject;
		
		UITaskLine taskLine = hitColliderGO.GetComponent<UITaskLine>();
		if (taskLine != null)
		{
			Debug.LogWarning("Variable On Line");
			_ReplaceVariable(taskLine.ItemIndex, variableName);
			return;
		}

		UITaskElement element = hitColliderGO.GetComponent<UITaskElement>();
		if (element != null)
		{
			Debug.LogWarning("Variable On Block");
			_SubstituteVariable(element.ParentLine.ItemIndex, element.BlockIndex, variableName);
			return;
		}

		UIItemsRootBackground background = hitColliderGO.GetComponent<UIItemsRootBackground>();
		if (background != null && background.itemsRootControl == source)
		{
			Debug.LogWarning("Variable On Background");
			int lineCount = source.ItemCount;		
			// ItemCount is used as an index one past the last row; when srcList has no more
			// entries than rows, _ReplaceVariable's Count check fails, nothing is removed, and the
			// line is added at the end.
			_ReplaceVariable(lineCount > 0 ? lineCount : 0, variableName);
			return;
		}
	}

	/// <summary> 변수 항목을 더블클릭해서 추가했을 때 발생 </summary>
	public void InsertVariableOnDoubleClick(string variableName)
	{		
		// 알림창 보여줌 & 확인시에만 삽입
		Action ok = () =>
		{
			// 편집기에서만 삽입확인창, 시뮬레이터 실행후에는 바로 삽입
			if (GUIMainBase.IsDownReturnKey)
			{
				// IsDownReturnKey is read again when ok runs, and only then is the variable
				// outline tab closed.
				GUIMain.programWindow.outlineTabGroup.Untab((int)VariableOutlineMode.OutlineTabKey.Variable);
			}
			
			// 현재 라인번호가 있다면 거기에 새 항목 삽입, 라인이 없으면 맨 첫번째 줄에 집어 넣음(삽입이란 표현이 어색하지만 끼워넣음)
			int lineIndex = source.IsPicked ? source.PickedLast.ItemID : 0;
			_ReplaceVariable(lineIndex, variableName);
		};
					
		// 명령이 넣어질 '곳'(빈줄은 제외)이 있다면 물어봄
		if (GUIMainBase.IsDownReturnKey)
		{
			// Cancel is cleared and OK set to ok, so declining the confirm inserts nothing.
			GUIMain.confirmWindow.textViewer.Text = "msg_InsertVariableQuestion";
			GUIMain.confirmWindow.onCancel = null;
			GUIMain.confirmWindow.onOK = ok;
			GUIMain.confirmWindow.Open();
		}
		else
		{
			ok();
		}
	}

	/// <summary>
	/// Inserts a LOAD line "param_dest:var:&lt;name&gt;" with source "param_src:?" at lineIndex. A
	/// blank line at that index is first removed from both srcList and the view, so the new line
	/// takes its place; a non-blank line is pushed down. Example: dropping on blank row 3 keeps the
	/// row count, while dropping on a filled row 3 adds a row. Data and view change in step, so row
	/// indexes stay aligned with srcList.
	/// </summary>
	protected void _ReplaceVariable(int lineIndex, string variableName)
	{
		// 해당 라인이 공백이면 파라미터를 변경하고, 공백이 아니라면 라인을 삽입함	
		if (TSKCommon.srcList.Count > lineIndex)
		{
			if (TSKCommon.srcList[lineIndex].lineState == TSKCommand.LINESTATE.BLANK)
			{
				TSKCommon.srcList.RemoveAt(lineIndex);
				source.Delete(lineIndex);
			}
		}
		
		// 삽입하기
		Element newElement = new Element();
		newElement.lineState = TSKCommand.LINESTATE.ENABLE;
		newElement.command = TSKCommand.COMMAND.LOAD;
		newElement.paramList.Clear();
		newElement.paramList.Add(string.Format("{0}:{1}:{2}", "param_dest", "var", variableName));
		newElement.paramList.Add(string.Format("{0}:{1}", "param_src", "?"));
		TSKCommon.srcList.Insert(lineIndex, newElement);
		source.InsertEmptyItem(lineIndex, true);
		source.PartialRedrawUI(true, new List<int>{ lineIndex });
		
		// The cached column is reset to 0 before the pick, as it is in _InsertFunction and
		// _InsertInstruction.
		UITaskSource.CachedColumnIndex = 0;
		source.PushUndoBuffer();
		source.Pick(lineIndex, SelectedState.Selected1, true);
		source.AutoScroll();
		Debug.Log("삽입");
	}

	/// <summary> 블록 변수 교체 처리 </summary>
	protected void _SubstituteVariable(int lineIndex, int block, string variableName)
	{
		// Writes a "var" operand into one param of the line. IF-family block b maps to param b-2
		// (block 4 → param 2). LOAD block 0 maps to param 0 and block 2 to param 1. COMPUTE block
		// 0 maps to param 0 and even block b to b-1 (block 4 → param 3). FOR blocks 2, 4 and 6 map
		// to params 0, 1 and 2, and the loop variable is stored as "param_var:<name>".
		bool inserted = false;

		int ropParamId = block % 2;
		Element element = TSKCommon.srcList[lineIndex];
		
		Debug.Log(element.command + ":"+lineIndex+":"+block+":"+element.toString());
		Debug.Log("---"+variableName);
	
		switch (element.command)
		{
			case TSKCommand.COMMAND.IF:
			case TSKCommand.COMMAND.ELSEIF:
			case TSKCommand.COMMAND.WHILE:
			case TSKCommand.COMMAND.WAIT:
				if (block >= 2 && ropParamId == 0)
				{
					element.paramList[block-2] = string.Format("{0}:{1}:{2}", "param_src", "var", variableName);
					inserted = true;
				}
				break;
			case TSKCommand.COMMAND.LOAD:
				if (block == 0)
				{
					element.paramList[0] = string.Format("{0}:{1}:{2}", "param_dest", "var", variableName);
					inserted = true;
				}
				else if (block == 2)
				{
					element.paramList[1] = string.Format("{0}:{1}:{2}", "param_src", "var", variableName);
					inserted = true;
				}
				break;
			case TSKCommand.COMMAND.COMPUTE:
				if (block == 0)
				{
					element.paramList[0] = string.Format("{0}:{1}:{2}", "param_dest", "var", variableName);
					inserted = true;
				}
				else if (block >= 2 && ropParamId == 0)
				{
					element.paramList[block-1] = string.Format("{0}:{1}:{2}", "param_src", "var", variableName);
					inserted = true;
				}
				break;
			case TSKCommand.COMMAND.FOR:
				if (block == 2)
				{
					element.paramList[0] = string.Format("{0}:{1}", "param_var", variableName);
					inserted = true;
				}
				else if (block == 4)
				{
					element.paramList[1] = string.Format("{0}:{1}:{2}", "param_src", "var", variableName);
					inserted = true;
				}
				else if (block == 6)
				{
					element.paramList[2] = string.Format("{0}:{1}:{2}", "param_src", "var", variableName);
					inserted = true;
				}
				break;
		}

		// 파라미터 교체
		if (inserted)
		{
			// 데이터 교체
			TSKCommon.srcList.RemoveAt(lineIndex);
			TSKCommon.srcList.Insert(lineIndex, element);
			
			// 다시그림
			source.PartialRedrawUI(false, new List<int>{ lineIndex });
			// An undo snapshot is pushed only when a param changed; a rejected target only
			// re-picks the line and logs a warning.
			source.PushUndoBuffer();
			source.Pick(lineIndex, SelectedState.Selected1, true);
			source.AutoScroll();
			Debug.LogWarning(element.command + ":("+lineIndex+", "+block+")" + variableName);
		}
		else
		{
			// 커서만 다시 그림
			source.Pick(lineIndex, SelectedState.Selected1, true);
			Debug.LogWarning("대상이 올바르지 않음");
		}
	}

	/// <summary> 함수 파라미터를 블록에 끌어다 놓았을때 처리 </summary>
	public void CloneFunctionBlock(UIItemBase item)
	{
		// Builds the drag preview for a function: a CALL keyword element and a function-name
		// element side by side, over a backdrop as wide as both plus 8.
		string functionName = item.GetData<string>((int)Index.Function.Name);

		UITaskElement left = source.CreateOrDequeueTaskElement(new TaskElement()
		{
			text = TSKCommand.getUiText(TSKCommand.COMMAND.CALL),
			textColor = TSK.COLOR.Keyword
		});

		// 컨텐츠
		UITaskElement right = source.CreateOrDequeueTaskElement(new TaskElement{
			text = functionName, textColor = TSK.COLOR.Function});
		
		Transform back = _CreateDragBackground(new Vector3(left.background.CachedTransform.localScale.x
															+ right.background.CachedTransform.localScale.x,
															left.background.CachedTransform.localScale.y,
															1));
		Vector3 point = _GetPoint(back);
		
		left.CachedTransform.parent = back.parent;
		right.CachedTransform.parent = back.parent;
		
		// With left width L, right width R and point p, centring left at p−R/2 and right at p+L/2
		// makes the pair span p−(L+R)/2 to p+(L+R)/2. Example L=60, R=100, p=0: left spans
		// −80..−20 and right spans −20..80, meeting edge to edge with the pair centred on p.
		left.CachedTransform.localPosition = new Vector3(point.x - right.background.CachedTransform.localScale.x*0.5f,
															point.y, 0);
		right.CachedTransform.localPosition = new Vector3(point.x + left.background.CachedTransform.localScale.x*0.5f,
															point.y, 0);
	}

	/// <summary> 함수 파라미터를 블록에 놓았을때 발생 </summary>
	public void InsertFunctionOnDrop(UIItemBase item)
	{
		// Targets are checked in the same order as SubstituteVariableOnDrop, but a drop on a block
		// inserts a CALL line at its parent line instead of editing the block.
		string functionName = item.GetData<string>((int)Index.Function.Name);
		
		GameObject hitColliderGO = UICamera.lastHit.collider.gameObject;
		
		UITaskLine taskLine = hitColliderGO.GetComponent<UITaskLine>();
		if (taskLine != null)
		{
			_InsertFunction(taskLine.ItemIndex, functionName);
			return;
		}

		UITaskElement element = hitColliderGO.GetComponent<UITaskElement>();
		if (element != null)
		{
			_InsertFunction(element.ParentLine.ItemIndex, functionName);
			return;
		}

		UIItemsRootBackground background = hitColliderGO.GetComponent<UIItemsRootBackground>();
		if (background != null && background.itemsRootControl == source)
		{
			int lineCount = source.ItemCount;
			// As with variables, ItemCount serves as the index one past the last row, so the call
			// is appended.
			_InsertFunction(lineCount > 0 ? lineCount : 0, functionName);
			return;
		}
	}

	/// <summary> 명령 더블클릭해서 추가했을 때 발생 </summary>
	public void InsertFunctionOnDoubleClick(string functionName)
	{
		// 알림창 보여줌 & 확인시에만 삽입
		Action ok = () =>
		{
			// 편집기에서만 삽입확인창, 시뮬레이터 실행후에는 바로 삽입
			if (GUIMainBase.IsDownReturnKey)
			{
				GUIMain.programWindow.outlineTabGroup.Untab((int)VariableOutlineMode.OutlineTabKey.Function);
			}
			
			// 현재 라인번호가 있다면 거기에 새 항목 삽입, 라인이 없으면 맨 첫번째 줄에 집어 넣음(삽입이란 표현이 어색하지만 끼워넣음)
			int lineIndex = source.IsPicked ? source.PickedLast.ItemID : 0;

			_InsertFunction(lineIndex, functionName);
		};
				
		// 명령이 넣어질 '곳'(빈줄은 제외)이 있다면 물어봄
		if (GUIMainBase.IsDownReturnKey)
		{
			GUIMain.confirmWindow.textViewer.Text = "msg_InsertFunctionQuestion";
			GUIMain.confirmWindow.onCancel = null;
			GUIMain.confirmWindow.onOK = ok;
			GUIMain.confirmWindow.Open();
		}
		else
		{
			ok();
		}
	}

	/// <summary>
	/// Inserts a CALL line whose single param is "faddr_dest:&lt;name&gt;", first removing a blank
	/// line at that index from data and view. It ends with the same column reset, undo, pick and
	/// scroll as _ReplaceVariable. GoToDefinition resolves this faddr_dest entry to the FUNCTION
	/// line holding the matching faddr_src.
	/// </summary>
	protected void _InsertFunction(int lineIndex, string functionName)
	{
		// 해당 라인이 공백이면 파라미터를 변경하고, 공백이 아니라면 라인을 삽입함	
		if (TSKCommon.srcList.Count > lineIndex && TSKCommon.srcList[lineIndex].lineState == TSKCommand.LINESTATE.BLANK)
		{
			TSKCommon.srcList.RemoveAt(lineIndex);
			source.Delete(lineIndex);
		}
		
		// 삽입하기
		Element newElement = new Element();
		newElement.lineState = TSKCommand.LINESTATE.ENABLE;
		newElement.command = TSKCommand.COMMAND.CALL;
		newElement.paramList.Add(string.Format("faddr_dest:{0}", functionName));
		TSKCommon.srcList.Insert(lineIndex, newElement);
		source.InsertEmptyItem(lineIndex, true);
		source.PartialRedrawUI(true, new List<int>{ lineIndex });
		
		UITaskSource.CachedColumnIndex = 0;
		source.PushUndoBuffer();
		source.Pick(lineIndex, SelectedState.Selected1, true);
		source.AutoScroll();
	}
	
	/// <summary> 명령 파라미터를 블록에 끌어다 놓았을때 처리 </summary>
	public void CloneInstructionBlock(UIItemBase item)
	{
		// 명령이 포함되는지 여부 체크
		string text = item.GetData<string>((int)Index.Instruction.Name);
		// The Command field is what the TSKCommand helpers test and what gets inserted; the Name
		// field is only the preview text.
		string command = item.GetData<string>((int)Index.Instruction.Command);
		
		UITaskElement firstElement = source.CreateOrDequeueTaskElement(new TaskElement{
			text = text, textColor = TSK.COLOR.Keyword});
		
		// 명령어길이를 최소 보장함
		float minWidth = Mathf.Max(firstElement.background.CachedTransform.localScale.x, 150); // 최소 보장 크기
		// h, one element's height, is the row unit for placing the preview rows.
		float h = firstElement.background.CachedTransform.localScale.y;

		// 블럭이 포함되는 경우 (if, for, function, compute)
		if (TSKCommand.canHaveBlock(command) || TSKCommand.mustHaveBlock(command))
		{
			// 명령, { , } 배경
			UITaskElement left = source.CreateOrDequeueTaskElement(new TaskElement{
				text = TSKCommand.getUiText(TSKCommand.COMMAND.BEGIN), textColor = TSK.COLOR.Keyword});
			UITaskElement right = source.CreateOrDequeueTaskElement(new TaskElement{
				text = TSKCommand.getUiText(TSKCommand.COMMAND.END), textColor = TSK.COLOR.Keyword});
			
			// With minWidth 150 and a BEGIN element 20 wide, cap is −65, so BEGIN and END span
			// −75..−55 about the point and their left edges line up with the left of the 150-wide
			// span. The first element, shifted by (w−150)/2, lines up the same way: a width of 100
			// is shifted −25 and spans −75..25.
			float cap = (minWidth - left.background.CachedTransform.localScale.x)*-0.5f; // 블럭 열기 닫기 중심점 차이
			
			// Block commands get a four-row backdrop: the command at +1.5h, BEGIN at +0.5h, an
			// empty row at −0.5h and END at −1.5h, matching the four lines _InsertInstruction
			// creates.
			Transform back = _CreateDragBackground(new Vector3(minWidth, h*4,1));
			Vector3 point = _GetPoint(back);
			
			firstElement.CachedTransform.parent = back.parent;
			left.CachedTransform.parent = back.parent;
			right.CachedTransform.parent = back.parent;

			firstElement.CachedTransform.localPosition = new Vector3(point.x + (firstElement.background.CachedTransform.localScale.x-minWidth)*0.5f,
																	 point.y + h*1.5f, 0);
			left.CachedTransform.localPosition = new Vector3(point.x + cap,
															 point.y + h*0.5f, 0);
			right.CachedTransform.localPosition = new Vector3(point.x + cap,
															  point.y + h*-1.5f, 0);
		}
		// 단일라인
		else
		{
			// 단일 벡스
			Transform back = _CreateDragBackground(new Vector3(minWidth, h,1));
			Vector3 point = _GetPoint(back);
		
			firstElement.CachedTransform.parent = back.parent;
			firstElement.CachedTransform.localPosition = point;
		}
	}

	/// <summary> 명령 파라미터를 블록에 놓았을때 처리 </summary>
	public void InsertInstructionOnDrop(UIItemBase item)
	{
		// Only the Command field is read; the drop inserts the statement built from it.
		string command = item.GetData<string>((int)Index.Instruction.Command);
		
		GameObject hitColliderGO = UICamera.lastHit.collider.gameObject;
		
		UITaskLine taskLine = hitColliderGO.GetComponent<UITaskLine>();
		if (taskLine != null)
		{
			_InsertInstruction(taskLine.ItemIndex, command);
			return;
		}

		UITaskElement element = hitColliderGO.GetComponent<UITaskElement>();
		if (element != null)
		{
			_InsertInstruction(element.ParentLine.ItemIndex, command);
			return;
		}

		UIItemsRootBackground background = hitColliderGO.GetComponent<UIItemsRootBackground>();
		if (background != null && background.itemsRootControl == source)
		{
			int lineCount = source.ItemCount;		
			_InsertInstruction(lineCount > 0 ? lineCount : 0, command);
			return;
		}
	}

	/// <summary> 명령 항목을 더블클릭해서 추가했을 때 발생 </summary>
	public void InsertInstructionOnDoubleClick(string command)
	{
		// The target line is fixed before the confirm window opens, so srcList must hold an entry
		// at that index. A later change of pick does not move the insert.
		int lineIndex = source.IsPicked ? source.PickedLast.ItemID : 0;
		
		// 알림창 보여줌 & 확인시에만 삽입
		Action ok = () =>
		{
			// 편집기에서만 삽입확인창, 시뮬레이터 실행후에는 바로 삽입
			if (GUIMainBase.IsDownReturnKey)
			{
				GUIMain.programWindow.outlineTabGroup.Untab((int)VariableOutlineMode.OutlineTabKey.Instruction);
			}

			// 삽입하기
			_InsertInstruction(lineIndex, command);
		};
		
		// 빈줄이 아니며, 명령이 넣어질 '곳'(빈줄은 제외)이 있다면 물어봄
		if (TSKCommon.srcList[lineIndex].lineState != TSKCommand.LINESTATE.BLANK && GUIMainBase.IsDownReturnKey)
		{
			GUIMain.confirmWindow.textViewer.Text = "msg_InsertInstructionQuestion";
			GUIMain.confirmWindow.onCancel = null;
			GUIMain.confirmWindow.onOK = ok;
			GUIMain.confirmWindow.Open();
		}
		else
		{
			ok();
		}
	}

	/// <summary>
	/// Inserts the statement at lineIndex, replacing a blank line there. For commands that can or
	/// must own a block, it also adds BEGIN, an empty line and END below, making four rows. Example
	/// at index 5: rows 5..8 become the command, BEGIN, blank and END. Conditions, "for" and
	/// "function" then focus param 0 of row 5; other block commands focus the blank body row 7.
	/// Single-line commands focus param 0.
	/// </summary>
	protected void _InsertInstruction(int lineIndex, string command)
	{
		// 해당 라인이 공백이면 파라미터를 변경하고, 공백이 아니라면 라인을 삽입함	
		if (TSKCommon.srcList.Count > lineIndex)
		{
			if (TSKCommon.srcList[lineIndex].lineState == TSKCommand.LINESTATE.BLANK)
			{
				TSKCommon.srcList.RemoveAt(lineIndex);
				source.Delete(lineIndex);
			}
		}
		
		List<int> redrawIndexes = new List<int>();
		TSKCommon.srcList.Insert(lineIndex, new Element(TSKCommand.makeStmt(command)));
		source.InsertEmptyItem(lineIndex, true);
		redrawIndexes.Add(lineIndex);
		
		int focusIndex = lineIndex;
		
		int focusParam = -1;
		
		// 제어문이 한라인일때(if,else,while,wait)와 여러라인을 먹을 때(for,function,compute)를 구분
		if (TSKCommand.canHaveBlock(command) || TSKCommand.mustHaveBlock(command))
		{
			TSKCommon.srcList.Insert(lineIndex+1, new Element(TSKCommand.makeStmt(TSKCommand.COMMAND.BEGIN)));
			TSKCommon.srcList.Insert(lineIndex+2, new Element());
			TSKCommon.srcList.Insert(lineIndex+3, new Element(TSKCommand.makeStmt(TSKCommand.COMMAND.END)));
			
			// IsCondition is asked about the element just inserted at lineIndex, i.e. the new
			// command.
			if(TSKCommand.IsCondition(TSKCommon.srcList[lineIndex].command) || command == "for"
				|| command == "function")
			{
				focusParam = 0;
			}
			else
			{
				focusIndex = lineIndex+2;
			}
			
			// View rows are added in the same order as the data rows, so each view index matches
			// its srcList index before the redraw.
			source.InsertEmptyItem(lineIndex+1, true);
			source.InsertEmptyItem(lineIndex+2, true);
			source.InsertEmptyItem(lineIndex+3, true);
			redrawIndexes.Add(lineIndex+1);
			redrawIndexes.Add(lineIndex+2);
			redrawIndexes.Add(lineIndex+3);
		}
		else
		{
			focusParam = 0;
		}
		
		// The redraw must come before FindTaskElement, which looks up the row's elements to move
		// the keyboard focus.
		source.PartialRedrawUI(true, redrawIndexes);
		
		UITaskSource.CachedColumnIndex = 0;
		source.PushUndoBuffer();
		source.Pick(focusIndex, SelectedState.Selected1, true);
		source.AutoScroll();
		
		// 파라미터가 있어야 하는 경우에는 파라미터에 포커스
		if (focusParam > -1)
		{
			// 실제 키보드를 이동시킴
			UITaskElement element = FindTaskElement(focusIndex, focusParam);
			// If no element maps to the param, focus stays on the picked line.
			if (element != null)
			{
				UITaskSource.MoveFocus(element, false);
				// The focused element's column is cached so later keyboard moves start from it.
				UITaskSource.CachedColumnIndex = element.columnIndex;
			}
		}
	}
	
	/// <summary>
	/// Parents a new backdrop under the dragged object with scale size + (8,8). On desktop it sits
	/// below and right of the drag origin: size (100,30) gives scale (108,38) and local position
	/// (58,−23). On other platforms it is shifted around an x offset of −60, giving (−110,15) for
	/// the same size.
	/// </summary>
	private Transform _CreateDragBackground(Vector3 size)
	{
		GameObject backGO = UnityEngine.Object.Instantiate(backgroundPrefab) as GameObject;
		Transform back = backGO.transform;
		back.parent = UIDragListItem.draggingObject.transform;
		back.localScale = size + (Vector3)backOffset;
		back.localPosition = PlatformPluginsManager.IsComputer ?
			new Vector3((backOffset.x + back.localScale.x)*0.5f,-(backOffset.y + back.localScale.y)*0.5f,0) :
				new Vector3(-60f + (backOffset.x - back.localScale.x)*0.5f,-(backOffset.y - back.localScale.y)*0.5f,0);
		return back;
	}

	/// <summary>
	/// Returns the point the preview elements are centred on, taken from the backdrop's scale:
	/// (x/2, −y/2, z) on desktop and (−60 − x/2, y/2, z) elsewhere. For scale (108,38,1) the
	/// desktop point is (54,−19,1). The z is 1 for backdrops built here, since the offset adds no
	/// z.
	/// </summary>
	private Vector3 _GetPoint(Transform t)
	{
		return PlatformPluginsManager.IsComputer ?
			new Vector3(t.localScale.x*0.5f,-t.localScale.y*0.5f,t.localScale.z) :
				new Vector3(-60f - t.localScale.x*0.5f,t.localScale.y*0.5f,t.localScale.z);
	}

	/// <summary> 외부 데이터 파일로 재설정 </summary>
	public void LoadTaskSource()
	{
		source.ClearUndoBuffer();
		source.RedrawUI();
		source.PushUndoBuffer();
		source.Pick(0, SelectedState.Selected1);
		source.AutoScroll();
	}
	
	/// <summary> 현재 선택한 라인에 명령을 삽입함 </summary>
	public void InsertBlock()
	{
		ProgrammingWindow programWindow = GUIMain.programWindow;
		
		// Opens the instruction outline tab if another tab is current, and closes it if it already
		// is.
		if (programWindow.outlineTabGroup.GetCurrentTabIndex() != (int)VariableOutlineMode.OutlineTabKey.Instruction)
		{
			programWindow.outlineTabGroup.Tab((int)VariableOutlineMode.OutlineTabKey.Instruction);
		}
		else
		{
			programWindow.outlineTabGroup.Untab((int)VariableOutlineMode.OutlineTabKey.Instruction);
		}
	}

	/// <summary> 현재 선택한 라인의 파라미터값을 수정함 </summary>
	public void EditBlock()
	{
		// Requires a focused block and acts only on enabled lines; the command and block number
		// choose which field editor opens.
		int blockIndex = UITaskSource.FocusedBlock.BlockIndex;
		Element element = GetFocusedLineData();

		if (element.lineState == TSKCommand.LINESTATE.ENABLE)
		{
			switch (element.command)
			{
			case TSKCommand.COMMAND.IF:
			case TSKCommand.COMMAND.ELSEIF:
			case TSKCommand.COMMAND.WHILE:
			case TSKCommand.COMMAND.WAIT:
				// b%4 names the slot in the repeating "src lop src rop" groups that start at block
				// 2: 2 src, 3 lop, 4 src, 5 rop, 6 src, and so on. Block 0 edits the command
				// itself.
				int ropParamId = blockIndex % 4;
				if (blockIndex == 0)
				{
					_ProcessInstruction(element);
					return;
				}
				else if (blockIndex != 0 && ropParamId == 0)
				{
					// A right operand is paired with the left one of the same comparison: block 4
					// edits param 2 with param 0, and block 8 edits param 6 with param 4.
					_ProcessDeviceOrVariable(element, blockIndex-2, blockIndex-4); // 마지막 fromIndex는 seed의 중복 처리를 위함
					return;
				}
				else if (ropParamId == 1)
				{
					// Operators sit at param b−2: block 5 edits the connector at param 3, block 7
					// the comparison at param 5.
					_ProcessOperator(element, blockIndex-2);
					return;
				}
				else if (ropParamId == 2)
				{
					// A left operand is paired with its right one: block 2 edits param 0 with
					// param 2, and block 6 edits param 4 with param 6.
					_ProcessDeviceOrVariable(element, blockIndex-2, blockIndex);
					return;
				}
				else if (ropParamId == 3)
				{
					_ProcessOperator(element, blockIndex-2);
					return;
				}
				break;
			case TSKCommand.COMMAND.ELSE:
			case TSKCommand.COMMAND.WHILE_1_:
				if (blockIndex == 0)
				{
					_ProcessInstruction(element);
					return;
				}
				break;
			case TSKCommand.COMMAND.LOAD:
				if (blockIndex == 0)
				{
					// LOAD passes the other side as the second index: the destination (param 0)
					// with the source 1, and the source with the destination 0.
					_ProcessDeviceOrVariable(element, 0, 1);
					return;
				}
				else if (blockIndex == 2)
				{
					_ProcessDeviceOrVariable(element, 1, 0);
					return;
				}
				break;
			case TSKCommand.COMMAND.COMPUTE:
				// COMPUTE operands use b−1 (block 2 → param 1, block 4 → param 3) with −1 as the
				// second index; block 3 edits the operator at param 2.
				int ropParamId2 = blockIndex % 2;
				if (blockIndex == 0)
				{
					_ProcessDeviceOrVariable(element, 0, -1);
					return;
				}
				else if (blockIndex >= 2 && ropParamId2 == 0)
				{
					_ProcessDeviceOrVariable(element, blockIndex-1, -1);
					return;
				}
				else if (blockIndex == 3)
				{
					_ProcessOperator(element, blockIndex-1);
					return;
				}
				break;
			case TSKCommand.COMMAND.FOR:
				if (blockIndex == 0)
				{
					_ProcessInstruction(element);
					return;
				}
				else if (blockIndex == 2)
				{
					_ProcessVariable(element, 0);
					return;
				}
				else if (blockIndex == 4)
				{
					_ProcessDeviceOrVariable(element, 1, -1);
					return;
				}
				else if (blockIndex == 6)
				{
					_ProcessDeviceOrVariable(element, 2, -1);
					return;
				}
				break;
			// CALL and JUMP pick their target at block 1 from lists; COMMENT and FUNCTION take
			// text at block 1, and LABEL at block 0.
			case TSKCommand.COMMAND.CALL:
				if (blockIndex == 1)
				{
					_ProcessCallOrJump(element, 0);
					return;
				}
				break;
			case TSKCommand.COMMAND.JUMP:
				if (blockIndex == 1)
				{
					_ProcessCallOrJump(element, 0);
					return;
				}
				break;
			case TSKCommand.COMMAND.COMMENT:
				if (blockIndex == 1)
				{
					_ProcessCommentOrFunctionOrLabel(element, 0);
					return;
				}
				break;
			case TSKCommand.COMMAND.FUNCTION:
				if (blockIndex == 1)
				{
					_ProcessCommentOrFunctionOrLabel(element, 0);
					return;
				}
				break;
			case TSKCommand.COMMAND.LABEL:
				if (blockIndex == 0)
				{
					_ProcessCommentOrFunctionOrLabel(element, 0);
					return;
				}
				break;
			}
			// Reaching here means this command has no editor for the block, so only a warning is
			// logged.
			Debug.LogWarning("미구현 " + element.command);
		}
		else
		{
			Debug.LogWarning("라인 비활성화 " + element.command);
		}
	}

	/// <summary> device or variable 필드수정 </summary>
	private void _ProcessDeviceOrVariable(Element element, int paramIndex1, int paramIndex2)
	{
		// Opens the shared device/variable editor with both param indexes, then gives its current
		// window default keyboard focus; the confirmed text is handled by the onConfirmParam
		// handler added in OnRegisterEvent.
		GUIMain.programWindow.deviceVariableWindow.Open(element, paramIndex1, paramIndex2);
		GUIMain.programWindow.deviceVariableWindow.currentWindow.DefaultKeyFocus();
	}

	/// <summary> comment, function or label 필드수정 </summary>
	private void _ProcessCommentOrFunctionOrLabel(Element element, int paramIndex)
	{
		source.FocusByFloatIndex2(0);
		TextEditWindow textEdit = textEditWindow;
		// realLineNumber is one-based, so the row index is realLineNumber−1; the editor is laid
		// out against that row's first block.
		UITaskLine line = source.items[element.realLineNumber - 1] as UITaskLine;
		UITaskElement block = line.items[line.FirstBlock];
		Transform tr = block.CachedTransform;
		Transform tr2 = block.background.CachedTransform;
		string defaultStr;
		string type;
		
		// 명령에 따른 편집창의 크기와 위치 조정
		switch (element.command)
		{
		// Comment and function editors start right of the first block and run to the right edge of
		// the view background. The label editor is as wide as the whole background, starting at
		// the block's left. CheckValid is off only for comments.
		case TSKCommand.COMMAND.COMMENT:
			defaultStr = Localization.Instance.Get("Default_comment");
			type = "param_text";
			
			textEdit.CheckValid = false;
			textEdit.SetWidth(source.background.CachedTransform.localScale.x - tr.localPosition.x - tr2.localScale.x*0.5f);
			textEdit.SetPosition(tr.position.x + tr2.lossyScale.x*0.5f, tr.position.y);
			break;
		case TSKCommand.COMMAND.FUNCTION:
			defaultStr = Localization.Instance.Get("Default_name");
			type = "faddr_src";
			
			textEdit.CheckValid = true;
			textEdit.SetWidth(source.background.CachedTransform.localScale.x - tr.localPosition.x - tr2.localScale.x*0.5f);
			textEdit.SetPosition(tr.position.x + tr2.lossyScale.x*0.5f, tr.position.y);
			break;
		case TSKCommand.COMMAND.LABEL:
			defaultStr = Localization.Instance.Get("Default_name");
			type = "laddr_src";
			
			textEdit.CheckValid = true;
			textEdit.SetWidth(source.background.CachedTransform.localScale.x);
			textEdit.SetPosition(tr.position.x - tr2.lossyScale.x*0.5f, tr.position.y);
			break;
		default:
			throw new System.NotImplementedException("COMMENT, LABEL, FUNCTION Only!");
		}
		
		// 입력값 적용처리
		Action ok = () =>
		{
			// The typed text is stored after the type prefix, e.g. a label named start becomes
			// "laddr_src:start".
			element.paramList[0] = string.Format("{0}:{1}", type, textEdit.textInput.text);
			
			source.PartialRedrawUI(false, new List<int>{element.realLineNumber-1});
			source.PushUndoBuffer();
			source.Pick(element.realLineNumber-1, SelectedState.Selected1, true);
		};
		textEdit.onOK = ok;
				
		// 초기값
		int prefixLength = element.paramList[paramIndex].IndexOf(":")+1;
		// The initial value is the text after the first colon: "param_text:hello" gives a prefix
		// length of 11 and "hello". With no colon, IndexOf gives −1, the prefix length is 0 and
		// the whole entry is used.
		string initVal = element.paramList[paramIndex].Substring(prefixLength, element.paramList[0].Length-prefixLength);

		// Open comes before SetText, so the text is set on the opened editor.
		textEdit.Open();
		textEdit.SetText(initVal, defaultStr);
	}

	/// <summary> instruction 필드수정 </summary>
	private void _ProcessInstruction(Element element)
	{
		// Offers the seven header commands, with the line's current command passed as the selected
		// entry.
		SelectionWindow selection = selectionWindow1;
		
		source.StopScrolling();
		
		// 세부 명령어창 띄움
		selection.Open();
		selection.SetItems(TSKCommand.getUiText(element.command), new string[] {
			TSKCommand.getUiText(TSKCommand.COMMAND.IF),
			TSKCommand.getUiText(TSKCommand.COMMAND.ELSEIF),
			TSKCommand.getUiText(TSKCommand.COMMAND.ELSE),
			TSKCommand.getUiText(TSKCommand.COMMAND.FOR),
			TSKCommand.getUiText(TSKCommand.COMMAND.WHILE),
			TSKCommand.getUiText(TSKCommand.COMMAND.WHILE_1_),
			TSKCommand.getUiText(TSKCommand.COMMAND.WAIT),
		});
		
		// The list is placed at the focused block's world position, with half the background's
		// world size passed as extents.
		Transform tr = UITaskSource.FocusedBlock.CachedTransform;
		Transform tr2 = UITaskSource.FocusedBlock.background.CachedTransform;
		
		selection.SetPosition(tr.position.x, tr.position.y, tr2.lossyScale.x*0.5f, tr2.lossyScale.y*0.5f);
		
		// 편집항목을 복사함
		GameObject clone = CloneFocusedBlock(selection.CachedTransform);
		
		// 입력값 적용처리
		Action onOK = () =>
		{
			// The picked entry's text is mapped back to a command; choosing the line's current
			// command changes nothing and pushes no undo step.
			string s = selection.list.PickedLast.GetData<string>((int)Index.Selection.Content);
			TSKCommand.COMMAND targetCommand = TSKCommand.getCommandByUiText(s);
			if (element.command != targetCommand)
			{
				// 명령이 바뀌는 경우만 파라미터 리셋
				switch (targetCommand)
				{
				case TSKCommand.COMMAND.IF:
				case TSKCommand.COMMAND.ELSEIF:
				case TSKCommand.COMMAND.WHILE:
				case TSKCommand.COMMAND.WAIT:
					// Moving between condition commands keeps the existing comparison params;
					// coming from FOR, ELSE or WHILE_1_ resets them to one comparison "src lop src
					// rop". FOR always gets fresh var, src, src params, and ELSE and WHILE_1_ get
					// none.
					if (!TSKCommand.IsCondition(element.command))
					{
						element.paramList.Clear();
						element.paramList.Add(TSKCommand.makeParam(TSKCommand.PARAM.PARAM_SRC));
						element.paramList.Add(TSKCommand.makeParam(TSKCommand.PARAM.LOP));
						element.paramList.Add(TSKCommand.makeParam(TSKCommand.PARAM.PARAM_SRC));
						element.paramList.Add(TSKCommand.makeParam(TSKCommand.PARAM.ROP));
					}
					break;
				case TSKCommand.COMMAND.FOR:
					element.paramList.Clear();
					element.paramList.Add(TSKCommand.makeParam(TSKCommand.PARAM.PARAM_VAR));
					element.paramList.Add(TSKCommand.makeParam(TSKCommand.PARAM.PARAM_SRC));
					element.paramList.Add(TSKCommand.makeParam(TSKCommand.PARAM.PARAM_SRC));
					break;
				case TSKCommand.COMMAND.ELSE:
				case TSKCommand.COMMAND.WHILE_1_:
					element.paramList.Clear();
					break;
				default:
					throw new System.NotImplementedException("IF, ELSEIF, ELSE, WHILE, WHILE_1, WAIT, FOR Only!");
				}
				
				element.command = targetCommand;
				source.PartialRedrawUI(false, new List<int>{element.realLineNumber-1});
				source.PushUndoBuffer();
				source.Pick(element.realLineNumber-1, SelectedState.Selected1, true);
			}
		};
		selection.onOK = onOK;
		// Double-picking an entry closes the window and applies it like OK; a double pick with
		// nothing picked is ignored.
		selection.list.onDoublePick = (item) =>
		{
			if (!selection.list.IsPicked) return;
			selection.Close();
			onOK();
		};
		
		selection.onClose = () =>
		{
			// The block copy made above lives until the window closes, whichever way it closes.
			Destroy(clone);
		};
	}

	/// <summary> operator 필드수정 </summary>
	private void _ProcessOperator(Element element, int paramIndex)
	{
		SelectionWindow selection = selectionWindow2;
		// token[0] is the entry's prefix and is kept on write-back; token[1] is the current value,
		// passed as the selected entry.
		string[] token = element.paramList[paramIndex].Split(':');

		source.StopScrolling();
		
		// 세부 명령어창 띄움
		selection.Open();
		switch (element.command)
		{
		case TSKCommand.COMMAND.IF:
		case TSKCommand.COMMAND.ELSEIF:
		case TSKCommand.COMMAND.WHILE:
		case TSKCommand.COMMAND.WAIT:
			// In the IF family, an operator at param%4 == 1 is a comparison; one at 3 is a
			// connector that either ends the condition or chains another comparison.
			if (paramIndex % 4 == 1)
			{
				selection.SetItems(token[1], new string[] { "==", "!=", ">", "<", ">=", "<=" });
			}
			else if (paramIndex % 4 == 3)
			{
				selection.SetItems(token[1], new string[] { "then", "&&", "||" });
			}
			break;
		case TSKCommand.COMMAND.COMPUTE:
			selection.SetItems(token[1], new string[] { "+", "-", "*", "/", "%", "&", "|" });
			break;
		default:
			throw new System.NotImplementedException("IF, ELSEIF, WHILE, WAIT & COMPUTE Only!");
		}

		Transform tr = UITaskSource.FocusedBlock.CachedTransform;
		Transform tr2 = UITaskSource.FocusedBlock.background.CachedTransform;
		
		selection.SetPosition(tr.position.x, tr.position.y, tr2.lossyScale.x*0.5f, tr2.lossyScale.y*0.5f);

		// 편집항목을 복사함
		GameObject clone = CloneFocusedBlock(selection.CachedTransform);

		// 입력값 적용처리
		Action onOK = () =>
		{
			string s = selection.list.PickedLast.GetData<string>((int)Index.Selection.Content);
			element.paramList[paramIndex] = string.Format("{0}:{1}", token[0], s);
			
			// Example: with four params ending in "rop:then", choosing "&&" at param 3 appends
			// "?", "==", "?" and "then", making eight. Choosing "then" at param 3 again removes
			// params until only four remain.
			if (token[0] == "rop")
			{
				if (s == "then")
				{
					// then의 경우 조건이 끝이므로 꼬리를 제거한다.
					while (element.paramList.Count - 1 > paramIndex)
					{
						element.paramList.RemoveAt(element.paramList.Count-1);
					}
				}
				else if (element.paramList.Count - 1 == paramIndex)
				{
					// 다시 조건 연산자로 돌아오는 경우 꼬리를 추가한다.
					element.paramList.Add(string.Format("{0}:{1}", "param_src", "?"));
					element.paramList.Add(string.Format("{0}:{1}", "lop", "=="));
					element.paramList.Add(string.Format("{0}:{1}", "param_src", "?"));
					element.paramList.Add(string.Format("{0}:{1}", "rop", "then"));
				}
			}
			
			source.PartialRedrawUI(false, new List<int>{element.realLineNumber-1});
			source.PushUndoBuffer();
			source.Pick(element.realLineNumber-1, SelectedState.Selected1, true);
		};
		selection.onOK = onOK;
		
		selection.list.onDoublePick = (item) =>
		{
			if (!selection.list.IsPicked) return;
			selection.Close();
			onOK();
		};

		selection.onClose = () =>
		{
			Destroy(clone);
		};
	}

	/// <summary> call or jump 필드수정 </summary>
	private void _ProcessCallOrJump(Element element, int paramIndex)
	{
		SelectionWindow selection = selectionWindow1;
		// token[0] keeps the reference prefix, e.g. faddr_dest or laddr_dest, and token[1] is the
		// current target.
		string[] token = element.paramList[paramIndex].Split(':');

		source.StopScrolling();
		
		// 세부 명령어창 띄움
		selection.Open();
		
		// 함수 및 라벨 할당
		if (element.command == TSKCommand.COMMAND.CALL)
		{
			string[] functions = TSKCommon.getFunctionList();
			// With no functions or labels defined, the list offers the localized default name
			// alone.
			selection.SetItems(token[1], functions.Length > 0 ? functions : new string[] { Localization.Instance.Get("Default_name") });
		}
		else if (element.command == TSKCommand.COMMAND.JUMP)
		{
			string[] labels = TSKCommon.getLabelList();
			selection.SetItems(token[1], labels.Length > 0 ? labels : new string[] { Localization.Instance.Get("Default_name") });
		}

		Transform tr = UITaskSource.FocusedBlock.CachedTransform;
		Transform tr2 = UITaskSource.FocusedBlock.background.CachedTransform;
		
		selection.SetPosition(tr.position.x, tr.position.y, tr2.lossyScale.x*0.5f, tr2.lossyScale.y*0.5f);

		// 편집항목을 복사함
		GameObject clone = CloneFocusedBlock(selection.CachedTransform);
		
		// 입력값 적용처리
		Action onOK = () =>
		{
			string s = selection.list.PickedLast.GetData<string>((int)Index.Selection.Content);
			element.paramList[paramIndex] = string.Format("{0}:{1}", token[0], s);
			source.PartialRedrawUI(false, new List<int>{element.realLineNumber-1});
			source.PushUndoBuffer();
			source.Pick(element.realLineNumber-1, SelectedState.Selected1, true);
		};
		selection.onOK = onOK;
		
		selection.list.onDoublePick = (item) =>
		{
			if (!selection.list.IsPicked) return;
			selection.Close();
			onOK();
		};
		
		selection.onClose = () => 
		{
			Destroy(clone);
		};
	}

	/// <summary> for문 필드수정 </summary>
	private void _ProcessVariable(Element element, int paramIndex)
	{
		// The editor takes free text or a pick from the existing variable list for the FOR loop
		// variable.
		TextSelectionWindow selection = textSelectionWindow;
		string[] token = element.paramList[paramIndex].Split(':');
		Transform tr = UITaskSource.FocusedBlock.CachedTransform;
		Transform tr2 = UITaskSource.FocusedBlock.background.CachedTransform;

		source.StopScrolling();
		
		// 세부 명령어창 띄움
		selection.Open();
		selection.SetItems(token[1], TSKCommon.getVarList());
		selection.SetPosition(tr.position.x, tr.position.y, tr2.lossyScale.x*0.5f, tr2.lossyScale.y*0.5f);
		
		// 편집항목을 복사함
		GameObject clone = CloneFocusedBlock(selection.CachedTransform);
		
		// 입력값 적용처리
		Action onOK = () =>
		{
			// A name that fails CheckNameString is not stored; a localized error is logged and the
			// editor closes.
			if (TSKCommon.CheckNameString(selection.textInput.text))
			{
				element.paramList[paramIndex] = string.Format("{0}:{1}", token[0], selection.textInput.text);
				source.PartialRedrawUI(false, new List<int>{element.realLineNumber-1});
				source.PushUndoBuffer();
				source.Pick(element.realLineNumber-1, SelectedState.Selected1, true);
			}
			else
			{
				GUIMainBase.Log(GUIMainBase.LogType.Error, Localization.Instance.Get("msg_IncorrectName"), false);
				selection.Close();
			}
		};
		selection.onOK = onOK;
		
		selection.list.onDoublePick = (item) =>
		{
			if (!selection.list.IsPicked) return;
			selection.Close();
			onOK();
		};

		selection.list.onPick = (item) =>
		{
			if (!selection.list.IsPicked) return;
			string s = item.GetData<string>((int)Index.Selection.Content);
			// Picking a list entry only copies it into the text field; OK then validates it.
			selection.SetText(s, false);
		};
		
		selection.onClose = () => 
		{
			Destroy(clone);
		};
	}
	
	/// <summary> lineIndex의 라인에서 paramIndex의 파라미터에 해당되는 UITaskElement를 반환 </summary>
	public UITaskElement FindTaskElement(int lineIndex, int paramIndex)
	{
		// Maps a param index to its block number, then returns the row's element with that
		// BlockIndex. Examples: IF param 2 → block 4, COMPUTE param 3 → block 4, LOAD param 1 →
		// block 2, FOR param 1 → block 4. MAIN, BREAK and RETURN map to block 0; other commands
		// map to −1.
		Element element = TSKCommon.srcList[lineIndex];
		int block = -1;
		
		switch (element.command)
		{
		case TSKCommand.COMMAND.IF:
		case TSKCommand.COMMAND.ELSEIF:
		case TSKCommand.COMMAND.WHILE:
		case TSKCommand.COMMAND.WAIT:
			// if src lop src rop [then]
			block = paramIndex+2;
			break;
			
		case TSKCommand.COMMAND.COMPUTE:
		case TSKCommand.COMMAND.LOAD:
			if (paramIndex == 0)
			{
				// compute dest = param src param rop param dest ...
				// load dest = param src
				block = paramIndex;
			}
			else
			{
				// compute dest = param src param rop param src+1
				// load dest = param src+1
				block = paramIndex+1;
			}
			break;
			
		case TSKCommand.COMMAND.FOR:
			// for var = src src
			if (paramIndex == 0) 	block = 2; // 변수
			else if (paramIndex == 1) block = 4; // 시작
			else if (paramIndex == 2) block = 6; // 끝
			break;
			
		case TSKCommand.COMMAND.COMMENT:
		case TSKCommand.COMMAND.JUMP:
		case TSKCommand.COMMAND.FUNCTION:
		case TSKCommand.COMMAND.CALL:
			// comment text / jump laddr_src / call faddr_src
			if (paramIndex == 0) block = 1;
			break;
			
		case TSKCommand.COMMAND.LABEL:
			// label laddr_src
			if (paramIndex == 0) block = 0;
			break;
			
		// 블록에서 사용되지 않는 명령
		case TSKCommand.COMMAND.MAIN:
		case TSKCommand.COMMAND.BREAK:
		case TSKCommand.COMMAND.RETURN:
			block = 0;
			break;
			
		default:
			block = -1;
			break;
		}
		
		UITaskLine tableLine = source.items[lineIndex] as UITaskLine;
		// When AlreadyUpdated is set, the row is refreshed through ForceUpdateUI before its items
		// are scanned.
		if (tableLine.AlreadyUpdated)
		{
			tableLine.ForceUpdateUI();
		}

		// The first column whose BlockIndex matches is returned; null columns are skipped, and
		// when nothing matches the mapping is logged and null returned.
		for (int columnIndex = 0; columnIndex < tableLine.items.Count; columnIndex++)
		{
			if (tableLine.items[columnIndex] != null && tableLine.items[columnIndex].BlockIndex == block)
			{
				return tableLine.items[columnIndex];
			}
		}
		
		Debug.Log(paramIndex+":"+block + ":" + element.command);
		return null;
	}
	
	/// <summary> 전체 라인에서 입력된 이름의 라인과 블록을 찾는다. </summary>
	public UITaskElement FindDefinition(string name, string typeStr)
	{
		// Matches by suffix on "type:name", scanning lines top to bottom and params left to right,
		// and the first match wins. "var:count" matches both "param_dest:var:count" and
		// "param_src:var:count", so the earliest such line is returned. "faddr_src:f" matches only
		// a function definition, not a "faddr_dest:f" call.
		string comp = string.Format("{0}:{1}", typeStr, name);
		
		// 파라미터 전체를 순회하며 검색
		for (int lineIndex = 0; lineIndex < TSKCommon.srcList.Count; lineIndex++)
		{
			for (int paramIndex = 0; paramIndex < TSKCommon.srcList[lineIndex].paramList.Count; paramIndex++)
			{
				// 매칭되는 파라미터 발견시 해당 인덱스를 반환
				if (TSKCommon.srcList[lineIndex].paramList[paramIndex].EndsWith(comp))
				{
					// 파라미터 인덱스로 블록을 찾아 반환
					return FindTaskElement(lineIndex, paramIndex);
				}
			}
		}
		
		return null;
	}
	
	public void GoToDefinition()
	{
		// 아웃라인 탭을 열은채로 라인을 선택할 경우 선택중인 파라미터 값을 찾아 이동함
		if (!Window.IsOverTheDim(source))
			return;
		
		int columnIndex = UITaskSource.FocusedColumn;
		int lineIndex = UITaskSource.FocusedLine;
		// A column of −1 (no focused block) gives block −1, and nothing happens.
		int blockIndex = columnIndex < 0 ? -1 : (source.items[lineIndex] as UITaskLine).items[columnIndex].BlockIndex;
		if (blockIndex >= 0)
		{
			string data = GetParamData(lineIndex, blockIndex);
			UITaskElement foundElement = null;
			// The prefix decides the search: variable reads, writes and loop variables search for
			// "var:<name>", function references for faddr_src, and label references for laddr_src.
			// Replace strips the prefix, e.g. "param_src:var:count" becomes "count".
			if (data.StartsWith(string.Format("{0}:{1}", "param_dest", "var")))
			{
				string varName = data.Replace(string.Format("{0}:{1}:", "param_dest", "var"), string.Empty);
				foundElement = FindDefinition(varName, "var");
			}
			else if (data.StartsWith(string.Format("{0}:{1}", "param_src", "var")))
			{
				string varName = data.Replace(string.Format("{0}:{1}:", "param_src", "var"), string.Empty);
				foundElement = FindDefinition(varName, "var");
			}
			else if (data.StartsWith("param_var"))
			{
				string varName = data.Replace(string.Format("{0}:", "param_var"), string.Empty);
				foundElement = FindDefinition(varName, "var");
			}
			else if (data.StartsWith("faddr_src"))
			{
				string funcName = data.Replace(string.Format("{0}:", "faddr_src"), string.Empty);
				foundElement = FindDefinition(funcName, "faddr_src");
			}
			else if (data.StartsWith("faddr_dest"))
			{
				string funcName = data.Replace(string.Format("{0}:", "faddr_dest"), string.Empty);
				foundElement = FindDefinition(funcName, "faddr_src");
			}
			else if (data.StartsWith("laddr_src"))
			{
				string funcName = data.Replace(string.Format("{0}:", "laddr_src"), string.Empty);
				foundElement = FindDefinition(funcName, "laddr_src");
			}
			else if (data.StartsWith("laddr_dest"))
			{
				string funcName = data.Replace(string.Format("{0}:", "laddr_dest"), string.Empty);
				foundElement = FindDefinition(funcName, "laddr_src");
			}

			// If no definition is found, focus and scroll are left unchanged.
			if (foundElement != null)
			{
				UITaskSource.MoveFocus(foundElement, true);
				TaskEditor.Source.AutoScroll();
			}
		}
	}

	/// <summary>
	/// Requires a focused block; returns that block's raw param entry through GetParamData.
	/// </summary>
	public static string GetFocusedParamData()
	{
		UITaskElement element = UITaskSource.FocusedBlock;
		return GetParamData(element.ParentLine.ItemIndex, element.BlockIndex);
	}

	/// <summary>
	/// Reverse of FindTaskElement's mapping: returns the stored param entry for an operand or
	/// operator block, the command string for a command block, and an empty string for a block with
	/// no mapping. Examples: IF block 4 → paramList[2]; COMPUTE block 3 → operator param 2, block 4
	/// → param 3.
	/// </summary>
	public static string GetParamData(int lineIndex, int block)
	{
		Element element = TSKCommon.srcList[lineIndex];
		// The block's parity picks LOAD and COMPUTE operands, which sit on even blocks from 2.
		int ropParamId = block % 2;
		string data = string.Empty;

		switch (element.command)
		{
		case TSKCommand.COMMAND.IF:
		case TSKCommand.COMMAND.ELSEIF:
		case TSKCommand.COMMAND.WHILE:
		case TSKCommand.COMMAND.WAIT:
			// if src lop src rop [then]
			//     0   1   2   3   4   5
			if (block >= 2)
			{
				data = element.paramList[block-2];
			}
			else if(block == 0)
			{
				data = TSKCommand.getCommandString(element.command);
			}
			break;

		case TSKCommand.COMMAND.LOAD:
		case TSKCommand.COMMAND.COMPUTE:
			// load dest = src
			//      0 1 2
			// compute dest = src rop src
			//         0 1 2 3 4 5 6 7
			if (block == 0)
			{
				data = element.paramList[0];
			}
			else if (block == 3)
			{
				data = element.command == TSKCommand.COMMAND.LOAD ? TSKCommand.getCommandString(element.command) : element.paramList[2];
			}
			else if (block >= 2 && ropParamId == 0)
			{
				data = element.paramList[block-1];
			}
			break;

		case TSKCommand.COMMAND.FOR:
			// for var = src src
			//     0   1 2 3 4 5  
			if (block == 0 ) data = TSKCommand.getCommandString(element.command);
			else if (block == 2) data = element.paramList[0];
			else if (block == 4) data = element.paramList[1];
			else if (block == 6) data = element.paramList[2];
			break;

		case TSKCommand.COMMAND.COMMENT:
			// comment text
			data = element.paramList[0];
			break;

		case TSKCommand.COMMAND.JUMP:
		case TSKCommand.COMMAND.CALL:
			// jump|call laddr|faddr
			data = element.paramList[0];
			break;
		case TSKCommand.COMMAND.LABEL:
		case TSKCommand.COMMAND.FUNCTION:
			// label s0|function s0
			data = element.paramList[0];
			break;
		}

		return data;
	}

	/// <summary>
	/// Requires a focused block; returns the srcList element of its parent line.
	/// </summary>
	public static Element GetFocusedLineData()
	{
		UITaskElement element = UITaskSource.FocusedBlock;
		return GetLineData(element.ParentLine.ItemIndex);
	}
	
	public static Element GetLineData(int lineIndex)
	{
		// Plain list indexing, so an out-of-range index throws ArgumentOutOfRangeException.
		return TSKCommon.srcList[lineIndex];
	}

	// 현재 포커스된 블록에 대한 편집처리
	public static GameObject CloneFocusedBlock(Transform parent)
	{
		Debug.Log(UITaskSource.FocusedBlock);

		// 편집항목을 복사함
		GameObject clone = UnityEngine.Object.Instantiate(UITaskSource.FocusedBlock.CachedGameObject) as GameObject;
		Transform t = clone.transform;
		t.parent = parent;
		t.localScale = Vector3.one;
		t.position = UITaskSource.FocusedBlock.CachedTransform.position;
		t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, -1);
		
		Destroy(clone.collider);
		Destroy(clone.GetComponent<UITaskElement>());

		return clone;
	}
}
