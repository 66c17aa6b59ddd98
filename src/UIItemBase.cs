using System;
using System.Collections.Generic;
using UnityEngine;

//A row of a list: its data (one attribute per column, shown by the widget of that column), its place in the list
//and its pick state, which its colors show.
public class UIItemBase : UIButtonBase
{
	public UILabel label;
	//the widget of each column: a label shows its attribute as text, a sprite as a sprite name, a texture as a texture
	public List<UIWidget> _attributes = new List<UIWidget>();
	public string tooltipText;

	//set by the list that holds the row
	public UIItemsRootControl itemsRootControl;
	public Action onDoubleClick;
	//called after the colors are shown, for rows that show more
	public Action onUpdateShape;

	protected internal DataListItem _data;
	private SelectedState _selectedState;

	public int ItemIndex { get; internal set; }

	public int ItemID
	{
		get { return ItemIndex; }
	}

	public int AttributeCount
	{
		get { return _attributes.Count; }
	}

	public SelectedState SelectedState
	{
		get { return _selectedState; }
		set
		{
			_selectedState = value;
			UpdateShape();
		}
	}

	public DataListItem GetData()
	{
		return _data;
	}

	public T GetData<T>(int attributeIndex = 0)
	{
		return (T)_data.attributes[attributeIndex];
	}

	//dynamic: callers take it as the label or the sprite it is
	public dynamic GetRowWidget(int i)
	{
		return _attributes[i];
	}

	public virtual void SetData(DataListItem data)
	{
		_data = data;
		for (int i = 0; i < AttributeCount && i < data.attributes.Count; i++)
		{
			_UpdateUI(i);
		}
	}

	public virtual void SetData(int attributeIndex, object attributeData)
	{
		_data.attributes[attributeIndex] = attributeData;
		_UpdateUI(attributeIndex);
	}

	protected virtual void _UpdateUI(int attributeIndex)
	{
		UIWidget widget = attributeIndex < AttributeCount ? _attributes[attributeIndex] : null;
		object value = _data.attributes[attributeIndex];

		if (widget is UILabel)
			((UILabel)widget).text = value == null ? string.Empty : value.ToString();
		else if (widget is UISprite)
			((UISprite)widget).SetSprite(value as string);
		else if (widget is UITexture)
			((UITexture)widget).mainTexture = value as Texture;
	}

	public override void UpdateShape()
	{
		ColorController colorController = background == null ? null : background.GetComponent<ColorController>();
		if (colorController != null)
			colorController.SetColorKey(ShapeState.ToString());

		if (onUpdateShape != null)
			onUpdateShape();
	}

	//a pick shows over the press and the hover
	protected override ColorState ShapeState
	{
		get
		{
			if (IsEnabled && SelectedState == SelectedState.Selected1)
				return ColorState.Selected1;
			if (IsEnabled && SelectedState == SelectedState.Selected2)
				return ColorState.Selected2;
			return base.ShapeState;
		}
	}

	protected override void OnAwake()
	{
		UpdateShape();
	}

	protected override void OnStart()
	{
	}

	protected override void OnUpdate()
	{
	}

	protected override void OnLateUpdate()
	{
	}
}
