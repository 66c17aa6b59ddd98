using System;
using System.IO;
using UnityEngine;

//The file window of the platforms without a system one. It shows a folder: the way up, its folders and the files
//whose names end as SetFileEndsWith says. A double click opens a folder or takes a file. OK closes it and calls the
//OK action, which reads the chosen file (open) or the name to save; a folder chosen with OK is shown at the next Open.
public class UIFileWindow : Window, IFileWindow
{
	private const string FolderIcon = "Icon_Folder";

	//rows: icon, name, full path
	public UIList3 fileList;
	public UILabel pathLabel;
	public UIInput nameInput;

	private string _directory;
	private string[] _fileEndsWith = new string[0];
	private string[] _fileIcons = new string[0];
	private bool _save;
	private string _openPath;
	private bool _isFile;

	public string CurrentSaveName
	{
		get { return nameInput.text; }
		set { nameInput.text = value; }
	}

	public string CurrentOpenPath
	{
		get { return _openPath; }
	}

	//the name to save in the shown folder, with the first file ending
	public string CurrentSavePath
	{
		get
		{
			string name = CurrentSaveName;
			if (_fileEndsWith.Length > 0 && !name.EndsWith(_fileEndsWith[0], StringComparison.OrdinalIgnoreCase))
				name += _fileEndsWith[0];
			return Path.Combine(_directory, name);
		}
	}

	//OK chose a file (true) or a folder or nothing (false)
	public bool FileOrDirectory
	{
		get { return _isFile; }
	}

	protected override void Awake()
	{
		base.Awake();

		fileList.onPick += item =>
		{
			string path = item.GetData<string>(2);
			if (_save && File.Exists(path))
				CurrentSaveName = Path.GetFileNameWithoutExtension(path);
		};

		fileList.onDoublePick += item =>
		{
			string path = item.GetData<string>(2);
			if (Directory.Exists(path))
				_ShowDirectory(path);
			else
				OK();
		};
	}

	public override void Open()
	{
		if (string.IsNullOrEmpty(_directory))
		{
			string last = Configuration.GetValue("dialogPathKey");
			_directory = Directory.Exists(last) ? last : Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
		}
		nameInput.CachedGameObject.SetActive(_save);
		_ShowDirectory(_directory);
		base.Open();
	}

	public void SetFileEndsWith(string[] fileEndsWith)
	{
		_fileEndsWith = fileEndsWith ?? new string[0];
	}

	public void SetFileIcons(string[] icons)
	{
		_fileIcons = icons ?? new string[0];
	}

	//true: save, false: open
	public void SetSaveOrOpen(bool SaveOrOpen)
	{
		_save = SaveOrOpen;
	}

	public void SetCancelAction(Action onCancel)
	{
		this.onCancel = onCancel;
	}

	public void SetOkAction(Action onOK)
	{
		this.onOK = onOK;
	}

	protected override void OK()
	{
		string path = fileList.IsPicked ? fileList.PickedLast.GetData<string>(2) : null;
		_isFile = path != null && File.Exists(path);
		_openPath = _isFile ? path : null;

		if (path != null && Directory.Exists(path) && (!_save || string.IsNullOrEmpty(CurrentSaveName)))
			_directory = path;

		base.OK();
	}

	private void _ShowDirectory(string directory)
	{
		_directory = directory;
		pathLabel.text = directory;
		fileList.Clear();

		DirectoryInfo parent = Directory.GetParent(directory);
		if (parent != null)
			_AddRow(FolderIcon, "..", parent.FullName);

		try
		{
			string[] folders = Directory.GetDirectories(directory);
			string[] files = Directory.GetFiles(directory);
			Array.Sort(folders, StringComparer.OrdinalIgnoreCase);
			Array.Sort(files, StringComparer.OrdinalIgnoreCase);

			foreach (string folder in folders)
			{
				if (!Path.GetFileName(folder).StartsWith("."))
					_AddRow(FolderIcon, Path.GetFileName(folder), folder);
			}

			foreach (string file in files)
			{
				int kind = Array.FindIndex(_fileEndsWith, end => file.EndsWith(end, StringComparison.OrdinalIgnoreCase));
				if (kind >= 0)
					_AddRow(kind < _fileIcons.Length ? _fileIcons[kind] : null, Path.GetFileName(file), file);
			}
		}
		catch (Exception e)
		{
			//a folder that cannot be read shows only the way up
			Debug.LogWarning(e.Message);
		}

		fileList.UpdateItems(0, UIItemsRootControl.AutoFocus.None);
	}

	private void _AddRow(string icon, string name, string path)
	{
		DataListItem data = new DataListItem(3);
		data.attributes[0] = icon;
		data.attributes[1] = name;
		data.attributes[2] = path;
		UIItemBase item = fileList.AddItem();
		fileList.Bind(item.ItemIndex, data);
	}
}
