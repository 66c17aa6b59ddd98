/*
 * Drives a three-level picker of built-in examples. Picking a category fills the level list from
 * that category's levels, and picking a level fills the task list from its source assets. A
 * confirm click or a double pick hands the last picked task's TextAsset to OnOpenExample. Example
 * data comes from a language pack fetched in OnLoadData, and if data loads while the window is
 * closed, the category list is built on the next Open instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BuiltInExamplesWindow : SubWindowBase
{
	public UIList3 exampleCategoryList;
	public UIList3 exampleLevelList;
	public UIList3 exampleTaskList;
	public UICommonButton confirmBtn;

	/// <summary>
	/// Receives the chosen example's TextAsset; if no handler is attached, opening an example does
	/// nothing.
	/// </summary>
	public Action<TextAsset> OnOpenExample;

	private ExampleLanguagePack _tskExamples;

	/// <summary>
	/// Set when data arrives while the window is closed, so Open rebuilds the category list once
	/// and then clears the flag.
	/// </summary>
	private bool _refreshList;

	public override void OnRegisterEvent()
	{
		confirmBtn.onClick += OnClickOpenExample;
		exampleCategoryList.onPick = OnPickCategoryList;
		// Double-picking a category opens whatever task item was last picked, not the category
		// itself.
		exampleCategoryList.onDoublePick = (UIItemBase item) => OpenExample();
		exampleLevelList.onPick = OnPickLevelList;
		exampleTaskList.onPick = OnPickExampleList;
		exampleTaskList.onDoublePick = OnDoublePickExampleItemList;
		Localization.Instance.onChangeLanguage += (string lang) =>
		{ 
		};
	}

	public override void OnLoadData()
	{
		if (Application.isPlaying)
		{
			// Fetched only while null, so the pack for the language current at the first load is
			// kept for all later loads.
			if (_tskExamples == null)
				_tskExamples = TaskExampleDatabase.Instance.GetLanguagePack(
					Localization.Instance.currentLanguageCode);

			if (IsOpened)
			{
				LoadCategoryList();
			}
			else
			{
				_refreshList = true;
			}
			
		}
	}
	
	public override void Open()
	{
		base.Open();
		if (_refreshList)
		{
			_refreshList = false;
			LoadCategoryList();
		}
	}
	
	private void LoadCategoryList()
	{
		exampleCategoryList.Clear();

		for (int i = 0; i < _tskExamples.categories.Count; i++)
		{
			// Each row stores both category images and the category's level list, which
			// LoadLevelList reads back by the same index.
			DataListItem data = new DataListItem((int)Index.ExampleCategory.Count);
			data.attributes[(int)Index.ExampleCategory.ColorImage] = _tskExamples.categories[i].image;
			data.attributes[(int)Index.ExampleCategory.WhiteImage] = _tskExamples.categories[i].image2;
			data.attributes[(int)Index.ExampleCategory.Data] = _tskExamples.categories[i].levels;

			exampleCategoryList.AddItem();
			exampleCategoryList.Bind(i, data);
		}

		exampleCategoryList.UpdateItems(0, UIItemsRootControl.AutoFocus.PickAndFocused);
	}

	private void OnPickCategoryList(UIItemBase itembase)
	{
		if (!exampleCategoryList.IsPicked)
			return;

		LoadLevelList();
	}

	private void LoadLevelList()
	{
		exampleLevelList.Clear();

		for (int i = 0, iMax = exampleCategoryList.PickedItems.Count; i < iMax; i++)
		{
			UIItemBase itembase = exampleCategoryList.PickedItems[i];
			var levels = itembase.GetData<List<ExampleProductLevel>>((int)Index.ExampleCategory.Data);

			for (int j = 0; j < levels.Count; j++)
			{
				DataListItem data = new DataListItem((int)Index.ExampleLevel.Count);
				data.attributes[(int)Index.ExampleLevel.Name] = Localization.Instance.Get(levels[j].levelName);
				data.attributes[(int)Index.ExampleLevel.Data] = levels[j].examples;

				exampleLevelList.AddItem();
				exampleLevelList.Bind(j, data);
			}
		}

		exampleLevelList.UpdateItems(0, UIItemsRootControl.AutoFocus.PickAndNotFocused);
	}

	private void OnPickLevelList(UIItemBase itembase)
	{
		if (!exampleLevelList.IsPicked)
			return;

		LoadExampleList();
	}

	private void LoadExampleList()
	{
		exampleTaskList.Clear();

		for (int i = 0, iMax = exampleLevelList.PickedItems.Count; i < iMax; i++)
		{
			UIItemBase itembase = exampleLevelList.PickedItems[i];
			var sourceAssets = itembase.GetData<List<ExampleSourceAsset>>((int)Index.ExampleLevel.Data);

			for (int j = 0; j < sourceAssets.Count; j++)
			{
				DataListItem data = new DataListItem((int)Index.ExampleSource.Count);
				// Asset names are split on underscores: two parts give the number and a localized
				// name, three add a localized word in parentheses, and four add a localized word
				// plus a number, e.g. "12_Turn_Speed_02" gives "12. Turn (Speed2)" after the
				// lookups. Any other part count shows the raw name, and a non-numeric first part
				// makes int.Parse throw.
				string[] split = sourceAssets[j].name.Split('_');

				string name;
				if (split.Length == 2)
				{
					name = string.Format("{0}. {1}", int.Parse(split[0]), Localization.Instance.Get(split[1]));
				}
				else if (split.Length == 3)
				{
					name = string.Format("{0}. {1} ({2})", int.Parse(split[0]), 
						Localization.Instance.Get(split[1]),
						Localization.Instance.Get(split[2]));
				}
				else if (split.Length == 4)
				{
					name = string.Format("{0}. {1} ({2}{3})", int.Parse(split[0]), 
						Localization.Instance.Get(split[1]),
						Localization.Instance.Get(split[2]),
						int.Parse(split[3]));
				}
				else
				{
					name = sourceAssets[j].name;
				}

				data.attributes[(int)Index.ExampleSource.Name] = name;
				data.attributes[(int)Index.ExampleSource.Data] = sourceAssets[j].asset;

				UIExampleListItem item = exampleTaskList.AddItem() as UIExampleListItem;
				exampleTaskList.Bind(j, data);
			    // The asset's comment serves as both the tooltip and the preview text.
			    item.tooltipText = sourceAssets[j].comment;
			    item.SetPreview("", "", sourceAssets[j].comment);
			}
		}

		exampleTaskList.UpdateItems(0, UIItemsRootControl.AutoFocus.PickAndNotFocused);
	}

	private void OnPickExampleList(UIItemBase itembase)
	{
		if (!exampleTaskList.IsPicked)
			return;
	}

	private void OnDoublePickExampleItemList(UIItemBase itembase)
	{
		if (!exampleTaskList.IsPicked)
			return;

		OpenExample();
	}

	private void OnClickOpenExample()
	{
		if (!IsOpened)
			return;

		if (!exampleTaskList.IsPicked)
			return;

		OpenExample();
	}

	private void OpenExample()
	{
		TextAsset asset = exampleTaskList.PickedLast.GetData<TextAsset>((int)Index.ExampleSource.Data);

		if (OnOpenExample != null) OnOpenExample(asset);
	}
}
