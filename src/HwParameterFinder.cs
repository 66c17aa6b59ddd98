using System;
using System.Collections.Generic;
using UnityEngine;

public class HwParameterFinder
{
	private static Dictionary<string, int> oc;

	private static Dictionary<string, int> od;

	public List<HwMap.Group> groups = new List<HwMap.Group>();

	public HwParameterFinder(string targetInstruction, string[] referParamToken)
	{
		if (targetInstruction == "param_dest")
		{
			HwProperty.ReadOnly = false;
		}
		else if (targetInstruction == "param_src")
		{
			HwProperty.ReadOnly = true;
		}
		List<HwMap.Group> controllerDeviceGroups = HwProperty.GetControllerDeviceGroups();
		bool flag = referParamToken != null;
		foreach (HwMap.Group item in controllerDeviceGroups)
		{
			bool flag2 = HwProperty.ReadOnly && item.rw.Contains("R");
			bool flag3 = !HwProperty.ReadOnly && item.rw.Contains("W");
			if (!flag2 && !flag3)
			{
				continue;
			}
			HwMap.Group group = GetHwGroup(item.key);
			if (group == null)
			{
				group = new HwMap.Group(item.key, item.icon, item.name, item.rw);
				groups.Add(group);
			}
			if (flag && group.key.Contains("const"))
			{
				string text = HookReferCategory(referParamToken[1]);
				Debug.Log((object)("referenceCategory : " + text));
				if (!(text == "?") && !(text == "var") && !(text == "custom") && !(text == "rcustom") && !(text == "pcustom") && !(text == "cm_custom") && !group.key.Contains(text))
				{
					continue;
				}
				{
					foreach (KeyValuePair<string, HwMap.SubGroup> subGroup in item.subGroups)
					{
						if (TSKCommon.IsControllerCategory(referParamToken[1]))
						{
							HwMap.ControlItem controlItem = HwProperty.FindCtItem(GetParam(referParamToken));
							if (controlItem != null && controlItem.constant.Contains(subGroup.Value.key))
							{
								group.subGroups.Add(subGroup.Value.key, HwProperty.FindSubGroup(subGroup.Value.key));
							}
						}
						else if (TSKCommon.IsModuleCategory(referParamToken[1]))
						{
							HwMap.ControlItem controlItem2 = HwProperty.FindCtItem(GetParam(referParamToken));
							if (controlItem2 != null && controlItem2.constant.Contains(subGroup.Value.key))
							{
								group.subGroups.Add(subGroup.Value.key, HwProperty.FindSubGroup(subGroup.Value.key));
							}
						}
						else
						{
							group.subGroups.Add(subGroup.Value.key, subGroup.Value);
						}
					}
					continue;
				}
			}
			foreach (KeyValuePair<string, HwMap.SubGroup> subGroup2 in item.subGroups)
			{
				group.subGroups.Add(subGroup2.Value.key, HwProperty.FindSubGroup(subGroup2.Value.key));
			}
		}
	}

	public HwMap.Group GetHwGroup(string groupKey)
	{
		for (int i = 0; i < groups.Count; i++)
		{
			if (groups[i].key == groupKey)
			{
				return groups[i];
			}
		}
		return null;
	}

	public HwMap.SubGroup GetSubGroup(string[] targetParams, string[] refParams)
	{
		string text = ((refParams != null) ? refParams[1] : "?");
		string text2 = targetParams[1];
		string param = GetParam(targetParams);
		if (text2 == "?" && text != "?")
		{
			return _FindConstCategory(text, refParams);
		}
		for (int i = 0; i < groups.Count; i++)
		{
			HwMap.Group group = groups[i];
			if (text2 != group.key)
			{
				continue;
			}
			foreach (KeyValuePair<string, HwMap.SubGroup> subGroup in group.subGroups)
			{
				foreach (KeyValuePair<string, HwMap.Item> item in subGroup.Value.items)
				{
					if (item.Value.itemidx == param)
					{
						return subGroup.Value;
					}
				}
			}
			break;
		}
		for (int j = 0; j < groups.Count; j++)
		{
			HwMap.Group group2 = groups[j];
			foreach (KeyValuePair<string, HwMap.SubGroup> subGroup2 in group2.subGroups)
			{
				if (subGroup2.Value.key == text2)
				{
					return subGroup2.Value;
				}
			}
		}
		return _FindConstCategory(text, refParams);
	}

	private HwMap.SubGroup _FindConstCategory(string refCategory, string[] refParamToken)
	{
		string text = GetParam(refParamToken);
		if (HwProperty.ContainsCtItem(text))
		{
			HwMap.ControlItem controlItem = HwProperty.FindCtItem(text);
			string[] array = Tool.SplitComma(controlItem.constant);
			string key = array[array.Length - 1];
			foreach (HwMap.Group group in groups)
			{
				foreach (KeyValuePair<string, HwMap.SubGroup> subGroup in group.subGroups)
				{
					if (subGroup.Value.key == key)
					{
						return subGroup.Value;
					}
				}
			}
		}
		HwMap.Group hwGroup;
		if (TSKCommon.IsControllerCategory(refCategory) || refCategory == "cm_const")
		{
			hwGroup = GetHwGroup("cm_const");
			return (hwGroup == null || hwGroup.subGroups.Count <= 0) ? GetHwGroup("common").First : hwGroup.First;
		}
		if (refCategory == "smart" || refCategory == "smart_const")
		{
			hwGroup = GetHwGroup("smart_const");
			return (hwGroup == null || hwGroup.subGroups.Count <= 0) ? GetHwGroup("common").First : hwGroup.First;
		}
		if (refCategory == "player" || refCategory == "player_const")
		{
			hwGroup = GetHwGroup("player_const");
			return (hwGroup == null || hwGroup.subGroups.Count <= 0) ? GetHwGroup("common").First : hwGroup.First;
		}
		if (TSKCommon.IsDynamixelCategory(refCategory) || refCategory == "dynamixel" || refCategory == "dynamixel_const")
		{
			hwGroup = GetHwGroup("dynamixel_const");
			return (hwGroup == null || hwGroup.subGroups.Count <= 0) ? GetHwGroup("common").First : hwGroup.First;
		}
		return GetHwGroup("common").First;
	}

	private static string GetParam(string[] paramTokens)
	{
		if (paramTokens == null)
		{
			return string.Empty;
		}
		return paramTokens[paramTokens.Length - 1];
	}

	public static string HookTargetCategory(string mainCategory, string subCategory)
	{
		switch (subCategory)
		{
		case "motion":
		case "aux":
		case "cm_custom":
		case "rcustom":
		case "pcustom":
			return subCategory;
		}
		switch (mainCategory)
		{
		case "cm":
		case "smart":
		case "player":
		case "motor":
		case "motor2":
		case "motor3":
		case "motor4":
		case "s1":
		case "ir_array":
			return mainCategory;
		default:
			return subCategory;
		}
	}

	public static string HookReferCategory(string referenceCategory)
	{
		if (TSKCommon.IsControllerCategory(referenceCategory))
		{
			referenceCategory = "cm";
		}
		else if (TSKCommon.IsDynamixelCategory(referenceCategory))
		{
			referenceCategory = "dynamixel";
		}
		return referenceCategory;
	}
}
