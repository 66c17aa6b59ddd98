/*
 * Shows one list row as a sequence of task cells, one column per TaskElement. Cells come from, and
 * are returned to, the pool held by TaskEditor.Source. A full SetData rebuilds the columns at
 * once, while an element-only update sets a flag and rebuilds in the next OnLateUpdate. Each
 * rebuild greys out the whole row when needed, creates the cells and can raise the shared
 * MaxItemWidth. OnPickLine marks the row's elements as picked and moves keyboard-style focus to a
 * clickable column, guided by the column cached from the previous line.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class UITaskLine : UIListItem3
{
    public enum ItemColumn { ELEMENTS }

    /// <summary>
    /// Holds null placeholders for elements with nothing to show, so that a list index always
    /// matches its column index.
    /// </summary>
    public List<UITaskElement> items;
    public Transform root;

    private bool _updateElementUI;
    [SerializeField]
    private List<TaskElement> _elements;
    public bool AlreadyUpdated { get { return _updateElementUI; } }
    
    /// <summary>
    /// The last row picked with Selected1 or Selected2; depicking a row does not clear it.
    /// </summary>
    public static UITaskLine Focused { get; private set; }

    /// <summary>
    /// Returns the column index of the first real cell, or -1 when every entry is a placeholder or
    /// the list is empty.
    /// </summary>
    public int FirstBlock
    {
        get
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] != null)
                {
                    return items[i].columnIndex;
                }
            }

            return -1;
        }
    }

    protected override void OnLateUpdate()
    {
        base.OnLateUpdate();

        if(_updateElementUI == true)
        {
            ForceUpdateUI();
        }
    }

    public void ForceUpdateUI()
    {
        _updateElementUI = false;
        // The loop body runs once, for attribute index 0.
        for(int i=0; i<1; i++)
        { 
            _UpdateUI(i);
        }
    }

    public override void SetData(DataListItem data)
    {
        base.SetData(data);

        _elements = data.attributes[(int)Index.SourceContent.Elements] as List<TaskElement>;

        if (data.attributes.Count >= 0)
        { _UpdateUI((int)Index.SourceContent.Elements); }
    }

    public override void SetData(int attributeIndex, object attributeData)
    {
        // Element updates are deferred to OnLateUpdate through _updateElementUI, so several
        // changes in one frame cause only one rebuild.
        itemsRootControl.IsUpdateFrame = true;

        _data.attributes[attributeIndex] = attributeData;
        if(attributeIndex == (int)Index.SourceContent.Elements)
        {
            _elements = _data.attributes[(int)Index.SourceContent.Elements] as List<TaskElement>;
            _updateElementUI = true;
        }
        else
        {
            base.SetData(attributeIndex, attributeData);
        }
    }

    protected override void _UpdateUI(int attributeIndex)
    {
        if (attributeIndex == (int)Index.SourceContent.Elements)
        {
            ClearColumns();
            List<TaskElement> elementList = _data.attributes[attributeIndex] as List<TaskElement>;

            for (int i = 0; i < elementList.Count; i++)
            {
                if (elementList[i] == null)
                {
                    continue;
                }
                
                // The first non-null element with the Disable text colour turns every element in
                // the row, including second colours on dual elements, to Disable.
                if(elementList[i].textColor == TSK.COLOR.Disable)
                {
                    for (int j = 0; j < elementList.Count; j++)
                    {
                        elementList[j].iconColor = TSK.COLOR.Disable;
                        elementList[j].textColor = TSK.COLOR.Disable;

                        if(elementList[j] is TaskDualElement)
                        {
                            ((TaskDualElement)elementList[j]).iconColor2 = TSK.COLOR.Disable;
                            ((TaskDualElement)elementList[j]).textColor2 = TSK.COLOR.Disable;
                        }
                    }
                    break;
                }
            }

            for (int i = 0; i < elementList.Count; i++ )
            {
                AddColumn(i, elementList[i]);
            }

            if(items.Count > 0 && items[items.Count - 1] != null)
            {
                // The right edge of the last cell plus 50: position 200 and width 120 give 310.
                // MaxItemWidth only ever grows here.
                float maxWidth = items[items.Count - 1].background.CachedTransform.localScale.x * 0.5f + items[items.Count - 1].CachedTransform.localPosition.x + 50f;
                if (maxWidth > TaskEditor.Source.MaxItemWidth)
                {
                    TaskEditor.Source.MaxItemWidth = maxWidth;
                }
            }
        }
        else
        {
            base._UpdateUI(attributeIndex);
        }
    }

    public void ClearColumns()
    {
        // imax is fixed before the loop because each removal shortens the list. Columns are
        // removed from the end.
        for(int i=0, imax=items.Count; i<imax; ++i)
        { 
            _RemoveColumn();
        }
    }

    public void AddColumn(int columnIndex, TaskElement elem)
    {
        // An element with no icon and empty text gets a null placeholder instead of a pooled cell.
        UITaskElement item = elem.icon == null && string.IsNullOrEmpty(elem.text) ? null : TaskEditor.Source.CreateOrDequeueTaskElement(this, columnIndex, elem);
        items.Add(item);

        if (item != null)
        {
            if (elem.pickedParent == true)
            {
                item.OnPickParentLine();
            }
            else
            {
                item.OnDepickParentLine();
            }
        }
    }

    void _RemoveColumn()
    {
        UITaskElement elem = items[items.Count - 1];
        items.RemoveAt(items.Count - 1);
        if (elem == null)
        {
            return;
        }

        // Cells are returned to the pool when a pool root exists and are destroyed otherwise.
        if (GUIMainBase.Instance.poolRoot != null)
        {
            TaskEditor.Source.EnqueueTaskElement(elem);
        }
        else
        {
            GameObject.DestroyImmediate(elem.CachedGameObject);
        }
    }

    /// <summary>
    /// A column starts at the previous cell's right edge, its x plus half its width: x 75 and width
    /// 150 give 150. After a placeholder it falls back to column × height, and column 0 starts at
    /// 0.
    /// </summary>
    public float CalculateColumnPosition(int column)
    {
        if (column > 0)
        {
            UITaskElement prev = items[column - 1];

            if (prev != null)
            {
                return prev.CachedTransform.localPosition.x + prev.background.CachedTransform.localScale.x * 0.5f;
            }
            else
            {
                return column * UITaskElement.height;
            }
        }

        return 0;
    }

    public void OnPickLine(SelectedState state)
    {
        if (state == SelectedState.Selected1 || state == SelectedState.Selected2)
        {
            Focused = this;

            for (int i = 0; i < _elements.Count; i++)
            {
                _elements[i].pickedParent = true;

                if (items.Count > i && items[i] != null)
                {
                    items[i].OnPickParentLine();
                }
            }
            
            // Keeps the current focus when it already lies on this line. Otherwise it picks a
            // clickable column as follows. With a cached column of 0 or less, it takes the first
            // clickable column from the left. If the cached column is in range, it scans right
            // from it and then left from it. As a last step it scans from right to left. For
            // example, cached column 2 with columns 0 and 4 clickable gives 4. If no column is
            // clickable, focus stays cleared.
            UITaskElement elem = UITaskSource.FocusedBlock;
            if(elem == null || elem.ParentLine != this)
            {
                UITaskSource.OnDefocused();

				//NOTE: ColumnIndex가 0이 아니라면 우선 이것을 만족시켜야 한다
				if(UITaskSource.CachedColumnIndex <= 0)
				{
					//NOTE: CachedColumn이 0일 때는 우선 왼쪽으로 찾아본다
	                for (int i = 0; i < _elements.Count; i++)
	                {
						if(_elements[i].clickable == true)
						{
		                    UITaskSource.OnFocused(ItemIndex, i, false);
							return;
						}
					}
				}

				//NOTE: 이전 줄에서의 column 위치에서 우선 찾아보고 오른쪽으로 마지막 column까지 찾아서 없으면
				//		이전 column 순서로 거꾸로 찾아야한다. 이후 없다면, 다시 왼쪽에서 오른쪽으로 찾는다
				if(_elements.Count > UITaskSource.CachedColumnIndex)
				{
					for (int i = UITaskSource.CachedColumnIndex; i < _elements.Count; i++)
					{
						if(_elements[i].clickable == true)
						{
							UITaskSource.OnFocused(ItemIndex, i, false);
							return;
						}
					}
					
					for (int i = UITaskSource.CachedColumnIndex; i >= 0; i--)
					{
						if(_elements[i].clickable == true)
						{
							UITaskSource.OnFocused(ItemIndex, i, false);
							return;
						}
					}
				}

				//NOTE: 마지막으로 오른쪽에서 왼쪽으로 찾아본다
				for (int i = _elements.Count-1; i >= 0; i--)
				{
					if(_elements[i].clickable == true)
					{
						UITaskSource.OnFocused(ItemIndex, i, false);
						return;
					}
				}
			}
			else
			{
				UITaskSource.OnFocused(elem.ParentLine.ItemIndex, elem.columnIndex, false);
			}
        }
        else
        {
            // Every state other than Selected1 or Selected2 counts as a depick.
            for (int i = 0; i < _elements.Count; i++)
            {
                _elements[i].pickedParent = false;

                if (items.Count > i && items[i] != null)
                {
                    items[i].OnDepickParentLine();
                }
            }
        }
    }

    public void RepositeColumns()
    {
        // Only x is changed, to the shared ColumnRootPosition; y and z are kept.
        Vector3 localPos = root.localPosition;

        root.localPosition = new Vector3(TaskEditor.Source.ColumnRootPosition, localPos.y, localPos.z);
    }

    public override string ToString()
    {
        StringBuilder output = new StringBuilder();

        // Non-empty texts are left-trimmed and followed by a space, and empty ones become a tab:
        // "A", "" and " B" give "A \tB ".
        for (int i = 0; i < _elements.Count; i++)
        {
            string text = _elements[i].UIText;

            if (!string.IsNullOrEmpty(text))
            {
                output.Append(string.Format("{0} ", text.TrimStart(' ')));
            }
            else
            {
                output.Append("\t");
            }
        }

        return output.ToString();
    }
}
