/*
 * Extends the device menu so its buttons toggle a nested remote-control group window, and passes
 * event registration and data loading on to that window after the base class handles them.
 */
using UnityEngine;

public class DeviceRemoconMenuWindow : DeviceMenuWindow
{
	public UICommonButton remocon;
	public RemoconGroupWindow remoconWindow;
	public UICommonButton remocon2;

	public UICommonButton portListButton2;

	public override void OnRegisterEvent()
	{
		base.OnRegisterEvent();
		remoconWindow.OnRegisterEvent();

		// remocon and remoconWindow are used without null checks, so both must be assigned; the
		// second buttons are optional.
		remocon.onClick = remoconWindow.Toggle;
		if (remocon2 != null) remocon2.onClick = remoconWindow.Toggle;
		if (portListButton2 != null) portListButton2.onClick = GUIMain.portWindow.Open;
	}

	public override void OnLoadData()
	{
		base.OnLoadData();
		remoconWindow.OnLoadData();
	}
}
