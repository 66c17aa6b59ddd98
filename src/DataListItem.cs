using System.Collections.Generic;

//The data of one list row: one attribute per column
public class DataListItem
{
	public List<object> attributes;

	public DataListItem(int attributeCount)
	{
		attributes = new List<object>(new object[attributeCount]);
	}
}
