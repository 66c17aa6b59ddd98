using UnityEngine;

public class RPlusPath
{
	//the folder the program runs from
	public static string AppRoot
	{
		get
		{
			return System.IO.Path.GetDirectoryName(Application.dataPath);
		}
	}
}
