/*
 * Gathers the hardware groups and subgroups that a parameter may be picked from, then resolves
 * which subgroup a token list belongs to. The constructor sets the global HwProperty.ReadOnly flag
 * from the instruction and keeps only the device groups accessible in that mode, merging them by
 * key into new Group objects. GetSubGroup searches those groups and falls back to
 * _FindConstCategory, whose last resort is the common group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HwParameterFinder
{
	public List<HwMap.Group> groups = new List<HwMap.Group>();

	/// <summary>
	/// Any other instruction leaves ReadOnly as it was, so filtering follows the previous mode.
	/// </summary>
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
		bool hasReferParam = referParamToken != null;
		foreach (HwMap.Group deviceGroup in controllerDeviceGroups)
		{
			bool readable = HwProperty.ReadOnly && deviceGroup.rw.Contains("R");
			bool writable = !HwProperty.ReadOnly && deviceGroup.rw.Contains("W");
			if (!readable && !writable)
			{
				continue;
			}
			HwMap.Group group = GetHwGroup(deviceGroup.key);
			if (group == null)
			{
				group = new HwMap.Group(deviceGroup.key, deviceGroup.icon, deviceGroup.name, deviceGroup.rw);
				groups.Add(group);
			}
			if (hasReferParam && group.key.Contains("const"))
			{
				string referCategory = HookReferCategory(referParamToken[(int)Index.ParamParse.Category]);
				Debug.Log("referenceCategory : " + referCategory);
				// Wildcard categories keep every const group; any other category keeps only groups
				// whose key contains it. Example: a controller category becomes "cm", which keeps
				// "cm_const" but skips "smart_const".
				if (referCategory != "?" && referCategory != "var" && referCategory != "custom" && referCategory != "rcustom" && referCategory != "pcustom" && referCategory != "cm_custom" && !group.key.Contains(referCategory))
				{
					continue;
				}
				foreach (KeyValuePair<string, HwMap.SubGroup> subGroup in deviceGroup.subGroups)
				{
					// For controller and module references, a subgroup is kept only if the
					// referenced ControlItem's constant contains its key as a substring; other
					// references add the device's own subgroup object.
					if (TSKCommon.IsControllerCategory(referParamToken[(int)Index.ParamParse.Category]))
					{
						HwMap.ControlItem controlItem = HwProperty.FindCtItem(GetParam(referParamToken));
						if (controlItem != null && controlItem.constant.Contains(subGroup.Value.key))
						{
							group.subGroups.Add(subGroup.Value.key, HwProperty.FindSubGroup(subGroup.Value.key));
						}
					}
					else if (TSKCommon.IsModuleCategory(referParamToken[(int)Index.ParamParse.Category]))
					{
						HwMap.ControlItem controlItem = HwProperty.FindCtItem(GetParam(referParamToken));
						if (controlItem != null && controlItem.constant.Contains(subGroup.Value.key))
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
			foreach (KeyValuePair<string, HwMap.SubGroup> subGroup in deviceGroup.subGroups)
			{
				group.subGroups.Add(subGroup.Value.key, HwProperty.FindSubGroup(subGroup.Value.key));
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

	/// <summary>
	/// Checks run in this order. A target of "?" with a known reference goes straight to the
	/// fallback. Next, the first group whose key matches the category is searched for the last
	/// token as itemidx. Then any subgroup keyed by the category is tried, and finally the
	/// fallback. A null refParams counts as "?".
	/// </summary>
	public HwMap.SubGroup GetSubGroup(string[] targetParams, string[] refParams)
	{
		string refCategory = refParams != null ? refParams[(int)Index.ParamParse.Category] : "?";
		string targetCategory = targetParams[(int)Index.ParamParse.Category];
		string param = GetParam(targetParams);
		if (targetCategory == "?" && refCategory != "?")
		{
			return _FindConstCategory(refCategory, refParams);
		}
		for (int i = 0; i < groups.Count; i++)
		{
			HwMap.Group group = groups[i];
			if (targetCategory != group.key)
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
			HwMap.Group group = groups[j];
			foreach (KeyValuePair<string, HwMap.SubGroup> subGroup in group.subGroups)
			{
				if (subGroup.Value.key == targetCategory)
				{
					return subGroup.Value;
				}
			}
		}
		return _FindConstCategory(refCategory, refParams);
	}

	private HwMap.SubGroup _FindConstCategory(string refCategory, string[] refParamToken)
	{
		// The last entry of the ControlItem's comma-split constant names the subgroup; for
		// example, "a,b" selects "b". If nothing matches, the category defaults below apply.
		string itemidx = GetParam(refParamToken);
		if (HwProperty.ContainsCtItem(itemidx))
		{
			HwMap.ControlItem controlItem = HwProperty.FindCtItem(itemidx);
			string[] constants = Tool.SplitComma(controlItem.constant);
			string key = constants[constants.Length - 1];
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
		// A missing or empty const group falls back to the first subgroup of "common", which must
		// have been collected.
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

	/// <summary>
	/// Example: ("cm", "aux") gives "aux", ("cm", "x") gives "cm", and ("y", "x") gives "x".
	/// </summary>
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
