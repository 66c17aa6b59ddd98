/*
 * Contract for a file dialog: setters take extensions, icons, save-or-open mode and OK and cancel
 * callbacks, while properties expose the save name and chosen paths, and Open shows the dialog.
 */
using UnityEngine;
using System;

public interface IFileWindow
{
    string CurrentSaveName
    {
        get;
        set;
    }

    string CurrentOpenPath
    {
        get;
    }

    string CurrentSavePath
    {
        get;
    }

    bool FileOrDirectory
    {
        get;
    }

    void Open();
    void SetFileEndsWith(string[] fileEndsWith);
    void SetFileIcons(string[] icons);
    void SetSaveOrOpen(bool SaveOrOpen);
    void SetCancelAction(Action onCancel);
    void SetOkAction(Action onOK);
}
