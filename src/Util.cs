using System;
using System.Collections;
using System.Reflection;

public class Util
{
	//a copy that shares no object with the original: fields, lists and arrays are copied all the way down
	public static object DeepCopy(object obj)
	{
		if (obj == null || obj is string || obj.GetType().IsValueType)
		{
			return obj;
		}
		if (obj is Array)
		{
			Array array = ((Array)obj).Clone() as Array;
			for (int i = 0; i < array.Length; i++)
			{
				array.SetValue(DeepCopy(array.GetValue(i)), i);
			}
			return array;
		}
		object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(obj, null);
		for (Type type = obj.GetType(); type != null; type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				field.SetValue(copy, DeepCopy(field.GetValue(obj)));
			}
		}
		return copy;
	}
}
