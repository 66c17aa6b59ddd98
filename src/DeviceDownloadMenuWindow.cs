using System.Collections;
using UnityEngine;

//The Download panel: its button checks the task (the error outline compiles it against the controller's limits) and,
//when it has no error, downloads it to the controller on the selected port (TaskCommanderBase).
public class DeviceDownloadMenuWindow : DeviceMenuWindow
{
	public UICommonButton downloadButton;

	private bool _isDownloading;

	public override void OnRegisterEvent()
	{
		base.OnRegisterEvent();
		downloadButton.onClick = OnClickDownload;
	}

	public void OnClickDownload()
	{
		if (_isDownloading || !TSKCommon.IsOpen)
			return;
		if (PlatformPluginsManager.IsNotSelectedPort)
		{
			GUIMain.portWindow.Open();
			return;
		}
		GUIMain.programWindow.errorWindow.CheckRule();
		if (TSKCompiler.errorList.Count == 0)
			GUIMain.StartCoroutine(_DownloadAsync());
	}

	private IEnumerator _DownloadAsync()
	{
		_isDownloading = true;
		TaskCommanderBase.SelectCommander();
		CoroutineBool connected = new CoroutineBool();
		yield return GUIMain.StartCoroutine(PlatformPluginsManager.Instance.RequestConnectBluetooth(PlatformPluginsManager.Selected, connected));
		if (connected.data)
			yield return GUIMain.StartCoroutine(TaskCommanderBase.Current.DownloadTaskAsync());
		else
			PlatformPluginsManager.Instance.ConnectedMessage(false);
		_isDownloading = false;
	}
}
