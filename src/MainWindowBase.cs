/*
 * Base for the main windows: it gives lazy access to the editor singleton and ties a tutorial
 * overlay to the window's open state and a hide flag. Subclasses supply OnRegisterEvent and
 * OnLoadData.
 */
using UnityEngine;
public abstract class MainWindowBase : Window, ITutorialOperator
{
	#region context of Singleton
	TaskEditor _guiMain;
	public TaskEditor GUIMain
	{
		get 
		{
			// The cast uses "as", so if the singleton is not a TaskEditor the result is null and
			// the lookup runs again on every access.
			if (_guiMain == null)
				_guiMain = GUIMainBase.Instance as TaskEditor;

			return _guiMain;
		}
	}
	#endregion 

	#region ITutorialOperator
	public TutorialWindow tutorialWindow;

	private bool _tutorialHide;
	public bool TutorialHide
	{
		get { return _tutorialHide; }
		set
		{
			_tutorialHide = value;
			// Setting this to false does not show the tutorial again; that waits for the next
			// OpenTutorial.
			if (value)
				tutorialWindow.Hide();
		}
	}

	public override void Open ()
	{
		base.Open ();
		OpenTutorial();
	}

	public override void Close ()
	{
		base.Close ();
		CloseTutorial();
	}

	public virtual bool TutorialCondition()
	{
		return true;
	}

	public void OpenTutorial(Transform target = null)
	{
		if (!IsOpened)
			return;

		if (tutorialWindow == null)
			return;

		if (TutorialHide)
		{
			tutorialWindow.Hide();
			return;
		}

		// While a dim is active the tutorial keeps its current visibility.
		if (!Window.IsActiveDim())
			tutorialWindow.Show();
	}

	public void CloseTutorial()
	{
		if (tutorialWindow == null)
			return;

		tutorialWindow.Hide();
	}
	#endregion 

	#region abstract methods
	/// <summary>
    /// register handlers
    /// </summary>
	public abstract void OnRegisterEvent();

	/// <summary>
	/// load data 
	/// </summary>
	public abstract void OnLoadData();		
	#endregion 
}
