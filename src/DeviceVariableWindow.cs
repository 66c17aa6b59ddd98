using System;
using System.Collections.Generic;
using UnityEngine;

//Edits one operand of a statement. A list shows the categories the operand can take (HwParameterFinder: the controller's and
//the devices' items, variables, and the constants that fit the other operand); the Param window of the picked category
//(the child whose possibleKeys hold it) edits the value. OK joins returnParam ("prefix:category:...") for onConfirmParam.
public class DeviceVariableWindow : SubWindowBase
{
	public enum ParamIndex
	{
		param_2 = 2,
		param_3 = 3,
	}

	//what the Param window answers: prefix, category, then the category's values
	public static List<string> returnParam = new List<string>();
	//the operand edited, an index into the statement's paramList
	public static int targetParamIndex;
	//the category of the other operand ("?" when none)
	public static string ReferParamCategory = "?";
	public const float itemIconSize = 32f;
	public const float subTitleIconSize = 24f;

	public UIList3 categoryList;

	public event Action<string> onConfirmParam;

	public ParamWindowBase currentWindow { get; private set; }

	private ParamWindowBase[] _paramWindows = new ParamWindowBase[0];
	private string[] _paramToken;
	private List<string> _groupKeys = new List<string>();
	private List<HwMap.SubGroup> _subGroups = new List<HwMap.SubGroup>();
	private HwMap.SubGroup _currentSubGroup;

	public override void OnRegisterEvent()
	{
		_paramWindows = GetComponentsInChildren<ParamWindowBase>(true);
		foreach (ParamWindowBase window in _paramWindows)
			window.onOK = OK;
		categoryList.onPick = item =>
		{
			if (categoryList.IsPicked && _subGroups[categoryList.PickedLast.ItemIndex] != _currentSubGroup)
				_ShowCategory(categoryList.PickedLast.ItemIndex);
		};
	}

	//Param windows that the scene shows at load have run their Awake (which sets their keys); they wait closed
	public override void OnLoadData()
	{
		foreach (ParamWindowBase window in _paramWindows)
		{
			if (window.IsOpened)
				window.Close();
		}
	}

	public void Open(Element element, int paramIndex, int referParamIndex)
	{
		targetParamIndex = paramIndex;
		_paramToken = element.paramList[paramIndex].Split(':');
		string[] referToken = referParamIndex >= 0 && referParamIndex < element.paramList.Count ? element.paramList[referParamIndex].Split(':') : null;
		ReferParamCategory = referToken != null && referToken.Length > 1 ? referToken[(int)Index.ParamParse.Category] : "?";

		HwParameterFinder finder = new HwParameterFinder(_paramToken[(int)Index.ParamParse.Type], referToken);
		_LoadCategoryList(finder);
		base.Open();

		HwMap.SubGroup current = finder.GetSubGroup(_paramToken, referToken);
		int index = current == null ? 0 : Mathf.Max(0, _subGroups.FindIndex(s => s.key == current.key));
		_currentSubGroup = null;
		categoryList.Pick(index, SelectedState.Selected1, true);
		categoryList.AutoScroll();
		if (_currentSubGroup == null)
			_ShowCategory(index);
	}

	//the title of the Param window: the name and icon of the category
	public void SetTitle(UILabel titleLabel, UISprite titleIcon)
	{
		if (titleLabel != null)
			titleLabel.text = Localization.Instance.Get(_currentSubGroup.name);
		if (titleIcon != null)
		{
			titleIcon.SetSprite(_currentSubGroup.icon);
			GUIMainBase.RescaleSquare(titleIcon, subTitleIconSize);
		}
	}

	//a Param window's own OK (a double-click on an item) comes here too
	protected override void OK()
	{
		if (currentWindow == null || !currentWindow.CheckValidParameters())
			return;
		currentWindow.UpdateParam();
		string text = string.Join(":", returnParam);
		base.OK();
		if (onConfirmParam != null)
			onConfirmParam(text);
	}

	public override void Close()
	{
		if (currentWindow != null && currentWindow.IsOpened)
			currentWindow.Close();
		base.Close();
	}

	//one row a sub-group, each key once
	private void _LoadCategoryList(HwParameterFinder finder)
	{
		_groupKeys.Clear();
		_subGroups.Clear();
		categoryList.Clear();
		foreach (HwMap.Group group in finder.groups)
		{
			foreach (HwMap.SubGroup subGroup in group.subGroups.Values)
			{
				if (subGroup == null || _subGroups.Exists(s => s.key == subGroup.key))
					continue;
				DataListItem data = new DataListItem((int)Index.ParameterCate.Count);
				data.attributes[(int)Index.ParameterCate.Icon] = subGroup.icon;
				data.attributes[(int)Index.ParameterCate.Name] = subGroup.name;
				data.attributes[(int)Index.ParameterCate.Key] = subGroup.key;
				categoryList.AddItem();
				categoryList.Bind(_subGroups.Count, data);
				_groupKeys.Add(group.key);
				_subGroups.Add(subGroup);
			}
		}
		categoryList.UpdateItems(0, UIItemsRootControl.AutoFocus.None);
	}

	private void _ShowCategory(int index)
	{
		if (index >= _subGroups.Count)
			return;
		_currentSubGroup = _subGroups[index];
		ParamWindowBase.currentSubCategory = _currentSubGroup.key;
		ParamWindowBase.currentCategory = HwParameterFinder.HookTargetCategory(_groupKeys[index], _currentSubGroup.key);
		ParamWindowBase window = Array.Find(_paramWindows, w => w.possibleKeys != null && w.ContainsKey(ParamWindowBase.currentCategory));
		if (currentWindow != null && currentWindow != window && currentWindow.IsOpened)
			currentWindow.Close();
		currentWindow = window;
		if (window == null)
			Debug.LogWarning("No Param window for " + ParamWindowBase.currentCategory);
		else
			window.Open(_paramToken);
	}
}
