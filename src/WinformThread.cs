using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

//The thread the file dialogs of Windows run on, so that the frames go on while a dialog is open.
//A Task's OpenDialog hands its onOpenDialog to that thread.
public class WinformThread
{
	public class KeyExtensionPair
	{
		public string openKey;
		public string saveKey;
		public string[] extensions;
	}

	public class Task
	{
		public Action onOpenDialog;

		public void OpenDialog()
		{
			_requests.Add(onOpenDialog);
		}
	}

	/// <summary>
	/// Static, so every instance and every Task share one queue.
	/// </summary>
	private static readonly BlockingCollection<Action> _requests = new BlockingCollection<Action>();

	public Dictionary<string, Task> taskList = new Dictionary<string, Task>();

	private CancellationTokenSource _stop;

	public void StartDialogThread()
	{
		_stop = new CancellationTokenSource();
		CancellationToken stop = _stop.Token;
		Thread thread = new Thread(() =>
		{
			try
			{
				// Requests run one at a time in order, so an open dialog holds back the next one.
				foreach (Action request in _requests.GetConsumingEnumerable(stop))
					request();
			}
			catch (OperationCanceledException)
			{
			}
		});
		thread.TrySetApartmentState(ApartmentState.STA);	//the file dialogs run on a single-threaded apartment only
		thread.IsBackground = true;
		thread.Name = "Dialog";
		// Started only after the apartment is set, since it cannot change once the thread runs.
		thread.Start();
	}

	public void Kill()
	{
		// Ends the wait for the next request; a dialog already running goes on until it returns.
		if (_stop != null)
			_stop.Cancel();
	}
}
