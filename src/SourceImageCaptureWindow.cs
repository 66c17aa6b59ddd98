/*
 * Renders task source lines as printable rows of columns, up to 50 rows per page.
 * LoadTaskSourceImage clears the screen and draws source lines from startIndex, while _DrawLine
 * lays each line's elements out left to right and wraps onto continuation rows when a row's
 * background width is exceeded. The return value lets a caller page through the source: the index
 * of the first line that did not fit, or -1 when everything was drawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class SourceImageCaptureWindow : SubWindowBase 
{
	private List<UIPrintLine> printLines;

	public GameObject listItemPrefab;
	public Transform itemRoot;
	public UITaskIcon iconPrefab;
	public UITaskText textPrefab;
	public UITaskIconText iconTextPrefab;
	public UITaskIconTextIconText iconTextIconTextPrefab;

	/// <summary>
	/// Row limit per page, compared against 1-based row positions.
	/// </summary>
	private int _maxLineNumber = 50;				// 출력되는 최대 라인수.
	public float  LineHeight = 30f;

	public override void OnLoadData()
	{
		printLines = new List<UIPrintLine>();
	}

	public override void OnRegisterEvent()
	{

	}

	private UIPrintLine _AddLine(int position, int index, bool isContinue = false)
	{
		GameObject go = NGUITools.AddChild(itemRoot, listItemPrefab);
		UIPrintLine line = go.GetComponent<UIPrintLine>();
		
		Transform t = line.CachedTransform;
		// Rows stack downward: with LineHeight 30, position 3 sits at y = -90.
		t.localPosition = new Vector3(0, -(position * LineHeight), 0);
		t.localScale = Vector3.one;
		t.localRotation = Quaternion.identity;

		line.CachedGameObject.SetActive(true);
		printLines.Add(line);

		line.SetIndex(index, isContinue);

		return line;
	}

	private void _ClearLine(UIPrintLine line)
	{
		printLines.Remove(line);

		line.ClearColumns();
		Destroy(line.CachedGameObject);
	}

	public int LoadTaskSourceImage(int startIndex = 0)
	{
		// Positions are 1-based; a position above 50 means the page is full, and the current index
		// is returned so the next page starts there.
		int position = 1;

		ClearScreen();

		for (int i = startIndex; i < TaskEditor.Source.items.Count; i++)
		{
			if (position > _maxLineNumber) return i;

			// Items that are not UITaskLine are skipped without using a row.
			UITaskLine line = TaskEditor.Source.items[i] as UITaskLine;
			if (line == null)
				continue;

			// A return of -1 from _DrawLine means this source line did not fit; its rows are
			// already removed, so the caller can start the next page at i.
			position = _DrawLine(position, i, line);
			
			if (position == -1)
			{
				return i;
			}
		}
		return -1;
	}
	private int _DrawLine(int position, int index, UITaskLine line)
	{
		int linePosition = position;
		// Columns start 20 units from the left, and each column advances the cursor by its
		// background's x scale.
		float columnPosition = 20;

		UIPrintLine printLine = _AddLine(linePosition++, index);

		List<TaskElement> elements = line.GetData<List<TaskElement>>((int)UITaskLine.ItemColumn.ELEMENTS);

		Transform parent = null;
		UITaskElement spaceColumn = null;
		Transform lineRoot = printLine.root;

		for(int i=0; i<elements.Count; i++)
		{
			var currentData = elements[i];

			// create command or non action element
			if( currentData is TaskDualElement )
			{
				GameObject go = NGUITools.AddChild(lineRoot, iconTextIconTextPrefab.CachedGameObject);
				UITaskIconTextIconText column = go.GetComponent<UITaskIconTextIconText>();

				parent = column.CachedTransform;
				parent.localPosition = Vector3.zero;
				parent.localScale = Vector3.one;
				parent.localRotation = Quaternion.identity;

				column.SetValue(columnPosition, elements[i]);
				columnPosition += column.background.CachedTransform.localScale.x;
				spaceColumn = column;
			}
			else if ( currentData.icon == null )
			{
				if (string.IsNullOrEmpty(currentData.text))
				{
					columnPosition += 40; // space column with 40 pixel
				}
				else
				{
					GameObject go = NGUITools.AddChild(lineRoot, textPrefab.CachedGameObject);
					UITaskText column = go.GetComponent<UITaskText>();

					parent = column.CachedTransform;
					parent.localPosition = Vector3.zero;
					parent.localScale = Vector3.one;
					parent.localRotation = Quaternion.identity;

					column.SetValue(columnPosition, elements[i]);
					columnPosition += column.background.CachedTransform.localScale.x;
					spaceColumn = column;
				}	
			}
			else
			{
				if (string.IsNullOrEmpty(currentData.text))
				{
					GameObject go = NGUITools.AddChild(lineRoot, iconPrefab.CachedGameObject);
					UITaskIcon column = go.GetComponent<UITaskIcon>();

					parent = column.CachedTransform;
					parent.localPosition = Vector3.zero;
					parent.localScale = Vector3.one;
					parent.localRotation = Quaternion.identity;

					column.SetValue(columnPosition, elements[i]);
					columnPosition += column.background.CachedTransform.localScale.x;
					spaceColumn = column;
				}
				else
				{
					GameObject go = NGUITools.AddChild(lineRoot, iconTextPrefab.CachedGameObject);
					UITaskIconText column = go.GetComponent<UITaskIconText>();

					parent = column.CachedTransform;
					parent.localPosition = Vector3.zero;
					parent.localScale = Vector3.one;
					parent.localRotation = Quaternion.identity;

					column.SetValue(columnPosition, elements[i]);
					columnPosition += column.background.CachedTransform.localScale.x;
					spaceColumn = column;
				}
			}

			// 상자의 크기를 넘는가?
			if (columnPosition > printLine.background.CachedTransform.localScale.x)
			{
				// 추가 적용시 라인의 갯수가 출력 제한 라인 갯수를 넘는가?
				if (linePosition+1 > _maxLineNumber)
				{
					while (printLines.Contains(printLine)) _ClearLine(printLines[printLines.Count - 1]);
					// Before returning, every row of this source line is destroyed, working from
					// the end of printLines back to its first row, so a partly drawn line never
					// stays on the page.
					return -1;
				}

				// Only the column that overflowed moves to the new continuation row, restarting at
				// x = 20, and the cursor then advances past it.
				UIPrintLine continueLine = _AddLine(linePosition++, index, true);
				parent.parent = continueLine.root;
				lineRoot = continueLine.root;
				columnPosition = 20;

				spaceColumn.SetReposition(columnPosition);
				columnPosition += spaceColumn.background.CachedTransform.localScale.x;
			}
		}

		// The returned position is the next free row for the following source line.
		return linePosition;
	}
	
	public void ClearScreen()
	{
		// Line Clear(Screen Clear)
		for (int i = printLines.Count - 1; i >= 0; i--)
		{
			UIPrintLine line = printLines[i];
			line.ClearColumns();
			Destroy(line.CachedGameObject);
		}

		printLines.Clear();
	}
}
