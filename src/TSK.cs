/*
 * Gives the editor one color for each kind of word, and names the data sizes of a control-table
 * address twice: as the short codes in Datatypes and as the names in FullShowTypes. Both lists use
 * the same order, so one index picks the same size in each.
 */
using System.Collections.Generic;
using UnityEngine;

//Colors the editor writes each kind of word with, and the data types of a control-table address
public class TSK
{
	public class COLOR
	{
		public static readonly Color Default = new Color(0.2f, 0.2f, 0.2f, 1.0f);
		public static readonly Color Keyword = new Color(0.1f, 0.3f, 0.8f, 1.0f);
		public static readonly Color Const = new Color(0.8f, 0.4f, 0.0f, 1.0f);
		public static readonly Color Item = new Color(0.0f, 0.5f, 0.3f, 1.0f);
		public static readonly Color Variable = new Color(0.6f, 0.1f, 0.6f, 1.0f);
		public static readonly Color Function = new Color(0.6f, 0.3f, 0.1f, 1.0f);
		public static readonly Color Label = new Color(0.4f, 0.4f, 0.1f, 1.0f);
		public static readonly Color Comment = new Color(0.3f, 0.6f, 0.3f, 1.0f);
		public static readonly Color Disable = new Color(0.6f, 0.6f, 0.6f, 1.0f);
		/// <summary>
		/// Alpha is 0, so anything drawn with it does not show.
		/// </summary>
		public static readonly Color Transparent = new Color(0.0f, 0.0f, 0.0f, 0.0f);
	}

	public class TYPE
	{
		//byte, word, double word
		public static readonly string[] Datatypes = { "b", "w", "dw" };

		public static IEnumerable<string> FullTypes
		{
			// Hands out the Datatypes array itself rather than a new one.
			get { return Datatypes; }
		}

		public static IEnumerable<string> FullShowTypes
		{
			// A new array on each call; "b" lines up with "BYTE", "w" with "WORD" and "dw" with
			// "DWORD".
			get { return new string[] { "BYTE", "WORD", "DWORD" }; }
		}
	}
}
