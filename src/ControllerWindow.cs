using System;
using UnityEngine;

//Chooses the controller of the task (the products of the hardware map) and the generation of its firmware:
//1.0 speaks the text protocol, 2.0 DYNAMIXEL Protocol 2.0 packets (Index.ControllerVersion is the tab order).
public class ControllerWindow : SubWindowBase
{
	private static readonly string[] _versions = { "1.0", "2.0" };

	public UIList3 controllerList;
	public UITabButtonGroup versionTab;

	public override void OnRegisterEvent()
	{
		controllerList.onDoublePick = item => OK();
	}

	public override void OnLoadData()
	{
		controllerList.Clear();
		int count = 0;
		foreach (HwMap.Product product in HwProperty.GetProducts())
		{
			DataListItem data = new DataListItem((int)Index.Controller.Count);
			data.attributes[(int)Index.Controller.Name] = product.controller;
			data.attributes[(int)Index.Controller.Product] = product.product;
			controllerList.AddItem();
			controllerList.Bind(count++, data);
		}
		controllerList.UpdateItems(0, UIItemsRootControl.AutoFocus.None);
	}

	//shows the task's controller; a task without one takes the first at once, so that a task always has a controller
	public override void Open()
	{
		base.Open();
		string[] names = controllerList.GetColumns<string>((int)Index.Controller.Name);
		controllerList.Pick(Mathf.Max(0, Array.IndexOf(names, TSKCommon.Platform)), SelectedState.Selected1, true);
		controllerList.AutoScroll();
		versionTab.Tab(TSKCommon.PlatformVersion == _versions[0] ? (int)Index.ControllerVersion.Ver1 : (int)Index.ControllerVersion.Ver2);
		if (string.IsNullOrEmpty(TSKCommon.Platform))
			_Apply();
	}

	protected override void OK()
	{
		_Apply();
		base.OK();
	}

	private void _Apply()
	{
		if (!controllerList.IsPicked)
			return;
		TSKCommon.PlatformVersion = _versions[Mathf.Max(0, versionTab.GetCurrentTabIndex())];
		TSKCommon.Platform = controllerList.PickedLast.GetData<string>((int)Index.Controller.Name);
		GUIMain.programWindow.UpdateController();
		GUIMain.monitorWindow.UpdateController();
	}
}
