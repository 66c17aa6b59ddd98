/*
 * Keeps up to 20 recently opened file paths in configuration under numbered keys and shows them as
 * a list with previews. Each Open reloads the slots, dropping empty, repeated and
 * no-longer-existing paths, then rebuilds the list. ApplyRecentFile moves a path to the front and
 * writes every slot back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class RecentProjectWindow : SubWindowBase
{
	/// <summary>
	/// Slot keys run from "Recent File 0" to "Recent File 19" for the default count of 20.
	/// </summary>
	private const string keyFormat = "Recent File {0}";

	public UIList3 recentFileList;

	public UICommonButton confirmButton;

	private bool _changed;

	private int _maxCount = 20;

	private List<string> _recentFiles = new List<string>();

	public override void OnRegisterEvent()
	{
		confirmButton.onClick = OnClickOpenRecentlyPath;
		recentFileList.onDoublePick += (UIItemBase item) => { OnClickOpenRecentlyPath(); };

		onCancel += () =>
		{
			GUIMain.homeWindow.exampleButton.onClick.Invoke();
		};
	}

	public override void OnLoadData()
	{
	}
	
	public override void Open()
	{
		base.Open();

		if (Application.isPlaying)
		{
			_LoadRecentlyPathList();
		}

		recentFileList.Pick(0, SelectedState.Selected1, true);
    }
	
	private void _LoadRecentlyPathData()
	{
		_recentFiles.Clear();
		
		for (int i = 0; i < _maxCount; i++)
		{		
			string key = string.Format(keyFormat, i);
			string data = Configuration.GetValue(key);
			
			if (string.IsNullOrEmpty(data))
				continue;
			
			if (_recentFiles.Contains(data))
				continue;
			
			// A missing file's slot is blanked in configuration so it stays dropped.
			if (File.Exists(data) == false)
			{
				Configuration.SetValue(key, string.Empty);
				continue;
			}
			
			_recentFiles.Add(data);
		}
		
		// Always set here, so every Open rebuilds the list after loading.
		_changed = true;
	}
	
	private void _SaveRecentlyPathData()
	{
		for (int i = 0; i < _maxCount; i++)
		{
			string key = string.Format(keyFormat, i);
			// Slots past the list's end are written empty, which clears stale entries.
			string data = (i < _recentFiles.Count) ? _recentFiles[i] : string.Empty;
			
			Configuration.SetValue(key, data);
		}
	}
	
	private void _LoadRecentlyPathList()
	{
		_LoadRecentlyPathData();

		if (!_changed)
			return;
		
		recentFileList.Clear();
		
		for (int i = 0; i < _recentFiles.Count; i++)
		{
			DataListItem data = new DataListItem((int)Index.RecentlyPath.Count);
			data.attributes[(int)Index.RecentlyPath.Name] = _recentFiles[i];

			UIExampleListItem item = recentFileList.AddItem() as UIExampleListItem;
			recentFileList.Bind(i, data);

		    string previewText = TaskExampleDatabase.Instance.MakeComment(_recentFiles[i], 10);
            item.SetPreview("", "", previewText);
		}

		recentFileList.UpdateItems(0, UIItemsRootControl.AutoFocus.None);

		_changed = false;
	}

	public void ApplyRecentFile(string path)
	{
		if (string.IsNullOrEmpty(path))
			return;

		// Normalize the path separators to / (On Mac)
		if (File.Exists(path))
		{
			path = path.Replace("\\", "/");
			// Removing before inserting keeps each path once; only existing files are moved to the
			// front, but a save still follows either way.
			_recentFiles.Remove(path);
			_recentFiles.Insert(0, path);
		}

		// E.g. with 21 entries after an insert, RemoveRange(20, 1) drops the oldest.
		if (_maxCount < _recentFiles.Count)
		{
			_recentFiles.RemoveRange(_maxCount, _recentFiles.Count - _maxCount);
		}

		_SaveRecentlyPathData();

		_changed = true;

		if (IsOpened)
		{
			_LoadRecentlyPathList();
		}
	}

	public void OnClickOpenRecentlyPath()
	{
		if (!recentFileList.IsPicked)
			return;
		
		string path = recentFileList.PickedLast.GetData<string>((int)Index.RecentlyPath.Name);
        GUIMain.OpenTaskProcess(path);
	}
}
