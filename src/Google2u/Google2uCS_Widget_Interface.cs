/*
 * Interfaces for fetching a row by string key, reading a cell by column ID, and getting or setting
 * UI data by index.
 */
using UnityEngine;

namespace Google2u
{
    public interface IGoogle2uDB
    {
        IGoogle2uRow GetGenRow(string in_rowString);
    }

    public interface IGoogle2uRow
    {
        string GetStringData(string in_colID);
    }
}

namespace RPlus
{
    public interface IUiGetSet
    {
        IUiGetSet SetData(int idx, object data);
        string GetData(int idx);
    }
}
