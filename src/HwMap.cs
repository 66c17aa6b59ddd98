/*
 * Builds an in-memory tree of hardware descriptions from XML and looks items up in it.
 * HwMap.AddItems registers one Device per key and passes the XML to Device.AddItems, which reads
 * task limits, auxiliary ports and Group nodes. Each Group then builds its SubGroups, and each
 * SubGroup builds Items keyed by their itemidx attribute. Lookups run the other way: they start at
 * the Device chosen by TSKCommon.Platform and go down through its groups and subgroups, returning
 * the first match or null. ControlItem checks read and write access against the shared
 * HwProperty.ReadOnly flag.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class HwMap
{
	public class Product
	{
		public string controller;

		public string product;
	}

	public class Device
	{
		public TaskLimit taskLimit;

		public Dictionary<string, Group> groups = new Dictionary<string, Group>();

		public List<AuxPort> auxPorts = new List<AuxPort>();

		/// <summary>
		/// Reads the direct children of a device node: a BaseInfo holding a TaskLimit, a PortInfo
		/// listing ports, and Group nodes; other names are ignored. Several Group nodes may share a
		/// key, and their subgroups are then merged into the group created first, keeping that
		/// group's icon, name and rw.
		/// </summary>
		public void AddItems(XmlNode xml)
		{
			XmlNodeList childNodes = xml.ChildNodes;
			for (int i = 0; i < childNodes.Count; i++)
			{
				XmlNode xmlNode = childNodes[i];
				if (xmlNode.Name == "BaseInfo")
				{
					XmlNodeList baseInfoNodes = xmlNode.ChildNodes;
					for (int j = 0; j < baseInfoNodes.Count; j++)
					{
						if (baseInfoNodes[j].Name == "TaskLimit")
						{
							// A later TaskLimit replaces an earlier one; all three attributes must
							// exist, since a missing one yields null and reading Value then
							// throws.
							taskLimit = new TaskLimit
							{
								max_callback_size = baseInfoNodes[j].Attributes["max_callback_size"].Value,
								max_num_of_var = baseInfoNodes[j].Attributes["max_num_of_var"].Value,
								max_task_size = baseInfoNodes[j].Attributes["max_task_size"].Value
							};
						}
					}
				}
				else if (xmlNode.Name == "PortInfo")
				{
					XmlNodeList portNodes = xmlNode.ChildNodes;
					for (int k = 0; k < portNodes.Count; k++)
					{
						// Whitespace and comment nodes carry no attributes, so only elements are
						// read as ports.
						if (portNodes[k].NodeType != XmlNodeType.Element) continue;
						auxPorts.Add(new AuxPort
						{
							port = portNodes[k].Attributes["port"].Value,
							items = portNodes[k].Attributes["item"].Value
						});
					}
				}
				else
				{
					if (xmlNode.Name != "Group")
					{
						continue;
					}
					string key = xmlNode.Attributes["key"].Value;
					XmlAttribute iconAttribute = xmlNode.Attributes["icon"];
					string icon = iconAttribute != null ? iconAttribute.Value : null;
					XmlAttribute nameAttribute = xmlNode.Attributes["name"];
					string name = nameAttribute != null ? nameAttribute.Value : null;
					XmlAttribute rwAttribute = xmlNode.Attributes["rw"];
					string rw = rwAttribute != null ? rwAttribute.Value : null;
					if (!groups.ContainsKey(key))
					{
						groups.Add(key, new Group(key, icon, name, rw));
					}
					groups[key].AddItems(xmlNode);
				}
			}
		}

		public SubGroup FindSubGroup(string subGroupKey)
		{
			foreach (KeyValuePair<string, Group> group in groups)
			{
				if (group.Value.subGroups.ContainsKey(subGroupKey))
				{
					return group.Value.subGroups[subGroupKey];
				}
			}
			return null;
		}

		/// <summary>
		/// This and the next two lookups ask each group in turn and return the first non-null item,
		/// so null means no group under this device matched.
		/// </summary>
		public Item FindItem(string itemidx)
		{
			foreach (KeyValuePair<string, Group> group in groups)
			{
				Item item = group.Value.FindItem(itemidx);
				if (item != null)
				{
					return item;
				}
			}
			return null;
		}

		public Item FindItemByAddress(string address)
		{
			foreach (KeyValuePair<string, Group> group in groups)
			{
				Item item = group.Value.FindItemByAddress(address);
				if (item != null)
				{
					return item;
				}
			}
			return null;
		}

		public Item FindItemByAuxkey(string auxKey)
		{
			foreach (KeyValuePair<string, Group> group in groups)
			{
				Item item = group.Value.FindItemByAuxkey(auxKey);
				if (item != null)
				{
					return item;
				}
			}
			return null;
		}
	}

	public class Group
	{
		public string key;

		public string icon;

		public string name;

		public string rw;

		public Dictionary<string, SubGroup> subGroups = new Dictionary<string, SubGroup>();

		public Group(string key, string icon, string name, string rw)
		{
			this.key = key;
			this.icon = icon;
			this.name = name;
			this.rw = rw;
		}

		/// <summary>
		/// Only SubGroup children are read; a repeated subgroup key within one group makes
		/// Dictionary.Add throw, unlike repeated group keys in Device.AddItems.
		/// </summary>
		public void AddItems(XmlNode xml)
		{
			XmlNodeList childNodes = xml.ChildNodes;
			for (int i = 0; i < childNodes.Count; i++)
			{
				if (childNodes[i].Name == "SubGroup")
				{
					string key = childNodes[i].Attributes["key"].Value;
					XmlAttribute iconAttribute = childNodes[i].Attributes["icon"];
					string icon = iconAttribute != null ? iconAttribute.Value : null;
					XmlAttribute nameAttribute = childNodes[i].Attributes["name"];
					string name = nameAttribute != null ? nameAttribute.Value : null;
					subGroups.Add(key, new SubGroup(key, this.key, icon, name));
					subGroups[key].AddItems(childNodes[i]);
				}
			}
		}

		public Item FindItem(string itemidx)
		{
			foreach (KeyValuePair<string, SubGroup> subGroup in subGroups)
			{
				Item item = subGroup.Value.FindItem(itemidx);
				if (item != null)
				{
					return item;
				}
			}
			return null;
		}

		public Item FindItemByAddress(string address)
		{
			foreach (KeyValuePair<string, SubGroup> subGroup in subGroups)
			{
				Item item = subGroup.Value.FindItemByAddress(address);
				if (item != null)
				{
					return item;
				}
			}
			return null;
		}

		public Item FindItemByAuxkey(string auxKey)
		{
			foreach (KeyValuePair<string, SubGroup> subGroup in subGroups)
			{
				Item item = subGroup.Value.FindItemByAuxkey(auxKey);
				if (item != null)
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Matches against the keys of each subgroup's items dictionary, returning the subgroup
		/// that holds that item, or null.
		/// </summary>
		public SubGroup FindSubGroup(string itemidx)
		{
			foreach (KeyValuePair<string, SubGroup> subGroup in subGroups)
			{
				if (subGroup.Value.items.ContainsKey(itemidx))
				{
					return subGroup.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// Yields the first subgroup in enumeration order, or null for an empty group;
		/// HwParameterFinder uses it as a default pick.
		/// </summary>
		public SubGroup First
		{
			get
			{
				foreach (KeyValuePair<string, SubGroup> subGroup in subGroups)
				{
					return subGroup.Value;
				}
				return null;
			}
		}
	}

	public class SubGroup
	{
		public string icon;

		public string name;

		public string key;

		public string parentKey;

		private string p;

		private XmlNode sub;

		public Dictionary<string, Item> items = new Dictionary<string, Item>();

		public SubGroup(string key, string parentKey, string icon, string name)
		{
			this.key = key;
			this.parentKey = parentKey;
			this.icon = icon;
			this.name = name;
		}

		/// <summary>
		/// The key, name and icon attributes must all exist. The items are copied from the subgroup
		/// HwProperty finds under the same key, and the Item objects are shared, not duplicated.
		/// </summary>
		public SubGroup(string parentKey, XmlNode sub)
		{
			key = sub.Attributes["key"].Value;
			this.parentKey = parentKey;
			name = sub.Attributes["name"].Value;
			icon = sub.Attributes["icon"].Value;
			this.parentKey = parentKey;
			SubGroup subGroup = HwProperty.FindSubGroup(key);
			foreach (KeyValuePair<string, Item> item in subGroup.items)
			{
				items.Add(item.Key, item.Value);
			}
		}

		/// <summary>
		/// Each element child becomes one Item. itemidx, address and length are required, while
		/// increase, key (stored as auxKey), type and combolist stay null when absent. A repeated
		/// itemidx makes items.Add throw.
		/// </summary>
		public void AddItems(XmlNode xml)
		{
			XmlNodeList childNodes = xml.ChildNodes;
			for (int i = 0; i < childNodes.Count; i++)
			{
				if (childNodes[i].NodeType != XmlNodeType.Element)
				{
					continue;
				}
				string itemidx = childNodes[i].Attributes["itemidx"].Value;
				items.Add(itemidx, new Item());
				items[itemidx].itemidx = itemidx;
				items[itemidx].address = childNodes[i].Attributes["address"].Value;
				items[itemidx].length = childNodes[i].Attributes["length"].Value;
				if (childNodes[i].Attributes["increase"] != null)
				{
					items[itemidx].increase = childNodes[i].Attributes["increase"].Value;
				}
				if (childNodes[i].Attributes["key"] != null)
				{
					items[itemidx].auxKey = childNodes[i].Attributes["key"].Value;
				}
				if (childNodes[i].Attributes["type"] != null)
				{
					items[itemidx].type = childNodes[i].Attributes["type"].Value;
				}
				if (childNodes[i].Attributes["combolist"] != null)
				{
					items[itemidx].combolist = childNodes[i].Attributes["combolist"].Value;
				}
			}
		}

		/// <summary>
		/// True when the subgroup is empty or any item's ControlItem is readable or writable in the
		/// current mode. Every itemidx must resolve to a ControlItem, since the result is used
		/// without a null check.
		/// </summary>
		public bool ContainItems()
		{
			if (items.Count == 0)
			{
				return true;
			}
			foreach (KeyValuePair<string, Item> item in items)
			{
				ControlItem controlItem = HwProperty.FindCtItem(item.Value.itemidx);
				if (controlItem.IsReadable || controlItem.IsWritable)
				{
					return true;
				}
			}
			return false;
		}

		public Item FindItem(string itemidx)
		{
			if (items.ContainsKey(itemidx))
			{
				return items[itemidx];
			}
			return null;
		}

		public Item FindItemByAddress(string address)
		{
			foreach (Item item in items.Values)
			{
				if (item.address == address)
				{
					return item;
				}
			}
			return null;
		}

		public Item FindItemByAuxkey(string auxKey)
		{
			foreach (Item item in items.Values)
			{
				if (item.auxKey == auxKey)
				{
					return item;
				}
			}
			return null;
		}
	}

	public class Item
	{
		public string itemidx;

		public string address;

		public string length;

		public string increase;

		public string auxKey;

		public string combolist;

		public string type;
	}

	public class AuxPort
	{
		public string port;

		public string items;
	}

	public class TaskLimit
	{
		public string max_num_of_var;

		public string max_callback_size;

		public string max_task_size;
	}

	public class ControlItem
	{
		public string itemidx;

		public string rw;

		public string icon;

		public string name;

		public string constant;

		/// <summary>
		/// With ReadOnly true only readability can hold, and with it false only writability, so at
		/// most one of the two is true. Example: rw "RW" in read-only mode gives IsReadable true
		/// and IsWritable false. Contains is case-sensitive.
		/// </summary>
		public bool IsReadable
		{
			get
			{
				return HwProperty.ReadOnly && rw.Contains("R");
			}
		}

		public bool IsWritable
		{
			get
			{
				return !HwProperty.ReadOnly && rw.Contains("W");
			}
		}
	}

	public List<Product> products = new List<Product>();

	public Dictionary<string, Device> devices = new Dictionary<string, Device>();

	/// <summary>
	/// The key becomes both the product's controller and the device key; it must be new, since
	/// devices.Add throws on a repeat.
	/// </summary>
	public void AddItems(string key, string productName, XmlNode xml)
	{
		products.Add(new Product
		{
			controller = key,
			product = productName
		});
		devices.Add(key, new Device());
		devices[key].AddItems(xml);
	}

	/// <summary>
	/// These lookups resolve against the device registered for TSKCommon.Platform; indexing throws
	/// KeyNotFoundException if no device was added under that key.
	/// </summary>
	public Item FindItem(string itemidx)
	{
		return devices[TSKCommon.Platform].FindItem(itemidx);
	}

	public Item FindItemByAddress(string address)
	{
		return devices[TSKCommon.Platform].FindItemByAddress(address);
	}

	public Item FindItemByAuxkey(string auxKey)
	{
		return devices[TSKCommon.Platform].FindItemByAuxkey(auxKey);
	}
}
