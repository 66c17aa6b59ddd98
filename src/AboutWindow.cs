/*
 * Handles the about screen: one button opens a fixed web page, another a support page picked by
 * language and platform, and cancel triggers the home window's example button.
 */
using UnityEngine;

public class AboutWindow : SubWindowBase
{
	public UICommonButton homepageButton;
	public UICommonButton supportButton;

	public override void OnRegisterEvent()
	{
		homepageButton.onClick += () =>
		{
			Application.OpenURL("http://www.norsalio.com");
		};

		supportButton.onClick += () =>
		{
			string lang = Localization.Instance.currentLanguageCode;

			string url;

			// Only Korean gets a page chosen by platform; every other language opens the support
			// root.
			if (lang == "ko")
			{
				if (PlatformPluginsManager.IsMobile == false)
					url = string.Format("http://support.norsalio.com/{0}/software/roboplus2.htm", lang);
				else
					url = string.Format("http://support.norsalio.com/{0}/software/roboplus_mobile.htm", lang);
			}
			else
				url = string.Format("http://support.norsalio.com");

			Application.OpenURL(url);
		};

		onCancel += () =>
		{
			GUIMain.homeWindow.exampleButton.onClick.Invoke();
		};
	}

	public override void OnLoadData()
	{
		
	}
}
