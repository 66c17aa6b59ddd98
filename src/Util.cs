using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public class Util
{
	//a copy that shares no object with the original: fields, lists, arrays and structs are copied all the way down,
	//an object reached twice (a back reference) is copied once
	public static object DeepCopy(object obj, Dictionary<object, object> copies = null)
	{
		if (obj == null || obj is string || obj.GetType().IsPrimitive || obj.GetType().IsEnum)
		{
			return obj;
		}
		if (copies == null)
		{
			// Compares by identity, so objects with their own Equals are still copied separately.
			copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
		}
		object copy;
		if (copies.TryGetValue(obj, out copy))
		{
			return copy;
		}
		if (obj is Array)
		{
			Array array = ((Array)obj).Clone() as Array;
			// Registered before its elements are copied, so a cycle back to this array finds the
			// copy instead of recursing forever.
			copies[obj] = array;
			for (int i = 0; i < array.Length; i++)
			{
				array.SetValue(DeepCopy(array.GetValue(i), copies), i);
			}
			return array;
		}
		copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(obj, null);
		copies[obj] = copy;
		// DeclaredOnly needs the walk over the base types to reach their private fields.
		for (Type type = obj.GetType(); type != null; type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				field.SetValue(copy, DeepCopy(field.GetValue(obj), copies));
			}
		}
		return copy;
	}
}
