using System.Collections.Generic;
using System.Xml;
using UnityEngine;

//The hardware maps (Resources/HwMap): one Device a controller, the devices on its bus with the groups every controller offers, and the control items they name by itemidx
public static class HwProperty
{
	private static HwMap _controllers;

	private static HwMap _devices;

	private static Dictionary<string, HwMap.ControlItem> _ctItems;

	//true while a source operand is edited (readable items), false for a destination (writable items)
	public static bool ReadOnly { get; set; }

	public static void Initialize()
	{
		if (_controllers != null) return;
		_controllers = _LoadMap("HwMap/Controllers");
		_devices = _LoadMap("HwMap/Devices");
		_ctItems = new Dictionary<string, HwMap.ControlItem>();
		foreach (XmlNode node in _LoadXml("HwMap/ControlItems").ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element) continue;
			HwMap.ControlItem ctItem = new HwMap.ControlItem
			{
				itemidx = node.Attributes["itemidx"].Value,
				rw = node.Attributes["rw"].Value,
				icon = node.Attributes["icon"].Value,
				name = node.Attributes["name"].Value,
				constant = node.Attributes["constant"].Value
			};
			_ctItems.Add(ctItem.itemidx, ctItem);
		}
	}

	private static XmlElement _LoadXml(string path)
	{
		XmlDocument xml = new XmlDocument();
		xml.LoadXml(Resources.Load<TextAsset>(path).text);
		return xml.DocumentElement;
	}

	//a child with @like takes the data of the child so keyed
	private static HwMap _LoadMap(string path)
	{
		HwMap map = new HwMap();
		XmlElement root = _LoadXml(path);
		foreach (XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element) continue;
			XmlAttribute like = node.Attributes["like"];
			map.AddItems(node.Attributes["key"].Value, node.Attributes["product"].Value,
				like == null ? node : root.SelectSingleNode("*[@key='" + like.Value + "']"));
		}
		return map;
	}

	private static HwMap.Device _Controller
	{
		get { return _controllers.devices[TSKCommon.Platform]; }
	}

	//the device map's groups before the current controller's, whose empty sub-groups name device sub-groups by key
	private static IEnumerable<HwMap.Group> _Groups()
	{
		foreach (HwMap.Device device in _devices.devices.Values)
		{
			foreach (HwMap.Group group in device.groups.Values) yield return group;
		}
		foreach (HwMap.Group group in _Controller.groups.Values) yield return group;
	}

	public static HwMap.ControlItem FindCtItem(string itemidx)
	{
		HwMap.ControlItem ctItem;
		_ctItems.TryGetValue(itemidx, out ctItem);
		return ctItem;
	}

	public static bool ContainsCtItem(string itemidx)
	{
		return _ctItems.ContainsKey(itemidx);
	}

	public static HwMap.Group FindGroup(string key)
	{
		foreach (HwMap.Group group in _Groups())
		{
			if (group.key == key) return group;
		}
		return null;
	}

	public static HwMap.SubGroup FindSubGroup(string key)
	{
		foreach (HwMap.Group group in _Groups())
		{
			if (group.subGroups.ContainsKey(key)) return group.subGroups[key];
		}
		return null;
	}

	public static HwMap.SubGroup FindSubGroupByItemidx(string groupKey, string itemidx)
	{
		return FindGroup(groupKey).FindSubGroup(itemidx);
	}

	public static HwMap.Item FindControllerItem(string itemidx)
	{
		return _controllers.FindItem(itemidx);
	}

	public static HwMap.Item FindDeviceItem(string itemidx)
	{
		foreach (HwMap.Device device in _devices.devices.Values)
		{
			HwMap.Item item = device.FindItem(itemidx);
			if (item != null) return item;
		}
		return null;
	}

	//the current controller's groups, then the variable and constant groups every controller offers
	public static List<HwMap.Group> GetControllerDeviceGroups()
	{
		List<HwMap.Group> groups = new List<HwMap.Group>(_Controller.groups.Values);
		groups.AddRange(_devices.devices["shared"].groups.Values);
		return groups;
	}

	public static List<HwMap.Product> GetProducts()
	{
		return _controllers.products;
	}

	public static List<HwMap.AuxPort> GetAuxPorts()
	{
		return _Controller.auxPorts;
	}

	public static HwMap.TaskLimit GetTaskLimit()
	{
		return _Controller.taskLimit;
	}
}
