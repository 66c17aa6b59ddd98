/*
 * Tests the rules of the window framework on windows built inactive, so that modal windows (those
 * given a dim, an OK and a Cancel button) stack with the last one opened taking Return and Escape,
 * and a tab group keeps one target window open at a time. Each test adds its root objects to _made
 * so that Dispose destroys them, and both the constructor and Dispose clear the static dim stack
 * because it outlives any one test. Return and Escape here repeat the key handlers' checks so that
 * the tests can drive focus without a whole scene.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

//The rules of the window framework that every dialog and tab rests on, on windows built as the scene builds them:
//inactive until opened, their fields set before their first Awake.
public class WindowRulesTests : System.IDisposable
{
	/// <summary>
	/// Only root objects are listed here, because the children made by Child go with their root
	/// when it is destroyed.
	/// </summary>
	private readonly List<GameObject> _made = new List<GameObject>();

	/// <summary>
	/// The dim stack is static, so dims left by an earlier test would break the first assertions
	/// that no dim is active and no button has focus.
	/// </summary>
	public WindowRulesTests()
	{
		Window.dimStack.GetData().Clear();
	}

	public void Dispose()
	{
		foreach (GameObject go in _made)
			Object.DestroyImmediate(go);
		Window.dimStack.GetData().Clear();
	}

	/// <summary>
	/// The child sits under an inactive parent, so its components do not get their Awake until the
	/// parent is first activated either.
	/// </summary>
	private static T Child<T>(Transform parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// The object is deactivated before the Window is added, so Awake is put off until the first
	/// Open and sees the dim and buttons assigned below; a window without them, like Plain, never
	/// takes the Return or Escape focus.
	/// </summary>
	private Window MakeWindow(string name, bool modal)
	{
		GameObject go = new GameObject(name);
		_made.Add(go);
		go.SetActive(false);
		Window window = go.AddComponent<Window>();
		if (modal)
		{
			window.dim = Child<UIWidget>(go.transform, "Dim");
			window.okButton = Child<UICommonButton>(go.transform, "OK");
			window.cancelButton = Child<UICommonButton>(go.transform, "Cancel");
		}
		return window;
	}

	//Return as GUIMainBase.OnKeyDownReturn presses it when no control has the key focus
	private static void Return()
	{
		// A button is pressed only when it exists, its window is open, it has a handler and it is
		// enabled.
		UICommonButton ok = Window.FocusedOkButton;
		if (ok != null && ok.window.IsOpened && ok.onClick != null && ok.IsEnabled)
			ok.onClick();
	}

	//Escape as GUIMainBase.OnKeyDownEscape presses it
	private static void Escape()
	{
		UICommonButton cancel = Window.FocusedCancelButton;
		// Unlike Return, Escape does not check IsEnabled.
		if (cancel != null && cancel.window.IsOpened && cancel.onClick != null)
			cancel.onClick();
	}

	[Fact]
	public void TheLastModalWindowOpenedTakesReturnAndEscapeUntilItCloses()
	{
		List<string> log = new List<string>();
		// Plain is opened last yet does not take the focus from Top, because it has no dim or
		// buttons.
		Window below = MakeWindow("Below", true), top = MakeWindow("Top", true), plain = MakeWindow("Plain", false);
		foreach (Window w in new[] { below, top })
		{
			Window window = w;
			window.onClose = () => log.Add(window.name + " closed");
			window.onOK = () => log.Add(window.name + " ok, open " + window.IsOpened);
			window.onCancel = () => log.Add(window.name + " cancel, open " + window.IsOpened);
		}

		Assert.False(Window.IsActiveDim());
		Assert.Null(Window.FocusedOkButton);
		Assert.Null(Window.FocusedCancelButton);

		below.Open();
		top.Open();
		plain.Open();
		Assert.Same(top.dim, Window.dimStack.Current);
		Assert.Same(top.okButton, Window.FocusedOkButton);
		Assert.Same(top.cancelButton, Window.FocusedCancelButton);
		Assert.Same(top, top.okButton.window);

		//a disabled OK button is not pressed by Return
		top.okButton.IsEnabled = false;
		// Disabling the OK button clears FocusedOkButton, so the Return below finds nothing to
		// press and Top stays open.
		Assert.Null(Window.FocusedOkButton);
		Return();
		Assert.True(top.IsOpened);
		top.okButton.IsEnabled = true;

		Return();
		// onClose runs before onOK, and onOK already sees the window closed.
		Assert.Equal(new[] { "Top closed", "Top ok, open False" }, log);
		Assert.False(top.CachedGameObject.activeSelf);
		Assert.True(below.IsOpened);
		// Once Top closes, its dim leaves the stack and the focus falls back to Below's dim and
		// buttons.
		Assert.Same(below.dim, Window.dimStack.Current);
		Assert.Same(below.okButton, Window.FocusedOkButton);
		Assert.Same(below.cancelButton, Window.FocusedCancelButton);

		//opening again puts it on the top once more; a mouse click on its Cancel button (NGUI's OnClick) cancels it
		top.Open();
		Assert.Same(top.cancelButton, Window.FocusedCancelButton);
		log.Clear();
		top.cancelButton.SendMessage("OnClick");
		Assert.Equal(new[] { "Top closed", "Top cancel, open False" }, log);
		Assert.Same(below.cancelButton, Window.FocusedCancelButton);

		log.Clear();
		// Escape now reaches Below; afterwards the stack is empty, while Plain, which never joined
		// it, is still open.
		Escape();
		Assert.Equal(new[] { "Below closed", "Below cancel, open False" }, log);
		Assert.False(Window.IsActiveDim());
		Assert.Null(Window.FocusedOkButton);
		Assert.Null(Window.FocusedCancelButton);
		Assert.True(plain.IsOpened);
	}

	[Fact]
	public void ATabOpensItsWindowClosesTheOthersAndReportsItsIndex()
	{
		GameObject tabs = new GameObject("Tabs");
		_made.Add(tabs);
		UITabButtonGroup group = tabs.AddComponent<UITabButtonGroup>();
		List<int> tabbed = new List<int>();
		group.onTab = i => tabbed.Add(i);
		Window[] windows = new Window[3];
		for (int i = 0; i < windows.Length; i++)
		{
			windows[i] = MakeWindow("Page" + i, false);
			// Each tab is added to tabList in index order, so tab i opens windows[i].
			UITabButton2 tab = Child<UITabButton2>(group.transform, "Tab" + i);
			tab.tabGroup = group;
			tab.targetWindow = windows[i];
			group.tabList.Add(tab);
		}

		group.Tab(1);
		Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(windows, w => w.IsOpened));
		Assert.Equal(1, group.GetCurrentTabIndex());
		Assert.Equal(SelectedState.Selected1, group.tabList[1].SelectedState);

		// Clicking tab 2 closes page 1, which deactivates its object, and deselects tab 1.
		group.tabList[2].SendMessage("OnClick");
		Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(windows, w => w.IsOpened));
		Assert.False(windows[1].CachedGameObject.activeSelf);
		Assert.Equal(SelectedState.Deselected, group.tabList[1].SelectedState);
		Assert.Same(group.tabList[2], group.GetCurrentTab());

		//a disabled tab does not tab; a tab with its own onClick leaves the deciding to it
		group.tabList[0].IsEnabled = false;
		group.tabList[0].SendMessage("OnClick");
		group.tabList[0].IsEnabled = true;
		int clicks = 0;
		group.tabList[0].onClick = () => clicks++;
		// The disabled click added nothing to tabbed, and this click only runs the tab's own
		// onClick, so the current tab stays 2.
		group.tabList[0].SendMessage("OnClick");
		Assert.Equal(1, clicks);
		Assert.Equal(2, group.GetCurrentTabIndex());

		// Untab leaves no current tab and reports -1 through onTab, which makes tabbed 1, 2, -1.
		group.Untab(2);
		Assert.False(windows[2].IsOpened);
		Assert.Equal(-1, group.GetCurrentTabIndex());
		Assert.Equal(new[] { 1, 2, -1 }, tabbed);
	}
}
